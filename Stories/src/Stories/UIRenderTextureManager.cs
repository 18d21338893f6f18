/*
 * Keeps one character object and its data per side (left, right, middle), parents each object into
 * the matching container and mirrors it on request. SetCharacter deactivates the side's earlier
 * object, removes the new object from any slot it held, stores it and returns its negated anchored
 * position as an offset; GetCharacterOffset returns the same value later for left or right.
 */
using UnityEngine;

namespace Stories
{
	public class UIRenderTextureManager : MonoBehaviour
	{
		public Transform leftCharacerContainer;
		public Transform rightCharacterContainer;
		public Transform middleCharacterContainer;

		/// <summary>
		/// Getters are protected and setters public, so other code can replace these references but
		/// only this class and subclasses read them.
		/// </summary>
		public GameObject currentLeftCharacter { protected get; set; }
		public GameObject currentRightCharacter { protected get; set; }
		public GameObject currentMiddleCharacter { protected get; set; }

		public ArticyCharacter currentLeftArticyCharacter { get; protected set; }
		public ArticyCharacter currentRightArticyCharacter { get; protected set; }
		public ArticyCharacter currentMiddleArticyCharacter { get; protected set; }
		
		public Vector2 SetCharacter(ArticyCharacter articyCharacter, GameObject character, CharacterSide side, bool flip)
		{
			if(side == CharacterSide.LEFT)
			{
				if(currentLeftCharacter != null)
				{
					currentLeftCharacter.SetActive(false);
				}
			}
			else if(side == CharacterSide.RIGHT)
			{
				if(currentRightCharacter != null)
				{
					currentRightCharacter.SetActive(false);
				}
			}
			else
			{
				if (currentMiddleCharacter != null)
				{
					currentMiddleCharacter.SetActive(false);
				}
			}

			// Clears only the first slot holding this object, so moving a character from left to
			// right empties the left slot instead of leaving it on both. It runs after the old
			// object was deactivated, so setting the same object again on its own side deactivates
			// and then reactivates it.
			NullCharacter(character);

			if (side == CharacterSide.LEFT)
			{
				currentLeftCharacter = character;
				currentLeftArticyCharacter = articyCharacter;
			}
			else if (side == CharacterSide.RIGHT)
			{
				currentRightCharacter = character;
				currentRightArticyCharacter = articyCharacter;
			}
			else
			{
				currentMiddleCharacter = character;
				currentMiddleArticyCharacter = articyCharacter;
			}

			if (character != null)
			{
				character.gameObject.SetActive(true);

				if (side == CharacterSide.LEFT)
				{
					// With false the local position, rotation and scale are kept relative to the
					// new parent.
					character.transform.SetParent(leftCharacerContainer, false);
				}
				else if(side == CharacterSide.RIGHT)
				{
					character.transform.SetParent(rightCharacterContainer, false);
				}
				else
				{
					character.transform.SetParent(middleCharacterContainer, false);
				}

				RectTransform recttransform = character.transform as RectTransform;

				// Mirrors only when the scale sign disagrees with flip: scale x becomes -1 or 1
				// and the x position is negated. Example: flip true, scale x 1 and
				// anchoredPosition (120, 40) become scale (-1, 1, 1) and (-120, 40).
				if (flip && character.transform.localScale.x > 0 || !flip && character.transform.localScale.x < 0)
				{
					character.transform.localScale = flip ? new Vector3(-1f, 1f, 1f) : Vector3.one;
					recttransform.anchoredPosition = new Vector2(-recttransform.anchoredPosition.x, recttransform.anchoredPosition.y);
				}

				// MIDDLE_LEFT, which goes into the middle container, is anchored to the
				// bottom-left corner like LEFT; RIGHT and every other side use the bottom-right
				// corner.
				if (side == CharacterSide.LEFT || side == CharacterSide.MIDDLE_LEFT)
				{
					recttransform.anchorMin = Vector2.zero;
					recttransform.anchorMax = Vector2.zero;
				}
				else
				{
					recttransform.anchorMin = new Vector2(1f, 0f);
					recttransform.anchorMax = new Vector2(1f, 0f);
				}

				// The offset is the negated anchored position: in the example above, (-120, 40)
				// returns (120, -40). A null character returns zero after its slot is cleared.
				Vector2 anchoredPosition = recttransform.anchoredPosition;
				return new Vector2(-anchoredPosition.x, -recttransform.anchoredPosition.y);
			}

			return Vector2.zero;
		}

		protected void NullCharacter(GameObject character)
		{
			if (currentLeftCharacter == character)
			{
				currentLeftCharacter = null;
			}
			else if (currentRightCharacter == character)
			{
				currentRightCharacter = null;
			}
			else if (currentMiddleCharacter == character)
			{
				currentMiddleCharacter = null;
			}
		}

		/// <summary>
		/// Covers only left or right; returns zero when that side is empty.
		/// </summary>
		public Vector2 GetCharacterOffset(bool isLeft)
		{
			if (isLeft)
			{
				return currentLeftCharacter != null ? - (currentLeftCharacter.transform as RectTransform).anchoredPosition : Vector2.zero;
			}

			return currentRightCharacter != null ? -(currentRightCharacter.transform as RectTransform).anchoredPosition : Vector2.zero;
		}

		/// <summary>
		/// Picks the left or right object and does nothing when it has no UIBitmapCharacter.
		/// </summary>
		public void SetCharacterMood(Mood mood, bool angleMood, bool isLeft, bool skipAnimation = false)
		{
			UIBitmapCharacter currentCharacter = isLeft ? currentLeftCharacter.GetComponent<UIBitmapCharacter>() : currentRightCharacter.GetComponent<UIBitmapCharacter>();
			if (currentCharacter != null)
			{
				currentCharacter.SetMood(mood, angleMood, skipAnimation);
			}
		}
	}
}
