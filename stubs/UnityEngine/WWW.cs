// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP request (loopback hosts only) run in the background; a coroutine may yield it until isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

		// Requests in flight; the engine's frame loop waits for it to drop to 0.
		public static int pending;

		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		byte[] _bytes = new byte[0];
		Texture2D _texture;

		public readonly string url;
		public string error { get; private set; }
		public bool isDone { get { return _done; } }

		public WWW(string url) : this(url, null, (Hashtable)null) {}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {}

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, Pairs(headers)) {}

		WWW(string url, byte[] postData, IEnumerable<KeyValuePair<string, string>> headers)
		{
			this.url = url;
			Interlocked.Increment(ref pending);
			Task.Run(() => Send(postData, headers));
		}

		static IEnumerable<KeyValuePair<string, string>> Pairs(Hashtable h)
		{
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
			if (h != null)
				foreach (DictionaryEntry e in h) list.Add(new KeyValuePair<string, string>(e.Key.ToString(), Convert.ToString(e.Value)));
			return list;
		}

		async Task Send(byte[] postData, IEnumerable<KeyValuePair<string, string>> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				// Any host other than loopback ends with this message as the error in this stub,
				// unlike Unity's WWW, which connects to remote hosts.
				if (!uri.IsLoopback) throw new HttpRequestException("Cannot connect to destination host " + uri.Host + " (only loopback is reached)");
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage res = await _client.SendAsync(req, _cancel.Token))
				{
					_bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode)
						error = (int)res.StatusCode + " " + (string.IsNullOrEmpty(res.ReasonPhrase) ? res.StatusCode.ToString() : res.ReasonPhrase);
				}
			}
			catch (Exception e) { error = e.Message; }
			finally
			{
				_done = true;
				Interlocked.Decrement(ref pending);
			}
		}

		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }

		public string text { get { return _done ? Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF') : ""; } }

		// The reply decoded as an image, or a blank 8x8 texture when it is not one.
		public Texture2D texture
		{
			get
			{
				if (_texture == null && _done)
				{
					_texture = new Texture2D(8, 8);
					_texture.LoadImage(_bytes);
				}
				return _texture ?? new Texture2D(8, 8);
			}
		}

		public void Dispose() { _cancel.Cancel(); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
