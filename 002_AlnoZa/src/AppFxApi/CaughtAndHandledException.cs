using System;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// An error that was already reported to the user where it happened; whoever catches it ends
    /// quietly, without a second message.
    /// </summary>
    public class CaughtAndHandledException : Exception
    {
    }
}
