/*
 * Switches an optional Mask and Image on or off together, skipping any that is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class MaskEffect : MonoBehaviour
	{
		public Mask mask;
		public Image image;

		public void SetEnabled(bool value) {
			if(mask != null) {
				mask.enabled = value;
			}
			if(image != null) {
				image.enabled = value;
			}
		}
	}
}
