/*
 * Holds a loaded background sprite; TutorialChooseBookState stores it under LOADING_DATA.
 */
using UnityEngine;

namespace Stories {
	public class LoadingStateData {
		public const string LOADING_DATA = "LOADING_DATA";
		
		public UnityEngine.Sprite loadingBackground;
		
		public LoadingStateData( Sprite background ) {
			this.loadingBackground = background;
		}
	}
}
