namespace FreeAllDownload.Locale
{
    /// <summary>
    /// Texts of the program's subscription page. buy_subscription_text is split at '|': the part
    /// after it is the link.
    /// </summary>
    internal static class StringResources
    {
        internal static string remaining_period_N { get { return "Your subscription is valid for {0} more days"; } }
        internal static string subscription_expired { get { return "Your subscription has expired"; } }
        internal static string buy_subscription_text { get { return "Download faster and without limits for {0}.|Buy a subscription"; } }
    }
}
