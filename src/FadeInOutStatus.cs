/// <summary>
/// Fade modes; In is the default, and four variants are tied to a collision.
/// </summary>
public enum FadeInOutStatus
{
	In, 
	Out,
	InOut,
	In_OutAfterCollision,
	InAfterCollision,
	OutAfterCollision,
	InOutAfterCollision
}
