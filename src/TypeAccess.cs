/// <summary>
/// Private is 0; Global and GLOBAL share the same value, 1.
/// </summary>
public enum TypeAccess
{
    Private = 0,

    Global = 1,

    GLOBAL = Global,
}
