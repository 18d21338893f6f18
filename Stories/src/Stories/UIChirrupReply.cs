/*
 * Reply message that uses the base class behaviour unchanged.
 */
using GarraVel;
using GarraVel.UI;
using BranoVex.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIChirrupReply : UIChirrupMessageBase
	{

	}
}
