namespace AlnoZa.Utils
{
    /// <summary>A store of named values.</summary>
    public interface IPropsCache
    {
        void set(string key, object value);
    }
}
