namespace AlnoZa.Utils
{
    /// <summary>Where an artwork file came from: the tag look-up, the video's thumbnail, or a frame of the video.</summary>
    public enum ArtworkType
    {
        Original,
        FromYoutube,
        FrameAsArtwork,
    }
}
