using System;

namespace AlnoZa.Utils
{
    /// <summary>Conversions to the enum T.</summary>
    public static class Helper<T> where T : struct
    {
        /// <summary>The member of T named by text (the case is ignored).</summary>
        public static T StringToEnum(string text)
        {
            return (T)Enum.Parse(typeof(T), text, true);
        }
    }
}
