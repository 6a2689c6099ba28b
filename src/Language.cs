/// <summary>
/// Languages are numbered from 1, so the default value 0 names none.
/// </summary>
public enum Language {
    English = 1,
    VN = 2,
}
