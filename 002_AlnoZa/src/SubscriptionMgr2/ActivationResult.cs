namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// The answer to an activation: ErrorCode (the call) and ExtendedErrorCode (the server) are 0
    /// when it got through; WebServerActivationState is then ActivationState.ACTIVATED or not, and
    /// WebServerActivationInfo (a SubscriptionMgrDefs.SActivationInfo) says why not.
    /// </summary>
    public class ActivationResult
    {
        public int ErrorCode;
        public int ExtendedErrorCode;
        public int WebServerActivationState;
        public int WebServerActivationInfo;
        public int WebServerErrorCode;
    }
}
