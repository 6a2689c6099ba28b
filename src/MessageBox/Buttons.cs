namespace MessageBox
{
    /// <summary>
    /// The button set of a message box. OK shows one button; the others show two, and the second
    /// button of RetryOffline answers Cancel (the caller then goes on offline).
    /// </summary>
    public enum Buttons
    {
        OK = 0,

        OKCancel = 1,

        YesNo = 2,

        RetryCancel = 3,

        RetryOffline = 4,
    }
}
