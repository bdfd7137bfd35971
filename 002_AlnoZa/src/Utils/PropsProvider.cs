using System;
using System.Collections.Generic;
using System.Globalization;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The program's settings and other named values, read with a type and a default. The keys
    /// made storable (addStorableValue) are the ones saved (PropsFile.save) and read again.
    /// </summary>
    public class PropsProvider : IPropsCache, IPropsSaveToHelper
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<string> storableKeys = new List<string>();
        private readonly IPropsReader reader;

        /// <param name="reader">The saved values; null for none.</param>
        public PropsProvider(IPropsReader reader)
        {
            this.reader = reader;
        }

        public IList<string> StorableKeys
        {
            get { lock (values) return new List<string>(storableKeys); }
        }

        public bool containsKey(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public void set(string key, object value)
        {
            lock (values) values[key] = value;
        }

        public void addStorableValue(string key, object defaultValue)
        {
            lock (values)
            {
                if (!storableKeys.Contains(key))
                    storableKeys.Add(key);
                if (values.ContainsKey(key))
                    return;
                string saved = reader == null ? null : reader.read(key);
                values[key] = saved == null ? defaultValue : Convert(saved, defaultValue.GetType(), saved);
            }
        }

        /// <summary>The value of key as T; defaultValue when there is none or it does not convert.</summary>
        public T get<T>(string key, T defaultValue)
        {
            object value;
            lock (values)
            {
                if (!values.TryGetValue(key, out value) || value == null)
                    return defaultValue;
            }
            return value is T ? (T)value : (T)Convert(value, typeof(T), defaultValue);
        }

        public T get<T>(string key)
        {
            return get(key, default(T));
        }

        public bool getBool(string key)
        {
            return get(key, false);
        }

        public int getInt(string key)
        {
            return get(key, 0);
        }

        public string getString(string key)
        {
            return get(key, "");
        }

        /// <summary>The value as text, as it is saved.</summary>
        public string getAsString(string key)
        {
            return getString(key);
        }

        private static object Convert(object value, Type type, object defaultValue)
        {
            try
            {
                if (type == typeof(string))
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                if (type.IsEnum)
                    return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
