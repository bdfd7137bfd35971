namespace AlnoZa.SubscriptionMgr2
{
    public static class SubscriptionMgrDefs
    {
        /// <summary>Why the licence server did not activate (ActivationResult.WebServerActivationInfo).</summary>
        public enum SActivationInfo
        {
            WrongKey,
            HidLimit,
            Expired,
        }
    }
}
