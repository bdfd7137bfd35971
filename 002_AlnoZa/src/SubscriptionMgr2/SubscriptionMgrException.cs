using System;

namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// A failed call to the licence server: the system's error code and the server's own one.
    /// </summary>
    public class SubscriptionMgrException : Exception
    {
        public SubscriptionMgrException(int systemError, int customError)
            : base("Subscription error " + systemError + ", server error " + customError)
        {
            SystemError = systemError;
            CustomError = customError;
        }

        public int SystemError { get; private set; }

        public int CustomError { get; private set; }
    }
}
