namespace AlnoZa.Utils
{
    /// <summary>The web browsers the programs work with; NoValue: none chosen.</summary>
    public enum BrowserType
    {
        NoValue,
        IEBrowser,
        Firefox,
        Chrome,
    }
}
