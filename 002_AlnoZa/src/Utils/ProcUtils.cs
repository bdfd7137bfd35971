namespace AlnoZa.Utils
{
    /// <summary>Checks on the programs running beside this one.</summary>
    public static class ProcUtils
    {
        /// <summary>True when third-party software known to disturb downloads (an antivirus) is present.</summary>
        public static bool Is3rdPartyRunning()
        {
            return Functions.checkForAVG() || Functions.checkForAvast() || Functions.checkForMcAffe() || Functions.checkForWebRoot();
        }
    }
}
