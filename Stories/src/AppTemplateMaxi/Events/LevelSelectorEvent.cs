/*
 * An event that carries the index of the chosen level, dispatched under the LEVEL_SELECTED name.
 */
using GarraVel;

namespace AppTemplateMaxi.Events
{
	public class LevelSelectorEvent : Event
	{
		public const string LEVEL_SELECTED = "LEVEL_SELECTED";
    	public int levelIndex;

		public LevelSelectorEvent( string name, int levelIndex, bool cancelable = false, bool dontLog = false ) : base( name, cancelable, dontLog )
    	{
    	    this.levelIndex = levelIndex;
    	}
	}
}
