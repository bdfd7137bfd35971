/*
 * Holds the fixed English display texts of the options dialogs' separator and other combo box
 * choices. Each member is a static property that returns a literal, so every call gives the same
 * string and nothing depends on culture, settings or other state. A combo box item compared with
 * one of these properties is matched as an ordinary exact string.
 */
namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Texts of the options dialogs: the file-name separators and the choices of their combo boxes.
    /// </summary>
    public static class StringResources
    {
        public static string OriginalName { get { return "Original name"; } }
        public static string Underline { get { return "Underline"; } }
        public static string Dot { get { return "Dot"; } }
        public static string Comma { get { return "Comma"; } }
        public static string Dash { get { return "Dash"; } }
        public static string Space { get { return "Space"; } }
        public static string None { get { return "None"; } }
        public static string Yes { get { return "Yes"; } }
        public static string No { get { return "No"; } }
        public static string DontUseProxy { get { return "Don't use a proxy"; } }
        public static string UseSystemProxy { get { return "Use the system proxy"; } }
        public static string UseManualProxy { get { return "Use this proxy"; } }
        public static string OnExit { get { return "On exit"; } }
        public static string Never { get { return "Never"; } }
        public static string Manually { get { return "Manually"; } }
    }
}
