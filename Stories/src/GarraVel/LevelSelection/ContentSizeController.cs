/*
 * Sizes this rect from a followed rect. Width copies the followed width plus a margin. Height runs
 * up to the first locked ScrollMapLock, so the content can't reach past a locked area. Awake
 * caches the lockers once, and then Update recomputes the size every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.LevelSelection {
	public class ContentSizeController : GarraVel.UI.ContentSizeController {

		[SerializeField] protected Transform lockersParent;
		protected List<ScrollMapLock> lockers = new List<ScrollMapLock>();
		/// <summary>
		/// Sizing runs once here, before Start, so the rect already has a size before the first
		/// frame.
		/// </summary>
		protected virtual void Awake () {
			CacheLockers();
			Update();
		}
		protected virtual void Start () {
			Update();
		}
		protected override void Update () {
			if (followTransform == null) return;
			if (controlWidth) 	ownTransform.sizeDelta = new Vector2(followTransform.sizeDelta.x + addToWidth, ownTransform.sizeDelta.y);
			if (controlHeight) {
				float maxHeight = 0;
				// Lockers are read in child order. The locked one is included and the loop stops
				// after it. Example: lockers at y 100, 400 (locked) and 900 give maxHeight 400.
				// With no lockers, the height is just addToHeight.
				for (int i = 0, count = lockers.Count; i < count; i++) {
					ScrollMapLock l = lockers[i];
					maxHeight = Mathf.Max(maxHeight, l.transform.localPosition.y);
					if (l.IsLocked)	break;
				}
				ownTransform.sizeDelta = new Vector2(ownTransform.sizeDelta.x, maxHeight + addToHeight);
			}
		}

		protected void CacheLockers () {
			if (lockersParent) {
				// Only direct children of lockersParent are checked; children without a
				// ScrollMapLock are skipped.
				foreach (Transform child in lockersParent) {
					ScrollMapLock l = child.GetComponent<ScrollMapLock>();
					if (l) {
						lockers.Add(l);
					}
				}
			}
		}
	}
}
