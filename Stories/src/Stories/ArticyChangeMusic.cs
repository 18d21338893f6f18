/*
 * Reads a music change node from the exported story data, turning the chosen Music enum entry and
 * track number into one music identifier; the "NONE" entry is mapped to an empty string so callers
 * can test for "no music change" with string.IsNullOrEmpty.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyChangeMusic : ArticyFlowObject
    {
        public string music;
        public int musicTrack;

        public ArticyChangeMusic(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }
		
        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("MusicChange");
            music = bookData.GetEnumString("Music", templateData.SafeGetInt("ChangeMusic", 1));
            musicTrack = templateData.SafeGetInt("Track", 1);
            
            // Clearing the sentinel here keeps GetMusic from building a name such as "NONE_1".
            if (music == "NONE")
            {
                music = string.Empty;
            }
        }

        /// <summary>
        /// Joins name and track with an underscore, so music "Theme" with track 2 gives "Theme_2";
        /// an empty music name is returned as is, without a track suffix.
        /// </summary>
        public string GetMusic()
        {
            if (!string.IsNullOrEmpty(music))
            {
                return music + "_" + musicTrack;
            }
            return music;
        }
    }
}
