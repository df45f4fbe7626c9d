// Stands in for the game server (not the server): plain HTTP on 127.0.0.1, on a free port unless one is
// given, answering <gameCode>/noticemsg.php, <gameCode>/auth.php and the commands LormevexServer posts to
// the game URL that AUTH hands out, in the client's "key=value&..." reply format, errors as ERRCODE.
// Users with their hearts, candies (money), gold, messages and co-op games live in memory, seeded from
// users.txt beside it; what the client checks is signed with SecurityData.SHAstring as the client does.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class GameServerStub
{
	public const int MAX_LIFE = 5;
	public const int LIFE_SECONDS = 480; // one heart back every 8 minutes while below MAX_LIFE
	public const int SEND_LIFE_SECONDS = 3600; // a heart to the same friend once an hour
	public const int COOP_SECONDS = 86400; // a co-op game stays open a day
	public const int CHEER_SECONDS = 3600; // its requester may hurry the friend once an hour
	public const int COOP_FREE = 3, COOP_GOLD = 5, COOP_REWARD = 300; // free co-op games a day, then gold each
	public const int PREMIUM_HEARTS = 3, KAKAO_MSGS = 20, INVITE_REWARD = 100, REVIEW_LIFE = 1;
	static readonly string[] INIT_TEXTS = { "K072", "K074", "K075", "K076", "K077", "K080", "K081", "K082", "K083",
		"K084", "K085", "K086", "K087", "K088", "K089", "K090", "K091", "K092" };

	public class User
	{
		public string id, token = "", skey = "", playCheck = "", chatroom = "";
		public int level = 1, exp, highScore, weekScore, lastWeekScore, life = MAX_LIFE, money, gold;
		public int premiumHeartN, kakaoMsgN, coopLeft, playing = -1; // playing: co-op game of the last START
		public bool agreed, reviewed;
		public DateTime lifeFrom, day, week;
		public List<string> friends = new List<string>(), invited = new List<string>();
		public List<Msg> msgs = new List<Msg>();
		public Dictionary<string, DateTime> lastSent = new Dictionary<string, DateTime>();
		public Dictionary<string, int> itemUse = new Dictionary<string, int>(); // games in a row with the item
	}

	/// <summary>code is the client's message item "KIND:SENDER:TEXT"; reward e.g. "LIFE:1" or "GOLD:50".</summary>
	public class Msg { public string code, reward; }

	public class CoGame
	{
		public int no, score1, score2, goal, reward, status = 1; // 1 open, 2 the friend plays, 0 closed
		public string req, fr = "";
		public bool frPlayed;
		public DateTime expires, nextCheer;
	}

	public readonly Dictionary<string, User> users = new Dictionary<string, User>();
	public readonly List<CoGame> coGames = new List<CoGame>();
	public readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	/// <summary>Moves the server's clock (hearts, cooldowns, days, weeks).</summary>
	public TimeSpan clockOffset = TimeSpan.Zero;
	public string BaseUrl { get; private set; }

	HttpListener listener;
	DateTime now, weekStart;
	int serial;
	readonly HashSet<string> orderIds = new HashSet<string>();
	readonly Random random = new Random();

	/// <summary>
	/// Loads the seed (by default stubs/GameServer/users.txt under the program's folder, then the lines of the file that
	/// the environment variable GAME_SERVER_SEED names, if any, which add to or replace its users and texts) and listens on
	/// 127.0.0.1:port, a free port when 0. Returns the base URL, e.g. "http://127.0.0.1:40123".
	/// </summary>
	public string Start(int port = 0, string seedFile = null)
	{
		Load(seedFile ?? Path.Combine(AppContext.BaseDirectory, "stubs", "GameServer", "users.txt"));
		if (seedFile == null && Environment.GetEnvironmentVariable("GAME_SERVER_SEED") != null) Load(Environment.GetEnvironmentVariable("GAME_SERVER_SEED"));
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		BaseUrl = "http://127.0.0.1:" + port;
		HttpListener l = listener;
		new Thread(() => Serve(l)) { IsBackground = true }.Start();
		return BaseUrl;
	}

	public void Stop()
	{
		if (listener != null) listener.Close();
		listener = null;
	}

	void Serve(HttpListener l)
	{
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); } catch (Exception) { return; }
			string reply;
			try
			{
				string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				lock (users) reply = Answer(ctx.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body));
			}
			catch (Exception e)
			{
				Console.WriteLine("[game server] " + e.Message);
				reply = Err(101);
			}
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "not found");
				ctx.Response.StatusCode = reply == null ? 404 : 200;
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}
	}

	string Answer(string path, NameValueCollection f)
	{
		now = DateTime.Now + clockOffset;
		while (now >= weekStart.AddDays(7))
		{
			foreach (User each in users.Values)
			{
				each.lastWeekScore = each.weekScore;
				each.weekScore = 0;
			}
			weekStart = weekStart.AddDays(7);
		}
		if (path.EndsWith("/noticemsg.php")) return Text("noticemsg", "0|");
		if (path.EndsWith("/auth.php")) return Auth(path, f);
		if (path.EndsWith("/game.php")) return Command(f);
		return null;
	}

	string Auth(string path, NameValueCollection f)
	{
		string id = f["userid"] ?? "", token = f["kakaotoken"] ?? "", friends = f["friends"] ?? "";
		if (id == "" || token == "") return Err(100);
		if (f["K023"] != SecurityData.SHAstring("*" + id + "*_*" + token + "*_*" + f["clientversion"] + "*_*" + friends + "*")) return Err(102);
		User u;
		if (!users.TryGetValue(id, out u)) users[id] = u = NewUser(id);
		u.friends = friends.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		u.token = SecurityData.SHAstring(id + Guid.NewGuid());
		u.skey = "";
		Reply r = new Reply();
		if (Text("K001") != "") r.Add("K001", Text("K001"));
		return r.Add("accesstoken", u.token).Add("gameserverurl", BaseUrl + path.Substring(0, path.LastIndexOf('/')) + "/game.php").ToString();
	}

	string Command(NameValueCollection f)
	{
		User u, friend;
		if (!users.TryGetValue(f["userid"] ?? "", out u) || u.token == "" || u.token != f["accesstoken"]) return Err(110);
		if (u.day != now.Date)
		{
			u.day = now.Date;
			u.premiumHeartN = PREMIUM_HEARTS;
			u.kakaoMsgN = KAKAO_MSGS;
			u.coopLeft = COOP_FREE;
		}
		if (u.life >= MAX_LIFE) u.lifeFrom = now;
		else
		{
			int n = (int)((now - u.lifeFrom).TotalSeconds / LIFE_SECONDS);
			u.life = Math.Min(MAX_LIFE, u.life + n);
			u.lifeFrom = u.life >= MAX_LIFE ? now : u.lifeFrom.AddSeconds(n * LIFE_SECONDS);
		}
		foreach (CoGame each in coGames) if (each.status != 0 && now > each.expires) each.status = 0;

		string cmd = f["cmd"];
		if (Text("fail." + cmd) != "") return Text("fail." + cmd); // a server in trouble answers that command with its error
		Reply r = new Reply();
		CoGame g = null;
		switch (cmd)
		{
			case "INIT":
				r.Add("K910", Text("K910", "0"));
				if (Text("K910", "0") != "0") r.Add("K911", Text("K911"));
				Profile(u, r);
				r.Add("K018", u.lastWeekScore).Add("K070", Text("K070", "1.0")).Add("K071", Text("K071"));
				r.Add("K047", (int)(weekStart.AddDays(7) - now).TotalSeconds).Add("K099", u.premiumHeartN);
				Options(u, r);
				r.Add("K002", Shop(u)).Add("K050", Friends(u)).Add("K048", "EVT_REVIEW:" + (u.reviewed ? 1 : 0));
				r.Add("K066", string.Join(",", u.msgs.Where(IsGift).Select(m => m.code)));
				r.Add("K073", u.agreed ? "Y" : "N").Add("K078", u.kakaoMsgN).Add("K079", u.week < weekStart ? Text("K079") : "");
				u.week = weekStart;
				foreach (string key in INIT_TEXTS) r.Add(key, Text(key));
				break;

			case "INVITEDLIST":
				r.Add("K034", string.Join(",", u.invited));
				break;

			case "START":
			case "COGAMESTART":
				if (cmd == "COGAMESTART" && (g = Game(f["K101"], u)) == null) return Err(700);
				if (u.life <= 0) return Err(720);
				string items = f["K020"] ?? "";
				string[] used = items.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				Dictionary<string, int> itemPrices = Prices("ITEM", "I", "M");
				int cost = 0;
				foreach (string item in used)
				{
					if (!itemPrices.ContainsKey(item)) return Err(721);
					cost += itemPrices[item];
				}
				if (u.money < cost) return Err(731);
				u.money -= cost;
				u.life--;
				foreach (string item in itemPrices.Keys) u.itemUse[item] = used.Contains(item) ? u.itemUse.GetValueOrDefault(item) + 1 : 0;
				u.playing = g == null ? -1 : g.no;
				string rnd = random.Next(100000, 1000000).ToString();
				int lifeTime = LifeTime(u);
				u.skey = SecurityData.SHAstring("*" + u.id + "*_*" + u.token + "*_*" + u.life + "*_*" + lifeTime + "*_*" + items + "*_*" + rnd + "*");
				r.Add("K012", u.life).Add("K013", lifeTime).Add("K021", items).Add("K026", rnd).Add("K022", u.skey);
				r.Add("K016", u.money).Add("K027", Text("K027", "0"));
				if (Text("K004") != "") r.Add("K004", Text("K004"));
				break;

			case "FINISH":
			case "COGAMEFINISH":
				if (cmd == "COGAMEFINISH" && ((g = Game(f["K101"], u)) == null || g.no != u.playing)) return Err(700);
				if (u.skey == "") return Err(107);
				if (f["K023"] != SecurityData.SHAstring("*" + u.id + "*_*" + f["K024"] + "*_*" + f["K025"] + "*_*" + SecurityData.SHAstring(u.skey) + "*")) return Err(102);
				u.skey = "";
				u.playCheck = f["K027"] ?? "";
				int score = int.Parse(f["K024"]), bonus = score * u.level / 100, final = score + bonus;
				int addExp = score > 0 ? 10 + score / 2000 : 0, oldLevel = u.level, lvGold = 0, lvMoney = 0;
				u.exp += addExp;
				while (u.exp >= LevelExp(u.level + 1))
				{
					u.level++;
					lvGold += 5;
					lvMoney += 500;
				}
				u.gold += lvGold;
				u.money += int.Parse(f["K025"]) + lvMoney;
				int newHigh = final > u.highScore ? final : 0, newWeek = final > u.weekScore ? final : 0;
				if (newHigh > 0) u.highScore = final;
				if (newWeek > 0) u.weekScore = final;
				if (g != null && g.req == u.id) g.score1 = Math.Max(g.score1, final);
				if (g != null && g.fr == u.id)
				{
					g.score2 = Math.Max(g.score2, final);
					g.frPlayed = true;
				}
				Profile(u, r);
				r.Add("K050", Friends(u));
				Options(u, r);
				r.Add("K046", "NEXTLVBONUS:" + (u.level + 1) + ",LEVELBONUS:" + oldLevel + ",BONUSSCORE:" + bonus + ",FINALSCORE:" + final
					+ ",ADDEXP:" + addExp + ",LEVELUP:" + (u.level > oldLevel ? "Y" : "N") + ",LVUPGOLD:" + lvGold + ",LVUPMONEY:" + lvMoney
					+ ",NEWHIGHSCORE:" + newHigh + ",NEWRECENTSCORE:" + newWeek + ",REFRESHWEEKRECORD:" + (newWeek > 0 ? "Y" : "N"));
				if (g != null) CoGameReply(g, r);
				break;

			case "LIFETICK":
				r.Add("K012", u.life).Add("K013", LifeTime(u));
				break;

			case "INVITEFRIEND":
				string to = f["K042"] ?? "";
				if (f["K023"] != SecurityData.SHAstring("*" + u.id + "*_*" + u.token + "*_*" + to + "*")) return Err(102);
				if (!u.invited.Contains(to))
				{
					u.invited.Add(to);
					u.money += INVITE_REWARD;
				}
				r.Add("K063", u.invited.Count).Add("K064", "MONEY:" + INVITE_REWARD).Add("K012", u.life).Add("K013", LifeTime(u));
				r.Add("K016", u.money).Add("K062", "DEFAULT");
				break;

			case "SENDLIFE":
				if (!users.TryGetValue(f["K042"] ?? "", out friend) || friend == u) return Err(752);
				if (u.lastSent.ContainsKey(friend.id) && (now - u.lastSent[friend.id]).TotalSeconds < SEND_LIFE_SECONDS) return Err(750);
				string kind = "LIFE", text = "";
				if (u.premiumHeartN > 0 && u.kakaoMsgN > 0)
				{
					kind = Text("K085") != "" ? Text("K085") : "LIFE2";
					text = "DEFAULT";
					u.premiumHeartN--;
					u.kakaoMsgN--;
				}
				string code = NewMsg(friend, kind, u.id, null);
				u.lastSent[friend.id] = now;
				r.Add("K062", text).Add("K043", code).Add("K023", SecurityData.SHAstring("*" + u.id + "*_*" + u.token + "*_*" + code + "*_*" + text + "*"));
				r.Add("K099", u.premiumHeartN).Add("K045", SEND_LIFE_SECONDS);
				break;

			case "ACCEPTLIFE":
				List<Msg> taken = u.msgs.Where(m => f["K043"] == "ALL" ? !IsGift(m) : m.code == f["K043"]).ToList();
				if (taken.Count == 0) return Err(751);
				foreach (Msg m in taken)
				{
					u.msgs.Remove(m);
					Reward(u, m.reward);
				}
				r.Add("K012", u.life).Add("K013", LifeTime(u));
				break;

			case "LIFEMSGLIST":
				r.Add("K061", string.Join(",", u.msgs.Where(m => !IsGift(m)).Select(m => m.code)));
				break;

			case "BUYLIFE":
			case "BUYCOIN":
				string amount = cmd == "BUYLIFE" ? f["K031"] : f["K032"];
				Dictionary<string, int> prices = cmd == "BUYLIFE" ? Prices("LIFE", "L", "G") : Prices("COIN", "C", "G");
				if (amount == null || !prices.ContainsKey(amount)) return Err(721);
				if (u.gold < prices[amount]) return Err(732);
				u.gold -= prices[amount];
				if (cmd == "BUYLIFE") u.life += int.Parse(amount);
				else u.money += int.Parse(amount);
				r.Add("K012", u.life).Add("K013", LifeTime(u)).Add("K016", u.money).Add("K017", u.gold);
				break;

			case "EVENT":
				string evt = f["K901"] ?? "", evtData = f["K902"] ?? "";
				if (f["K023"] != SecurityData.SHAstring("*" + u.id + "*_*" + u.token + "*_*" + evt + "*_*" + evtData + "*")) return Err(102);
				if (evt != "EVT_REVIEW" || u.reviewed) return Err(790);
				u.reviewed = true;
				u.life += REVIEW_LIFE;
				r.Add("K901", evt).Add("K902", evtData).Add("K903", "LIFE:" + u.life + ",NEXTLIFETIME:" + LifeTime(u) + ",MONEY:" + u.money);
				r.Add("K904", "LIFE:" + REVIEW_LIFE);
				break;

			case "PAYMENT":
				string sData = f["K501"] ?? "";
				bool signedByStore;
				try { signedByStore = AndroidActivityStub.VerifyPurchase(sData, f["K502"] ?? ""); } catch (Exception) { signedByStore = false; }
				if (!signedByStore) return Err(5002);
				User buyer = u;
				if (f["GiftTo"] != null && !users.TryGetValue(f["GiftTo"], out buyer)) return Err(5004);
				Dictionary<string, int> goldPrices = Prices("GOLD", "P", "G");
				List<string> paid = new List<string>(), failed = new List<string>();
				LitJson.JsonData orders = LitJson.JsonMapper.ToObject(sData)["orders"];
				for (int i = 0; i < orders.Count; i++)
				{
					string orderId = orders[i]["orderId"].ToString(), product = orders[i]["productId"].ToString();
					if (orderIds.Contains(orderId)) failed.Add(orderId + ":DONE");
					else if (!goldPrices.ContainsKey(product)) failed.Add(orderId + ":ITEM");
					else
					{
						orderIds.Add(orderId);
						buyer.gold += goldPrices[product];
						paid.Add(orderId);
					}
				}
				r.Add("K017", u.gold).Add("K503", string.Join(",", paid)).Add("K504", string.Join(",", failed));
				break;

			case "ACCEPTGOLD":
			case "SYSTEMGIFT":
				Msg gift = u.msgs.FirstOrDefault(m => m.code == f["K043"] && IsGift(m));
				if (gift == null) return Err(751);
				u.msgs.Remove(gift);
				Reward(u, gift.reward);
				r.Add("K012", u.life).Add("K013", LifeTime(u)).Add("K016", u.money).Add("K017", u.gold);
				break;

			case "GIFTGOLDTO":
				int gold = int.Parse(f["K033"]);
				if (!users.TryGetValue(f["K042"] ?? "", out friend) || friend == u) return Err(101);
				if (gold <= 0 || u.gold < gold) return Err(732);
				u.gold -= gold;
				NewMsg(friend, "GOLD" + gold, u.id, null);
				r.Add("K017", u.gold);
				break;

			case "REMOVEDATA":
				users.Remove(u.id);
				coGames.RemoveAll(x => x.req == u.id || x.fr == u.id);
				r.Add("RESULT", "OK");
				break;

			case "AGREE":
				u.agreed = true;
				r.Add("K073", "Y");
				break;

			case "ACCOUNT":
			case "EXIT":
				r.Add("RESULT", "OK");
				break;

			case "CHATROOMREFRESH":
				u.chatroom = f["K036"] ?? "";
				r.Add("K050", Friends(u));
				break;

			case "COGAMELIST":
				r.Add("K103", u.coopLeft).Add("K104", RequestedIds(u));
				r.Add("K105", string.Join("|", coGames.Where(x => x.status != 0 && ((x.req == u.id && x.fr != "") || x.fr == u.id)).Select(x => GameId(x) + "@" + Record(x))));
				break;

			case "COGAMECREATE":
				if (u.coopLeft > 0) u.coopLeft--;
				else if (u.gold < COOP_GOLD) return Err(732);
				else u.gold -= COOP_GOLD;
				g = NewCoGame(u);
				CoGameReply(g, r);
				r.Add("K103", u.coopLeft).Add("K016", u.money).Add("K017", u.gold);
				break;

			case "COGAMEREQUEST":
				g = Game(f["K101"], u);
				if (g == null || g.req != u.id || g.fr != "") return Err(700);
				if (!users.TryGetValue(f["K042"] ?? "", out friend) || friend == u) return Err(700);
				g.fr = friend.id;
				g.expires = now.AddSeconds(COOP_SECONDS);
				g.nextCheer = now.AddSeconds(CHEER_SECONDS);
				CoGameReply(g, r);
				r.Add("K104", RequestedIds(u));
				break;

			case "COGAMERESPOND":
			case "COGAMERETRY":
				g = Game(f["K101"], u);
				if (g == null || (cmd == "COGAMERESPOND" && g.fr != u.id)) return Err(700);
				if (cmd == "COGAMERESPOND") g.status = 2;
				CoGameReply(g, r);
				break;

			case "COGAMERESULT":
				g = Game(f["K101"], u);
				if (g == null) return Err(700);
				if (g.frPlayed && g.score1 + g.score2 >= g.goal)
				{
					u.money += g.reward;
					if (users.TryGetValue(g.req == u.id ? g.fr : g.req, out friend)) friend.money += g.reward;
				}
				g.status = 0;
				CoGameReply(g, r);
				r.Add("K016", u.money);
				break;

			case "COGAMEMSGREQ":
				g = Game(f["K101"], u);
				if (g == null || g.req != u.id || g.fr == "" || g.frPlayed) return Err(700);
				if (now < g.nextCheer) return Err(750);
				g.nextCheer = now.AddSeconds(CHEER_SECONDS);
				CoGameReply(g, r);
				break;

			default:
				return Err(101);
		}
		return r.ToString();
	}

	// ---- replies

	class Reply
	{
		readonly List<string> pairs = new List<string>();
		public Reply Add(string key, object value)
		{
			pairs.Add(key + "=" + value);
			return this;
		}
		public override string ToString() { return string.Join("&", pairs); }
	}

	static string Err(int code) { return "ERRCODE=" + code; }

	string Text(string key, string otherwise = "")
	{
		string s;
		return texts.TryGetValue(key, out s) ? s : otherwise;
	}

	/// <summary>Experience at which a level starts: 0, 100, 300, 600, ... for levels 1, 2, 3, 4.</summary>
	static int LevelExp(int level) { return 50 * level * (level - 1); }

	int LifeTime(User u) { return u.life >= MAX_LIFE ? 0 : LIFE_SECONDS - (int)(now - u.lifeFrom).TotalSeconds; }

	void Profile(User u, Reply r)
	{
		r.Add("K012", u.life).Add("K013", LifeTime(u)).Add("K011", u.highScore).Add("K019", u.weekScore);
		r.Add("K014", LevelExp(u.level) + "|" + u.exp + "|" + LevelExp(u.level + 1)).Add("K015", u.level);
		r.Add("K016", u.money).Add("K017", u.gold).Add("K060", u.msgs.Count(m => !IsGift(m)));
	}

	/// <summary>The game options, signed with the level as the client checks them.</summary>
	void Options(User u, Reply r)
	{
		string options = Text("K003");
		if (options == "") return;
		r.Add("K003", options).Add("K023", SecurityData.SHAstring("*" + u.id + "*_*" + u.token + "*_*" + u.level + "*_*" + options + "*"));
	}

	/// <summary>"LV:n|ID:x|HS:n|RS:n|NM:n|LW:n" for each friend the server knows; NM counts down the next heart.</summary>
	string Friends(User u)
	{
		return string.Join(",", u.friends.Where(id => id != u.id && users.ContainsKey(id)).Select(id =>
		{
			User x = users[id];
			DateTime sent;
			int next = u.lastSent.TryGetValue(id, out sent) ? Math.Max(0, SEND_LIFE_SECONDS - (int)(now - sent).TotalSeconds) : 0;
			return "LV:" + x.level + "|ID:" + id + "|HS:" + x.highScore + "|RS:" + x.weekScore + "|NM:" + next + "|LW:" + x.lastWeekScore;
		}));
	}

	/// <summary>The seed's price lists, items used in a row marked "U:n".</summary>
	string Shop(User u)
	{
		return string.Join(",", Text("K002").Split(',').Select(section => !section.StartsWith("ITEM@") ? section :
			"ITEM@" + string.Join("|", section.Substring(5).Split('|').Select(e => u.itemUse.GetValueOrDefault(Field(e, "I")) > 0 ? e + ";U:" + u.itemUse[Field(e, "I")] : e))));
	}

	/// <summary>Name (or amount) to price of one section of the price lists, e.g. LIFE: "5" to 4 gold.</summary>
	Dictionary<string, int> Prices(string section, string nameKey, string priceKey)
	{
		Dictionary<string, int> prices = new Dictionary<string, int>();
		foreach (string s in Text("K002").Split(','))
			if (s.StartsWith(section + "@"))
				foreach (string e in s.Substring(section.Length + 1).Split('|')) prices[Field(e, nameKey)] = int.Parse(Field(e, priceKey));
		return prices;
	}

	static string Field(string entry, string key)
	{
		foreach (string kv in entry.Split(';')) if (kv.StartsWith(key + ":")) return kv.Substring(key.Length + 1);
		return "0";
	}

	// ---- messages

	static bool IsGift(Msg m) { return m.code.StartsWith("GOLD") || m.code.StartsWith("SYSTEM"); }

	/// <summary>Adds a message for <paramref name="to"/>: "KIND:FROM:serial", or "SYSTEM:serial:text" for the game's own gifts.</summary>
	string NewMsg(User to, string kind, string from, string reward)
	{
		serial++;
		Msg m = new Msg();
		m.code = kind == "SYSTEM" ? kind + ":" + serial + ":" + from.Replace('_', ' ') : kind + ":" + from + ":" + serial;
		m.reward = reward ?? (kind.StartsWith("GOLD") ? "GOLD:" + kind.Substring(4) : kind == "LIFE" ? "LIFE:1" : "LIFE:2");
		to.msgs.Add(m);
		return m.code;
	}

	static void Reward(User u, string reward)
	{
		foreach (string kv in reward.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] p = kv.Split(':');
			if (p[0] == "LIFE") u.life += int.Parse(p[1]);
			if (p[0] == "GOLD") u.gold += int.Parse(p[1]);
			if (p[0] == "MONEY") u.money += int.Parse(p[1]);
		}
	}

	// ---- co-op games

	static string GameId(CoGame g) { return g.req + ":" + g.fr + ":" + g.no; }

	/// <summary>The record CoGameData.setData reads; REQTM -1 while there is no friend to hurry.</summary>
	string Record(CoGame g)
	{
		int reqTime = g.fr == "" || g.frPlayed || g.status == 0 ? -1 : Math.Max(0, (int)(g.nextCheer - now).TotalSeconds);
		return "SCORE1:" + g.score1 + ",SCORE2:" + g.score2 + ",STATUS:" + g.status + ",GOAL:" + g.goal + ",REWARD:" + g.reward
			+ ",EXPTIME:" + Math.Max(0, (int)(g.expires - now).TotalSeconds) + ",REQTM:" + reqTime;
	}

	void CoGameReply(CoGame g, Reply r) { r.Add("K101", GameId(g)).Add("K102", Record(g)); }

	/// <summary>An open game of this user's by the id the client holds ("REQ:FR:number").</summary>
	CoGame Game(string id, User u)
	{
		int no;
		if (id == null || !int.TryParse(id.Substring(id.LastIndexOf(':') + 1), out no)) return null;
		return coGames.FirstOrDefault(x => x.no == no && x.status != 0 && (x.req == u.id || x.fr == u.id));
	}

	CoGame NewCoGame(User u)
	{
		CoGame g = new CoGame();
		g.no = ++serial;
		g.req = u.id;
		g.goal = Math.Max(10000, u.highScore / 1000 * 1000); // the two players together reach the best score
		g.reward = COOP_REWARD;
		g.expires = now.AddSeconds(COOP_SECONDS);
		coGames.Add(g);
		return g;
	}

	string RequestedIds(User u)
	{
		return string.Join(",", coGames.Where(x => x.req == u.id && x.fr != "" && x.status != 0).Select(x => x.fr));
	}

	// ---- seed

	User NewUser(string id)
	{
		User u = new User();
		u.id = id;
		u.lifeFrom = now;
		u.week = weekStart;
		return u;
	}

	void Load(string path)
	{
		now = DateTime.Now + clockOffset;
		weekStart = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
		foreach (string line in File.ReadAllLines(path))
		{
			string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length < 2 || w[0].StartsWith("#")) continue;
			if (w[0] == "user")
			{
				User u = NewUser(w[1]);
				int[] v = w.Skip(2).Take(8).Select(int.Parse).ToArray();
				u.level = v[0];
				u.exp = v[1];
				u.highScore = v[2];
				u.weekScore = v[3];
				u.lastWeekScore = v[4];
				u.life = v[5];
				u.money = v[6];
				u.gold = v[7];
				u.agreed = w[10] == "Y";
				users[u.id] = u;
			}
			else if (w[0] == "msg") NewMsg(users[w[1]], w[2], w[3], w.Length > 4 ? w[4] : null);
			else if (w[0] == "lastweek") users[w[1]].week = weekStart.AddDays(-7);
			else if (w[0] == "lifeback") users[w[1]].lifeFrom = now.AddSeconds(int.Parse(w[2]) - LIFE_SECONDS);
			else if (w[0] == "cogame")
			{
				CoGame g = NewCoGame(users[w[1]]);
				g.fr = w[2];
				g.score1 = int.Parse(w[3]);
				g.nextCheer = now.AddSeconds(CHEER_SECONDS);
			}
			else if (w[0] == "text") texts[w[1]] = line.Substring(line.IndexOf(w[1]) + w[1].Length).Trim();
		}
	}
}
