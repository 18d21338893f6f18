// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest, download handlers; and
// UnityEngine.WWW). Requests are real: file:// URLs and plain paths read the file, http:// and
// https:// go through .NET's HttpClient on a background task. This device's network reaches only this
// machine: a host named in the host map shipped with the run data (Data/NetworkHosts.json under
// Application.dataPath: {"<host name>": "<address>:<port>", ...}) is sent to that address as plain http,
// loopback URLs go as they are, and any other host fails at once, as on a device offline, sending
// nothing. The result is applied on a later frame. A GetAssetBundle request with a valid hash (or a
// version) keeps the bundle in Caching and later serves it from there; a downloaded bundle is named as
// it was built: its path below the folder of the manifest bundle downloaded before it (e.g.
// "sounds/forest"), else the last part of its URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		UnityWebRequestAsyncOperation operation;
		CancellationTokenSource cancel;
		Result pending;
		bool aborted;
		bool cachedVersion;
		internal Hash128 cacheHash;

		/// <summary>Filled on the background task; read on the main thread once the task is over.</summary>
		class Result
		{
			public byte[] data;
			public long code;
			public string reason;
			public string error;
			public long total = -1;
			public long received;
		}

		/// <summary>A GET request of the URL.</summary>
		UnityWebRequest(string url, DownloadHandler downloadHandler)
		{
			this.url = url;
			this.downloadHandler = downloadHandler;
		}

		public string url { get; private set; }
		/// <summary>Seconds; 0 means no timeout.</summary>
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; private set; }

		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return responseCode >= 400; } }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public ulong downloadedBytes { get; private set; }

		public float downloadProgress
		{
			get
			{
				if (isDone) return 1f;
				if (pending == null || pending.total <= 0) return operation == null ? -1f : 0f;
				return Mathf.Clamp01(Interlocked.Read(ref pending.received) / (float)pending.total);
			}
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, new DownloadHandlerBuffer()); }

		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return GetAssetBundle(uri, new Hash128(0, 0, 0, version), crc); }

		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			var r = new UnityWebRequest(uri, new DownloadHandlerAssetBundle(uri));
			r.cacheHash = hash;
			return r;
		}

		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		/// <summary>Starts the request; the returned operation is done on a later frame.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
			operation = new UnityWebRequestAsyncOperation();
			pending = new Result();
			cancel = new CancellationTokenSource();
			if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));

			Task task;
			string cachePath = cacheHash.isValid ? Caching.CachePath(url, cacheHash) : null;
			if (cachePath != null && File.Exists(cachePath))
			{
				cachedVersion = true;
				task = Task.Run(() => ReadFile(cachePath, pending, IsFileUrl(url) ? FileOkCode() : 200));
			}
			else if (IsFileUrl(url))
				task = Task.Run(() => ReadFile(LocalPath(url), pending, FileOkCode()));
			else if (IsHttpUrl(url))
				task = Http(pending, cancel.Token);
			else
			{
				pending.error = "Cannot connect to destination host";
				task = Task.CompletedTask;
			}
			Poll(task);
			return operation;
		}

		void Poll(Task task)
		{
			EngineHost.OnNextFrame(() =>
			{
				if (task.IsCompleted) Finish();
				else Poll(task);
			});
		}

		static bool IsHttpUrl(string u)
		{
			return u != null && (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
		}

		static bool IsFileUrl(string u)
		{
			return u != null && (u.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || !u.Contains("://"));
		}

		static string LocalPath(string u)
		{
			if (!u.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return u;
			try { return new Uri(u).LocalPath; }
			catch (UriFormatException) { return u.Substring(u.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? 7 : 5); }
		}

		/// <summary>Unity answers a local file read with 200 on mobile players and 0 elsewhere.</summary>
		static int FileOkCode() { return Application.isMobilePlatform ? 200 : 0; }

		static void ReadFile(string path, Result res, int okCode)
		{
			try
			{
				res.data = File.ReadAllBytes(path);
				res.total = res.received = res.data.Length;
				res.code = okCode;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				res.error = "Cannot connect to destination host";
			}
		}

		async Task Http(Result res, CancellationToken ct)
		{
			// The network reaches only this machine: a mapped host is sent here, another host is offline.
			Uri target;
			string address;
			if (Uri.TryCreate(url, UriKind.Absolute, out target) && HostMap().TryGetValue(target.Host, out address))
				target = new Uri("http://" + address + target.PathAndQuery);
			else if (target == null || !target.IsLoopback)
			{
				res.error = "Cannot resolve destination host";
				return;
			}
			try
			{
				using (var msg = new HttpRequestMessage(HttpMethod.Get, target))
				{
					using (var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
					{
						res.code = (long)resp.StatusCode;
						res.reason = resp.ReasonPhrase;
						res.total = resp.Content.Headers.ContentLength ?? -1;
						using (var s = await resp.Content.ReadAsStreamAsync(ct).ConfigureAwait(false))
						using (var ms = new MemoryStream())
						{
							var buf = new byte[81920];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length, ct).ConfigureAwait(false)) > 0)
							{
								ms.Write(buf, 0, n);
								Interlocked.Add(ref res.received, n);
							}
							res.data = ms.ToArray();
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				res.error = aborted ? "Request aborted" : "Request timeout";
			}
			catch (HttpRequestException e)
			{
				var se = e.InnerException as SocketException;
				res.error = se != null && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain || se.SocketErrorCode == SocketError.NoData)
					? "Cannot resolve destination host" : "Cannot connect to destination host";
			}
			catch (Exception)
			{
				res.error = "Unknown Error";
			}
		}

		/// <summary>The host map shipped with the run data; empty when there is none.</summary>
		static Dictionary<string, string> HostMap()
		{
			string path = Path.Combine(Application.dataPath, "Data", "NetworkHosts.json");
			return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		/// <summary>On the main thread: applies the result and finishes the operation.</summary>
		void Finish()
		{
			if (isDone) return;
			var res = pending;
			if (res.error != null)
			{
				isNetworkError = true;
				error = res.error;
				responseCode = 0;
			}
			else
			{
				responseCode = res.code;
				downloadedBytes = (ulong)(res.data != null ? res.data.LongLength : 0);
				if (responseCode >= 400)
					error = "HTTP/1.1 " + responseCode + " " + (res.reason ?? string.Empty);
				else if (cacheHash.isValid && !cachedVersion && res.data != null)
					Caching.Store(url, cacheHash, res.data);
				if (downloadHandler != null) downloadHandler.Receive(responseCode >= 400 && downloadHandler is DownloadHandlerAssetBundle ? null : res.data);
			}
			isDone = true;
			if (cancel != null) { cancel.Dispose(); cancel = null; }
			operation.Complete();
		}

		/// <summary>A request still running ends at once with a "Request aborted" network error.</summary>
		public void Dispose()
		{
			if (operation == null || isDone) return;
			aborted = true;
			cancel.Cancel();
			pending.error = "Request aborted";
			Finish();
		}
	}

	public class DownloadHandler
	{
		protected byte[] m_Data;

		public byte[] data { get { return GetData(); } }

		protected virtual byte[] GetData() { return m_Data; }

		internal virtual void Receive(byte[] bytes)
		{
			m_Data = bytes;
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	/// <summary>Makes the downloaded bytes into an AssetBundle; the raw bytes are not readable, as in Unity.</summary>
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly string url;
		AssetBundle bundle;

		internal DownloadHandlerAssetBundle(string url) { this.url = url; }

		protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported for asset bundles"); }

		/// <summary>The folders of the manifest bundles downloaded so far: the bundles below one are named by their path there.</summary>
		static readonly List<string> bundleFolders = new List<string>();

		internal override void Receive(byte[] bytes)
		{
			base.Receive(bytes);
			string path = url.Split('?', '#')[0];
			string folder = bundleFolders.FindLast(f => path.StartsWith(f, StringComparison.Ordinal));
			if (bytes != null) bundle = AssetBundle.FromBytes(bytes, folder != null ? path.Substring(folder.Length) : Path.GetFileName(path));
			if (bundle != null && bundle.Contains("AssetBundleManifest")) bundleFolders.Add(path.Substring(0, path.LastIndexOf('/') + 1));
			m_Data = null;
		}

		public static AssetBundle GetContent(UnityWebRequest www)
		{
			var h = www.downloadHandler as DownloadHandlerAssetBundle;
			return h != null ? h.bundle : null;
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.Networking;

	/// <summary>The older web request: a GET started at construction, waited on by yielding it.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest request;

		public WWW(string url)
		{
			request = UnityWebRequest.Get(url);
			request.SendWebRequest();
		}

		public override bool keepWaiting { get { return !request.isDone; } }
		public bool isDone { get { return request.isDone; } }

		/// <summary>Null on success; the network error, or "404 Not Found" style text for an HTTP error.</summary>
		public string error
		{
			get
			{
				if (!request.isDone) return null;
				if (request.isNetworkError) return request.error;
				if (request.isHttpError) return request.error.Substring("HTTP/1.1 ".Length);
				return null;
			}
		}

		public byte[] bytes { get { return request.isDone && request.downloadHandler.data != null ? request.downloadHandler.data : new byte[0]; } }

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }

		public void Dispose() { request.Dispose(); }
	}
}
