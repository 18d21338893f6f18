/*
 * Keeps only the level buttons near the view instantiated, as one step of a dependency loader. A
 * spawn focus holds the index of the holder closest to transformStatic. Init sets it to the
 * starting level. Each PerformUpdate walks from that index to the holder now nearest, instantiates
 * holders within levelsRange of it, destroys the ones that left the window and moves the focus
 * there. Init must run first; otherwise the focus index stays -1 and updates only log a warning.
 */
using System.Collections.Generic;
using GarraVel.AssetBundles;
using GarraVel.Debugging;
using UnityEngine;

namespace GarraVel.LevelSelection {
	public class LevelButtonsDynamicLoader : DynamicDependenciesLoader, ILevelButtonsSpawnController {
		[SerializeField] protected LevelButtonsController levelButtonsController;
		[SerializeField] protected Transform transformStatic;
		protected LevelButtonSpawnFocus spawnFocus;
		[SerializeField] protected int levelsRange = 12;
		public virtual ILevelButtonSpawnFocus SpawnFocus {
			get {
				if (spawnFocus == null) {
					spawnFocus = new LevelButtonSpawnFocus();
				}
				return spawnFocus;
			}
		}

		/// <summary>
		/// The same focus object moves from the first holder to the second.
		/// </summary>
		public virtual void MoveSpawnFocus (ILevelButtonHolder lbh1, ILevelButtonHolder lbh2) {
			lbh1.UnsetSpawnFocus();
			lbh2.SetSpawnFocus(spawnFocus);
		}

		public virtual void MoveSpawnFocus (int index1, int index2) {
			ILevelButtonHolder lbh1 = levelButtonsController.GetHolder(index1);
			ILevelButtonHolder lbh2 = levelButtonsController.GetHolder(index2);
			MoveSpawnFocus(lbh1, lbh2);
		}

		/// <summary>
		/// Throws instead of returning quietly when no holder exists at index.
		/// </summary>
		public virtual void InitSpawnFocus (int index) {
			ILevelButtonHolder holder = LevelButtonsController.GetHolder(index);
			if (holder == null) {
				throw new System.NullReferenceException(this.GetDebugName() + "InitSpawnFocus, level button holder is null!");
			}
			holder.SetSpawnFocus(SpawnFocus);
		}

		public virtual void SetRange (int levelsRange)			{ this.levelsRange = levelsRange; }

		public virtual ILevelButtonsController LevelButtonsController {
			get 			     { return levelButtonsController; }
			// Any ILevelButtonsController that isn't a LevelButtonsController is stored as null.
			set { levelButtonsController = value as LevelButtonsController; }
		}
		
		public override IAssetBundleDependencies Dependencies                	  { get { return null; } }
		public override void Init (IAssetBundleManager abm, int levelIndex) {
			base.Init(abm, levelIndex);
			InitSpawnFocus(levelIndex);
		} 
		
		/// <summary>
		/// Reports loaded as soon as the base updating has started.
		/// </summary>
		public override bool AreLoaded            { get {
			if (!hasStartedUpdating)    return false;
			return true;
		} }
		public override bool PossibleAreLoaded    { get {
			if (!hasStartedUpdating)    return false;
			return true;
		} }
		public override bool IsInitialized        { get { return true; } }

		/// <summary>
		/// Buttons are updated only when the base step succeeds, and a false result from it is
		/// passed through.
		/// </summary>
		public override bool PerformUpdate() {
			if (!base.PerformUpdate())	return false;
			UpdateLevelButtons();
			return true;  
		}

		protected virtual void UpdateLevelButtons () {
			int focusIndex = SpawnFocus.Index;
			if (focusIndex < 0) {
				Debug.LogWarning(this.GetDebugName() + "It seems SpawnFocus hasn't been initialized with proper level index!");
				return;
			}
			// The search starts from the current focus, so small scrolls take only a few steps.
			int newIndex = FindNearestLevelButtonHolderToPosition(focusIndex, transformStatic.position);
			UpdateLevelButtonsSpawnInRange(levelsRange, focusIndex, newIndex);
			if (focusIndex != newIndex) {
				MoveSpawnFocus(focusIndex, newIndex);
			}
		}

        /// <summary>
        /// Example with range 12, count 100, prev 20, cur 23: diff 3, window 11..35. Holders 8..10,
        /// the part of the old window 8..32 that fell off, are destroyed, then 11..35 are
        /// instantiated. Going from 23 back to 20 gives window 8..32 and destroys 33..35 instead.
        /// Only the first diff holders past the new window are destroyed.
        /// </summary>
        public virtual void UpdateLevelButtonsSpawnInRange (int levelsRange, int indexPrev, int indexCur) {
			int diff = indexCur - indexPrev;
			int start = Mathf.Clamp(indexCur - levelsRange, 0, indexCur);
			int end = Mathf.Clamp(indexCur + levelsRange, indexCur, levelButtonsController.levelButtonHolders.Count - 1);
			// Destroy
			if (diff > 0) {
				int killStart = Mathf.Clamp(start - diff, 0, start);
				for (int i = killStart; i < start; i++) {
					levelButtonsController.GetHolder(i).Destroy();
				}
			}
			// Instantiate
			for (int i = start; i <= end; i++) {
				levelButtonsController.GetHolder(i).Instantiate();
			}
			// Destroy
			if (diff < 0) {
				int killEnd = Mathf.Clamp(end - diff, end, levelButtonsController.levelButtonHolders.Count - 1);
				for (int i = end + 1; i <= killEnd; i++) {
					levelButtonsController.GetHolder(i).Destroy();
				}
			}
		}

		/// <summary>
		/// Only instantiated holders are destroyed; the spawn focus keeps its index.
		/// </summary>
		public virtual void DestroyAllLevelButtons () {
			for (int i = 0; i < levelButtonsController.levelButtonHolders.Count; i++) {
				ILevelButtonHolder holder = levelButtonsController.GetHolder(i);
				if (holder.IsInstantiated) {
					holder.Destroy();
				}
			}
		}

		/// <summary>
		/// Walks one index at a time in the direction that shrinks the vertical gap. When the sign
		/// of the gap flips, pos lies between two holders and the closer one wins. Example with
		/// world y 0, 100, 200, pos 130 and start 0: the gap is -130, so the walk steps up; index 1
		/// gives -30, index 2 gives +70, and since 30 &lt; 70 it returns 1.
		/// </summary>
		public virtual int FindNearestLevelButtonHolderToPosition (int curIndex, Vector2 pos) {
			List<LevelButtonHolder> lbhs = levelButtonsController.levelButtonHolders;
			curIndex = Mathf.Clamp(curIndex, 0, lbhs.Count - 1);
			float diff = FindDiff(curIndex, pos);
			int trend = diff > 0 ? -1 : 1; // If distance is positive, going down; otherwise going up
			int avoidInfinity = 0;
			float p_diff = 0;
			while (true) { // Trend can be -1 or +1, going up or going down. Check out is the same distance hold after travel
				diff = FindDiff(curIndex + trend, pos);
				// At either end of the list the neighbour index clamps to the same holder, so its
				// gap repeats p_diff and the end index is returned. An exact hit (gap 0) also ends
				// the search.
				if (p_diff == diff || diff == 0) { // If we check index and distance hasn't changed, we're good!
					curIndex = Mathf.Clamp(curIndex + trend, 0, lbhs.Count - 1);
					return curIndex;
				}
				p_diff = diff;
				int newTrend = diff > 0 ? -1 : 1; // If distance is positive, going down; otherwise going up
				if (newTrend != trend) { 			// That means no we found nearest. All that's left to check if another is closer then the one we were...
					float absNew = Mathf.Abs(diff);
					float absOld = Mathf.Abs(FindDiff(curIndex, pos));
					if (absNew < absOld) {
						curIndex = Mathf.Clamp(curIndex + trend, 0, lbhs.Count - 1);
					}
					return curIndex;
				}
				curIndex = Mathf.Clamp(curIndex + trend, 0, lbhs.Count - 1);
				avoidInfinity++;
				// The step count only grows; after 1500 steps the method throws instead of looping
				// on.
				if (avoidInfinity > 1500 || avoidInfinity < -1500)  {
					throw new System.OverflowException(this.GetDebugName() + "FindNearestLevelButtonHolder loop failed to finish!");
				}
			}
		}

		/// <summary>
		/// Only world y is compared. The holder's local Position is converted through the
		/// controller's transform first.
		/// </summary>
		protected virtual float FindDiff (int curIndex, Vector2 pos) { // If result is positive, current position is higher then the pos, if negative, lower.
			List<LevelButtonHolder> lbhs = levelButtonsController.levelButtonHolders;
			curIndex = Mathf.Clamp(curIndex, 0, lbhs.Count - 1);
			Vector2 posLocal = lbhs[curIndex].Position;
			Vector3 posGlobal = levelButtonsController.transform.TransformPoint(posLocal);
			float diff = posGlobal.y - pos.y;
			return diff;
		}
	}

	/// <summary>
	/// An index of -1 means unassigned. Init keeps only the index and drops the position.
	/// </summary>
	public class LevelButtonSpawnFocus : ILevelButtonSpawnFocus {
		private int index = -1;
		public LevelButtonSpawnFocus () { }
		public LevelButtonSpawnFocus (Vector3 position, int index) {
			Init(position, index);
		}
		public void Init (Vector3 position, int index) {
			this.index = index;
		}
		
		public bool IsAssigned		{ get { return index >= 0; } }
		public void SetIndex (int index) 	{ this.index = index; }
 		public int  Index			    { get { return index; } }
		public void Reset () {
			index = -1;
		}
	}
}
