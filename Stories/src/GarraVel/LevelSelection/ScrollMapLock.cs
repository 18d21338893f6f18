/*
 * Marks a point on the scroll map that stays locked until its assigned asset-bundle downloader
 * completes. It passes on that downloader's start, finish, progress, error and resume events with
 * itself as sender. With no downloader assigned it subscribes to nothing and is never locked.
 * OnDestroy drops all subscribers of its own events.
 */
using System;
using GarraVel.AssetBundles;
using UnityEngine;

namespace GarraVel.LevelSelection {
	public class ScrollMapLock : MonoBehaviour {

		public event Action<ScrollMapLock> onDownloadStart;
		public event Action<ScrollMapLock> onDownloadFinish;
		public event Action<ScrollMapLock, float> onProgressChange;
		public event Action<ScrollMapLock, string, long> onError;
		public event Action<ScrollMapLock> onResumeAfterError;
		

		[SerializeField] protected AssetBundlesDownloaderBehaviour associatedDownloader;
		/// <summary>
		/// Locked only while a downloader is assigned and hasn't completed.
		/// </summary>
		public bool IsLocked   { get { return associatedDownloader && !associatedDownloader.Completed; } }

		protected void Awake () {
			if (associatedDownloader) {
				associatedDownloader.onDownloadStart     += OnDownloadStart;
				associatedDownloader.onDownloadFinish    += OnDownloadFinish;
				associatedDownloader.onProgressChange    += OnProgresschange;
				associatedDownloader.onError		     += OnError;
				associatedDownloader.onResumeAfterError  += OnResumeAfterError;
			}
		}
		private void OnDownloadStart ()					    { onDownloadStart.SafeCall(this); }
		private void OnDownloadFinish ()					    { onDownloadFinish.SafeCall(this); }
		private void OnProgresschange (float progress) 		{ onProgressChange.SafeCall(this, progress); }
		private void OnError (string error, long code) 		{ onError.SafeCall(this, error, code);}
		private void OnResumeAfterError () { onResumeAfterError.SafeCall(this); }
		
		/// <summary>
		/// Only this object's own events are cleared; the handlers it added to the downloader in
		/// Awake stay attached.
		/// </summary>
		protected void OnDestroy () {
			onDownloadStart = null;
			onDownloadFinish = null;
			onProgressChange = null;
			onError = null;
			onResumeAfterError = null;
		}
	}
}
