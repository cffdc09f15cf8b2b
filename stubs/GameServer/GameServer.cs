// Stand-in for the game's servers (API, web pages and asset-bundle storage are not reachable here): an HTTP
// server on 127.0.0.1 that answers each "<Controller>/<action>" path with the file replies/<Controller>/<action>.json
// (or .html for web pages), answers "res/assetbundles/..." paths with blank placeholder data (PNG, WAV or other
// bytes by folder and key), and records every request. No game rules: a reply is the same file every time unless
// a test replaces it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
	/// <summary>One request the server received, as it arrived.</summary>
	public sealed class RecordedRequest
	{
		/// <summary>The api path the request was matched to, e.g. "Members/login_user" (case as sent); for asset
		/// bundles the tail from "res/assetbundles/"; for an unknown path the whole path without its leading '/'.</summary>
		public string Path { get; internal set; }
		/// <summary>The request's path as sent (percent-decoded), e.g. "/1.0.0/Members/login_user/index/1".</summary>
		public string FullPath { get; internal set; }
		/// <summary>The raw request target, path and query, as sent.</summary>
		public string RawUrl { get; internal set; }
		/// <summary>"GET" or "POST".</summary>
		public string Method { get; internal set; }
		/// <summary>Query fields: %xx decoded, '+' kept as sent (the app appends them unescaped).</summary>
		public IReadOnlyDictionary<string, string> Query { get; internal set; }
		/// <summary>Request headers, names compared without case.</summary>
		public IReadOnlyDictionary<string, string> Headers { get; internal set; }
		/// <summary>Fields of an application/x-www-form-urlencoded body ('+' and %xx decoded); empty otherwise.</summary>
		public IReadOnlyDictionary<string, string> Form { get; internal set; }
		/// <summary>The body bytes (empty for a GET).</summary>
		public byte[] Body { get; internal set; }
		/// <summary>When it arrived (UTC).</summary>
		public DateTime Time { get; internal set; }

		public override string ToString()
		{
			return Method + " " + RawUrl;
		}
	}

	/// <summary>
	/// The game server stand-in. Start() listens on http://127.0.0.1:&lt;free port&gt;/; point the app at BaseUrl.
	/// Any leading path is accepted: the first pair of segments naming a reply (a test's SetReply, or a file under
	/// the replies folder) decides the answer, so segments after it (add_prm, "/index/&lt;retry&gt;") are ignored.
	/// </summary>
	public sealed class GameServer : IDisposable
	{
		const string AssetMarker = "res/assetbundles/";

		sealed class Override
		{
			public string body;
			public int status;
		}

		sealed class Stall
		{
			public int remaining;
		}

		readonly object sync = new object();
		readonly List<RecordedRequest> requests = new List<RecordedRequest>();
		readonly Dictionary<string, Override> overrides = new Dictionary<string, Override>(StringComparer.Ordinal);
		readonly Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>(StringComparer.Ordinal);
		readonly Dictionary<string, TimeSpan> delays = new Dictionary<string, TimeSpan>(StringComparer.Ordinal);
		readonly Dictionary<string, Stall> stalls = new Dictionary<string, Stall>(StringComparer.Ordinal);
		// Requests taken but not yet answered (read, held by a stall or a delay, or being written); Stop aborts them.
		readonly HashSet<HttpListenerContext> open = new HashSet<HttpListenerContext>();
		// Completed by ReleaseStalls/ClearOverrides (answer normally) or Stop (abort); replaced after each release.
		TaskCompletionSource<bool> stallGate = NewGate();
		CancellationTokenSource stopping;
		HttpListener listener;
		Task loop;

		/// <param name="repliesDirectory">The folder holding &lt;Controller&gt;/&lt;action&gt;.json files; by default the
		/// "replies" folder next to the running program (copied there by the build) or next to this assembly.</param>
		/// <param name="appVersion">The version segment of BaseUrl (the app's base URL is host + version + "/").</param>
		public GameServer(string repliesDirectory = null, string appVersion = "1.0.0")
		{
			RepliesDirectory = repliesDirectory ?? FindRepliesDirectory();
			AppVersion = appVersion ?? string.Empty;
		}

		/// <summary>The folder the reply files are read from.</summary>
		public string RepliesDirectory { get; }
		/// <summary>The version segment used in BaseUrl.</summary>
		public string AppVersion { get; }
		/// <summary>The port, once started.</summary>
		public int Port { get; private set; }
		/// <summary>"http://127.0.0.1:PORT/", once started.</summary>
		public string RootUrl { get; private set; }
		/// <summary>The app's base URL on this server, "http://127.0.0.1:PORT/1.0.0/", once started.</summary>
		public string BaseUrl { get; private set; }

		/// <summary>Starts listening on a free loopback port.</summary>
		public void Start()
		{
			lock (sync) {
				if (listener != null) {
					return;
				}
			}
			HttpListener l = null;
			int port = 0;
			Exception last = null;
			for (int attempt = 0; attempt < 10 && l == null; attempt++) {
				port = FreePort();
				HttpListener candidate = new HttpListener();
				candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try {
					candidate.Start();
					l = candidate;
				} catch (HttpListenerException ex) {
					last = ex;
					candidate.Close();
				}
			}
			if (l == null) {
				throw new InvalidOperationException("GameServer: no free port could be bound", last);
			}
			lock (sync) {
				listener = l;
				stopping = new CancellationTokenSource();
				Port = port;
				RootUrl = "http://127.0.0.1:" + port + "/";
				BaseUrl = RootUrl + (AppVersion.Length > 0 ? AppVersion + "/" : string.Empty);
				loop = Task.Run(() => AcceptLoop(l, stopping.Token));
			}
		}

		/// <summary>Stops listening; stalled requests are aborted.</summary>
		public void Stop()
		{
			HttpListener l;
			CancellationTokenSource cts;
			TaskCompletionSource<bool> gate;
			Task t;
			HttpListenerContext[] holding;
			lock (sync) {
				l = listener;
				cts = stopping;
				t = loop;
				gate = stallGate;
				holding = new HttpListenerContext[open.Count];
				open.CopyTo(holding);
				open.Clear();
				listener = null;
				stopping = null;
				loop = null;
				stallGate = NewGate();
			}
			if (l == null) {
				return;
			}
			foreach (HttpListenerContext c in holding) {
				Abort(c);
			}
			cts.Cancel();
			gate.TrySetResult(false);
			try {
				l.Stop();
				l.Close();
			} catch (Exception) {
			}
			try {
				t?.Wait(TimeSpan.FromSeconds(2));
			} catch (Exception) {
			}
			cts.Dispose();
		}

		public void Dispose()
		{
			Stop();
		}

		// ------------------------------------------------------------------ test controls

		/// <summary>Replaces the reply of one api path (e.g. "Members/login_user") until ClearOverrides. A body
		/// starting with '&lt;' is sent as text/html, any other as application/json; a null body sends none.</summary>
		public void SetReply(string path, string body, int status = 200)
		{
			lock (sync) {
				overrides[Normalize(path)] = new Override { body = body, status = status };
			}
		}

		/// <summary>Serves these bytes for one asset-bundle key (the file name without ".unitydata", e.g. "m_001_l")
		/// until ClearOverrides.</summary>
		public void SetAsset(string key, byte[] data)
		{
			lock (sync) {
				assets[key] = data;
			}
		}

		/// <summary>Holds every answer on this path for the given time before sending anything (TimeSpan.Zero removes it).</summary>
		public void SetDelay(string path, TimeSpan delay)
		{
			lock (sync) {
				if (delay <= TimeSpan.Zero) {
					delays.Remove(Normalize(path));
				} else {
					delays[Normalize(path)] = delay;
				}
			}
		}

		/// <summary>The next <paramref name="count"/> requests on this path (all of them by default) are held without
		/// sending a byte until ReleaseStalls, ClearOverrides or Stop; count 0 removes the stall.</summary>
		public void SetStall(string path, int count = int.MaxValue)
		{
			lock (sync) {
				if (count <= 0) {
					stalls.Remove(Normalize(path));
				} else {
					stalls[Normalize(path)] = new Stall { remaining = count };
				}
			}
		}

		/// <summary>Lets every held request go on and be answered (a client that gave up gets nothing).</summary>
		public void ReleaseStalls()
		{
			TaskCompletionSource<bool> gate;
			lock (sync) {
				gate = stallGate;
				stallGate = NewGate();
			}
			gate.TrySetResult(true);
		}

		/// <summary>Removes every SetReply, SetDelay and SetStall, and releases held requests.</summary>
		public void ClearOverrides()
		{
			lock (sync) {
				overrides.Clear();
				assets.Clear();
				delays.Clear();
				stalls.Clear();
			}
			ReleaseStalls();
		}

		/// <summary>A snapshot of the requests received so far, oldest first.</summary>
		public IReadOnlyList<RecordedRequest> Requests
		{
			get { lock (sync) { return requests.ToArray(); } }
		}

		public void ClearRequests()
		{
			lock (sync) {
				requests.Clear();
			}
		}

		/// <summary>The requests recorded for one path (compared without case), oldest first.</summary>
		public IReadOnlyList<RecordedRequest> RequestsTo(string path)
		{
			string p = Normalize(path);
			List<RecordedRequest> found = new List<RecordedRequest>();
			lock (sync) {
				foreach (RecordedRequest r in requests) {
					if (string.Equals(r.Path, p, StringComparison.OrdinalIgnoreCase)) {
						found.Add(r);
					}
				}
			}
			return found;
		}

		/// <summary>The latest request recorded for one path (compared without case), or null.</summary>
		public RecordedRequest Last(string path)
		{
			string p = Normalize(path);
			lock (sync) {
				for (int i = requests.Count - 1; i >= 0; i--) {
					if (string.Equals(requests[i].Path, p, StringComparison.OrdinalIgnoreCase)) {
						return requests[i];
					}
				}
			}
			return null;
		}

		// ------------------------------------------------------------------ placeholder data

		/// <summary>A 1x1 white PNG (what texture and card bundles carry).</summary>
		public static byte[] PlaceholderPng { get { return (byte[])png.Clone(); } }
		/// <summary>One second of silence, 22050 Hz mono 16-bit PCM WAV (what sound and alarm bundles carry).</summary>
		public static byte[] PlaceholderWav { get { return (byte[])wav.Clone(); } }
		/// <summary>Silence of the given length, 22050 Hz mono 16-bit PCM WAV (a song for SetAsset).</summary>
		public static byte[] SilentWav(float seconds) { return MakeWav(22050, (int)(seconds * 22050)); }
		/// <summary>Bytes that are neither PNG nor WAV (a bundle whose main asset is a GameObject).</summary>
		public static byte[] PlaceholderObject { get { return (byte[])obj.Clone(); } }

		static readonly byte[] png = MakePng();
		static readonly byte[] wav = MakeWav(22050, 22050);
		static readonly byte[] obj = Encoding.ASCII.GetBytes("GAMEOBJECT-PLACEHOLDER\n");

		static byte[] MakePng()
		{
			MemoryStream ms = new MemoryStream();
			ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, 1);   // width
			WriteBE(ihdr, 4, 1);   // height
			ihdr[8] = 8;           // bit depth
			ihdr[9] = 6;           // colour type RGBA
			ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
			WriteChunk(ms, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				z.Write(new byte[] { 0, 255, 255, 255, 255 }, 0, 5);   // filter 0, one white pixel
			}
			WriteChunk(ms, "IDAT", raw.ToArray());
			WriteChunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			WriteBE(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, td, 0);
			Buffer.BlockCopy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			byte[] crc = new byte[4];
			WriteBE(crc, 0, Crc32(td));
			s.Write(crc, 0, 4);
		}

		static void WriteBE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static uint Crc32(byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) {
				c ^= b;
				for (int k = 0; k < 8; k++) {
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
			}
			return c ^ 0xFFFFFFFFu;
		}

		static byte[] MakeWav(int sampleRate, int samples)
		{
			int dataLen = samples * 2;
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + dataLen);
			w.Write(Encoding.ASCII.GetBytes("WAVE"));
			w.Write(Encoding.ASCII.GetBytes("fmt "));
			w.Write(16);
			w.Write((short)1);              // PCM
			w.Write((short)1);              // mono
			w.Write(sampleRate);
			w.Write(sampleRate * 2);        // byte rate
			w.Write((short)2);              // block align
			w.Write((short)16);             // bits per sample
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(dataLen);
			w.Write(new byte[dataLen]);
			w.Flush();
			return ms.ToArray();
		}

		/// <summary>The placeholder for one asset-bundle path tail ("res/assetbundles/&lt;folder&gt;/Android/&lt;key&gt;.unitydata"):
		/// sound/ and alarm/ give WAV; texture/ and card/ give PNG, except the character model keys r_&lt;c&gt;_0, which
		/// (like any other folder) give GameObject bytes.</summary>
		public static byte[] AssetFor(string assetPath)
		{
			string tail = assetPath ?? string.Empty;
			int at = tail.IndexOf(AssetMarker, StringComparison.OrdinalIgnoreCase);
			if (at >= 0) {
				tail = tail.Substring(at + AssetMarker.Length);
			}
			int slash = tail.IndexOf('/');
			string folder = slash >= 0 ? tail.Substring(0, slash).ToLowerInvariant() : string.Empty;
			string key = System.IO.Path.GetFileName(tail);
			if (key.EndsWith(".unitydata", StringComparison.OrdinalIgnoreCase)) {
				key = key.Substring(0, key.Length - ".unitydata".Length);
			}
			switch (folder) {
			case "sound":
			case "alarm":
				return PlaceholderWav;
			case "texture":
			case "card":
				if (key.StartsWith("r_", StringComparison.Ordinal) && key.EndsWith("_0", StringComparison.Ordinal)) {
					return PlaceholderObject;
				}
				return PlaceholderPng;
			default:
				return PlaceholderObject;
			}
		}

		// ------------------------------------------------------------------ serving

		static TaskCompletionSource<bool> NewGate()
		{
			return new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		}

		static int FreePort()
		{
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int port = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return port;
		}

		static string FindRepliesDirectory()
		{
			string[] roots = {
				AppContext.BaseDirectory,
				System.IO.Path.GetDirectoryName(typeof(GameServer).Assembly.Location) ?? string.Empty,
			};
			foreach (string root in roots) {
				string dir = System.IO.Path.Combine(root, "replies");
				if (Directory.Exists(dir)) {
					return dir;
				}
			}
			return System.IO.Path.Combine(AppContext.BaseDirectory, "replies");
		}

		static string Normalize(string path)
		{
			return (path ?? string.Empty).Trim().Trim('/');
		}

		async Task AcceptLoop(HttpListener l, CancellationToken ct)
		{
			while (!ct.IsCancellationRequested) {
				HttpListenerContext ctx;
				try {
					ctx = await l.GetContextAsync().ConfigureAwait(false);
				} catch (Exception) {
					if (ct.IsCancellationRequested || !l.IsListening) {
						return;
					}
					continue;
				}
				_ = Task.Run(() => Handle(ctx, ct));
			}
		}

		async Task Handle(HttpListenerContext ctx, CancellationToken ct)
		{
			lock (sync) {
				// Stopped (or restarted) since this request was taken.
				if (stopping == null || stopping.Token != ct) {
					Abort(ctx);
					return;
				}
				open.Add(ctx);
			}
			try {
				await HandleCore(ctx, ct).ConfigureAwait(false);
			} catch (Exception) {
				lock (sync) {
					open.Remove(ctx);
				}
				Abort(ctx);
			}
		}

		async Task HandleCore(HttpListenerContext ctx, CancellationToken ct)
		{
			HttpListenerRequest req = ctx.Request;
			byte[] body;
			using (MemoryStream ms = new MemoryStream()) {
				if (req.HasEntityBody) {
					await req.InputStream.CopyToAsync(ms, ct).ConfigureAwait(false);
				}
				body = ms.ToArray();
			}

			string rawUrl = req.RawUrl ?? "/";
			string rawPath = rawUrl;
			string rawQuery = string.Empty;
			int q = rawUrl.IndexOf('?');
			if (q >= 0) {
				rawPath = rawUrl.Substring(0, q);
				rawQuery = rawUrl.Substring(q + 1);
			}
			string fullPath = SafeUnescape(rawPath);
			string[] segments = fullPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			RecordedRequest rec = new RecordedRequest {
				FullPath = fullPath,
				RawUrl = rawUrl,
				Method = req.HttpMethod,
				Query = ParseQuery(rawQuery),
				Headers = ReadHeaders(req),
				Body = body,
				Time = DateTime.UtcNow,
			};
			rec.Form = IsForm(req.ContentType) ? ParseForm(body) : new Dictionary<string, string>();

			// Decide the answer.
			int status;
			byte[] payload;
			string contentType;
			int assetAt = fullPath.IndexOf(AssetMarker, StringComparison.OrdinalIgnoreCase);
			string matchKey = null;
			if (assetAt >= 0) {
				rec.Path = fullPath.Substring(assetAt);
				status = 200;
				byte[] set;
				lock (sync) {
					assets.TryGetValue(System.IO.Path.GetFileNameWithoutExtension(rec.Path), out set);
				}
				payload = set ?? AssetFor(rec.Path);
				contentType = "application/octet-stream";
			} else {
				Override ov;
				string file;
				matchKey = Match(segments, out ov, out file);
				if (matchKey == null) {
					rec.Path = fullPath.TrimStart('/');
					status = 404;
					payload = Encoding.UTF8.GetBytes("not found: " + fullPath);
					contentType = "text/plain; charset=utf-8";
				} else if (ov != null) {
					rec.Path = matchKey;
					status = ov.status;
					payload = ov.body == null ? new byte[0] : Encoding.UTF8.GetBytes(ov.body);
					contentType = ov.body != null && ov.body.TrimStart().StartsWith("<", StringComparison.Ordinal)
						? "text/html; charset=utf-8" : "application/json; charset=utf-8";
				} else {
					rec.Path = matchKey;
					status = 200;
					payload = File.ReadAllBytes(file);
					contentType = file.EndsWith(".html", StringComparison.OrdinalIgnoreCase)
						? "text/html; charset=utf-8" : "application/json; charset=utf-8";
				}
			}

			TimeSpan delay = TimeSpan.Zero;
			Task<bool> gate = null;
			lock (sync) {
				requests.Add(rec);
				TimeSpan d;
				if (TryGet(delays, rec.Path, out d)) {
					delay = d;
				}
				Stall s;
				if (TryGet(stalls, rec.Path, out s) && s.remaining > 0) {
					if (s.remaining != int.MaxValue) {
						s.remaining--;
					}
					gate = stallGate.Task;
				}
			}

			if (gate != null || delay > TimeSpan.Zero) {
				bool go = true;
				if (gate != null) {
					go = await gate.ConfigureAwait(false);
				}
				if (go && delay > TimeSpan.Zero) {
					try {
						await Task.Delay(delay, ct).ConfigureAwait(false);
					} catch (OperationCanceledException) {
						go = false;
					}
				}
				if (!go) {
					Abort(ctx);
					return;
				}
			}

			lock (sync) {
				// Taken out by Stop (already aborted): nothing more is sent.
				if (!open.Remove(ctx)) {
					return;
				}
			}
			HttpListenerResponse res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = contentType;
			res.ContentLength64 = payload.Length;
			res.KeepAlive = false;
			if (payload.Length > 0) {
				await res.OutputStream.WriteAsync(payload, 0, payload.Length, ct).ConfigureAwait(false);
			}
			res.Close();
		}

		/// <summary>Drops a request unanswered. HttpListener writes a status line when it closes a connection, so
		/// it is made to promise one body byte that never comes: the client sees a broken reply, not an answer.</summary>
		static void Abort(HttpListenerContext ctx)
		{
			try {
				ctx.Response.StatusCode = 503;
				ctx.Response.ContentLength64 = 1;
			} catch (Exception) {
			}
			try {
				ctx.Response.Abort();
			} catch (Exception) {
			}
		}

		static bool TryGet<T>(Dictionary<string, T> dict, string key, out T value)
		{
			if (key != null) {
				if (dict.TryGetValue(key, out value)) {
					return true;
				}
				foreach (KeyValuePair<string, T> kv in dict) {
					if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)) {
						value = kv.Value;
						return true;
					}
				}
			}
			value = default(T);
			return false;
		}

		/// <summary>The first "Controller/action" pair of segments that names a reply: a SetReply override or a file
		/// (.json, then .html), exact case first, then ignoring case.</summary>
		string Match(string[] segments, out Override ov, out string file)
		{
			ov = null;
			file = null;
			for (int i = 0; i + 1 < segments.Length; i++) {
				string key = segments[i] + "/" + segments[i + 1];
				lock (sync) {
					if (TryGet(overrides, key, out ov)) {
						return key;
					}
				}
				file = FindFile(segments[i], segments[i + 1]);
				if (file != null) {
					return key;
				}
			}
			return null;
		}

		string FindFile(string controller, string action)
		{
			if (!Directory.Exists(RepliesDirectory) || controller.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0
				|| action.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || controller == ".." || action == "..") {
				return null;
			}
			string[] exts = { ".json", ".html" };
			foreach (string ext in exts) {
				string exact = System.IO.Path.Combine(RepliesDirectory, controller, action + ext);
				if (File.Exists(exact)) {
					return exact;
				}
			}
			// The same path in another case (e.g. "users/status" and "Users/status").
			foreach (string dir in Directory.GetDirectories(RepliesDirectory)) {
				if (!string.Equals(System.IO.Path.GetFileName(dir), controller, StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				foreach (string ext in exts) {
					foreach (string f in Directory.GetFiles(dir, "*" + ext)) {
						if (string.Equals(System.IO.Path.GetFileName(f), action + ext, StringComparison.OrdinalIgnoreCase)) {
							return f;
						}
					}
				}
			}
			return null;
		}

		static string SafeUnescape(string s)
		{
			try {
				return Uri.UnescapeDataString(s);
			} catch (Exception) {
				return s;
			}
		}

		static bool IsForm(string contentType)
		{
			return contentType != null
				&& contentType.TrimStart().StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
		}

		static IReadOnlyDictionary<string, string> ReadHeaders(HttpListenerRequest req)
		{
			Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string name in req.Headers.AllKeys) {
				if (name != null) {
					h[name] = req.Headers[name];
				}
			}
			return h;
		}

		static IReadOnlyDictionary<string, string> ParseQuery(string query)
		{
			Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.Ordinal);
			foreach (string part in query.Split('&')) {
				if (part.Length == 0) {
					continue;
				}
				int eq = part.IndexOf('=');
				string k = eq >= 0 ? part.Substring(0, eq) : part;
				string v = eq >= 0 ? part.Substring(eq + 1) : string.Empty;
				d[SafeUnescape(k)] = SafeUnescape(v);
			}
			return d;
		}

		static IReadOnlyDictionary<string, string> ParseForm(byte[] body)
		{
			Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.Ordinal);
			string text = Encoding.UTF8.GetString(body);
			foreach (string part in text.Split('&')) {
				if (part.Length == 0) {
					continue;
				}
				int eq = part.IndexOf('=');
				string k = eq >= 0 ? part.Substring(0, eq) : part;
				string v = eq >= 0 ? part.Substring(eq + 1) : string.Empty;
				d[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
			return d;
		}
	}
}
