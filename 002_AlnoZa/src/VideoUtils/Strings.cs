namespace AlnoZa.VideoUtils
{
    /// <summary>Texts of the video helpers.</summary>
    public static class Strings
    {
        public const string ERRMSG_BROWSE_URL = "Could not open {0} in the browser ({1})";
    }
}
