/*
 * Serializable auto-play settings: disabled by default, with the speed level starting at 1.
 */
using System;

namespace Stories
{
    [Serializable]
    public class AutoPlayStateData
    {
        public bool autoPlayEnabled;
        public int autoPlaySpeedLevel = 1;

        public AutoPlayStateData()
        {

        }
    }
}
