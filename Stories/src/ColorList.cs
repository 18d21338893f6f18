/*
 * Unity asset holding a serialized, editable list of colors, each wrapped object defaulting to
 * black.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ColorList : ScriptableObject
{
	[Serializable]
	public class ColorObject
	{
		public Color color = Color.black;
	}
	
	[SerializeField]
	public List<ColorObject> list = new List<ColorObject>();
}
