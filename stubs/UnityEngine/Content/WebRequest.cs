// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest, download handlers; and
// UnityEngine.WWW). Requests are real: file:// URLs and plain paths read the file, http:// and
// https:// go through .NET's HttpClient on a background task. This device's network reaches only this
// machine: a request to any other host fails at once, as on a device offline, and sends nothing. The result is applied on a later
// frame. With no network a request ends with a network error, as on a device offline. A
// GetAssetBundle request with a valid hash (or a version) keeps the bundle in Caching and later
// serves it from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";

		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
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

		public UnityWebRequest() { method = kHttpVerbGET; disposeDownloadHandlerOnDispose = true; }
		public UnityWebRequest(string url) : this() { this.url = url; }
		public UnityWebRequest(string url, string method) : this(url) { this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		/// <summary>Seconds; 0 means no timeout.</summary>
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; }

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

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer()); }

		public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }
		public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc)); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return GetAssetBundle(uri, new Hash128(0, 0, 0, version), crc); }

		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			var r = new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, hash, crc));
			r.cacheHash = hash;
			return r;
		}

		public void SetRequestHeader(string name, string value)
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
			requestHeaders[name] = value;
		}

		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		/// <summary>Starts the request; the returned operation is done on a later frame.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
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
			// The network reaches only this machine: another host is offline.
			Uri target;
			if (!Uri.TryCreate(url, UriKind.Absolute, out target) || !target.IsLoopback)
			{
				res.error = "Cannot resolve destination host";
				return;
			}
			try
			{
				using (var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url))
				{
					foreach (var h in requestHeaders) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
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

		/// <summary>Ends the request at once with a "Request aborted" network error.</summary>
		public void Abort()
		{
			if (operation == null || isDone) return;
			aborted = true;
			if (cancel != null) cancel.Cancel();
			pending.error = "Request aborted";
			Finish();
		}

		public void Dispose()
		{
			if (!isDone && operation != null) Abort();
			if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
		}
	}

	public class DownloadHandler : IDisposable
	{
		protected byte[] m_Data;

		public bool isDone { get; private set; }
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }

		protected virtual byte[] GetData() { return m_Data; }

		protected virtual string GetText()
		{
			if (m_Data == null) return null;
			var s = Encoding.UTF8.GetString(m_Data);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}

		internal virtual void Receive(byte[] bytes)
		{
			m_Data = bytes;
			isDone = true;
		}

		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }
	}

	/// <summary>Makes the downloaded bytes into an AssetBundle; the raw bytes are not readable, as in Unity.</summary>
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly string url;
		AssetBundle bundle;

		public DownloadHandlerAssetBundle(string url, uint crc) { this.url = url; }
		public DownloadHandlerAssetBundle(string url, uint version, uint crc) { this.url = url; }
		public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { this.url = url; }

		protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported for asset bundles"); }
		protected override string GetText() { throw new NotSupportedException("String access is not supported for asset bundles"); }

		internal override void Receive(byte[] bytes)
		{
			base.Receive(bytes);
			if (bytes != null) bundle = AssetBundle.FromBytes(bytes, BundleName(url));
			m_Data = null;
		}

		static string BundleName(string u)
		{
			if (u == null) return string.Empty;
			int q = u.IndexOfAny(new[] { '?', '#' });
			return Path.GetFileName(q >= 0 ? u.Substring(0, q) : u);
		}

		public AssetBundle assetBundle { get { return bundle; } }

		public static AssetBundle GetContent(UnityWebRequest www)
		{
			var h = www.downloadHandler as DownloadHandlerAssetBundle;
			return h != null ? h.assetBundle : null;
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
		AssetBundle bundle;
		Texture2D tex;

		public WWW(string url)
		{
			request = UnityWebRequest.Get(url);
			request.SendWebRequest();
		}

		public override bool keepWaiting { get { return !request.isDone; } }
		public bool isDone { get { return request.isDone; } }
		public float progress { get { return request.isDone ? 1f : Mathf.Max(0f, request.downloadProgress); } }
		public string url { get { return request.url; } }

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
		public string text { get { return request.isDone ? request.downloadHandler.text ?? string.Empty : string.Empty; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && request.isDone && error == null) bundle = AssetBundle.LoadFromMemory(bytes);
				return bundle;
			}
		}

		/// <summary>A blank texture of the downloaded PNG's size.</summary>
		public Texture2D texture
		{
			get
			{
				if (tex == null) tex = AssetBundle.MakeTexture(Path.GetFileNameWithoutExtension(url ?? string.Empty), bytes);
				return tex;
			}
		}

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }

		public void Dispose() { request.Dispose(); }
	}
}
