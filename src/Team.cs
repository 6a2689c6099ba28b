/// <summary>
/// Team ids; None is -1, so the default value 0 is TeamA.
/// </summary>
public enum Team
{
	None = -1,
	
	TeamA = 0,
	
	TeamB = 1
};
