namespace AlnoZa.Utils
{
    /// <summary>A row of a custom list (the kind of entry a CustomListItem holds).</summary>
    public class CustomListItemRow
    {
    }
}
