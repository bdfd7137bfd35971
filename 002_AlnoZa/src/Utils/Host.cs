namespace AlnoZa.Utils
{
    /// <summary>Constants of link addresses.</summary>
    public static class Host
    {
        public const string VA_SLASH_STR = "/";
    }
}
