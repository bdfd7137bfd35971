using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AlnoZa.Utils
{
    /// <summary>Facts for log messages.</summary>
    public static class DebugHelper
    {
        /// <summary>The name of the method that reads this property.</summary>
        public static string CurrentMethod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new StackFrame(1).GetMethod().Name; }
        }
    }
}
