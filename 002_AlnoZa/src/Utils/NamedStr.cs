namespace AlnoZa.Utils
{
    /// <summary>
    /// A value with the text a list shows for it, e.g. a separator character and its name.
    /// </summary>
    public class NamedStr
    {
        private readonly string text;

        public NamedStr(string value, string text)
        {
            Value = value;
            this.text = text;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }
}
