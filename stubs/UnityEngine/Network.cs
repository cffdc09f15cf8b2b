// Stand-in for UnityEngine's WWW, WWWForm, AssetBundle and Caching (the engine's downloader is not here):
// real HTTP GET/POST through HttpClient on a background task, file reads for file:// and plain paths, an
// in-memory bundle cache for LoadFromCacheOrDownload, and asset bundles whose main asset is a blank placeholder
// whose type follows the data (PNG: Texture2D, WAV: AudioClip, else a GameObject asset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IYieldWait
	{
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
		{
			UseCookies = false,
			AllowAutoRedirect = true,
		})
		{
			// The callers keep their own stall limits.
			Timeout = Timeout.InfiniteTimeSpan,
		};

		// LoadFromCacheOrDownload's cache: url + version -> bundle data.
		/// <summary>Requests under way; the frame loop gives them a moment so the frame clock does not outrun loopback replies.</summary>
		internal static int s_InFlight;
		static readonly Dictionary<string, byte[]> s_BundleCache = new Dictionary<string, byte[]>();
		static readonly object s_CacheLock = new object();

		readonly string m_Url;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly object m_Lock = new object();
		volatile bool m_IsDone;
		float m_Progress;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		string m_CacheKey;
		AssetBundle m_Bundle;
		bool m_Disposed;

		/// <summary>GET the url; a file:// url or a plain path reads the file.</summary>
		public WWW(string url)
		{
			m_Url = url;
			Start(null, null);
		}

		/// <summary>POST the data with the headers; with null data, a GET with the headers.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Start(postData, headers);
		}

		// For LoadFromCacheOrDownload: done at once from cached data, or a GET whose data is then cached.
		WWW(string cacheKey, string url, byte[] cached)
		{
			m_Url = url;
			m_CacheKey = cacheKey;
			if (cached != null)
			{
				m_Bytes = cached;
				m_Progress = 1f;
				m_Headers["STATUS"] = "HTTP/1.1 200 OK";
				m_IsDone = true;
			}
			else
			{
				Start(null, null);
			}
		}

		public bool isDone { get { return m_IsDone; } }

		bool IYieldWait.keepWaiting { get { return !m_IsDone; } }

		/// <summary>Download progress, 0 to 1.</summary>
		public float progress { get { lock (m_Lock) { return m_Progress; } } }

		/// <summary>Null on success; the status text (e.g. "404 Not Found") or the failure message otherwise.</summary>
		public string error { get { return m_IsDone ? m_Error : null; } }

		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

		/// <summary>The body as UTF-8 text (a leading byte-order mark is dropped).</summary>
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>Response headers with upper-case names, plus "STATUS" (the status line).</summary>
		public Dictionary<string, string> responseHeaders
		{
			get { return m_IsDone ? m_Headers : new Dictionary<string, string>(); }
		}

		/// <summary>A new texture from the downloaded image (a blank 8x8 one if the data is not an image).</summary>
		public Texture2D texture
		{
			get { return Texture2D.FromBytes(bytes, string.Empty); }
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			return AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(StripQuery(m_Url)) ?? string.Empty);
		}

		/// <summary>The bundle made from the downloaded data; null until done, on error or for empty data.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_IsDone || m_Error != null || m_Bytes.Length == 0) return null;
				if (m_Bundle == null) m_Bundle = new AssetBundle(Path.GetFileNameWithoutExtension(StripQuery(m_Url)), m_Bytes);
				return m_Bundle;
			}
		}

		/// <summary>Aborts an unfinished request (it ends with an error).</summary>
		public void Dispose()
		{
			if (m_Disposed) return;
			m_Disposed = true;
			if (!m_IsDone)
			{
				m_Cancel.Cancel();
				Finish(null, "Request aborted", null, false);
			}
		}

		/// <summary>
		/// Loads a bundle from the cache when this url and version were downloaded before (since the last
		/// Caching.CleanCache()), otherwise downloads it and keeps it.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string key = url + "\n" + version;
			byte[] cached;
			lock (s_CacheLock)
			{
				s_BundleCache.TryGetValue(key, out cached);
			}
			return new WWW(key, url, cached);
		}

		internal static void ClearCache()
		{
			lock (s_CacheLock)
			{
				s_BundleCache.Clear();
			}
		}

		/// <summary>Form URL encoding as Unity does it: UTF-8, space as '+', lower-case hex.</summary>
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if ((b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9')
					|| b == '-' || b == '_' || b == '.' || b == '*' || b == '(' || b == ')' || b == '~') sb.Append((char)b);
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>Undoes EscapeURL: '+' is a space, %xx a byte; the bytes are read as UTF-8.</summary>
		public static string UnEscapeURL(string s)
		{
			if (s == null) return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
			List<byte> buf = new List<byte>(s.Length);
			byte[] tmp = new byte[4];
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				int hi, lo;
				if (c == '+') buf.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && (hi = Hex(s[i + 1])) >= 0 && (lo = Hex(s[i + 2])) >= 0)
				{
					buf.Add((byte)(hi * 16 + lo));
					i += 2;
				}
				else
				{
					int n = Encoding.UTF8.GetBytes(s, i, char.IsHighSurrogate(c) && i + 1 < s.Length ? 2 : 1, tmp, 0);
					if (n > 1 && char.IsHighSurrogate(c)) i++;
					for (int k = 0; k < n; k++) buf.Add(tmp[k]);
				}
			}
			return Encoding.UTF8.GetString(buf.ToArray());
		}

		static int Hex(char c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			return -1;
		}

		static string StripQuery(string u)
		{
			if (u == null) return string.Empty;
			int q = u.IndexOfAny(new[] { '?', '#' });
			return q >= 0 ? u.Substring(0, q) : u;
		}

		void Start(byte[] postData, Dictionary<string, string> headers)
		{
			string u = m_Url ?? string.Empty;
			// Copies, so the caller may change its dictionary or array afterwards.
			Dictionary<string, string> hdr = headers != null ? new Dictionary<string, string>(headers) : null;
			byte[] body = postData != null ? (byte[])postData.Clone() : null;
			CancellationToken ct = m_Cancel.Token;
			if (u.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
			{
				Finish(null, "Cannot open jar file " + u, null, false);
				return;
			}
			if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Interlocked.Increment(ref s_InFlight);
				Task.Run(() => HttpAsync(u, body, hdr, ct));
				return;
			}
			Interlocked.Increment(ref s_InFlight);
			Task.Run(() => ReadFile(u));
		}

		void ReadFile(string u)
		{
			string path = u;
			if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				path = Uri.UnescapeDataString(u.Substring("file://".Length));
			}
			try
			{
				byte[] data = File.ReadAllBytes(path);
				Finish(data, null, null, true);
			}
			catch (Exception ex)
			{
				Finish(null, "Couldn't open file " + path + " (" + ex.Message + ")", null, false);
			}
		}

		async Task HttpAsync(string u, byte[] body, Dictionary<string, string> hdr, CancellationToken ct)
		{
			try
			{
				using (HttpRequestMessage req = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, u))
				{
					if (body != null)
					{
						req.Content = new ByteArrayContent(body);
					}
					bool contentType = false;
					if (hdr != null)
					{
						foreach (KeyValuePair<string, string> h in hdr)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							{
								contentType = true;
								if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
							}
							else if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
							{
								// Set by the body itself.
							}
							else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
							{
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					if (req.Content != null && !contentType)
					{
						req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage res = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
					{
						Dictionary<string, string> rh = new Dictionary<string, string>();
						rh["STATUS"] = "HTTP/" + res.Version.Major + "." + res.Version.Minor + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);

						long? total = res.Content.Headers.ContentLength;
						MemoryStream ms = new MemoryStream();
						using (Stream s = await res.Content.ReadAsStreamAsync(ct).ConfigureAwait(false))
						{
							byte[] buf = new byte[16384];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length, ct).ConfigureAwait(false)) > 0)
							{
								ms.Write(buf, 0, n);
								if (total.HasValue && total.Value > 0)
								{
									lock (m_Lock) { m_Progress = Math.Min(0.99f, (float)((double)ms.Length / total.Value)); }
								}
							}
						}
						string err = null;
						int code = (int)res.StatusCode;
						if (code < 200 || code >= 300)
						{
							err = code + " " + (string.IsNullOrEmpty(res.ReasonPhrase) ? res.StatusCode.ToString() : res.ReasonPhrase);
						}
						Finish(ms.ToArray(), err, rh, err == null);
					}
				}
			}
			catch (OperationCanceledException) when (ct.IsCancellationRequested)
			{
				// Dispose has already finished the request.
			}
			catch (Exception ex)
			{
				Exception inner = ex;
				while (inner is HttpRequestException && inner.InnerException != null) inner = inner.InnerException;
				Finish(null, inner.Message, null, false);
			}
		}

		void Finish(byte[] data, string err, Dictionary<string, string> headers, bool ok)
		{
			lock (m_Lock)
			{
				if (m_IsDone) return;
				if (m_Url != null && !m_Url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) Interlocked.Decrement(ref s_InFlight);
				m_Bytes = data ?? new byte[0];
				m_Error = err;
				if (headers != null) m_Headers = headers;
				m_Progress = 1f;
				if (ok && m_CacheKey != null && m_Bytes.Length > 0)
				{
					lock (s_CacheLock)
					{
						s_BundleCache[m_CacheKey] = m_Bytes;
					}
				}
				m_IsDone = true;
			}
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		/// <summary>The fields url-encoded as name=value pairs joined by '&amp;'.</summary>
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly byte[] m_Data;
		Object m_MainAsset;
		bool m_Unloaded;

		internal AssetBundle(string name, byte[] data)
		{
			this.name = name ?? string.Empty;
			m_Data = data ?? new byte[0];
		}

		/// <summary>
		/// A blank placeholder named after the bundle; its type follows the data: PNG gives a Texture2D, WAV an
		/// AudioClip (length from the header), anything else a GameObject asset. Null after Unload.
		/// </summary>
		public Object mainAsset
		{
			get
			{
				if (m_Unloaded) return null;
				if (ReferenceEquals(m_MainAsset, null))
				{
					if (Texture2D.IsPng(m_Data)) m_MainAsset = Texture2D.FromBytes(m_Data, name);
					else if (AudioClip.IsWav(m_Data)) m_MainAsset = AudioClip.FromBytes(m_Data, name);
					else m_MainAsset = GameObject.CreateAsset(name);
				}
				return m_MainAsset;
			}
		}

		/// <summary>Unloads the bundle; with true, the asset loaded from it is destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (m_Unloaded) return;
			m_Unloaded = true;
			if (unloadAllLoadedObjects && !ReferenceEquals(m_MainAsset, null)) DestroyImmediate(m_MainAsset);
			m_MainAsset = null;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }

		/// <summary>Empties the cache of WWW.LoadFromCacheOrDownload.</summary>
		public static bool CleanCache()
		{
			WWW.ClearCache();
			return true;
		}
	}
}
