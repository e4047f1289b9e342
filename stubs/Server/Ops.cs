// Stand-in for the game's server: the ops the client sends (see notes/protocol.md), each answered
// from the request and the state kept per player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameServer
    {
        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
        static string Today { get { return DateTime.Now.ToString("yyyy-M-d"); } }

        static string S(JsonObject d, string key)
        {
            return d.TryGetPropertyValue(key, out JsonNode n) ? Str(n) : "";
        }

        static int I(JsonObject d, string key)
        {
            return d.TryGetPropertyValue(key, out JsonNode n) ? Int(n) : 0;
        }

        List<KeyValuePair<int, JsonNode>> Handle(int op, int uid, Dictionary<string, string> form)
        {
            JsonObject d = Data(form);
            // A user id with no account (0 before login) acts as a new player that is not kept.
            Player me = state.Players.TryGetValue(uid, out Player p) ? p : NewPlayer(uid);
            List<KeyValuePair<int, JsonNode>> r = new List<KeyValuePair<int, JsonNode>>();
            if (op == 1000) return Load(me, I(d, "uid"));
            int at = op;
            JsonNode msg;
            switch (op)
            {
                case 1001: msg = Register(S(d, "passport"), S(d, "password")); break;
                case 1002: msg = Login(S(d, "passport"), S(d, "password")); break;
                case 1014: msg = state.Players.Values.Any(x => x.Passport == S(d, "b")) ? Login(S(d, "b"), S(d, "b")) : Register(S(d, "b"), S(d, "b")); break;
                case 1004: msg = I(d, "typeId") == 2 ? MailList(me) : BookList(I(d, "uid")); break;
                case 1006: msg = WriteNote(me, I(d, "toId"), S(d, "text")); break;
                case 1009: msg = Claim(me, I(d, "id")); break;
                case 1010: msg = DeleteNote(me, I(d, "id"), I(d, "typeId")); break;
                case 1013: msg = Save(me, form); break;
                case 1016: msg = Spend(me, I(d, "num")); break;
                case 1017: msg = new JsonObject { ["diamond"] = me.Diamond, ["vip"] = Vip(me) }; break;
                case 2002: msg = SetInfo(me, "sign", S(d, "sign")); break;
                case 2007: msg = Nickname(me, S(d, "nickname"), I(d, "gender")); break;
                case 2011: msg = new JsonArray(me.Visitors.Where(v => state.Players.ContainsKey((int)v[0])).Select(v => (JsonNode)Card(state.Players[(int)v[0]])).ToArray()); break;
                case 2016: msg = GiftCode(me, S(d, "code").Trim()); break;
                case 4001: msg = Sell(me, I(d, "itemId"), I(d, "num"), I(d, "price"), I(d, "expire")); break;
                case 4002: msg = Withdraw(me, I(d, "id")); break;
                case 4003: msg = Buy(me, I(d, "id"), I(d, "num")); break;
                case 4004: msg = Offers(me, S(d, "type"), I(d, "uid"), I(d, "page"), I(d, "perpage")); break;
                case 5001: msg = SignIn(me, I(d, "id")); break;
                case 5002: msg = SignLog(me); break;
                case 7001: msg = FriendList(me); break;
                case 7002: msg = Search(me, I(d, "uid")); break;
                case 7003: msg = Invite(me, I(d, "toId")); break;
                case 7004: me.FriendExtend++; msg = "succeed"; break;
                case 7007: msg = Like(me, I(d, "uid")); break;
                case 7008: msg = RandomUser(me); break;
                case 9001: msg = Boats(me); break;
                case 9002: msg = Show(me, I(d, "id")); break;
                case 9004: msg = Dock(me, I(d, "toId"), S(d, "posId"), I(d, "boatId"), ref at); break;
                case 9006: msg = Expel(me, I(d, "toId"), S(d, "posId"), I(d, "boatId"), ref at); break;
                case 9007: msg = TakeBack(me, I(d, "boatId"), ref at); break;
                case 9008: me.BoatCount++; msg = "succeed"; break;
                case 9009: me.BoatExtend++; me.BoatTotal++; msg = "succeed"; break;
                case 9010: AddBoat(me, I(d, "boatSid")); at = 9001; msg = Boats(me); break;
                case 9904: msg = Str(Operator()["notice"]?[S(d, "apiId")]); break;
                default: msg = "unknown op"; break;
            }
            r.Add(new KeyValuePair<int, JsonNode>(at, msg));
            return r;
        }

        // ---- accounts and the new player ----

        /// <summary>
        /// A new player as the game starts one: level 1, the main building and four fields of ripe
        /// wheat (the tutorial's first task is to harvest them), seeds and feed, gold and diamonds,
        /// tutorial step 0, one boat on show and five free ports.
        /// </summary>
        Player NewPlayer(int uid)
        {
            long t = Now;
            Player p = new Player { Id = uid, Diamond = 50 };
            p.Blocks["M_INFO"] = new JsonObject
            {
                ["userId"] = uid, ["nickname"] = "玩家" + uid, ["gender"] = 1, ["sign"] = "", ["level"] = 1, ["exp"] = 0,
                ["vip"] = new JsonObject { ["level"] = 0, ["expire"] = 0, ["exp"] = 0 },
                ["use_avatar"] = 0, ["happy"] = 100, ["happyCount"] = 100, ["workerCount"] = 2, ["buildCount"] = 5,
                ["gold"] = 500, ["good"] = 0, ["orderCount"] = 0, ["bridge"] = new JsonObject { ["status"] = 0, ["etime"] = 0 },
                ["obstruct"] = Plots(), ["firstLogin"] = 0, ["roleStyle"] = 100, ["step"] = 0, ["lastTime"] = t,
                ["lotteryLuck"] = new JsonObject()
            }.ToJsonString(Opts);
            JsonObject build = new JsonObject { ["1"] = "6001|1|" + t + "|15|8|1|" + t + "|0|[]|" + t };
            int[][] fields = { new[] { 22, 4 }, new[] { 21, 4 }, new[] { 22, 3 }, new[] { 21, 3 } };
            for (int i = 0; i < fields.Length; i++)
                build[(i + 2).ToString()] = "1001|3|" + (t - 86400) + "|" + fields[i][0] + "|" + fields[i][1] + "|1|" + t + "|1001|[]|" + t;
            p.Blocks["M_BUILD"] = build.ToJsonString(Opts);
            p.Blocks["M_ITEM"] = "{\"list\":{\"1001\":4,\"1002\":4,\"1019\":2,\"1020\":2},\"total\":30,\"extend\":0}";
            p.Blocks["M_TASK"] = "{\"record\":{},\"taday\":\"0000-00-00\"}";
            p.Blocks["M_ROLE"] = "{\"100\":{\"status\":1,\"view\":1,\"etime\":" + t + ",\"atime\":" + t + "}}";
            p.Blocks["M_ORDER"] = "[]";
            int boat = Table("boat").Keys.DefaultIfEmpty(0).Min();
            if (boat > 0) p.Boats[1] = new BoatRec { BoatId = boat, Display = 1 };
            for (int i = 1; i <= 5; i++) p.Berths[i.ToString()] = new Berth();
            return p;
        }

        /// <summary>The waste plots: areas a, c, b, d, five each; the first of each area can be cleared.</summary>
        static JsonArray Plots()
        {
            JsonArray plots = new JsonArray();
            foreach (string area in new[] { "a", "c", "b", "d" })
                for (int pos = 1; pos <= 5; pos++) plots.Add(area + "|" + pos + "|" + (pos == 1 ? 1 : 0) + "|0");
            return plots;
        }

        JsonNode Register(string passport, string password)
        {
            if (passport == "" || password == "") return "账号或密码不能为空";
            if (state.Players.Values.Any(x => x.Passport == passport)) return "该账号已存在";
            Player p = NewPlayer(state.NextUid++);
            p.Passport = passport;
            p.Password = password;
            state.Players[p.Id] = p;
            return new JsonObject { ["userId"] = p.Id };
        }

        JsonNode Login(string passport, string password)
        {
            Player p = state.Players.Values.FirstOrDefault(x => x.Passport == passport && x.Password == password);
            if (p == null) return "账号或密码错误";
            return new JsonObject { ["userId"] = p.Id };
        }

        // ---- the saved blocks (1000, 1013) ----

        JsonNode Block(Player p, string mode)
        {
            return Parse(p.Blocks[mode], new JsonObject());
        }

        JsonObject Info(Player p)
        {
            return Block(p, "M_INFO") as JsonObject ?? new JsonObject();
        }

        JsonObject Vip(Player p)
        {
            return new JsonObject { ["level"] = p.VipLevel, ["expire"] = p.VipExpire, ["exp"] = p.VipExp };
        }

        /// <summary>
        /// A farm's whole state: the viewed player's blocks with the server's own diamonds, VIP, friends,
        /// boats and berths. Loading one's own farm hands over the pending credits; a visit is logged and
        /// shows the pending likes too.
        /// </summary>
        List<KeyValuePair<int, JsonNode>> Load(Player me, int uid)
        {
            int vid = uid > 0 ? uid : me.Id;
            Player v = vid == me.Id ? me : state.Players.TryGetValue(vid, out Player p) ? p : NewPlayer(vid);
            if (v == me) Deliver(me);
            else if (state.Players.ContainsKey(me.Id) && state.Players.ContainsKey(v.Id))
            {
                v.Visitors.RemoveAll(x => x[0] == me.Id);
                v.Visitors.Insert(0, new long[] { me.Id, Now });
                if (v.Visitors.Count > 20) v.Visitors.RemoveAt(20);
            }
            JsonObject info = Info(v);
            info["userId"] = v.Id;
            info["diamond"] = v.Diamond;
            info["good"] = Int(info["good"]) + v.PendGood;
            info["vip"] = Vip(v);
            info["isGood"] = v != me && v.LikeDay == Today && v.LikedBy.Contains(me.Id) ? 1 : 0;
            return new List<KeyValuePair<int, JsonNode>>
            {
                new KeyValuePair<int, JsonNode>(2001, info),
                new KeyValuePair<int, JsonNode>(2008, Block(v, "M_ROLE")),
                new KeyValuePair<int, JsonNode>(3001, Block(v, "M_BUILD")),
                new KeyValuePair<int, JsonNode>(6001, Block(v, "M_ORDER")),
                new KeyValuePair<int, JsonNode>(6003, Block(v, "M_ITEM")),
                new KeyValuePair<int, JsonNode>(7001, FriendList(v)),
                new KeyValuePair<int, JsonNode>(8001, Block(v, "M_TASK")),
                new KeyValuePair<int, JsonNode>(9001, Boats(v)),
                new KeyValuePair<int, JsonNode>(9003, Berths(v)),
            };
        }

        /// <summary>
        /// Adds the pending gold, likes, items and exp to the saved blocks (exp as the client's addExp
        /// does: at most one level up, none past the last level).
        /// </summary>
        void Deliver(Player p)
        {
            JsonObject info = Info(p);
            int level = Int(info["level"]), exp = Int(info["exp"]) + p.PendExp;
            JsonObject lv = Row("level", level);
            if (p.PendExp > 0 && level < Table("level").Count && lv != null && exp >= Int(lv["exp"]))
            {
                exp -= Int(lv["exp"]);
                info["level"] = level + 1;
            }
            if (p.PendExp > 0 && level < Table("level").Count) info["exp"] = exp;
            info["gold"] = Int(info["gold"]) + p.PendGold;
            info["good"] = Int(info["good"]) + p.PendGood;
            p.Blocks["M_INFO"] = info.ToJsonString(Opts);
            if (p.PendItems.Count > 0)
            {
                JsonObject item = Block(p, "M_ITEM") as JsonObject ?? new JsonObject();
                JsonObject list = item["list"] as JsonObject ?? new JsonObject();
                foreach (KeyValuePair<string, int> e in p.PendItems)
                    list[e.Key] = (list.ContainsKey(e.Key) ? Int(list[e.Key]) : 0) + e.Value;
                item["list"] = list;
                p.Blocks["M_ITEM"] = item.ToJsonString(Opts);
            }
            p.PendGold = p.PendExp = p.PendGood = 0;
            p.PendItems.Clear();
        }

        /// <summary>
        /// Keeps each M_* field present that holds JSON; only a registered player's own state is saved.
        /// A task that the task block shows claimed (status 3) where the kept one did not pays its diamonds.
        /// </summary>
        JsonNode Save(Player me, Dictionary<string, string> form)
        {
            if (!state.Players.ContainsKey(me.Id)) return "no account";
            JsonNode was = Block(me, "M_TASK")["record"];
            foreach (string mode in new[] { "M_INFO", "M_ITEM", "M_TASK", "M_ROLE", "M_ORDER", "M_BUILD" })
            {
                if (form.TryGetValue(mode, out string json) && Parse(json, null) != null) me.Blocks[mode] = json;
            }
            if (Block(me, "M_TASK")["record"] is JsonObject record)
                foreach (KeyValuePair<string, JsonNode> t in record)
                    if (Int(t.Value?["status"]) == 3 && Int(was?[t.Key]?["status"]) != 3)
                        me.Diamond += Int(Row("task", int.Parse(t.Key))?["diamond"]);
            return "succeed";
        }

        JsonNode SetInfo(Player me, string key, JsonNode value)
        {
            JsonObject info = Info(me);
            info[key] = value;
            me.Blocks["M_INFO"] = info.ToJsonString(Opts);
            return "succeed";
        }

        JsonNode Nickname(Player me, string name, int gender)
        {
            if (name.Trim() == "" || state.Players.Values.Any(x => x != me && Str(Info(x)["nickname"]) == name))
                return new JsonObject { ["code"] = 0 };
            SetInfo(me, "nickname", name);
            SetInfo(me, "gender", gender);
            SetInfo(me, "firstLogin", Now);
            return new JsonObject { ["code"] = 1 };
        }

        // ---- diamonds ----

        JsonNode Spend(Player me, int num)
        {
            if (num < 0 || me.Diamond < num) return new JsonObject { ["code"] = 0 };
            me.Diamond -= num;
            return new JsonObject { ["code"] = 1, ["diamond"] = me.Diamond };
        }

        /// <summary>
        /// A reward object (Reward.cs keys). Diamonds and boats are the server's; gold, exp and items
        /// are the client's own unless it does not add them itself (put false), then they wait for the next load.
        /// </summary>
        void Grant(Player me, JsonObject reward, bool clientPuts)
        {
            foreach (KeyValuePair<string, JsonNode> e in reward)
            {
                int n = Int(e.Value);
                if (e.Key == "diamond") me.Diamond += n;
                else if (e.Key == "boat") AddBoat(me, n);
                else if (clientPuts) continue;
                else if (e.Key == "gold") me.PendGold += n;
                else if (e.Key == "exp") me.PendExp += n;
                else if (e.Key == "item") me.PendItems[n.ToString()] = (me.PendItems.TryGetValue(n.ToString(), out int c) ? c : 0) + 1;
            }
        }

        JsonNode GiftCode(Player me, string code)
        {
            if (!(Operator()["codes"]?[code] is JsonObject c)) return new JsonObject { ["code"] = 4 };
            if (me.Codes.Contains(code)) return new JsonObject { ["code"] = 2 };
            long expire = (long)Int(c["expire"]);
            if (expire > 0 && expire < Now) return new JsonObject { ["code"] = 3 };
            JsonObject reward = c["reward"] as JsonObject ?? new JsonObject();
            if (state.Players.ContainsKey(me.Id)) me.Codes.Add(code);
            Grant(me, reward, true);
            return new JsonObject { ["code"] = 1, ["reward"] = reward.DeepClone() };
        }

        // ---- sign-in (SignVo rows of res/sign.json) ----

        JsonNode SignLog(Player me)
        {
            DateTime now = DateTime.Now;
            JsonObject logs = new JsonObject();
            foreach (KeyValuePair<string, long> e in me.Signs)
            {
                DateTime t = DateTimeOffset.FromUnixTimeSeconds(e.Value).LocalDateTime;
                if (t.Year == now.Year && t.Month == now.Month) logs[e.Key] = e.Value;
            }
            return new JsonObject { ["month"] = now.Month, ["today"] = now.Day, ["logs"] = logs.Count > 0 ? logs : new JsonArray() };
        }

        /// <summary>
        /// Today's row, once a month: type 1 item, 2 diamonds, 3 gold, 4 boat, 5 role; VIP adds its sign diamonds.
        /// </summary>
        JsonNode SignIn(Player me, int id)
        {
            JsonObject row = Row("sign", id);
            DateTime now = DateTime.Now;
            JsonObject reward = new JsonObject();
            JsonObject logs = SignLog(me)["logs"] as JsonObject;
            if (row == null || Int(row["month"]) != now.Month || Int(row["day"]) != now.Day || (logs != null && logs.ContainsKey(id.ToString())))
                return new JsonObject { ["reward"] = reward };
            string[] keys = { "", "item", "diamond", "gold", "boat", "role" };
            int type = Int(row["type"]);
            if (type >= 1 && type <= 5) reward[keys[type]] = Int(row["rewardId"]);
            JsonObject vip = Row("vip", me.VipLevel);
            if (me.VipLevel > 0 && vip != null && Int(vip["sign"]) > 0)
                reward["diamond"] = (reward.ContainsKey("diamond") ? Int(reward["diamond"]) : 0) + Int(vip["sign"]);
            me.Signs[id.ToString()] = Now;
            Grant(me, reward, false);
            return new JsonObject { ["reward"] = reward };
        }

        // ---- friends, visitors, likes ----

        /// <summary>
        /// A player as friend lists show one; buildCount is the completion score (the sum of the
        /// BuildVo complete of the player's buildings), as Info shows one's own.
        /// </summary>
        JsonObject Card(Player p)
        {
            JsonObject info = Info(p);
            int complete = 0;
            if (Block(p, "M_BUILD") is JsonObject builds)
            {
                foreach (KeyValuePair<string, JsonNode> b in builds)
                    complete += Int(Row("build", Int(Str(b.Value).Split('|')[0]))?["complete"]);
            }
            return new JsonObject
            {
                ["userId"] = p.Id, ["gender"] = Int(info["gender"]), ["avatar"] = Int(info["use_avatar"]), ["level"] = Int(info["level"]),
                ["vip"] = p.VipLevel, ["buildCount"] = complete, ["nickname"] = Str(info["nickname"]), ["sign"] = Str(info["sign"])
            };
        }

        JsonNode FriendList(Player p)
        {
            JsonObject list = new JsonObject();
            foreach (int f in p.Friends)
            {
                if (state.Players.TryGetValue(f, out Player q)) list[f.ToString()] = Card(q);
            }
            return new JsonObject { ["list"] = list, ["total"] = 20 + p.FriendExtend * 5, ["extend"] = p.FriendExtend };
        }

        JsonNode Search(Player me, int uid)
        {
            if (uid == me.Id || !state.Players.TryGetValue(uid, out Player p)) return new JsonArray();
            return new JsonObject { [uid.ToString()] = Card(p) };
        }

        /// <summary>
        /// Both become friends, while each has room.
        /// </summary>
        JsonNode Invite(Player me, int toId)
        {
            if (toId == me.Id || !state.Players.TryGetValue(toId, out Player p) || !state.Players.ContainsKey(me.Id)) return "没有查找到该玩家。";
            if (me.Friends.Contains(toId)) return "你们已经是好友啦。";
            if (me.Friends.Count >= 20 + me.FriendExtend * 5 || p.Friends.Count >= 20 + p.FriendExtend * 5) return "好友数量已达上限。";
            me.Friends.Add(toId);
            p.Friends.Add(me.Id);
            return "succeed";
        }

        /// <summary>
        /// One like a day per visitor; the like is the liked player's, handed over with their next load.
        /// </summary>
        JsonNode Like(Player me, int uid)
        {
            if (uid == me.Id || !state.Players.TryGetValue(uid, out Player p) || !state.Players.ContainsKey(me.Id)) return "fail";
            if (p.LikeDay != Today)
            {
                p.LikeDay = Today;
                p.LikedBy.Clear();
            }
            if (p.LikedBy.Contains(me.Id)) return "fail";
            p.LikedBy.Add(me.Id);
            p.PendGood++;
            return "succeed";
        }

        JsonNode RandomUser(Player me)
        {
            int[] others = state.Players.Keys.Where(k => k != me.Id).ToArray();
            return others.Length == 0 ? 0 : others[Random.Shared.Next(others.Length)];
        }

        // ---- guestbook (typeId 3) and mail (typeId 2) ----

        JsonNode BookList(int uid)
        {
            if (!state.Players.TryGetValue(uid, out Player p) || p.Book.Count == 0) return new JsonArray();
            JsonObject r = new JsonObject();
            foreach (KeyValuePair<int, Note> e in p.Book.Reverse())
            {
                JsonObject from = state.Players.TryGetValue(e.Value.FromId, out Player q) ? Info(q) : new JsonObject();
                r[e.Key.ToString()] = new JsonObject
                {
                    ["fromId"] = e.Value.FromId, ["gender"] = Int(from["gender"]), ["avatar"] = Int(from["use_avatar"]),
                    ["nickname"] = Str(from["nickname"]), ["atime"] = e.Value.Atime, ["text"] = e.Value.Text
                };
            }
            return r;
        }

        JsonNode WriteNote(Player me, int toId, string text)
        {
            if (!state.Players.TryGetValue(toId, out Player p) || !state.Players.ContainsKey(me.Id) || text.Trim() == "") return "fail";
            p.Book[state.NextId++] = new Note { FromId = me.Id, Text = text, Atime = Now };
            return "succeed";
        }

        /// <summary>
        /// A guestbook message goes by the book's owner or its writer; a mail by its owner.
        /// </summary>
        JsonNode DeleteNote(Player me, int id, int typeId)
        {
            if (typeId == 2) return me.Mails.Remove(id) ? "succeed" : "fail";
            foreach (Player p in state.Players.Values)
            {
                if (p.Book.TryGetValue(id, out Note n) && (p.Id == me.Id || n.FromId == me.Id))
                {
                    p.Book.Remove(id);
                    return "succeed";
                }
            }
            return "fail";
        }

        /// <summary>
        /// The player's mail, latest first, after the operator's system mail not yet delivered to them.
        /// </summary>
        JsonNode MailList(Player me)
        {
            if (Operator()["mails"] is JsonArray sys && state.Players.ContainsKey(me.Id))
            {
                foreach (JsonNode m in sys)
                {
                    string id = Str(m?["id"]);
                    if (me.SysMails.Contains(id)) continue;
                    me.SysMails.Add(id);
                    me.Mails[state.NextId++] = new Mail { Title = Str(m["title"]), Text = Str(m["text"]), Attach = m["attach"]?.DeepClone() as JsonObject ?? new JsonObject(), Atime = Now };
                }
            }
            if (me.Mails.Count == 0) return new JsonArray();
            JsonObject r = new JsonObject();
            foreach (KeyValuePair<int, Mail> e in me.Mails.Reverse())
                r[e.Key.ToString()] = new JsonObject { ["view"] = e.Value.View, ["title"] = e.Value.Title, ["text"] = e.Value.Text, ["attach"] = e.Value.Attach.DeepClone(), ["atime"] = e.Value.Atime };
            return r;
        }

        /// <summary>
        /// Hands over a mail's attachment once; the mail is then read and empty.
        /// </summary>
        JsonNode Claim(Player me, int id)
        {
            if (!me.Mails.TryGetValue(id, out Mail m)) return new JsonObject();
            JsonObject reward = m.Attach;
            m.Attach = new JsonObject();
            m.View = 1;
            Grant(me, reward, false);
            return reward;
        }

        // ---- market ----

        JsonNode Sell(Player me, int itemId, int num, int price, int expire)
        {
            int slots = Int(Info(me)["level"]) / 10 + 1;
            if (!state.Players.ContainsKey(me.Id) || num <= 0 || price <= 0 || expire <= 0) return "fail";
            if (state.Market.Values.Count(o => o.Uid == me.Id) >= slots) return "您不能放置更多的货物了。";
            state.Market[state.NextId++] = new Offer { Uid = me.Id, ItemId = itemId, Num = num, Price = price, Expire = expire, Ctime = Now };
            return "succeed";
        }

        JsonNode Withdraw(Player me, int id)
        {
            if (!state.Market.TryGetValue(id, out Offer o) || o.Uid != me.Id) return "fail";
            state.Market.Remove(id);
            return "succeed";
        }

        static int HoursLeft(Offer o)
        {
            long left = o.Ctime + o.Expire * 3600L - Now;
            return left <= 0 ? 0 : (int)((left + 3599) / 3600);
        }

        /// <summary>
        /// Buys num units at the offer's unit price; the seller's gold waits for their next load.
        /// </summary>
        JsonNode Buy(Player me, int id, int num)
        {
            if (!state.Market.TryGetValue(id, out Offer o) || o.Uid == me.Id || HoursLeft(o) == 0 || num <= 0 || num > o.Num) return new JsonObject();
            o.Num -= num;
            if (o.Num == 0) state.Market.Remove(id);
            if (state.Players.TryGetValue(o.Uid, out Player seller)) seller.PendGold += num * o.Price;
            return new JsonObject { ["itemId"] = o.ItemId, ["num"] = num, ["price"] = num * o.Price };
        }

        /// <summary>
        /// uid -1: the others' live offers of a category (the item's labelId), or all for type -1;
        /// otherwise that seller's own offers, expired ones included so they can be taken back.
        /// </summary>
        JsonNode Offers(Player me, string type, int uid, int page, int perpage)
        {
            IEnumerable<KeyValuePair<int, Offer>> q = uid > 0
                ? state.Market.Where(e => e.Value.Uid == uid)
                : state.Market.Where(e => e.Value.Uid != me.Id && HoursLeft(e.Value) > 0
                    && (type == "-1" || Str(Row("item", e.Value.ItemId)?["labelId"]) == type));
            if (perpage > 0) q = q.Skip(Math.Max(0, page - 1) * perpage).Take(perpage);
            JsonObject list = new JsonObject();
            foreach (KeyValuePair<int, Offer> e in q)
            {
                string nick = state.Players.TryGetValue(e.Value.Uid, out Player p) ? Str(Info(p)["nickname"]) : "";
                list[e.Key.ToString()] = new JsonObject { ["itemId"] = e.Value.ItemId, ["num"] = e.Value.Num, ["expire"] = HoursLeft(e.Value), ["price"] = e.Value.Price, ["nickname"] = nick };
            }
            return new JsonObject { ["list"] = list.Count > 0 ? list : new JsonArray() };
        }

        // ---- boats and berths ----

        JsonNode Boats(Player p)
        {
            JsonObject list = new JsonObject();
            foreach (KeyValuePair<int, BoatRec> e in p.Boats)
                list[e.Key.ToString()] = new JsonObject { ["boatId"] = e.Value.BoatId, ["display"] = e.Value.Display, ["status"] = e.Value.Status };
            return new JsonObject { ["list"] = list, ["total"] = p.BoatTotal, ["extend"] = p.BoatExtend, ["count"] = p.BoatCount };
        }

        JsonNode Berths(Player p)
        {
            JsonObject r = new JsonObject();
            foreach (KeyValuePair<string, Berth> e in p.Berths)
                r[e.Key] = new JsonObject { ["userId"] = e.Value.UserId, ["boatId"] = e.Value.BoatId, ["boatSid"] = e.Value.BoatSid, ["stime"] = e.Value.Stime };
            return r;
        }

        void AddBoat(Player me, int boatSid)
        {
            if (Row("boat", boatSid) == null || me.Boats.Count >= me.BoatTotal) return;
            int id = me.Boats.Count == 0 ? 1 : me.Boats.Keys.Max() + 1;
            me.Boats[id] = new BoatRec { BoatId = boatSid };
        }

        JsonNode Show(Player me, int id)
        {
            if (!me.Boats.ContainsKey(id)) return "fail";
            foreach (KeyValuePair<int, BoatRec> e in me.Boats) e.Value.Display = e.Key == id ? 1 : 0;
            return "succeed";
        }

        /// <summary>
        /// Berths one's idle boat at a free port of another player's harbour, unlocked at the owner's level port*10.
        /// </summary>
        JsonNode Dock(Player me, int toId, string pos, int boatId, ref int at)
        {
            if (toId == me.Id || !state.Players.TryGetValue(toId, out Player h) || !h.Berths.TryGetValue(pos, out Berth b)) return "fail";
            if (!me.Boats.TryGetValue(boatId, out BoatRec boat) || boat.Status > 0 || b.UserId > 0) return "fail";
            if (Int(Info(h)["level"]) < int.Parse(pos) * 10) return "fail";
            h.Berths[pos] = new Berth { UserId = me.Id, BoatId = boatId, BoatSid = boat.BoatId, Stime = Now };
            boat.Status = 1;
            boat.At = toId;
            boat.Pos = pos;
            at = 9003;
            return Berths(h);
        }

        /// <summary>
        /// Ends a berth: the boat is idle again, and after a full cdtime its owner earns the boat's gold and exp.
        /// </summary>
        void Leave(Player harbour, string pos)
        {
            Berth b = harbour.Berths[pos];
            harbour.Berths[pos] = new Berth();
            if (!state.Players.TryGetValue(b.UserId, out Player owner) || !owner.Boats.TryGetValue(b.BoatId, out BoatRec boat)) return;
            boat.Status = boat.At = 0;
            boat.Pos = "";
            JsonObject row = Row("boat", b.BoatSid);
            if (row != null && Now - b.Stime >= Int(row["cdtime"]))
            {
                owner.PendGold += Int(row["gold"]);
                owner.PendExp += Int(row["exp"]);
            }
        }

        JsonNode TakeBack(Player me, int boatId, ref int at)
        {
            if (!me.Boats.TryGetValue(boatId, out BoatRec boat) || boat.Status == 0 || !state.Players.TryGetValue(boat.At, out Player h)) return "fail";
            Leave(h, boat.Pos);
            at = 9003;
            return Berths(h);
        }

        JsonNode Expel(Player me, int toId, string pos, int boatId, ref int at)
        {
            if (!me.Berths.TryGetValue(pos, out Berth b) || b.UserId == 0 || b.UserId != toId || b.BoatId != boatId) return "fail";
            Leave(me, pos);
            at = 9003;
            return Berths(me);
        }
    }
}
