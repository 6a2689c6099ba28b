namespace MessageBox
{
    /// <summary>
    /// Which button of a message box is the default one.
    /// </summary>
    public enum DefaultButton
    {
        Button1 = 0,
    }
}
