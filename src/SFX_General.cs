/// <summary>
/// General sound effect names; Crash is the default value, 0.
/// </summary>
public enum SFX_General
{
    Crash,

    Drift,

    Explode
}
