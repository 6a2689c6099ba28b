/// <summary>
/// Server asset sets; DEV is the default, followed by REAL_1, REAL_2 and OTHER.
/// </summary>
public enum ServerAssetType
{
    DEV,
    REAL_1,
    REAL_2,
    OTHER
}
