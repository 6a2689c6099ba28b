namespace MessageBox
{
    /// <summary>
    /// The button the player clicked, as passed to the Callback. None is 0.
    /// </summary>
    public enum DialogResult
    {
        None = 0,

        Ok = 1,

        Cancel = 2,

        Retry = 3,

        Yes = 4,

        No = 5,
    }
}
