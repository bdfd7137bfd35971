using AlnoZa.Resources;
using AlnoZa.Utils;

namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>Where activations go and where the subscription is kept, and the texts of their results.</summary>
    public static class SubscriptionHelper
    {
        /// <summary>The licence server (from the settings, see BrareniaUrls).</summary>
        public static readonly string ActivationAddress = BrareniaUrls.CompanyRootUrl + "activate/";

        /// <summary>The subscription file, in the maker's data folder.</summary>
        public const string NewSubscriptionFileName = "subscription.dat";

        /// <summary>The text of an activation's error code (ActivationResult: ErrorCode, else ExtendedErrorCode).</summary>
        public static string GetRegistrationResultString(int errorCode)
        {
            return errorCode == 0 ? CommonData.RegistrationIsComplete : CommonData.Error + " " + errorCode;
        }
    }
}
