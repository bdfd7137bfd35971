using System;
using System.Reflection;

namespace AlnoZa.Utils
{
    /// <summary>Facts about the running program.</summary>
    public static class Helpers
    {
        /// <summary>The public key token of the program's assembly as hex ("" when it is not signed).</summary>
        public static string GetPk()
        {
            byte[] token = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().GetPublicKeyToken();
            return token == null ? "" : BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
        }
    }
}
