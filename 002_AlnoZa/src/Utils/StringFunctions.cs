namespace AlnoZa.Utils
{
    /// <summary>Checks on text.</summary>
    public static class StringFunctions
    {
        /// <summary>True for null and "".</summary>
        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
