namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>What an activation sends to the licence server: the key, this computer and the product.</summary>
    public class ActivationData
    {
        public readonly string sActivationKey;
        public readonly string sHardwareId;
        public readonly string sProductId;

        public ActivationData(string activationKey, string hardwareId, string reserved1, string productId, string productVersion, string reserved2, string reserved3)
        {
            sActivationKey = activationKey;
            sHardwareId = hardwareId;
            sProductId = productId;
        }
    }
}
