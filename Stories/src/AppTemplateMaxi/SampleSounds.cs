namespace AppTemplateMaxi
{
	/// <summary>
	/// Music and sound ids of the template's sample states; the names are the sound list entries.
	/// </summary>
	public enum SampleSounds
	{
		MUSIC_MENU,
		MUSIC_GAMEPLAY,
		VICTORY_SOUND,
		LOOSE_SOUND
	}
}
