namespace AlnoZa.Utils
{
    /// <summary>An entry of a custom list, carrying the object it stands for.</summary>
    public class CustomListItem<T>
    {
        public object Object { get; set; }
    }
}
