namespace AlnoZa.Utils
{
    /// <summary>Registers the values that are saved and read again on the next start.</summary>
    public interface IPropsSaveToHelper
    {
        /// <summary>
        /// Makes key storable. Unless it holds a value already, it takes the saved one (read as
        /// the type of defaultValue, or kept as text when it does not read so), or else defaultValue.
        /// </summary>
        void addStorableValue(string key, object defaultValue);
    }
}
