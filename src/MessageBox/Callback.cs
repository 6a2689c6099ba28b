namespace MessageBox
{
    /// <summary>
    /// Called with the clicked button. Returning true closes the message box; false keeps it open.
    /// </summary>
    public delegate bool Callback(DialogResult result);
}
