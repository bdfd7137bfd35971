// Stand-in for the tag look-up service: it identifies no recording, so every look-up ends in "no match".
namespace AlnoZa.RockIdHelper
{
    public class RockIdHelper
    {
        /// <summary>
        /// Looks the recording in the file up and puts what it finds into the dictionary. Returns
        /// 0 on a match, else an error code: here always 1287, nothing found.
        /// </summary>
        public int Analyze(string fileName, AlnoZa.Utils.DictHelper dictionary)
        {
            return 1287;
        }
    }
}
