// Stand-in of the game's server: answers the game's endpoints from the users, saves, battles and replays kept in a data folder.
using System.Collections.Specialized;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;
using Rec = System.Collections.Generic.Dictionary<string, string>;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace GameServer;

public sealed class Server : IDisposable
{
	record Reply(int Code, byte[] Body, string Type, string Note);

	// Score fields the game sends with a save; the leaderboards and the PvP search read them back.
	static readonly string[] ScoreKeys = { "name", "profileName", "score", "level", "points", "badges", "intel", "honorPoints", "weeklyHonorPoints",
		"appVersion", "deviceName", "fbname", "facebooknm", "sessionCount", "sessionSaveCount", "activeBase", "udid", "idfa", "deviceType",
		"shieldEndTime", "underAttack", "country" };
	const int AttackWindow = 600;

	HttpListener listener;
	Thread thread;
	public int Port { get; private set; }
	public string DataDir { get; private set; }
	public string Url => "http://127.0.0.1:" + Port;

	public static string DefaultDataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "stealth-game-server");

	/// <summary>Starts serving on 127.0.0.1:port (0 picks a free port) with its files in dataDir; Stop or Dispose ends it.</summary>
	public static Server Start(int port, string dataDir)
	{
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		var s = new Server { Port = port, DataDir = Path.GetFullPath(dataDir ?? DefaultDataDir) };
		foreach (string d in new[] { "users", "sessions", "battles", "replays", "support" })
			Directory.CreateDirectory(Path.Combine(s.DataDir, d));
		// The game's fixed bot players (its tutorial opponent among them) are users from the start.
		foreach (Rec bot in JsonSerializer.Deserialize<List<Rec>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "BotUsers.json"))))
			if (s.LoadRec("users", bot["username"]) == null) s.SaveRec("users", bot["username"], bot);
		s.listener = new HttpListener();
		s.listener.Prefixes.Add(s.Url + "/");
		s.listener.Start();
		s.thread = new Thread(s.Loop) { IsBackground = true, Name = "GameServer" };
		s.thread.Start();
		return s;
	}

	public void Stop()
	{
		if (listener != null && listener.IsListening)
			listener.Close();
		thread?.Join(2000);
	}

	public void Dispose() => Stop();

	public static void Main(string[] args)
	{
		int port = 8765;
		string data = DefaultDataDir;
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--port") port = int.Parse(args[++i]);
			else if (args[i] == "--data") data = args[++i];
		}
		using Server server = Start(port, data);
		Console.WriteLine("[GameServer] listening on " + server.Url + ", data in " + server.DataDir);
		var done = new ManualResetEventSlim();
		Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (o, e) => done.Set();
		done.Wait();
	}

	void Loop()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch { break; }
			try { Handle(ctx); } catch (Exception e) { Console.WriteLine("[GameServer] " + e.Message); }
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		HttpListenerRequest req = ctx.Request;
		var p = new NameValueCollection(req.QueryString);
		var files = ReadBody(req, p);
		Reply r;
		try { r = Route(req.Url.AbsolutePath, p, files); }
		catch (Exception e) { r = Fail(e.Message, 500); }
		Console.WriteLine($"[GameServer] {req.HttpMethod} {req.Url.AbsolutePath} user={p["username"]} -> {r.Code} {r.Note}");
		ctx.Response.StatusCode = r.Code;
		ctx.Response.ContentType = r.Type;
		ctx.Response.ContentLength64 = r.Body.Length;
		ctx.Response.OutputStream.Write(r.Body);
		ctx.Response.Close();
	}

	/// <summary>Adds the form fields of a POST to p and returns its files (multipart, as WWWForm sends them).</summary>
	static Dictionary<string, byte[]> ReadBody(HttpListenerRequest req, NameValueCollection p)
	{
		var files = new Dictionary<string, byte[]>();
		if (!req.HasEntityBody) return files;
		var ms = new MemoryStream();
		req.InputStream.CopyTo(ms);
		byte[] body = ms.ToArray();
		string type = req.ContentType ?? "";
		Match bm = Regex.Match(type, "boundary=\"?([^\";]+)");
		if (!bm.Success) {
			if (type.StartsWith("application/x-www-form-urlencoded")) p.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
			return files;
		}
		byte[] boundary = Encoding.ASCII.GetBytes("--" + bm.Groups[1].Value);
		int pos = body.AsSpan().IndexOf(boundary);
		while (pos >= 0) {
			int start = pos + boundary.Length;
			int next = body.AsSpan(start).IndexOf(boundary);
			if (next < 0) break;
			next += start;
			int head = body.AsSpan(start, next - start).IndexOf("\r\n\r\n"u8);
			if (head >= 0) {
				string headers = Encoding.UTF8.GetString(body, start, head);
				byte[] data = body[(start + head + 4)..Math.Max(start + head + 4, next - 2)];
				string name = Regex.Match(headers, "(?<!file)name=\"?([^\";\r\n]*)").Groups[1].Value;
				if (headers.Contains("filename=")) files[name] = data;
				else p[name] = Encoding.UTF8.GetString(data);
			}
			pos = next;
		}
		return files;
	}

	Reply Route(string path, NameValueCollection p, Dictionary<string, byte[]> files)
	{
		Rec user = FindUser(p["username"]);
		switch (path) {
		case "/ping.json": return Ok(new Obj { ["online"] = 1 }, "pong");
		case "/game-info/latest-version.json": return LatestVersion(user, p);
		case "/users/login.json": return Login(user, p);
		case "/game-info/download.json": return GameInfoZip();
		case "/users/get-static-session.json":
		case "/users/getPvPSession.json":
			return user != null && File.Exists(SessionPath(user["username"])) ? Zip(File.ReadAllBytes(SessionPath(user["username"])), "session of " + user["username"]) : Fail("no session stored", 404);
		case "/users/add-static-session.json": return AddSession(user, p, files);
		case "/users/delete.json":
			if (user == null) return Fail("unknown user");
			File.Delete(RecPath("users", user["username"]));
			File.Delete(SessionPath(user["username"]));
			return Ok(new Obj { ["username"] = user["username"] }, "deleted");
		case "/users/logoutUser.json": return Mark(user, new Rec { ["online"] = "0" });
		case "/users/start-session.json": return Mark(user, new Rec { ["online"] = "1", ["lastSeen"] = Now.ToString(), ["deviceId"] = p["deviceId"], ["deviceToken"] = p["deviceToken"], ["appVersion"] = p["appVersion"] });
		case "/users/addHonorPoints.json":
			return Mark(user, new Rec { ["honorPoints"] = N(p["honorPoints"]).ToString(), ["weeklyHonorPoints"] = N(p["weeklyHonorPoints"]).ToString(), ["whpWeek"] = WeekId() });
		case "/support/send.json": {
			Rec mail = new Rec { ["ts"] = Now.ToString() };
			foreach (string k in p.AllKeys) if (k != null) mail[k] = p[k];
			string id = Now + "-" + Guid.NewGuid().ToString("N")[..8];
			SaveRec("support", id, mail);
			return Ok(new Obj { ["ticketId"] = id }, "mail stored");
		}
		case "/users/leader-board.json": return Board(user, p, false, "users", (int)Math.Max(1, N(p["count"])));
		case "/users/globalLeaderBoard.json": return Board(user, p, false, "global", (int)Math.Max(1, N(p["limit"] ?? "20")));
		case "/users/weeklyLeaderBoard.json": return Board(user, p, true, "users", 20);
		case "/battle/validBaseUsers.json": return ValidBaseUsers(user, p);
		case "/battle/startPvPBattle.json":
			// The fallback bots have no opponent id; only a bot battle may come without one.
			if (user == null || string.IsNullOrEmpty(p["neighbour"]) && p["isBot"] != "1") return Fail("unknown user or opponent");
			return Ok(new Obj { ["battleId"] = NewBattle(user["username"], p["neighbour"], p["isBot"] == "1" ? "1" : "0")["challengeId"] }, "battle started");
		case "/battle/endPvPBattle.json": return EndBattle(Resolve(p["battleId"], user), p);
		case "/battle/revenge.json": return Revenge(user, LoadRec("battles", p["battleId"]));
		case "/battle/battle-info.json": return Logs(user, p, false);
		case "/battle/attackedList.json": return Logs(user, p, true);
		case "/battle/checkOnline.json":
			if (user == null) return Fail("unknown user");
			bool online = Get(user, "online") == "1" && Now - N(Get(user, "lastSeen")) < AttackWindow;
			return Ok(new Obj { ["username"] = user["username"], ["isOnline"] = online ? 1 : 0 }, online ? "online" : "offline");
		case "/battle/uploadReplayFile.json": {
			Rec b = Resolve(p["battleId"], user);
			if (b == null || !files.TryGetValue("replayFile", out byte[] zip) || !IsZip(zip)) return Fail("unknown battle or no replay file");
			File.WriteAllBytes(ReplayPath(b["challengeId"]), zip);
			b["sessionFile"] = b["challengeId"] + ".zip";
			SaveRec("battles", b["challengeId"], b);
			return Ok(new Obj { ["battleId"] = b["challengeId"] }, "replay stored");
		}
		case "/battle/downloadReplayFile.json": {
			Rec b = LoadRec("battles", p["battleId"]);
			bool mine = b != null && user != null && (b["attacker"] == user["username"] || b["defender"] == user["username"]);
			return mine && File.Exists(ReplayPath(b["challengeId"])) ? Zip(File.ReadAllBytes(ReplayPath(b["challengeId"])), "replay " + b["challengeId"]) : Fail("no replay for this battle", 404);
		}
		case "/sprites/get.json": return Fail("no sprite stored", 404);
		case "/iap/gauthorize.json": return Fail("purchase not verified");
		}
		return Fail("unknown endpoint", 404);
	}

	Reply LatestVersion(Rec user, NameValueCollection p)
	{
		var r = new Obj { ["ts"] = Now, ["version"] = gameInfoVersion, ["isLogin"] = user != null, ["isUserSessionExists"] = user != null && File.Exists(SessionPath(user["username"])),
			["manuallyModified"] = N(Get(user, "manuallyModified")), ["level"] = N(Get(user, "level")), ["sessionCount"] = N(Get(user, "sessionCount")),
			["sessionSaveCount"] = N(Get(user, "sessionSaveCount")), ["honorPoints"] = N(Get(user, "honorPoints")), ["whp"] = Whp(user), ["underAttack"] = 0,
			["LeagueExpiry"] = WeekEnd(), ["lgid"] = WeekId(), ["lRank"] = 0, ["name"] = Name(user) };
		if (user != null) {
			string me = user["username"];
			r["skUDID"] = me;
			r["lRank"] = Ranked(Users(), true).FindIndex(u => u["username"] == me) + 1;
			Rec attack = Battles().Where(b => b["defender"] == me && b["status"] == "0" && Now - N(b["startTs"]) < AttackWindow).OrderBy(b => N(b["startTs"])).LastOrDefault();
			if (attack != null) {
				r["underAttack"] = 1;
				r["battleTS"] = N(attack["startTs"]);
			}
			Mark(user, new Rec { ["online"] = "1", ["lastSeen"] = Now.ToString(), ["language"] = p["language"] ?? Get(user, "language") });
		}
		return Ok(r, user == null ? "not registered" : "registered");
	}

	Reply Login(Rec user, NameValueCollection p)
	{
		bool isNew = user == null;
		if (isNew) {
			string id = string.IsNullOrEmpty(p["username"]) ? Guid.NewGuid().ToString("N") : p["username"];
			user = new Rec { ["username"] = id, ["name"] = "", ["profileName"] = "", ["honorPoints"] = "0", ["created"] = Now.ToString() };
		}
		foreach (string k in new[] { "deviceId", "facebookId", "installAppVersion", "useridfa", "deviceType", "platform" })
			if (!string.IsNullOrEmpty(p[k])) user[k] = p[k];
		user["online"] = "1";
		user["lastSeen"] = Now.ToString();
		SaveRec("users", user["username"], user);
		var det = new Obj { ["username"] = user["username"], ["skUDID"] = user["username"], ["name"] = Name(user), ["facebookId"] = Get(user, "facebookId") };
		return Ok(new Obj { ["userDet"] = det, ["isNew"] = isNew ? 1 : 0 }, (isNew ? "registered " : "logged in ") + user["username"]);
	}

	Reply GameInfoZip()
	{
		string dir = GameInfoDir();
		if (dir == null) return Fail("no game info", 404);
		var ms = new MemoryStream();
		using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (string f in new[] { "GameInfo.json", "announcements.json" })
				if (File.Exists(Path.Combine(dir, f))) zip.CreateEntryFromFile(Path.Combine(dir, f), f);
		return Zip(ms.ToArray(), "game info " + gameInfoVersion);
	}

	Reply AddSession(Rec user, NameValueCollection p, Dictionary<string, byte[]> files)
	{
		if (user == null) return Fail("unknown user");
		if (!files.TryGetValue("staticFile", out byte[] zip) || !IsZip(zip)) return Fail("no session file");
		File.WriteAllBytes(SessionPath(user["username"]), zip);
		// A save uploaded by another player (after a raid) marks the base as changed; its honour
		// points are not taken, as the battle results already moved them.
		bool byOther = p["manuallyModified"] == "1";
		foreach (string k in ScoreKeys)
			if (p[k] != null && !(byOther && k.EndsWith("onorPoints"))) user[k] = p[k];
		if (!byOther && p["weeklyHonorPoints"] != null) user["whpWeek"] = WeekId();
		user["manuallyModified"] = byOther ? "1" : "0";
		SaveRec("users", user["username"], user);
		return Ok(new Obj { ["username"] = user["username"] }, "session stored");
	}

	Reply ValidBaseUsers(Rec user, NameValueCollection p)
	{
		if (user == null) return Fail("unknown user");
		long trophies = N(p["trophies"]);
		var attacked = Battles().Where(b => b["status"] == "0" && Now - N(b["startTs"]) < AttackWindow).Select(b => b["defender"]).ToHashSet();
		var list = Users().Where(u => u["username"] != user["username"] && File.Exists(SessionPath(u["username"])) && Get(u, "activeBase") != "0"
				&& N(Get(u, "shieldEndTime")) <= Now && !attacked.Contains(u["username"]))
			.OrderBy(u => Math.Abs(N(Get(u, "honorPoints")) - trophies)).Take((int)Math.Max(1, N(p["limit"] ?? "10")))
			.Select(u => (object)new Obj { ["username"] = u["username"], ["name"] = Get(u, "name"), ["scores"] = Scores(u) }).ToList();
		return Ok(new Obj { ["users"] = list }, list.Count + " opponents");
	}

	Reply EndBattle(Rec b, NameValueCollection p)
	{
		if (b == null) return Fail("unknown battle");
		if (b["status"] == "0") {
			b["status"] = p["status"] == "1" ? "1" : "2";
			b["intel"] = N(p["intel"]).ToString();
			b["starrating"] = N(p["damageStatus"]).ToString();
			b["honorPoints"] = N(p["honorPoints"]).ToString();
			b["endTs"] = Now.ToString();
			SaveRec("battles", b["challengeId"], b);
			// The defender is offline, so the server moves its honour points; the attacker reports its own.
			Rec d = b["isBot"] == "1" ? null : LoadRec("users", b["defender"]);
			if (d != null) {
				long hp = N(b["honorPoints"]) * (b["status"] == "1" ? -1 : 1);
				Mark(d, new Rec { ["honorPoints"] = Math.Max(0, N(Get(d, "honorPoints")) + hp).ToString(), ["weeklyHonorPoints"] = (Whp(d) + hp).ToString(), ["whpWeek"] = WeekId() });
			}
		}
		return Ok(new Obj { ["battleId"] = b["challengeId"], ["result"] = b["status"] }, "battle " + b["challengeId"] + " ended " + b["status"]);
	}

	/// <summary>username is one player of battleId, the other now raids it in a new battle: the attacked player's revenge from the
	/// battle log (username its attacker) or the attacker's paid retry from the result screen (username its defender). Each one is
	/// a new battle, the newest linked; only the defender's revenge marks the battle as revenged.</summary>
	Reply Revenge(Rec user, Rec b)
	{
		if (b == null || user == null || b["attacker"] != user["username"] && b["defender"] != user["username"] || b["status"] == "0") return Fail("unknown battle");
		Rec nb = NewBattle(b["attacker"] == user["username"] ? b["defender"] : b["attacker"], user["username"], "0");
		nb["revengeOf"] = b["challengeId"];
		SaveRec("battles", nb["challengeId"], nb);
		if (nb["attacker"] == b["defender"]) b["revenge"] = "1";
		b["revengeBattle"] = nb["challengeId"];
		SaveRec("battles", b["challengeId"], b);
		return Ok(new Obj { ["battleId"] = nb["challengeId"] }, "revenge battle " + nb["challengeId"]);
	}

	/// <summary>The finished battles of the user, oldest first: as attacker (attackedList) or as defender (battle-info).</summary>
	Reply Logs(Rec user, NameValueCollection p, bool asAttacker)
	{
		if (user == null) return Fail("unknown user");
		string me = user["username"], side = asAttacker ? "attacker" : "defender";
		var list = Battles().Where(b => b[side] == me && b["status"] != "0" && N(Get(b, "endTs")) > N(p["fromTS"])).OrderBy(b => N(b["endTs"]))
			.TakeLast((int)Math.Max(1, N(p["limit"] ?? "10"))).Select(b => {
				var row = new Obj();
				foreach (string k in new[] { "challengeId", "status", "intel", "honorPoints", "starrating", "revenge", "isBot" }) row[k] = b[k];
				row["sessionFile"] = Get(b, "sessionFile") == "" ? " " : b["sessionFile"];
				row["ts"] = N(b["endTs"]);
				string other = asAttacker ? b["defender"] : b["attacker"];
				Rec o = LoadRec("users", other);
				if (asAttacker) {
					row["opponent"] = new Rec { ["username"] = other, ["name"] = o == null ? other : Get(o, "name"), ["profileName"] = Get(o, "profileName"), ["honorPoints"] = N(Get(o, "honorPoints")).ToString() };
				} else {
					row["username"] = other;
					row["name"] = o == null ? other : Get(o, "name");
					row["scores"] = Scores(o);
				}
				return (object)row;
			}).ToList();
		return Ok(new Obj { ["list"] = list }, list.Count + " battles");
	}

	Reply Board(Rec user, NameValueCollection p, bool weekly, string key, int limit)
	{
		var battles = Battles();
		List<Rec> all = Users();
		int page = (int)Math.Max(1, N(p["page"]));
		Func<List<Rec>, List<object>> rows = users => Ranked(users, weekly).Select((u, i) => (rank: i + 1, u)).Skip((page - 1) * limit).Take(limit).Select(x => {
			var row = new Obj { ["un"] = x.u["username"], ["pn"] = Name(x.u), ["rank"] = x.rank.ToString(), ["level"] = N(Get(x.u, "level")), ["hp"] = N(Get(x.u, "honorPoints")),
				["attackWon"] = battles.Count(b => b["attacker"] == x.u["username"] && b["status"] == "1"), ["defenceWon"] = battles.Count(b => b["defender"] == x.u["username"] && b["status"] == "2") };
			if (weekly) row["whp"] = Whp(x.u);
			return (object)row;
		}).ToList();
		var r = new Obj { [key] = rows(all), ["usersRank"] = (user == null ? 0 : Ranked(all, weekly).FindIndex(u => u["username"] == user["username"]) + 1).ToString() };
		if (key == "global") {
			string country = p["country"] ?? Get(user, "country");
			r["local"] = rows(all.Where(u => Get(u, "country") == country).ToList());
		}
		if (weekly) {
			r["lgid"] = WeekId();
			r["LeagueExpiry"] = WeekEnd();
		}
		return Ok(r, all.Count + " players ranked");
	}

	List<Rec> Ranked(List<Rec> users, bool weekly) =>
		users.OrderByDescending(u => weekly ? Whp(u) : N(Get(u, "honorPoints"))).ThenByDescending(u => N(Get(u, "honorPoints"))).ThenBy(u => u["username"]).ToList();

	Rec NewBattle(string attacker, string defender, string isBot)
	{
		string id = Guid.NewGuid().ToString("N");
		var b = new Rec { ["challengeId"] = id, ["attacker"] = attacker, ["defender"] = defender, ["isBot"] = isBot, ["startTs"] = Now.ToString(), ["endTs"] = "0",
			["status"] = "0", ["intel"] = "0", ["honorPoints"] = "0", ["starrating"] = "0", ["revenge"] = "0", ["sessionFile"] = "" };
		SaveRec("battles", id, b);
		return b;
	}

	/// <summary>The battle the user fights as attacker under this id, following the newest revenge or retry from the battle it answers.</summary>
	Rec Resolve(string battleId, Rec user)
	{
		Rec b = LoadRec("battles", battleId);
		if (b == null || user == null) return null;
		Rec next = LoadRec("battles", Get(b, "revengeBattle"));
		if (next != null && next["attacker"] == user["username"])
			b = next;
		return b["attacker"] == user["username"] ? b : null;
	}

	Reply Mark(Rec user, Rec fields)
	{
		if (user == null) return Fail("unknown user");
		foreach (var kv in fields) if (kv.Value != null) user[kv.Key] = kv.Value;
		SaveRec("users", user["username"], user);
		return Ok(new Obj { ["username"] = user["username"] }, "updated");
	}

	Rec FindUser(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		return LoadRec("users", name) ?? Users().FirstOrDefault(u => Get(u, "facebookId") == name);
	}

	static Rec Scores(Rec u)
	{
		var s = new Rec();
		foreach (string k in ScoreKeys) s[k] = Get(u, k);
		s["honorPoints"] = N(s["honorPoints"]).ToString();
		return s;
	}

	static string Name(Rec u) => Get(u, "profileName") != "" ? Get(u, "profileName") : Get(u, "name");
	static string Get(Rec r, string k) => r != null && r.TryGetValue(k, out string v) && v != null ? v : "";
	static long N(string s) => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : 0;
	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	static long Whp(Rec u) => Get(u, "whpWeek") == WeekId() ? N(Get(u, "weeklyHonorPoints")) : 0;
	static string WeekId() => $"{ISOWeek.GetYear(DateTime.UtcNow)}W{ISOWeek.GetWeekOfYear(DateTime.UtcNow):00}";
	static long WeekEnd() => new DateTimeOffset(ISOWeek.ToDateTime(ISOWeek.GetYear(DateTime.UtcNow), ISOWeek.GetWeekOfYear(DateTime.UtcNow), DayOfWeek.Monday).AddDays(7), TimeSpan.Zero).ToUnixTimeSeconds();
	static bool IsZip(byte[] b) => b.Length > 4 && b[0] == 'P' && b[1] == 'K';

	string RecPath(string kind, string id) => Path.Combine(DataDir, kind, Regex.Replace(id, "[^A-Za-z0-9_.-]", "_") + ".json");
	string SessionPath(string user) => Path.ChangeExtension(RecPath("sessions", user), ".zip");
	string ReplayPath(string battle) => Path.ChangeExtension(RecPath("replays", battle), ".zip");
	Rec LoadRec(string kind, string id) => !string.IsNullOrEmpty(id) && File.Exists(RecPath(kind, id)) ? JsonSerializer.Deserialize<Rec>(File.ReadAllText(RecPath(kind, id))) : null;
	void SaveRec(string kind, string id, Rec r) => File.WriteAllText(RecPath(kind, id), JsonSerializer.Serialize(r));
	List<Rec> All(string kind) => Directory.GetFiles(Path.Combine(DataDir, kind), "*.json").Select(f => JsonSerializer.Deserialize<Rec>(File.ReadAllText(f))).ToList();
	List<Rec> Users() => All("users");
	List<Rec> Battles() => All("battles");

	/// <summary>GameInfo.json and announcements.json: from the Data/ copied beside the server.</summary>
	static string GameInfoDir()
	{
		string dir = Path.Combine(AppContext.BaseDirectory, "Data");
		return File.Exists(Path.Combine(dir, "GameInfo.json")) ? dir : null;
	}

	// Hashed once per server start: the files don't change while it runs.
	readonly string gameInfoVersion = GameInfoVersion();

	static string GameInfoVersion()
	{
		string dir = GameInfoDir();
		if (dir == null) return "0";
		byte[] all = new[] { "GameInfo.json", "announcements.json" }.Select(f => Path.Combine(dir, f)).Where(File.Exists).SelectMany(File.ReadAllBytes).ToArray();
		return Convert.ToHexString(SHA1.HashData(all))[..10].ToLowerInvariant();
	}

	static Reply Ok(Obj fields, string note)
	{
		var r = new Obj { ["status"] = "success" };
		foreach (var kv in fields) r[kv.Key] = kv.Value;
		return new Reply(200, JsonSerializer.SerializeToUtf8Bytes(r), "application/json", note);
	}

	static Reply Fail(string message, int code = 200) =>
		new Reply(code, JsonSerializer.SerializeToUtf8Bytes(new Obj { ["status"] = "failure", ["message"] = message }), "application/json", "failure: " + message);

	static Reply Zip(byte[] zip, string note) => new Reply(200, zip, "application/zip", note);
}
