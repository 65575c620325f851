// Stand-in for the game's server: every http URL the game asks for (the api*.game-service.example hosts that
// BootForm gives KairoBase.Init, Config.URL_SP, any other host) is taken as this machine's server and answered
// here, in-process, by kairo.unity.io.Http. State is kept as text files in a folder: env TATAKAU_SERVER, or
// <RecordStore.SaveFolder>/../server, so that another save folder or process sees it.
// Routes (path after the host, without ".php"; KairoBase adds uid= and ver=) and answers:
//   start, regist                   -> "<uid>\n<latest version>\n<friend id>" (a new uid: a new user); the latest
//                                      version is the number in version.txt, the one sent when there is none
//   friend/regist_friend  name= m=  -> "<friend id>"; keeps the name, the play minutes and any other parameter
//   friend/friend_get               -> "id|urlname|state|minute|0,..." (state 1 applied to me, 2 I applied, 3 friend)
//   friend/friend_search  friendid= -> one such line, or "" when there is no such id
//   friend/friend_apply   friendid= max=, friend/friend_approve friendid= max=, friend/friend_refuse friendid= -> ""
//   friend/friend_random            -> "id|urlname" of a registered player not yet related, or ""
//   friend/friend_data    friendid=a,b -> a line a player: "id|urlname|rank|chara|level|skill|nouryoku|0|0|-1|-1|login ms"
//                                      (rank...nouryoku as last sent to regist_friend under those names; -1/"" if never)
//   billing/regist_purchase sku= order= -> "" (kept in purchases.txt)
//   ranking/regist_score  page= score= -> "weekRank|weekTotal,allRank|allTotal\n<my best score>"
//   ranking/ranking page= range=(1 week, 3 all) index=(-1 my page) -> "page,next\nrank|score|base64name,..." (10 a page)
//   ranking/get_score     page=0,1  -> "<page>\n<my best of each page, empty when none>"
//   gift code=                      -> "gift\ngift...": the lines "code<TAB>gift" of gifts.txt (written by whoever runs
//                                      the server; a gift as ApplyTask reads it), once a user; another code is refused,
//                                      and so is the paid pass (item_*) there: only a test's own TestNextGift gives it
//   migration/start (posted data) -> "<code>"; migration/read|complete|cancel|state code= -> data | "1" | state | state
//   sp (Config.URL_SP) file=info|save index= date= (posted) -> "OK": an upload, kept as sp/<code>.bin and sp/save.bin;
//      load=<code>.bin size=1 -> "<size>"; load= pos= len= -> bytes; delete=<code>[.bin] -> "OK"
// A refusal is "NG\n<code>\n<text>" (SpForm's and KairoBase's format).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using kairo.unity.io;

namespace server
{
	public static class GameServer
	{
		private static readonly object lock_ = new object();
		private static readonly Random random_ = new Random();
		private const int PAGE_ROWS = 10;

		// Set by a test only: the next gift request, whatever its code, gives this gift (once)
		public static string TestNextGift;

		private static string Folder
		{
			get { return Environment.GetEnvironmentVariable("TATAKAU_SERVER") ?? Path.Combine(RecordStore.SaveFolder, "..", "server"); }
		}

		// null: no such route
		public static byte[] Handle(string url, byte[] data)
		{
			int q = url.IndexOf('?');
			string path = (q < 0 ? url : url.Substring(0, q)).Substring(url.IndexOf("//") + 2);
			path = path.IndexOf('/') < 0 ? "" : path.Substring(path.IndexOf('/') + 1);
			if (path.EndsWith(".php")) {
				path = path.Substring(0, path.Length - 4);
			}
			Dictionary<string, string> p = new Dictionary<string, string>();
			if (q >= 0) {
				foreach (string kv in url.Substring(q + 1).Split('&')) {
					int e = kv.IndexOf('=');
					if (e > 0) {
						p[kv.Substring(0, e)] = WebUtility.UrlDecode(kv.Substring(e + 1));
					}
				}
			}
			lock (lock_) {
				Directory.CreateDirectory(Path.Combine(Folder, "mig"));
				Directory.CreateDirectory(Path.Combine(Folder, "sp"));
				if (path == "sp/sp" || path == "sp") {
					return Support(p, data);
				}
				if (path.StartsWith("migration/")) {
					return Migration(path.Substring(10), p, data);
				}
				string r = Service(path, p);
				return r == null ? null : Encoding.UTF8.GetBytes(r);
			}
		}

		private static string Ng(int code, string text)
		{
			return "NG\n" + code + "\n" + text;
		}

		private static string Get(Dictionary<string, string> p, string key)
		{
			string v;
			return p.TryGetValue(key, out v) ? v : "";
		}

		private static List<string[]> Rows(string name)
		{
			string f = Path.Combine(Folder, name);
			return File.Exists(f) ? File.ReadAllLines(f).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList() : new List<string[]>();
		}

		private static void Keep(string name, List<string[]> rows)
		{
			File.WriteAllLines(Path.Combine(Folder, name), rows.Select(r => string.Join("\t", r)));
		}

		// users.txt: uid, friend id, name, play minutes, other parameters (a query string), last start (ms)
		private static string Service(string path, Dictionary<string, string> p)
		{
			List<string[]> users = Rows("users.txt");
			string[] me = users.FirstOrDefault(u => u[0] == Get(p, "uid"));
			if (path == "start" || path == "regist") {
				if (me == null) {
					string fid;
					do {
						fid = "" + random_.Next(100000000, 1000000000);
					} while (users.Any(u => u[1] == fid));
					me = new string[] { Guid.NewGuid().ToString("N"), fid, "", "0", "", "" };
					users.Add(me);
				}
				me[5] = "" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				Keep("users.txt", users);
				List<string[]> latest = Rows("version.txt");
				return me[0] + "\n" + (latest.Count > 0 ? latest[0][0].Trim() : Get(p, "ver")) + "\n" + me[1];
			}
			if (me == null) {
				return Ng(100, "请重新启动游戏。");
			}
			if (path.StartsWith("friend/")) {
				return Friend(path.Substring(7), p, users, me);
			}
			if (path.StartsWith("ranking/")) {
				return Ranking(path.Substring(8), p, users, me);
			}
			if (path == "gift") {
				if (TestNextGift != null) {
					string gift = TestNextGift;
					TestNextGift = null;
					return gift;
				}
				string code = Get(p, "code").Trim();
				List<string> gifts = Rows("gifts.txt").Where(g => g[0] == code).Select(g => string.Join("\t", g.Skip(1))).Where(g => !g.StartsWith("item_")).ToList();
				List<string[]> used = Rows("giftused.txt");
				if (gifts.Count == 0 || used.Any(u => u[0] == code && u[1] == me[0])) {
					return Ng(210, "商店码不正确。");
				}
				used.Add(new string[] { code, me[0] });
				Keep("giftused.txt", used);
				return string.Join("\n", gifts);
			}
			if (path == "billing/regist_purchase") {
				List<string[]> bought = Rows("purchases.txt");
				bought.Add(new string[] { me[0], Get(p, "sku"), Get(p, "order") });
				Keep("purchases.txt", bought);
				return "";
			}
			return null;
		}

		// rel.txt: friend id a, friend id b, state (1: a applied to b, 3: friends)
		private static string Friend(string cgi, Dictionary<string, string> p, List<string[]> users, string[] me)
		{
			List<string[]> rel = Rows("rel.txt");
			Func<string[], string[]> relOf = u => rel.FirstOrDefault(r => (r[0] == me[1] && r[1] == u[1]) || (r[1] == me[1] && r[0] == u[1]));
			Func<string[], int> state = u => {
				string[] r = relOf(u);
				return r == null ? 0 : r[2] == "3" ? 3 : r[0] == me[1] ? 2 : 1;
			};
			Func<string[], string> line = u => u[1] + "|" + WebUtility.UrlEncode(u[2]) + "|" + state(u) + "|" + u[3] + "|0";
			Func<string, int> friends = fid => rel.Count(r => r[2] == "3" && (r[0] == fid || r[1] == fid));
			string[] target = users.FirstOrDefault(u => u[1] == Get(p, "friendid").Trim());
			if (cgi == "regist_friend") {
				me[2] = Get(p, "name");
				if (Get(p, "m").Length > 0) {
					me[3] = Get(p, "m");
				}
				string other = string.Join("&", p.Where(kv => kv.Key != "name" && kv.Key != "m" && kv.Key != "uid" && kv.Key != "ver").Select(kv => kv.Key + "=" + WebUtility.UrlEncode(kv.Value)));
				if (other.Length > 0) {
					me[4] = other;
				}
				Keep("users.txt", users);
				return me[1];
			}
			if (cgi == "friend_get") {
				return string.Join(",", users.Where(u => u != me && relOf(u) != null).Select(line));
			}
			if (cgi == "friend_search") {
				return target == null ? "" : line(target);
			}
			if (cgi == "friend_random") {
				List<string[]> others = users.Where(u => u != me && u[2].Length > 0 && relOf(u) == null).ToList();
				if (others.Count == 0) {
					return "";
				}
				string[] o = others[random_.Next(others.Count)];
				return o[1] + "|" + WebUtility.UrlEncode(o[2]);
			}
			if (cgi == "friend_data") {
				return string.Join("\n", Get(p, "friendid").Split(',').Select(id => users.FirstOrDefault(u => u[1] == id)).Where(u => u != null).Select(u => {
					Dictionary<string, string> d = u[4].Split('&').Where(kv => kv.IndexOf('=') > 0).ToDictionary(kv => kv.Substring(0, kv.IndexOf('=')), kv => WebUtility.UrlDecode(kv.Substring(kv.IndexOf('=') + 1)));
					Func<string, string, string> v = (k, none) => d.ContainsKey(k) ? d[k] : none;
					return u[1] + "|" + WebUtility.UrlEncode(u[2]) + "|" + v("rank", "-1") + "|" + v("chara", "-1") + "|" + v("level", "-1") + "|" + v("skill", "-1") + "|" + v("nouryoku", "") + "|0|0|-1|-1|" + u[5];
				}));
			}
			if (target == null || target == me) {
				return Ng(201, "没有找到该ID。");
			}
			string[] tr = relOf(target);
			int max;
			if (!int.TryParse(Get(p, "max"), out max)) {
				max = int.MaxValue;
			}
			if (cgi == "friend_apply" || cgi == "friend_approve") {
				if (cgi == "friend_apply" && tr != null) {
					return Ng(202, "已经申请过了。");
				}
				if (cgi == "friend_approve" && (tr == null || tr[2] != "1" || tr[0] != target[1])) {
					return Ng(203, "没有该申请。");
				}
				if (friends(me[1]) >= max || friends(target[1]) >= max) {
					return Ng(204, "好友已满。");
				}
				if (tr != null) {
					tr[2] = "3";
				} else {
					rel.Add(new string[] { me[1], target[1], "1" });
				}
			} else if (cgi == "friend_refuse") {
				rel.Remove(tr);
			} else {
				return null;
			}
			Keep("rel.txt", rel);
			return "";
		}

		// scores.txt: page, uid, score, time (ms)
		private static string Ranking(string cgi, Dictionary<string, string> p, List<string[]> users, string[] me)
		{
			List<string[]> scores = Rows("scores.txt");
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Func<string, long, List<KeyValuePair<string, long>>> best = (page, since) => scores
				.Where(s => s[0] == page && long.Parse(s[3]) >= since)
				.GroupBy(s => s[1]).Select(g => new KeyValuePair<string, long>(g.Key, g.Max(s => long.Parse(s[2]))))
				.OrderByDescending(kv => kv.Value).ToList();
			Func<List<KeyValuePair<string, long>>, long, int> rank = (list, score) => 1 + list.Count(kv => kv.Value > score);
			long weekAgo = now - 7L * 24 * 3600 * 1000;
			if (cgi == "regist_score") {
				scores.Add(new string[] { Get(p, "page"), me[0], Get(p, "score"), "" + now });
				Keep("scores.txt", scores);
				List<KeyValuePair<string, long>> week = best(Get(p, "page"), weekAgo);
				List<KeyValuePair<string, long>> all = best(Get(p, "page"), 0);
				long mine = all.First(kv => kv.Key == me[0]).Value;
				return rank(week, week.First(kv => kv.Key == me[0]).Value) + "|" + week.Count + "," + rank(all, mine) + "|" + all.Count + "\n" + mine;
			}
			if (cgi == "ranking") {
				List<KeyValuePair<string, long>> list = best(Get(p, "page"), Get(p, "range") == "1" ? weekAgo : 0);
				int index = int.Parse(Get(p, "index"));
				if (index < 0) {
					int at = list.FindIndex(kv => kv.Key == me[0]);
					index = at < 0 ? 0 : at / PAGE_ROWS;
				}
				string rows = string.Join(",", list.Skip(index * PAGE_ROWS).Take(PAGE_ROWS).Select(kv => {
					string[] u = users.FirstOrDefault(x => x[0] == kv.Key);
					string name = u == null || u[2].Length == 0 ? "???" : u[2];
					return rank(list, kv.Value) + "|" + kv.Value + "|" + Convert.ToBase64String(Encoding.UTF8.GetBytes(name));
				}));
				return index + "," + (list.Count > (index + 1) * PAGE_ROWS ? index + 1 : -1) + "\n" + rows;
			}
			if (cgi == "get_score") {
				return Get(p, "page") + "\n" + string.Join(",", Get(p, "page").Split(',').Select(page => {
					KeyValuePair<string, long> b = best(page, 0).FirstOrDefault(kv => kv.Key == me[0]);
					return b.Key == null ? "" : "" + b.Value;
				}));
			}
			return null;
		}

		// mig.txt: code, state (0 waiting, 1 received); the data in mig/<code>.bin
		private static byte[] Migration(string cgi, Dictionary<string, string> p, byte[] data)
		{
			List<string[]> mig = Rows("mig.txt");
			string code = Get(p, "code").Trim().ToUpperInvariant();
			string[] m = mig.FirstOrDefault(x => x[0] == code);
			string r;
			if (cgi == "start") {
				const string CHARS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
				do {
					code = new string(Enumerable.Range(0, 10).Select(i => CHARS[random_.Next(CHARS.Length)]).ToArray());
				} while (mig.Any(x => x[0] == code));
				File.WriteAllBytes(Path.Combine(Folder, "mig", code + ".bin"), data);
				mig.Add(new string[] { code, "0" });
				r = code;
			} else if (cgi == "read") {
				if (m == null || m[1] != "0") {
					return Encoding.UTF8.GetBytes(Ng(301, "存档密码不正确。"));
				}
				return File.ReadAllBytes(Path.Combine(Folder, "mig", code + ".bin"));
			} else if (cgi == "complete") {
				if (m == null) {
					return Encoding.UTF8.GetBytes(Ng(301, "存档密码不正确。"));
				}
				m[1] = "1";
				File.Delete(Path.Combine(Folder, "mig", code + ".bin"));
				r = "1";
			} else if (cgi == "cancel") {
				if (m != null && m[1] == "0") {
					mig.Remove(m);
					File.Delete(Path.Combine(Folder, "mig", code + ".bin"));
					m = null;
				}
				r = m == null ? "-1" : m[1];
			} else if (cgi == "state") {
				r = m == null ? "-1" : m[1];
			} else {
				return null;
			}
			Keep("mig.txt", mig);
			return Encoding.UTF8.GetBytes(r);
		}

		// sp.txt: upload date, receive code; an upload's chunks are appended to sp/<code>.bin, the latest is also sp/save.bin
		private static byte[] Support(Dictionary<string, string> p, byte[] data)
		{
			List<string[]> sp = Rows("sp.txt");
			string dir = Path.Combine(Folder, "sp");
			if (p.ContainsKey("file")) {
				string[] up = sp.LastOrDefault(x => x[0] == Get(p, "date"));
				if (up == null || Get(p, "file") == "info") {
					string code;
					do {
						code = "" + random_.Next(10000000, 100000000);
					} while (sp.Any(x => x[1] == code));
					up = new string[] { Get(p, "date"), code };
					sp.Add(up);
					Keep("sp.txt", sp);
					Console.WriteLine("[server] support upload: receive code " + code);
				}
				if (Get(p, "file") == "info") {
					File.WriteAllBytes(Path.Combine(dir, up[1] + ".txt"), data);
				} else {
					string f = Path.Combine(dir, up[1] + ".bin");
					using (FileStream fs = new FileStream(f, Get(p, "index") == "0" ? FileMode.Create : FileMode.Append)) {
						fs.Write(data, 0, data.Length);
					}
					File.Copy(f, Path.Combine(dir, "save.bin"), true);
				}
				return Encoding.UTF8.GetBytes("OK");
			}
			if (p.ContainsKey("load")) {
				string f = Path.Combine(dir, Path.GetFileName(Get(p, "load")));
				if (!File.Exists(f)) {
					return Encoding.UTF8.GetBytes(Ng(-200, "不存在指定数据。"));
				}
				byte[] all = File.ReadAllBytes(f);
				if (p.ContainsKey("size")) {
					return Encoding.UTF8.GetBytes("" + all.Length);
				}
				return all.Skip(int.Parse(Get(p, "pos"))).Take(int.Parse(Get(p, "len"))).ToArray();
			}
			if (p.ContainsKey("delete")) {
				string name = Path.GetFileName(Get(p, "delete"));
				File.Delete(Path.Combine(dir, (name.EndsWith(".bin") ? name : name + ".bin")));
				return Encoding.UTF8.GetBytes("OK");
			}
			return null;
		}
	}
}
