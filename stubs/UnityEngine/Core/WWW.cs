// Stand-in for Unity's engine: WWW and WWWForm, real HTTP through System.Net.Http in the background.
// GAME_HOSTS="api.example.jp=127.0.0.1:8080,res.example.jp=127.0.0.1:8081" maps the game's fixed host names to this machine;
// any other address that is not this machine's is refused, so nothing outside is contacted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static Dictionary<string, string> hostMap;
		static int inFlight;
		/// <summary>
		/// Counts requests not yet finished, for code outside this class; Unity's WWW has no such
		/// member.
		/// </summary>
		internal static int InFlight { get { return inFlight; } }

		readonly string requestUrl;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] result;
		string errorText;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			requestUrl = url;
			Interlocked.Increment(ref inFlight);
			Task.Run(() => Fetch(url, postData, headers));
		}

		/// <summary>
		/// The version is ignored and nothing is cached, so each call starts a fresh download,
		/// unlike Unity, which keeps downloaded bundles in a cache keyed by URL and version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get { return requestUrl; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Jumps from 0 to 1 only when the request ends, unlike Unity, which reports partial
		/// progress while a download is running.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? result ?? new byte[0] : new byte[0]; } }
		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		// The downloaded bytes held as a bundle; the stand-in bundle holds no assets.
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && done && errorText == null) bundle = AssetBundle.FromBytes(requestUrl, result);
				return bundle;
			}
		}

		public void Dispose() { cancel.Cancel(); }

		public static string EscapeURL(string s) { return WWWForm.Escape(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile) { result = File.ReadAllBytes(uri.LocalPath); return; }
				uri = MapHost(uri);
				if (!IsLocal(uri.Host)) { errorText = "Cannot resolve destination host"; return; }
				var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				else if (headers != null)
					foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (var resp = await client.SendAsync(req, cancel.Token).ConfigureAwait(false))
				{
					result = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				var inner = e.InnerException ?? e;
				errorText = inner is WebException || e is HttpRequestException ? "Couldn't connect to host" : inner.Message;
			}
			finally { done = true; Interlocked.Decrement(ref inFlight); }
		}

		static Uri MapHost(Uri uri)
		{
			if (hostMap == null)
			{
				var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (var pair in (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(','))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
				}
				hostMap = map;
			}
			string to;
			if (!hostMap.TryGetValue(uri.Host, out to)) return uri;
			var b = new UriBuilder(uri);
			int colon = to.LastIndexOf(':');
			if (colon > 0) { b.Host = to.Substring(0, colon); b.Port = int.Parse(to.Substring(colon + 1)); }
			else b.Host = to;
			return b.Uri;
		}

		static bool IsLocal(string host)
		{
			IPAddress ip;
			if (host == "localhost") return true;
			return IPAddress.TryParse(host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip);
		}
	}

	public class WWWForm
	{
		class Field { public string name, fileName, mimeType; public byte[] value; public bool binary; }
		readonly List<Field> fields = new List<Field>();
		readonly string boundary = "StandInBoundary" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { fields.Add(new Field { name = fieldName, value = e.GetBytes(value ?? "") }); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			fields.Add(new Field { name = fieldName, value = contents, fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream", binary = true });
		}

		bool Multipart { get { return fields.Exists(f => f.binary); } }

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}

		public byte[] data
		{
			get
			{
				var ms = new MemoryStream();
				if (!Multipart)
				{
					var sb = new StringBuilder();
					foreach (var f in fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(Escape(f.name)).Append('=').Append(Escape(Encoding.UTF8.GetString(f.value)));
					}
					return Encoding.ASCII.GetBytes(sb.ToString());
				}
				foreach (var f in fields)
				{
					string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" +
						(f.binary ? "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType : "") + "\r\n\r\n";
					Write(ms, Encoding.UTF8.GetBytes(head));
					Write(ms, f.value);
					Write(ms, Encoding.ASCII.GetBytes("\r\n"));
				}
				Write(ms, Encoding.ASCII.GetBytes("--" + boundary + "--\r\n"));
				return ms.ToArray();
			}
		}
		static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }

		// URL-encodes as a form does: letters, digits and -_.* stay, space is '+', the rest %XX of its UTF-8 bytes.
		internal static string Escape(string s)
		{
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
