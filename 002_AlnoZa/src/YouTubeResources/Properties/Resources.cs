namespace AlnoZa.YouTubeResources.Properties
{
    /// <summary>
    /// The pictures of the popular lists (Resources.resx), read by name through a ResourceManager
    /// of this class's assembly.
    /// </summary>
    public class Resources
    {
    }
}
