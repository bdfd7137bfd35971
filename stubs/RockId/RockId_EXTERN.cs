// Stand-in for the tag look-up service's native definitions: the keys of the entries it reports.
namespace AlnoZa.RockIdHelper
{
    public static class RockId_EXTERN
    {
        public enum RockIdEntryIds
        {
            Artist,
            Track,
            Release,
            ReleaseGenre,
            ReleaseDate,
            TrackNumber,
            ReleaseArtworkUrl,
        }
    }
}
