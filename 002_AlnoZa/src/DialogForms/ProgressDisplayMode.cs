namespace AlnoZa.DialogForms
{
    /// <summary>
    /// What a progress window shows above its process lines: the file being worked on with the
    /// progress bars, or nothing (the work is over).
    /// </summary>
    public enum ProgressDisplayMode
    {
        UpdateFileName,
        Hidden
    }
}
