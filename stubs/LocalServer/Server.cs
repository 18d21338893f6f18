// Stand-in for the outside servers that the game names by fixed URL: the connectivity check
// (clients3.google.com/generate_204), the image hosts (storage.googleapis.com, assets.stories.example,
// assets.example) and the localization backend (the Zallezo update, /v1/apps/<app>/strings). One small
// HTTP server on a loopback port, answering GET requests from the files of its folder (Files/ here,
// LocalServer/ beside the program):
//   /generate_204                  an empty 204
//   /v1/apps/<app>/strings?languages=<l,...>&groups=<g,...>&version=<n>
//                                  strings/<app>.json: {"apiSecret": "...", "groups": {"<group>": {"<language>": {"<key>": "<text>"}}}};
//                                  the X-Zallezo-Signature header must be the HMAC-SHA256 of the path and query with
//                                  the app's secret (else 401); answers {"<language>": {"<key>": "<text>"}} for the
//                                  asked languages, merged over the asked groups
//   any other path                 the file images/<path> (else 404)
// The engine stand-in's host map (Data/NetworkHosts.json) sends the image and connectivity hosts here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LocalServer
{
	public sealed class Server : IDisposable
	{
		readonly TcpListener listener;
		readonly string folder;

		Server(string folder, int port)
		{
			this.folder = folder;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Task.Run(Accept);
		}

		/// <summary>Serves the files of the folder on the loopback port (0: a free one) until disposed.</summary>
		public static Server Start(string folder, int port) { return new Server(folder, port); }

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public void Dispose() { listener.Stop(); }

		async Task Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(); }
				catch (Exception e) when (e is ObjectDisposedException || e is SocketException) { return; }
				_ = Task.Run(() => Serve(client));
			}
		}

		/// <summary>One request and its answer; the connection is closed after it.</summary>
		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					var reader = new StreamReader(stream, Encoding.ASCII);
					string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
					{
						int colon = line.IndexOf(':');
						if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
					byte[] body = new byte[0];
					HttpStatusCode status = requestLine.Length < 3 ? HttpStatusCode.BadRequest : Answer(requestLine[1], headers, ref body);
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (int)status + " " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
				catch (IOException) { }
			}
		}

		HttpStatusCode Answer(string target, Dictionary<string, string> headers, ref byte[] body)
		{
			int q = target.IndexOf('?');
			string path = q < 0 ? target : target.Substring(0, q);
			if (path == "/generate_204")
				return HttpStatusCode.NoContent;
			string[] parts = path.Split('/');
			if (parts.Length == 5 && parts[1] == "v1" && parts[2] == "apps" && parts[4] == "strings")
				return Strings(Uri.UnescapeDataString(parts[3]), target, q < 0 ? string.Empty : target.Substring(q + 1), headers, ref body);
			string file = Path.Combine(folder, "images", Uri.UnescapeDataString(path.TrimStart('/')));
			if (!File.Exists(file))
				return HttpStatusCode.NotFound;
			body = File.ReadAllBytes(file);
			return HttpStatusCode.OK;
		}

		/// <summary>The localization backend's answer: the app's strings of the asked languages and groups.</summary>
		HttpStatusCode Strings(string app, string target, string query, Dictionary<string, string> headers, ref byte[] body)
		{
			string file = Path.Combine(folder, "strings", app + ".json");
			if (!File.Exists(file))
				return HttpStatusCode.NotFound;
			var data = JsonConvert.DeserializeObject<AppStrings>(File.ReadAllText(file));
			string signature;
			using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(data.apiSecret ?? string.Empty)))
				signature = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(target))).ToLowerInvariant();
			if (!headers.TryGetValue("X-Zallezo-Signature", out string sent) || sent != signature)
				return HttpStatusCode.Unauthorized;

			var asked = new Dictionary<string, string[]>();
			foreach (string pair in query.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) asked[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1)).Split(',');
			}
			var answer = new Dictionary<string, Dictionary<string, string>>();
			foreach (string group in asked.GetValueOrDefault("groups", new string[0]))
				foreach (string language in asked.GetValueOrDefault("languages", new string[0]))
				{
					Dictionary<string, Dictionary<string, string>> languages;
					Dictionary<string, string> strings;
					if (!data.groups.TryGetValue(group, out languages) || !languages.TryGetValue(language, out strings))
						continue;
					if (!answer.ContainsKey(language)) answer[language] = new Dictionary<string, string>();
					foreach (var entry in strings) answer[language][entry.Key] = entry.Value;
				}
			body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
			return HttpStatusCode.OK;
		}

		class AppStrings
		{
			public string apiSecret;
			public Dictionary<string, Dictionary<string, Dictionary<string, string>>> groups;
		}
	}
}
