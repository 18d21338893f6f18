/*
 * Exposes the map chunks under a GridLayoutGroup as a list, creates new chunks from the
 * emptyMapChunk template and reports the grid's total height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.LevelSelection {
	[RequireComponent(typeof(GridLayoutGroup))]
	public class MapChunksGrid : MonoBehaviour {

		#region Inspector
		public LevelButtonsController levelButtonsController;
		public MapChunk emptyMapChunk;
		#endregion

		#region Layout grid
		private GridLayoutGroup _gridLayoutGroup;
		public GridLayoutGroup gridLayoutGroup {
			get {
				if (_gridLayoutGroup == null) {
					_gridLayoutGroup = GetComponent<GridLayoutGroup>();
				}
				return _gridLayoutGroup;
			}
		}
		#endregion

		private List<MapChunk> mapChunks;
		/// <summary>
		/// The list is rebuilt when it is empty, or when the number of direct children differs from
		/// the number of chunks found. The search includes inactive and nested chunks.
		/// </summary>
		public List<MapChunk> MapChunks {
			get {
				if (mapChunks.IsNullOrEmpty()) {
					mapChunks = new List<MapChunk>(gridLayoutGroup.GetComponentsInChildren<MapChunk>(true));
				}
				if (gridLayoutGroup.transform.childCount != mapChunks.Count) {
					mapChunks = new List<MapChunk>(gridLayoutGroup.GetComponentsInChildren<MapChunk>(true));
				}
				return mapChunks;
			}
		}

		#region Factory
		private Factory _mapChunkFactory;
		public Factory MapChunkFactory {
			get {
				if (_mapChunkFactory == null) {
					_mapChunkFactory = new Factory(this);
				}
				return _mapChunkFactory;
			}
		}

		public class Factory {
			private MapChunksGrid _mapChunksGrid;
			public Factory (MapChunksGrid mapChunksGrid) {
				_mapChunksGrid = mapChunksGrid;
			}
			/// <summary>
			/// The copy is created with no parent, so the caller must place it in the grid.
			/// </summary>
			public MapChunk CreateMapChunk () {
				return Instantiate(_mapChunksGrid.emptyMapChunk);
			}
		}
		#endregion

		/// <summary>
		/// Cell height times child count, e.g. 512 × 6 = 3072; spacing and padding are not
		/// included.
		/// </summary>
		public float MaxHeight {
			get { return gridLayoutGroup.cellSize.y * gridLayoutGroup.transform.childCount; }
		}
	}
}
