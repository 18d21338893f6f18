/*
 * Drives a vertically scrolling level map. It sizes the grid, scrolls the content so a chosen
 * level's button comes into view, keeps the scroll position in range, and places or moves the
 * player icon along the map's Bezier path. Init gives the icon the first BezierPathManager found
 * among the children, which InitUserIcon and MoveUserIcon then rely on. A ScreenManager, once
 * supplied, feeds orientation changes into FixMapPosition. Positions are written straight to
 * scrollRect.content.anchoredPosition and clamped by ClampToWorldMapSize.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel.AssetBundles;
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.LevelSelection
{
	[ExecuteInEditMode]
	public class ScrollMap : MonoBehaviour, IOrientationChangeHandler, IScrollMap
	{
		[SerializeField] bool isVertical = true;

		public int chunkSize;

		[SerializeField] public ScrollRect scrollRect;

		[SerializeField] MapChunksGrid mapChunksGrid;

		[SerializeField] LevelButtonsController levelButtonsController;

		[SerializeField] MapPlayerIcon playerIcon;

		[SerializeField] SceneryLoadManager sceneryLoadManager;

		public event System.Action TriggeredTravelFast;

		protected bool isInitialized;

		/// <summary>
		/// Share of this map's height added to the snap target; a 1200-high map adds 396 units.
		/// </summary>
		const float _SnapToFactor = 0.33f;

		Coroutine fixPositionFrameLater;
		protected ScreenManager _screenManager;

		public virtual void Init(int levelIndex, IAssetBundleManager abm)
		{
			isInitialized = true;
			if (DynamicDependenciesLoader != null)
			{
				DynamicDependenciesLoader.Init(abm, levelIndex);
			}
			((IMovable)UserIndicator).InitWithPathManager(PathManager);
		}

		public virtual bool IsInitialized
		{
			get
			{
				return isInitialized;
			}
		}

		public virtual bool IsVertical
		{
			get { return isVertical; }
			set { isVertical = value; }
		}

		public virtual IDynamicDependenciesLoader DynamicDependenciesLoader
		{
			get { return sceneryLoadManager; }
		}

		public virtual void UpdateChunkSize()
		{
			// Sets the scroll rect's width and each square grid cell to chunkSize; a height delta
			// of 0 makes the height equal to the anchors' span.
			var rt = scrollRect.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(chunkSize, 0f);
			mapChunksGrid.gridLayoutGroup.cellSize = new Vector2(chunkSize, chunkSize);
		}

		public virtual void Toggle(bool enabled)
		{
			gameObject.SetActive(enabled);
		}

		protected virtual IEnumerator FixPositionFrameLaterCoRo()
		{
			yield return null;
			FixPositionFrameLater();
			fixPositionFrameLater = null;
		}

		/// <summary>
		/// Shifts the content by half the gap between this rect's height and width²/height, then
		/// clamps. For a 1080×1920 rect: 1080²/1920 = 607.5, so y grows by (1920 − 607.5)/2 =
		/// 656.25.
		/// </summary>
		protected virtual void FixPositionFrameLater()
		{
			var rectTransform = GetComponent<RectTransform>();
			var rtSize = rectTransform.sizeDelta;
			var clampedWidth = (rtSize.x  * rtSize.x ) / rtSize.y; 
			var aspectRatioHeight = rtSize.y;
			var diff = (aspectRatioHeight - clampedWidth) * 0.5f;
			var pos = scrollRect.content.anchoredPosition;
			pos.y += diff;
			pos = ClampToWorldMapSize(pos);
			scrollRect.content.anchoredPosition = pos;

			if (scrollRect.verticalNormalizedPosition < 0f ||
				scrollRect.verticalNormalizedPosition > 1f)
			{
				var newPos = Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0f, 1f);
				scrollRect.verticalNormalizedPosition = newPos;
			}
		}

		public virtual void TravelFast(int levelIndex)
		{
			if (TriggeredTravelFast != null)
			{
				TriggeredTravelFast();
			}
			SetViewAtLevel(levelIndex);
			return;
		}
		
		public virtual void SetViewAtLevel(int levelIndex)
		{
			// Out-of-range indices go to the first or last level button, so a negative index lands
			// on level 0.
			levelIndex = Mathf.Clamp(levelIndex, 0, LevelButtonsController.Count - 1);
			var pos = SnapTo(levelIndex, _SnapToFactor);
			// SnapTo already applies y now; the coroutine re-applies the clamped target on later
			// frames until the content reports exactly that position.
			StartCoroutine(TrySnapUntilSucess(pos));
		}
		
		/// <summary>
		/// With ExecuteInEditMode this also runs in the editor, keeping the normalized position
		/// within 0–1 every frame.
		/// </summary>
		protected virtual void Update()
		{
			FixMapPositionWhenOutOfRange();
		}

		protected virtual IEnumerator TrySnapUntilSucess(Vector2 pos)
		{
			yield return null;
			while (scrollRect.content.anchoredPosition != pos)
			{
				pos =	ClampToWorldMapSize (pos);
				scrollRect.content.anchoredPosition = pos;
				Debug.Log(DebugName + "TrySnapUntilSucess: " + pos);
				yield return null;
			}
		}

		/// <summary>
		/// Brings the level holder's position and the content's position into the scroll rect's
		/// local space. Their difference, plus the snapToFactor share of this map's height, gives
		/// the content offset. Only y is written, x keeps its current value, and the value read
		/// back is returned.
		/// </summary>
		protected virtual Vector2 SnapTo(int levelIndex, float snapToFactor)
		{
			
			var holder = LevelButtonsController.GetHolder(levelIndex);
			
			var holderPosWorld = (Vector2) levelButtonsController.transform.TransformPoint(holder.Position);
			var scrollRectPivotPosLocal = (Vector2) scrollRect.transform.InverseTransformPoint(scrollRect.content.transform.position);
			var holderPosLocal = (Vector2) scrollRect.transform.InverseTransformPoint(holderPosWorld);

			var pos = scrollRectPivotPosLocal - holderPosLocal +
					  new Vector2(0f, (transform as RectTransform).sizeDelta.y * snapToFactor);
			pos = ClampToWorldMapSize (pos);
			scrollRect.content.anchoredPosition = new Vector2( scrollRect.content.anchoredPosition.x, pos.y);
			return scrollRect.content.anchoredPosition;
		}
		
		/// <summary>
		/// y stays between this rect's height minus the content height and 0; a 1000-high view over
		/// 3000-high content allows −2000 to 0, and x is untouched.
		/// </summary>
		protected virtual Vector2 ClampToWorldMapSize(Vector2 pos)
		{

			var rt=  (RectTransform)transform;
			var maxY = rt.sizeDelta.y -  scrollRect.content.sizeDelta.y;
			var minY = 0f;
			pos = new Vector2( pos.x , Mathf.Clamp(pos.y, maxY , minY));
			return pos;
		}

		public virtual List<MapChunk> GetAllMapChunks()
		{
			return mapChunksGrid.MapChunks;
		}

		public virtual void Snap(int index)
		{
			SetViewAtLevel(index);
		}

		/// <summary>
		/// Activates the map for the placement and restores the earlier activeSelf afterwards; if a
		/// parent is inactive, activating this object is not enough, so it throws before placing.
		/// </summary>
		public virtual void InitUserIcon(int levelIndex)
		{
			var activeState = gameObject.activeSelf;

			gameObject.SetActive(true);
			if (!gameObject.activeInHierarchy)
			{
				throw new System.Exception(DebugName + "ScrollMap must be active during initalization of user icon.");
            }

			playerIcon.Set(levelIndex);
			if (!activeState)
			{
				gameObject.SetActive(false);
			}
		}

		public virtual void MoveUserIcon(int levelIndex, System.Action onComplete)
		{
			playerIcon.Move(levelIndex, new DG.Tweening.TweenCallback(onComplete));
		}

		public virtual ILevelButtonsController LevelButtonsController
		{
			get
			{
				return levelButtonsController;
			}
		}

		public virtual IUserIcon UserIndicator
		{
			get
			{
				return playerIcon;
			}
		}

		public MapChunksGrid MapChunksGrid
		{
			get
			{
				return mapChunksGrid;
			}
		}

		public virtual bool IsScrollingEnabled
		{
			get
			{
				return scrollRect.vertical;
			}
			set
			{
				scrollRect.vertical = value;
			}
		}

		public virtual SWS.BezierPathManager PathManager
		{
			get
			{
				// Searched on each access, inactive children included; throws when none exists.
				var pathManager = GetComponentInChildren<SWS.BezierPathManager>(true);
				if (pathManager == null)
				{
					throw new System.NullReferenceException("Can't find PathManager");
				}
				return pathManager;
			}
		}

		public virtual ScreenManager ScreenManager
		{
			get
			{
				return _screenManager;
			}
		}

		public virtual void UpdateOrientation()
		{
			if (_screenManager == null)
			{
				return;
			}

			FixMapPositionWhenOutOfRange();
		}

		public virtual void OnOrientationChange(ScreenManager.Orientation orientation)
		{
			FixMapPosition();
		}

		/// <summary>
		/// Only acts while active in the hierarchy. A call while a delayed fix is pending cancels
		/// it and returns; otherwise the fix is scheduled for the next frame and the normalized
		/// position is clamped now.
		/// </summary>
		public virtual void FixMapPosition()
		{
            if (gameObject.activeInHierarchy)
            {
                if (fixPositionFrameLater != null)
                {
                    StopCoroutine(fixPositionFrameLater);
                    fixPositionFrameLater = null;
                    return;
                }

                fixPositionFrameLater = StartCoroutine(FixPositionFrameLaterCoRo());
                FixMapPositionWhenOutOfRange();
            }
		}

		void FixMapPositionWhenOutOfRange()
		{
			var pos = scrollRect.verticalNormalizedPosition;
			if (pos < 0f || pos > 1f)
			{
				var fixedPos = Mathf.Clamp(pos, 0f, 1f);
				scrollRect.verticalNormalizedPosition = fixedPos;
			}
		}

		/// <summary>
		/// Subscribes before the first UpdateOrientation; OnDestroy unsubscribes only when a screen
		/// manager was set.
		/// </summary>
		public virtual void InitWithScreenManager(ScreenManager screenManager)
		{
			_screenManager = screenManager;
			AddListener();
			UpdateOrientation();
		}

		public virtual void AddListener()
		{
			_screenManager.OrientationChanged += OnOrientationChange;
		}

		public virtual void RemoveListener()
		{
			_screenManager.OrientationChanged -= OnOrientationChange;
		}

		public virtual void SwitchToLandscape()
		{
		}

		public virtual void SwitchToPortrait()
		{
		}

		protected virtual void OnDestroy()
		{
			if (_screenManager == null)
				return;
			
			RemoveListener();
		}

		public virtual string DebugName
		{
			get { return "[" + GetType().Name + "]: "; }
		}
	}
}
