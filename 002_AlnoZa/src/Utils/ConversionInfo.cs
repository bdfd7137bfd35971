namespace AlnoZa.Utils
{
    /// <summary>The tags to write into a downloaded file once it is converted (ConversionItem.Info).</summary>
    public class ConversionInfo : TagsInfo
    {
    }
}
