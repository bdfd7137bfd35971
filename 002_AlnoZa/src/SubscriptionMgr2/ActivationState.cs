/*
 * Plain int constants rather than an enum, so they compare directly with the integer state field.
 */
namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>The values of ActivationResult.WebServerActivationState.</summary>
    public static class ActivationState
    {
        public const int NOT_ACTIVATED = 0;
        public const int ACTIVATED = 1;
    }
}
