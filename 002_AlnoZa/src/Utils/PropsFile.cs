using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// A settings file of "key = value" lines: it gives a PropsProvider the values saved earlier,
    /// and saves the provider's storable values.
    /// </summary>
    public class PropsFile : IPropsReader
    {
        private const string Separator = " = ";
        private readonly string fileName;
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        /// <summary>Reads the file, if there is one.</summary>
        public PropsFile(string fileName)
        {
            this.fileName = fileName;
            if (!File.Exists(fileName))
                return;
            foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
            {
                int separator = line.IndexOf(Separator);
                if (separator > 0)
                    saved[line.Substring(0, separator)] = line.Substring(separator + Separator.Length);
            }
        }

        public string read(string key)
        {
            string value;
            return saved.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Writes every storable value of props to the file, making its folder.</summary>
        public void save(PropsProvider props)
        {
            StringBuilder text = new StringBuilder();
            foreach (string key in props.StorableKeys)
                text.Append(key).Append(Separator).Append(props.getAsString(key)).AppendLine();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }
    }
}
