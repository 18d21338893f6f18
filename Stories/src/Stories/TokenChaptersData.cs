/*
 * Bundles the book config, its character chapters and the token color that TokenChapterScreenState
 * passes to TokenChaptersScreen.Init.
 */
using System.Collections.Generic;

namespace Stories {
	public class TokenChaptersData {
		public const string TOKEN_CHAPTERS_DATA = "TOKEN_CHAPTERS_DATA";
		
		public TokenColor tokenColor;
		public GameConfigBookDefinition bookConfig;
		public List<GameConfigCharacterChapterDefinition> chapters = new List<GameConfigCharacterChapterDefinition>();
	}
}
