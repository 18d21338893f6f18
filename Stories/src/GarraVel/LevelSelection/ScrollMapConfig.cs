/*
 * Maps between global level numbers, counted from 1, and lands keyed 1, 2, 3… in a serialized
 * dictionary of level counts.
 */
using UnityEngine;

namespace GarraVel.LevelSelection 
{
	public class ScrollMapConfig : ScriptableObject
	{		
		[System.Serializable]
		public class IntLandDataDictionary : SerializableDict<int, LandData>{}

		[System.Serializable]
		public class LandData
		{
			public Sprite icon;
			public string name = "TEST";
			public int levelCount = 20;
		}

		[SerializeField] IntLandDataDictionary lands;	
		
		public IntLandDataDictionary Lands
		{
			get
			{
				return lands;
			}
		}

		/// <summary>
		/// Sums the counts of lands before landNumber, stopping at a missing key; with two 20-level
		/// lands, land 3 starts at level 41.
		/// </summary>
		public int FirstLevelNumber(int landNumber)
		{
			int firstLevelNumber = 1;
			for(int i = 1; landNumber >  i && lands.ContainsKey(i); i++)
			{
				firstLevelNumber += lands[i].levelCount;
			}
			return firstLevelNumber;
		}

		public int LevelToLandNumber(int levelNumber)
		{
			int from = 1;

			// Walks consecutive keys from 1: level 20 is below 1+20 and so belongs to land 1,
			// while level 21 belongs to land 2. Past the last land it returns −1, and a level of 0
			// or less gives land 1 when that land exists.
			for(int i = 1; lands.ContainsKey ( i ) ; i++)
			{
				int to = from + lands[i].levelCount ;
				if(levelNumber < to)
				{
					return i;
				}
				from = to;
			}
			return -1;
		}
		
		public LandData GetLand(int levelNumber)
		{
			int landNumber = LevelToLandNumber(levelNumber);
			if(landNumber <= 0)
				return null;
			
			return lands[landNumber];
		}
		
		public int GetLandNumber(int levelNumber)
		{
			int landNumber = LevelToLandNumber(levelNumber);
			
			if(landNumber <= 0)
				return -1;
			
			return landNumber;
		}
	}
}
