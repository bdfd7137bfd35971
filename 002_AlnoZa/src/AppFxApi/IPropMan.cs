namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// The fixed properties of a program (its configuration, not the user's settings), by name.
    /// </summary>
    public interface IPropMan
    {
        /// <summary>The property as text; null when there is none.</summary>
        string this[string name] { get; }

        bool ContainsKey(string name);

        /// <summary>The property; null when there is none.</summary>
        object GetObject(string name);

        /// <summary>The object of the type the property names (created once); null when there is none.</summary>
        object GetCodeObject(string name);
    }
}
