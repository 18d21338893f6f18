/*
 * Builds the platform app flow by passing the game components straight to StoriesAppFlow.
 */
using UnityEngine;

public class StoriesPlatformAppFlow : StoriesAppFlow
{
	public StoriesPlatformAppFlow(GarraVel.GameComponents gameComponents) : base(gameComponents)	{
	}
}
