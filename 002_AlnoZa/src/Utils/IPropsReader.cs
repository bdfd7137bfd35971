namespace AlnoZa.Utils
{
    /// <summary>Where a PropsProvider finds the values saved by an earlier run.</summary>
    public interface IPropsReader
    {
        /// <summary>The text saved under key, or null.</summary>
        string read(string key);
    }
}
