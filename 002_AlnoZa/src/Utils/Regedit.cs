using System;
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One registry key of a hive (current user or local machine), opened on demand; and static
    /// one-call reads and writes, where the first argument picks LOCAL_MACHINE (true) or the current user.
    /// </summary>
    public class Regedit
    {
        public enum HKEY
        {
            HKEY_CURRENT_USER,
            LOCAL_MACHINE,
        }

        private readonly HKEY hive;
        private readonly string keyName;
        private readonly bool view64;
        private RegistryKey key;

        public Regedit(string keyName) : this(HKEY.HKEY_CURRENT_USER, keyName, false)
        {
        }

        public Regedit(string keyName, HKEY hive, bool view64) : this(hive, keyName, view64)
        {
        }

        /// <summary>view64: the 64-bit registry view instead of the process's own.</summary>
        public Regedit(HKEY hive, string keyName, bool view64)
        {
            this.hive = hive;
            this.keyName = keyName;
            this.view64 = view64;
        }

        /// <summary>Opens the key; for writing it is created when missing. False when it cannot be opened.</summary>
        public bool Open(bool writable)
        {
            RegistryKey root = RegistryKey.OpenBaseKey(hive == HKEY.LOCAL_MACHINE ? RegistryHive.LocalMachine : RegistryHive.CurrentUser,
                view64 ? RegistryView.Registry64 : RegistryView.Default);
            key = writable ? root.CreateSubKey(keyName) : root.OpenSubKey(keyName);
            return key != null;
        }

        public string GetValue(string name, string defaultValue)
        {
            if (key == null && !Open(false))
                return defaultValue;
            object value = key.GetValue(name);
            return value == null ? defaultValue : value.ToString();
        }

        public void SetValue(string name, object value)
        {
            key.SetValue(name, value);
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            key.DeleteValue(name, throwOnMissingValue);
        }

        public bool IsValueExists(string name)
        {
            return key.GetValue(name) != null;
        }

        public string[] GetSubkeyNames()
        {
            return key == null ? new string[0] : key.GetSubKeyNames();
        }

        public static string ReadString(bool localMachine, string keyName, string name, string defaultValue)
        {
            return new Regedit(localMachine ? HKEY.LOCAL_MACHINE : HKEY.HKEY_CURRENT_USER, keyName, false).GetValue(name, defaultValue);
        }

        public static int ReadInt(bool localMachine, string keyName, string name, int defaultValue)
        {
            int value;
            return int.TryParse(ReadString(localMachine, keyName, name, null), out value) ? value : defaultValue;
        }

        public static void WriteValue(bool localMachine, string keyName, string name, object value)
        {
            Regedit regedit = new Regedit(localMachine ? HKEY.LOCAL_MACHINE : HKEY.HKEY_CURRENT_USER, keyName, false);
            regedit.Open(true);
            regedit.SetValue(name, value);
        }
    }
}
