using System;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Conversions of loosely typed values.
    /// </summary>
    public static class AppUtils
    {
        /// <summary>The value as an int (an enum gives its number); 0 when it is null or not a number.</summary>
        public static int CIntSafe(object value)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
