/*
 * Builds a layered UI character by switching on one named child in each of the clothes, hair and
 * face containers, and optionally in bodies and body, while hiding their siblings. Init hides
 * every Graphic under those containers and gives each one the shared imageMaterial, so only the
 * elements that SetSkin and SetMood later activate are visible. SetSkin picks the cloth, hair and
 * head by name through SetSkinGroup and falls back to the fallback transforms when nothing
 * matches. When the head changes, SetSkin resets the mood to NORMAL. SetMood finds the mood's
 * image among the current head's children and cross-fades to it over 0.3 seconds. The fade
 * Sequences and their tokens are kept so that later calls and OnDestroy can abort them.
 */
using GarraVel;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
	public class UIBitmapCharacter : MonoBehaviour
	{
		/// <summary>
		/// Maps each Mood to the name passed to Transform.Find on the current head, so a value may
		/// also be a child path.
		/// </summary>
		[Serializable]
		public class MoodAnimationDictionary : SerializableDict<Mood, string>
		{
		}

		public Transform clothes;

		public Transform faces;

		public Transform hair;

		/// <summary>
		/// Used only when faceChangesBody is true: Init hides its images and SetSkin activates the
		/// child with the head's name.
		/// </summary>
		[Optional("faceChangesBody", true, OptionalAttribute.Condition.EQUAL)]
		public Transform bodies;

		public Transform clothes2;

		public Transform fallbackCloth;

		public Transform fallbackFace;

		public Transform fallbackHair;

		public Transform fallbackHairAngle;

		public Vector3 zommInOffset;

		public Material imageMaterial;

		/// <summary>
		/// When true, each head name also selects a same-named child of bodies, and fallbackBody is
		/// used when none matches.
		/// </summary>
		public bool faceChangesBody;

		[Optional("faceChangesBody", true, OptionalAttribute.Condition.EQUAL)]
		public Transform fallbackBody;

		/// <summary>
		/// When true, Init activates body, and SetSkin activates the body child named like the
		/// head, or fallbackBodyFace when the head falls back.
		/// </summary>
		public bool headInBody;

		[Optional("headInBody", true, OptionalAttribute.Condition.EQUAL)]
		public Transform body;

		[Optional("headInBody", true, OptionalAttribute.Condition.EQUAL)]
		public Transform fallbackBodyFace;

		public MoodAnimationDictionary moodAnimations;

		/// <summary>
		/// Starts as UNDEFINED so that the first SetMood with any other mood is not skipped as a
		/// repeat.
		/// </summary>
		[HideInInspector]
		public Mood currentMood = Mood.UNDEFINED;

		[HideInInspector]
		public bool currentAngleMood;

		/// <summary>
		/// The active face whose children are the mood images; every mood lookup searches under it.
		/// </summary>
		protected Transform currentHead;

		protected Transform currentHair;

		protected Transform currentCloth;

		protected Transform currentCloth2;

		protected Transform currentBody;

		/// <summary>
		/// Decides whether SetSkin appends or strips the "_angle" suffix on hair names and which
		/// fallback hair it uses; nothing in this class sets it.
		/// </summary>
		public bool currentAngled;

		/// <summary>
		/// The image fading out in the last cross-fade; currentMoodImg is the one being shown or
		/// faded in.
		/// </summary>
		protected Image prevMoodImg;

		protected Image currentMoodImg;

		protected Sequence prevFade;

		protected Sequence currentFade;

		/// <summary>
		/// Each token is read from its Sequence at creation and passed back to Abort.
		/// </summary>
		protected ulong prevFadeToken;

		protected ulong currentFadeToken;

		public void Init()
		{
			InitImages(clothes);
			InitImages(faces);
			InitImages(hair);
			// InitImages calls GetComponent on its argument, so clothes, faces and hair must be
			// assigned, while clothes2 is skipped when null.
			if (clothes2 != null)
			{
				InitImages(clothes2);
			}
			if (faceChangesBody)
			{
				InitImages(bodies);
			}
			if (headInBody)
			{
				InitImages(body);
				body.gameObject.SetActive(true);
			}
			// Direct children of this object only get the material and lose raycasts; unlike the
			// container contents, they are not hidden.
			foreach (Transform transform in base.transform)
			{
				Graphic component = transform.GetComponent<Graphic>();
				if (component != null)
				{
					component.material = imageMaterial;
					component.raycastTarget = false;
				}
			}
		}

		/// <summary>
		/// Stops any fade still running when the character is destroyed, using the token saved when
		/// that fade started.
		/// </summary>
		protected void OnDestroy()
		{
			if (prevFade != null && !prevFade.isDone)
			{
				prevFade.Abort(prevFadeToken);
				prevFade = null;
			}
			if (currentFade != null && !currentFade.isDone)
			{
				currentFade.Abort(currentFadeToken);
				currentFade = null;
			}
		}

		/// <summary>
		/// Walks depth first through t and all its descendants; objects without a Graphic stay
		/// active, but any Graphic beneath them is still hidden.
		/// </summary>
		protected void InitImages(Transform t)
		{
			Graphic component = t.GetComponent<Graphic>();
			if (component != null)
			{
				component.raycastTarget = false;
				component.material = imageMaterial;
				component.gameObject.SetActive(false);
			}
			foreach (Transform t2 in t)
			{
				InitImages(t2);
			}
		}

		public void SetMood(Mood mood, bool angleMood, bool skipAnimation = false)
		{
			// Unity's bool conversion is false once the component is destroyed, so a call on a
			// destroyed character only logs.
			if ((bool)this)
			{
				// An unmapped mood is ignored: the image and currentMood stay as they were.
				if (!moodAnimations.ContainsKey(mood))
				{
					Debug.LogError("No mood entry found for mood " + mood.ToString() + " for character " + base.name);
					return;
				}
				if (currentHead == null)
				{
					currentHead = fallbackFace;
				}
				// Moods that IsSameMood groups together, such as ANGRY followed by EXTRA_ANGRY
				// with the same angleMood, only update the stored mood and leave the image alone.
				if (IsSameMood(mood, currentMood) && currentAngleMood == angleMood)
				{
					currentMood = mood;
					currentAngleMood = angleMood;
					return;
				}
				Image moodImage = GetMoodImage(mood);
				// On a failed lookup, which GetMoodImage has already logged, currentMood is also
				// left unchanged.
				if (moodImage == null)
				{
					return;
				}
				// A mood image with no sprite changes nothing on screen, but the mood is still
				// recorded below.
				if (moodImage.sprite != null)
				{
					// The first image shown appears at once at full alpha, because there is
					// nothing to fade from.
					if (currentMoodImg == null)
					{
						currentMoodImg = moodImage;
						ActivateWithChildren(currentMoodImg.transform);
						currentMoodImg.gameObject.SetActive(true);
						currentMoodImg.color = new Color(currentMoodImg.color.r, currentMoodImg.color.g, currentMoodImg.color.b, 1f);
					}
					else
					{
						// An unfinished fade-out is cut short by hiding its image directly, and an
						// unfinished fade-in by forcing full alpha, so a new cross-fade never
						// overlaps an older one.
						if (prevFade != null && !prevFade.isDone)
						{
							prevFade.Abort(prevFadeToken);
							prevMoodImg.gameObject.SetActive(false);
						}
						if (currentFade != null && !currentFade.isDone)
						{
							currentFade.Abort(currentFadeToken);
							currentMoodImg.color = new Color(currentMoodImg.color.r, currentMoodImg.color.g, currentMoodImg.color.b, 1f);
						}
						// When two moods map to the same object name, the image is simply restored
						// to full alpha instead of fading into itself.
						if (moodImage == currentMoodImg)
						{
							currentMoodImg.color = new Color(currentMoodImg.color.r, currentMoodImg.color.g, currentMoodImg.color.b, 1f);
							ActivateWithChildren(currentMoodImg.transform);
						}
						else if (skipAnimation)
						{
							currentMoodImg.gameObject.SetActive(false);
							currentMoodImg = moodImage;
							ActivateWithChildren(currentMoodImg.transform);
							currentMoodImg.color = new Color(currentMoodImg.color.r, currentMoodImg.color.g, currentMoodImg.color.b, 1f);
						}
						else
						{
							prevMoodImg = currentMoodImg;
							prevMoodImg.color = new Color(prevMoodImg.color.r, prevMoodImg.color.g, prevMoodImg.color.b, 1f);
							// The local copy lets the callback hide the image that was fading even
							// after prevMoodImg is reassigned by a later call; the bool check
							// skips it if that image was destroyed.
							Image fadeOutImage = prevMoodImg;
							prevFade = Sequence.Get(FadeTo.Get(0f, 0.3f), Call.Get(delegate
							{
								if ((bool)fadeOutImage)
								{
									fadeOutImage.gameObject.SetActive(false);
								}
							}));
							prevFadeToken = prevFade.token;
							prevFade.Start(prevMoodImg.gameObject);
							currentMoodImg = moodImage;
							ActivateWithChildren(currentMoodImg.transform);
							// The new image starts at alpha 0 and reaches 1 over the same 0.3
							// seconds in which the old one goes from 1 to 0.
							currentMoodImg.color = new Color(currentMoodImg.color.r, currentMoodImg.color.g, currentMoodImg.color.b, 0f);
							currentFade = Sequence.Get(FadeTo.Get(1f, 0.3f));
							currentFadeToken = currentFade.token;
							currentFade.Start(currentMoodImg.gameObject);
						}
					}
				}
				currentMood = mood;
				currentAngleMood = angleMood;
			}
			else
			{
				Debug.LogError("NullReferenceException: UIBitmapCharacter is NULL");
			}
		}

		/// <summary>
		/// Returns null when the mood's name is empty or no child of currentHead matches, and also
		/// when the child has no Image. It needs the key to exist and currentHead to be set, which
		/// SetMood checks first.
		/// </summary>
		protected Image GetMoodImage(Mood mood)
		{
			if (string.IsNullOrEmpty(moodAnimations[mood]))
			{
				Debug.LogError("No object name has been assigned for mood " + mood.ToString() + " for character " + base.name);
				return null;
			}
			Transform transform = currentHead.Find(moodAnimations[mood]);
			if (transform == null)
			{
				Debug.LogError("No image found for mood " + mood.ToString() + " for face " + currentHead.name + " for character " + base.name);
				return null;
			}
			Image component = transform.GetComponent<Image>();
			if (component == null)
			{
				Debug.LogError("Mood object has no Image component for mood " + mood.ToString() + " for face " + currentHead.name + " for character " + base.name);
				return component;
			}
			return component;
		}

		/// <summary>
		/// Reselects each part only when its requested name differs from the active transform's
		/// name; hair is the exception and is also rechecked when the names match. Empty or
		/// unmatched names end on the fallbacks. Changing the head resets the mood.
		/// </summary>
		public void SetSkin(string head, string hair, string cloth)
		{
			bool flag = false;
			if (currentCloth == null || currentCloth.name != cloth)
			{
				if (currentCloth != null)
				{
					currentCloth.gameObject.SetActive(false);
				}
				if (currentCloth2 != null)
				{
					currentCloth2.gameObject.SetActive(false);
				}
				currentCloth = SetSkinGroup(cloth, clothes, activateChildren: true, logMissing: true);
				// clothes2 is optional, so a missing match there is not logged.
				currentCloth2 = SetSkinGroup(cloth, clothes2, activateChildren: true, logMissing: false);
			}
			if (currentHair == null || currentHair.name != hair)
			{
				if (currentHair != null)
				{
					currentHair.gameObject.SetActive(false);
				}
				if (currentHair != null)
				{
					currentHair.gameObject.SetActive(false);
				}
				// The name is compared before the suffix is applied, so with currentAngled set, a
				// request for "h1" against an active "h1_angle" still reselects, and "h1" becomes
				// "h1_angle".
				if (currentAngled && !string.IsNullOrEmpty(hair) && !hair.Contains("_angle"))
				{
					hair += "_angle";
				}
				else if (!currentAngled && !string.IsNullOrEmpty(hair) && hair.Contains("_angle"))
				{
					hair = hair.Replace("_angle", string.Empty);
				}
				currentHair = SetSkinGroup(hair, this.hair, activateChildren: true, logMissing: true);
			}
			else if (!string.IsNullOrEmpty(hair))
			{
				if (currentAngled && !hair.Contains("_angle"))
				{
					hair += "_angle";
				}
				else if (!currentAngled && hair.Contains("_angle"))
				{
					hair = hair.Replace("_angle", string.Empty);
				}
				currentHair = SetSkinGroup(hair, this.hair, activateChildren: true, logMissing: true);
			}
			if (currentHead == null || currentHead.name != head)
			{
				if (currentHead != null)
				{
					currentHead.gameObject.SetActive(false);
				}
				if (faceChangesBody && currentBody != null)
				{
					currentBody.gameObject.SetActive(false);
				}
				// Only the head object itself is activated, not its children, so its mood images
				// stay hidden until SetMood shows one.
				currentHead = SetSkinGroup(head, faces);
				if (faceChangesBody)
				{
					currentBody = SetSkinGroup(head, bodies, activateChildren: true, logMissing: true);
				}
				if (headInBody)
				{
					// The returned transform is not kept; this call only activates the matching
					// child of body and hides the rest.
					SetSkinGroup(head, body);
				}
				flag = true;
			}
			// Fallbacks apply when a name was empty or matched no child.
			if (currentCloth == null)
			{
				ActivateWithChildren(fallbackCloth);
				currentCloth = fallbackCloth;
			}
			if (currentHair == null)
			{
				Transform transform = ((!currentAngled) ? fallbackHair : fallbackHairAngle);
				ActivateWithChildren(transform);
				currentHair = transform;
			}
			if (currentHead == null)
			{
				// As with faces, only the fallback face itself is activated, so SetMood can choose
				// its visible mood image.
				fallbackFace.gameObject.SetActive(true);
				currentHead = fallbackFace;
				flag = true;
				if (headInBody)
				{
					fallbackBodyFace.gameObject.SetActive(true);
				}
			}
			if (faceChangesBody && currentBody == null)
			{
				fallbackBody.gameObject.SetActive(true);
				currentBody = fallbackBody;
			}
			// Clearing currentMood stops SetMood from skipping NORMAL as a repeat, and
			// skipAnimation swaps straight from the old head's image to the new head's NORMAL
			// image.
			if (flag)
			{
				currentMood = Mood.UNDEFINED;
				currentAngleMood = false;
				SetMood(Mood.NORMAL, angleMood: false, skipAnimation: true);
			}
		}

		/// <summary>
		/// Checks every direct child of container, activating each one named elementName and
		/// deactivating the rest. If several children share the name, all of them are activated and
		/// the last one is returned. An empty name or a null container returns null and leaves the
		/// children untouched.
		/// </summary>
		protected Transform SetSkinGroup(string elementName, Transform container, bool activateChildren = false, bool logMissing = true)
		{
			if (string.IsNullOrEmpty(elementName))
			{
				return null;
			}
			if (container == null)
			{
				return null;
			}
			Transform transform = null;
			foreach (Transform transform2 in container)
			{
				if (transform2.name == elementName)
				{
					if (activateChildren)
					{
						ActivateWithChildren(transform2);
					}
					else
					{
						transform2.gameObject.SetActive(true);
					}
					transform = transform2;
				}
				else
				{
					transform2.gameObject.SetActive(false);
				}
			}
			if (transform == null && logMissing)
			{
				Debug.LogError("Skin element " + elementName + " for " + container.name + " not found in character" + base.name);
			}
			return transform;
		}

		/// <summary>
		/// Activates t and every descendant recursively, undoing what Init hid.
		/// </summary>
		protected void ActivateWithChildren(Transform t)
		{
			t.gameObject.SetActive(true);
			foreach (Transform t2 in t)
			{
				ActivateWithChildren(t2);
			}
		}

		/// <summary>
		/// Treats each mood and its EXTRA_ variant as one mood for five pairs, in either order, so
		/// SAD against EXTRA_SAD gives true; every other mood matches only itself.
		/// </summary>
		public bool IsSameMood(Mood mood1, Mood mood2)
		{
			if (mood1 == Mood.ANGRY || mood1 == Mood.EXTRA_ANGRY)
			{
				return mood2 == Mood.ANGRY || mood2 == Mood.EXTRA_ANGRY;
			}
			if (mood1 == Mood.ANNOYED || mood1 == Mood.EXTRA_ANNOYED)
			{
				return mood2 == Mood.ANNOYED || mood2 == Mood.EXTRA_ANNOYED;
			}
			if (mood1 == Mood.CONCERED || mood1 == Mood.EXTRA_CONCERED)
			{
				return mood2 == Mood.CONCERED || mood2 == Mood.EXTRA_CONCERED;
			}
			if (mood1 == Mood.DISTRAUGHT || mood1 == Mood.EXTRA_DISTRAUGHT)
			{
				return mood2 == Mood.DISTRAUGHT || mood2 == Mood.EXTRA_DISTRAUGHT;
			}
			if (mood1 == Mood.SAD || mood1 == Mood.EXTRA_SAD)
			{
				return mood2 == Mood.SAD || mood2 == Mood.EXTRA_SAD;
			}
			return mood1 == mood2;
		}
	}
}
