namespace AlnoZa.Utils
{
    /// <summary>
    /// The conversion and tagging of a downloaded file: the file it ends in, the tags to write
    /// and the state of the tags form.
    /// </summary>
    public class ConversionItem
    {
        /// <summary>The source file and the owner are not kept: nothing asks for them.</summary>
        public ConversionItem(string inFilePath, string outFilePath, ConversionInfo info, object owner, TagsFormStateData stateData)
        {
            OutFilePath = outFilePath;
            Info = info;
            StateData = stateData;
        }

        public string OutFilePath { get; set; }
        public TagsInfo Info { get; set; }
        public TagsFormStateData StateData { get; set; }
    }
}
