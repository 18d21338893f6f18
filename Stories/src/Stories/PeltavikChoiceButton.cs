using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using GarraVel.PeltavikTesting;

namespace Stories {
	/// <summary>
	/// Adds nothing to PeltavikButton; it exists as a separate type.
	/// </summary>
	public class PeltavikChoiceButton : PeltavikButton {
	}
}
