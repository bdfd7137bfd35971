namespace AlnoZa.DialogForms
{
    /// <summary>The kinds of process line a progress window colours differently.</summary>
    public enum ProgressColorKind
    {
        Progress,
        Success,
        Error
    }
}
