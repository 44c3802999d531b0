// The game server's stand-in: HTTP on 127.0.0.1 (System.Net.HttpListener), the REST calls, resources, stats and payments.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace GameServerStandIn
{
	public class GameServerOptions
	{
		public int MaxLevel = 1;                 // where a new player starts
		public string ApiSecret = "secret";      // AppConfig.API_SECRET
		public Func<double> Clock;               // server time in seconds (default: a fixed epoch plus the time since start)
	}

	public partial class GameServer
	{
		public readonly ServerState State;
		readonly GameServerOptions _options;
		readonly Stopwatch _watch = Stopwatch.StartNew();
		HttpListener _listener;
		readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>();

		public string Url { get; private set; }
		public int Port { get; private set; }

		public GameServer(GameServerOptions options = null)
		{
			_options = options ?? new GameServerOptions();
			State = new ServerState(_options.MaxLevel);
		}

		public double Now { get { return _options.Clock != null ? _options.Clock() : 1500000000.0 + _watch.Elapsed.TotalSeconds; } }

		// Listens on http://127.0.0.1:port/ (0 = a free port).
		public GameServer Start(int port = 0)
		{
			for (int attempt = 0; ; attempt++) {
				int p = port;
				if (p == 0) {
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					p = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try {
					l.Start();
				} catch (HttpListenerException) {
					l.Close();
					if (port != 0 || attempt > 5) throw;
					continue;
				}
				_listener = l;
				Port = p;
				Url = "http://127.0.0.1:" + p;
				break;
			}
			Task.Run(Loop);
			return this;
		}

		public void Stop()
		{
			if (_listener == null) return;
			_listener.Close();
			_listener = null;
		}

		async Task Loop()
		{
			HttpListener l = _listener;
			while (l != null && l.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = await l.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			string type = "text/plain";
			byte[] body;
			try {
				byte[] input;
				using (MemoryStream ms = new MemoryStream()) {
					ctx.Request.InputStream.CopyTo(ms);
					input = ms.ToArray();
				}
				string[] seg = ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
				lock (State) {
					body = Route(ctx.Request, seg, input, ref status, ref type);
				}
			} catch (Exception e) {
				status = 500;
				body = Encoding.UTF8.GetBytes("error: " + e.Message);
			}
			try {
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			} catch (Exception) {
			}
		}

		static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

		byte[] Route(HttpListenerRequest req, string[] seg, byte[] input, ref int status, ref string type)
		{
			string first = seg.Length > 0 ? seg[0] : string.Empty;
			if (first == "gateway.php") {
				if (req.HttpMethod != "POST") return Text("AMF gateway");
				type = "application/x-amf";
				return Gateway(input, ref status);
			}
			if (first == "stats") return Stats(Form(req, input), ref status);
			if (first == "og") { // Facebook story posts: logged
				string story = seg.Last() + " " + string.Join(" ", Form(req, input).Select(kv => kv.Key + "=" + kv.Value));
				State.Stories.Add(story);
				Console.WriteLine("[og] " + story);
				return Text("ok");
			}
			if (first == "resources" && seg.Length == 4) return Resource(seg[1], seg[3], ref status, ref type);
			if (first == "avatar" && seg.Length == 2 && seg[1].EndsWith(".png")) {
				type = "image/png";
				return Image("avatar:" + seg[1], 50, 50, false);
			}
			if (first == "xpromo") {
				type = "application/json";
				string what = seg.Length > 1 ? seg[1] : string.Empty;
				if (what == "android" || what == "ios") return Text(GameData.Json(new Dictionary<string, string> { { "game_name", "card_safari_two" }, { "text", "Try Another Game!" } }));
				if (what == "games") {
					return Text(GameData.Json(new[] { "card_safari_two", "mahjong_safari" }.Select(g => new Dictionary<string, string> {
						{ "game_id", g }, { "name", g.Replace('_', ' ') }, { "url", Url + "/xpromo/open/" + g }, { "image", Url + "/avatar/" + g + ".png" } })));
				}
			}
			if (first == "api") {
				if (seg.Length == 1) return Text("ok");
				Dictionary<string, string> a = new Dictionary<string, string>();
				for (int i = 2; i + 1 < seg.Length; i += 2) a[seg[i]] = seg[i + 1];
				type = "application/json";
				switch (seg[1]) {
					case "initMobi": return Init(a, false, ref status);
					case "init": return Init(a, true, ref status);
					case "mobileFbMerge": return Merge(a, ref status);
					case "verifyAndroidMobilePayments": type = "text/xml"; return Verify(Form(req, input), false, ref status);
					case "verifyAndroidPayments": type = "text/xml"; return Verify(Form(req, input), true, ref status);
				}
			}
			if (seg.Length == 0) return Text("ok");
			status = 404;
			return Text("404 Not Found");
		}

		public static string Md5(string s)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s ?? string.Empty))).ToLowerInvariant();
		}

		byte[] Fail(ref int status, int code, string message)
		{
			status = code;
			return Text(GameData.Json(new Dictionary<string, string> { { "error", message } }));
		}

		// The init handshake (guest or Facebook); every scalar as a JSON string.
		byte[] Init(Dictionary<string, string> a, bool fb, ref int status)
		{
			string hash = a.GetValueOrDefault("hash");
			User u;
			if (fb) {
				string uid = a.GetValueOrDefault("uid"), token = a.GetValueOrDefault("token");
				if (uid == null || hash != Md5(uid + token + _options.ApiSecret)) return Fail(ref status, 403, "bad hash");
				u = State.Facebook(uid);
			} else {
				string device = a.GetValueOrDefault("device_id");
				if (device == null || hash != Md5(device + _options.ApiSecret)) return Fail(ref status, 403, "bad hash");
				u = State.Guest(device);
			}
			int day = (int)Math.Floor(Now / 86400);
			bool bonus = u.BonusDay != day;
			if (bonus) {
				u.Consecutive = u.BonusDay == day - 1 ? u.Consecutive + 1 : 1;
				u.BonusDay = day;
				u.BonusCoins = GameData.CoinsForDay * Math.Min(u.Consecutive, 5);
			}
			Dictionary<string, object> r = new Dictionary<string, object>();
			r["gameServer"] = Url + "/gateway.php";
			r["stats_url"] = Url + "/stats";
			r["userData"] = new Dictionary<string, string> { { "userId", u.Id } };
			r["dailyBonus"] = new Dictionary<string, string> { { "consecutive", u.Consecutive.ToString() }, { "isBonus", bonus ? "1" : "0" } };
			r["livesXpromoUrl"] = Url + "/xpromo/";
			r["paymentPackages"] = GameData.Packages();
			return Text(GameData.Json(r));
		}

		// The guest's progress goes to the Facebook account.
		byte[] Merge(Dictionary<string, string> a, ref int status)
		{
			string uid = a.GetValueOrDefault("uid"), token = a.GetValueOrDefault("token"), device = a.GetValueOrDefault("device_id");
			if (uid == null || a.GetValueOrDefault("hash") != Md5(uid + token + _options.ApiSecret)) return Fail(ref status, 403, "bad hash");
			string mobi;
			User guest = device != null && State.DeviceToMobi.TryGetValue(device, out mobi) ? State.Find("mobi", mobi) : null;
			State.Merge(guest, State.Facebook(uid));
			return Text("{\"userData\":true}");
		}

		// R5/R6: a purchase is verified once per order; coins packages add coins, the lives packages change the lives.
		byte[] Verify(Dictionary<string, string> f, bool fb, ref int status)
		{
			string hash = f.GetValueOrDefault("hash");
			User u;
			if (fb) {
				string uid = f.GetValueOrDefault("uid");
				u = uid != null && hash == Md5(uid + f.GetValueOrDefault("token") + _options.ApiSecret) ? State.Find("fb", uid) : null;
			} else {
				string device = f.GetValueOrDefault("device_id"), mobi;
				u = device != null && hash == Md5(device + _options.ApiSecret) && State.DeviceToMobi.TryGetValue(device, out mobi) ? State.Find("mobi", mobi) : null;
			}
			if (u == null) return Fail(ref status, 403, "unknown user or bad hash");
			string order = f.GetValueOrDefault("order_id");
			int package;
			if (string.IsNullOrEmpty(order) || State.Orders.Contains(order)) return Fail(ref status, 409, "order missing or already verified");
			if (!int.TryParse(f.GetValueOrDefault("package_id"), out package) || package < 1 || package > 14) return Fail(ref status, 400, "unknown package");
			State.Orders.Add(order);
			double now = Now;
			if (package <= 10) {
				u.Cash += int.Parse(GameData.Packages()[package - 1]["currency"]);
			} else if (package <= 12) {
				u.FreeUntil = Math.Max(u.FreeUntil, now) + (package == 11 ? 7 : 1) * 86400;
			} else if (package == 13) {
				u.SetLives(u.LivesNow(now), now);
				u.LifeSlots = Math.Min(GameData.MaxLifeSlots, u.LifeSlots + 1);
			} else {
				u.SetLives(u.LifeSlots, now);
			}
			return Text("<?xml version=\"1.0\"?><response><status>1</status><package>" + package + "</package><cash>" + u.Cash + "</cash></response>");
		}

		// Stats events are checked, counted by type and dropped (the last ones are kept for a look).
		byte[] Stats(Dictionary<string, string> f, ref int status)
		{
			string uid = f.GetValueOrDefault("userId");
			if (uid == null || f.GetValueOrDefault("hash") != Md5(uid)) return Fail(ref status, 400, "bad hash");
			using (JsonDocument doc = JsonDocument.Parse(Convert.FromBase64String(f.GetValueOrDefault("data") ?? string.Empty))) {
				foreach (JsonElement e in doc.RootElement.EnumerateArray()) {
					JsonElement t;
					string kind = e.TryGetProperty("type", out t) ? t.ToString() : "?";
					State.StatsByType[kind] = State.StatsByType.GetValueOrDefault(kind) + 1;
					State.Stats.Add(e.GetRawText());
				}
			}
			if (State.Stats.Count > 100) State.Stats.RemoveRange(0, State.Stats.Count - 100);
			return Text("ok");
		}

		// Blank JPEG pictures of the names the game asks for.
		byte[] Resource(string folder, string file, ref int status, ref string type)
		{
			int n;
			string stem = file.EndsWith(".jpg") ? file.Substring(0, file.Length - 4) : string.Empty;
			bool ok = false;
			int w = 320, h = 200;
			if (folder == "MapBackgrounds_07_2015" && stem.StartsWith("map_") && int.TryParse(stem.Substring(4).TrimEnd('_'), out n)) {
				ok = n >= 3 && n <= 43 && stem.EndsWith("_") == (n == 23 || n == 33 || n == 34 || n == 35);
				w = 256; h = 206;
			} else if (folder == "LevelsBackgrounds" && stem.StartsWith("zone-") && int.TryParse(stem.Substring(5), out n)) {
				ok = n >= 1 && n <= 33;
			} else if (folder == "Story" && stem.StartsWith("story_") && int.TryParse(stem.Substring(6), out n)) {
				ok = n >= 1 && n <= 4;
			}
			if (!ok) {
				status = 404;
				return Text("404 Not Found");
			}
			type = "image/jpeg";
			return Image(folder + "/" + file, w, h, true);
		}

		byte[] Image(string key, int w, int h, bool jpg)
		{
			byte[] bytes;
			if (_images.TryGetValue(key, out bytes)) return bytes;
			int seed = key.Aggregate(7, (s, c) => s * 31 + c) & 0xFFFFFF;
			byte[] pixels = new byte[w * h * 3];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = (byte)(128 + ((seed >> (8 * (i % 3))) & 0x7F));
			using (MemoryStream ms = new MemoryStream()) {
				ImageWriter writer = new ImageWriter();
				if (jpg) writer.WriteJpg(pixels, w, h, ColorComponents.RedGreenBlue, ms, 80);
				else writer.WritePng(pixels, w, h, ColorComponents.RedGreenBlue, ms);
				bytes = ms.ToArray();
			}
			_images[key] = bytes;
			return bytes;
		}

		// A posted form, url-encoded or multipart.
		static Dictionary<string, string> Form(HttpListenerRequest req, byte[] input)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			string ct = req.ContentType ?? string.Empty;
			string text = Encoding.UTF8.GetString(input);
			int b = ct.IndexOf("boundary=");
			if (ct.StartsWith("multipart/form-data") && b >= 0) {
				string boundary = "--" + ct.Substring(b + 9).Trim('"');
				foreach (string part in text.Split(boundary)) {
					int n = part.IndexOf("name="), end = part.IndexOf("\r\n\r\n");
					if (n < 0 || end < 0) continue;
					string name = part.Substring(n + 5, end - n - 5).Split(';', '\r')[0].Trim('"');
					string value = part.Substring(end + 4);
					f[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
				}
				return f;
			}
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				f[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
			return f;
		}
	}
}
