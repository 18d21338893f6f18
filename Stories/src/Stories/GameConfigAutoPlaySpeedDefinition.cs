/*
 * Holds one autoplay speed level, which GameConfig.GetAutoPlaySpeed picks by list index.
 */
using System;

namespace Stories
{
    
[Serializable]
public class GameConfigAutoPlaySpeedDefinition {
    public int speedID;
    public float closeBoxDelayTime;
    public int charactersPerSecond;

}
	
}
