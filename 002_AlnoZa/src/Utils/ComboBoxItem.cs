namespace AlnoZa.Utils
{
    /// <summary>An entry of a combo box: the text it shows and the value it stands for.</summary>
    public class ComboBoxItem<T>
    {
        private readonly string text;

        public ComboBoxItem(T value, string text)
        {
            Value = value;
            this.text = text;
        }

        public T Value { get; set; }

        public override string ToString()
        {
            return text;
        }
    }
}
