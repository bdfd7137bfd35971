namespace AlnoZa.Utils
{
    /// <summary>Writes tags and a picture into media files; usable once Init has succeeded.</summary>
    public interface IMediaTagsWriter
    {
        bool Initialized { get; }

        void Init(string key);

        void Write(string fileName, TagsInfo info);
    }
}
