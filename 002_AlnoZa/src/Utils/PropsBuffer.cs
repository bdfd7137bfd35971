namespace AlnoZa.Utils
{
    /// <summary>
    /// Made from the provider before the options window opens. The window reads and writes the
    /// provider itself and nothing asks the buffer for a value, so it keeps none.
    /// </summary>
    public class PropsBuffer
    {
        public PropsBuffer(PropsProvider provider)
        {
        }
    }
}
