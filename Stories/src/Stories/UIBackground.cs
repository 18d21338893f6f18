using System;

namespace Stories
{
	using UnityEngine;
	using GarraVel;

	using debug = UnityEngine.Debug;

	/**
	 * A background plate
	 */

	public class UIBackground : MonoBehaviour
	{
		protected RectTransform rectTransform { get { return this.transform as RectTransform;} }

		//events
		public System.Action onChangePartAnimationComplete;
		public float bgPart { get; protected set; }

        public float[] positions;
		public GameObject foreground;
		public string id;
        public bool mainBg;

        //current active background effect
		public BackgroundEffect currentEffect;
		public float currentEffectValue;

		public BackgroundTransitionType entryTransition;
		
		/// <summary>
		/// Part is a fractional index into positions, for example 1.5 with positions {0, -800,
		/// -1600} gives X = -1200. The requested part is stored in bgPart even when it is out of
		/// range.
		/// </summary>
		public void SetBackgroundPart(float part, bool animate, float animationTime)
		{
			float toX = 0f;
			bgPart = part;
			// A part above the last index falls back to 0 for positioning only. Negative parts are
			// not caught and would index outside the array.
			if (part > positions.Length - 1)
			{
				Debug.LogError("Bg does not have that many parts " + part + " exceeds " + positions.Length);
				part = 0;
			}

			// Floor and Ceil pick the two neighbouring stops, and the fractional remainder blends
			// between them.
			toX = Mathf.Lerp(positions[Mathf.FloorToInt(part)], positions[Mathf.CeilToInt(part)], part - Mathf.Floor(part));

			RectTransform t = this.transform as RectTransform;
			RectTransform f = foreground == null ? null : foreground.transform as RectTransform;
		    
			// Only the background tween calls NotifyBgPartChange, so the completion callback is
			// raised once even when there is a foreground.
			if (animate)
			{
				//move along the X axis
				var manager = Sequence.Get(
                    MoveAnchoredPositionTo.Get(
                        new Vector3(toX, 0) , 
                        animationTime
                    ),
					Call.Get(NotifyBgPartChange)
				);
					
				manager.Start(this.gameObject);	

				//only animate the foreground if there is one
				if (foreground!=null)
				{
					// The foreground keeps its own Y and only follows the background along X.
					var fm = Sequence.Get(
						MoveAnchoredPositionTo.Get(
							new Vector3(toX, f.anchoredPosition.y),
							animationTime
						), 
						Call.Get(() => { })
					);

					fm.Start(foreground);
				}

			} else
			{
				// Without animation no completion callback is raised, so callers dispatch their
				// own end event.
				t.anchoredPosition = new Vector2(toX, 0);
				
                if (foreground != null)
				{
					(foreground.transform as RectTransform).anchoredPosition = new Vector2(toX, f.anchoredPosition.y);
				}
			}
		}
		
		public void Show()
		{
			//this is not needed for now
		}

		public void Hide()
		{
			//this is not needed for now
		}

		protected void NotifyBgPartChange()
		{
			if(onChangePartAnimationComplete!=null)
			{
				onChangePartAnimationComplete();
			}
		}

    }
}
