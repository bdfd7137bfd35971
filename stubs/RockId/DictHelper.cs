// Stand-in for the tag look-up service's result dictionary (entries by key; a missing key reads as no value).
using System.Collections.Generic;

namespace AlnoZa.Utils
{
    public class DictHelper
    {
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        public Entry FindEntry(string key)
        {
            Entry entry;
            return entries.TryGetValue(key, out entry) ? entry : new Entry(null);
        }

        public void Clear()
        {
            entries.Clear();
        }

        public class Entry
        {
            private readonly string value;

            public Entry(string value)
            {
                this.value = value;
            }

            public string GetValue()
            {
                return value;
            }
        }
    }
}
