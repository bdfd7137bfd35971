namespace AlnoZa.Utils
{
    /// <summary>Defaults of the programs' web settings.</summary>
    public static class WebDefs
    {
        public const int kDefaultProxyPort = 8080;
    }
}
