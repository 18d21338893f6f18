/*
 * Serializable set of boolean flags for tutorial steps and screens, each false by default, kept as
 * part of saved state.
 */
using System;

namespace Stories
{
    [Serializable]
	public class TutorialStateData
	{
        public bool firstLoadingTutorial;
        public bool regularChoice;
        public bool premiumChoice;
        public bool timedChoice;
		public bool quizChoice;
        public bool tokenGained;
        public bool bookmark;
        public bool bookMarkDelay;
        public bool bookTuturialScreen;
        public bool autoPlayScreen;
		public bool contextualCurrencyScreen;
	}
}
