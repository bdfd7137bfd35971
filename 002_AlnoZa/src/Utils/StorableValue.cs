namespace AlnoZa.Utils
{
    /// <summary>A setting of two numbers, such as a window's location, kept as the text "first,second".</summary>
    public class StorableValue
    {
        private readonly int first;
        private readonly int second;

        /// <summary>The name is not kept: the setting's key names it.</summary>
        public StorableValue(string name, int first, int second)
        {
            this.first = first;
            this.second = second;
        }

        public override string ToString()
        {
            return first + "," + second;
        }
    }
}
