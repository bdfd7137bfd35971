namespace AlnoZa.Utils
{
    /// <summary>Texts of the connection results the download engine reports (WinINet codes and its own).</summary>
    public static class ConnectedReportResult
    {
        /// <summary>The text for the code; "" for a code without one.</summary>
        public static string resultToString(uint result)
        {
            switch (result)
            {
                case 12002: return "The connection timed out";
                case 12007: return "The server name could not be resolved";
                case 12015: return "The login to the server or proxy failed";
                case 12029: return "The connection to the server could not be made";
                case 12030: return "The connection to the server was aborted";
                case 12031: return "The connection to the server was reset";
                case 103006: return "The connection was refused";
                case 103007: return "The connection through the proxy failed";
                default: return "";
            }
        }
    }
}
