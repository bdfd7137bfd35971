using System;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Masks a stored secret (a password in the settings) with the name it is stored under:
    /// make(text, name, true) gives the stored form, make(stored, name, false) the text again.
    /// </summary>
    public static class ecdc
    {
        public static string make(string value, string key, bool encode)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                byte[] data = encode ? Encoding.UTF8.GetBytes(value) : Convert.FromBase64String(value);
                byte[] mask = Encoding.UTF8.GetBytes(key);
                for (int i = 0; i < data.Length; i++)
                    data[i] ^= mask[i % mask.Length];
                return encode ? Convert.ToBase64String(data) : Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}
