// Stand-in for the licence server and its client library (compiled into AlnoZa.dll): it refuses every key and every subscription.
namespace AlnoZa.SubscriptionMgr2
{
    public class SubscriptionManager
    {
        /// <summary>Sends a key to the licence server: always refused as a wrong key; nothing is written to subscriptionFile.</summary>
        public ActivationResult activateSubscriptionOnServer(string serverAddress, string activationKey, string reserved1, string hardwareId,
            string productId, string reserved2, string subscriptionFile, string proxyAddress, int proxyPort, string proxyUser, string proxyPassword)
        {
            return Refusal();
        }

        /// <summary>Checks the subscription kept in subscriptionFile with the licence server: never valid.</summary>
        public ActivationResult readSubscriptionInfo(string subscriptionFile)
        {
            return Refusal();
        }

        private static ActivationResult Refusal()
        {
            return new ActivationResult
            {
                WebServerActivationState = ActivationState.NOT_ACTIVATED,
                WebServerActivationInfo = (int)SubscriptionMgrDefs.SActivationInfo.WrongKey,
            };
        }
    }
}
