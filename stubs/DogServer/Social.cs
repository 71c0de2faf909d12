// Stand-in for the game's web server: friends, visits and care of a friend's dogs, chat, the world message board, the inbox and pop-up alerts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	// A friendship, shared by both users' friend lists, with its friend level.
	public class Friendship
	{
		public User A, B;
		public int Level = 1, Exp;
		public int LvupExp { get { return Level * 50; } }
		public User Other(User u) { return u == A ? B : A; }
	}

	// A pop-up alert (ShowAlertMsg): 0 notice, 1 and 2 questions, 3 mating request, 4 birth, 5 baby room, 6 contest reward.
	// Args are sent after the text, tab-separated (type 1: two head ids, 4: the dog id, 6: the rank).
	public class Alert
	{
		public int Msid, Type, FromId;
		public string Msg = "";
		public int[] Args = new int[0];
		public Func<int, JObject> Answer; // applies the player's answer (opera) and gives the reply's own fields; may throw Fail
	}

	// An inbox message (SysInfo): 0 notice, 1 friend request, 2 gift not yet received, 3 gift received.
	public class SysMsg
	{
		public int Mid, Type, FromId, Time, ItemId, ItemNum;
		public string Msg = "";
		public bool Read;
	}

	public class ChatMsg
	{
		public int FromId, Time;
		public string Msg = "";
		public bool Read;
	}

	public class WorldMsg
	{
		public int Wid, UserId, Time;
		public string Words = "";
	}

	// A line of news about what others did to the user's home and dogs (/Message/listMsgs).
	public class Notice
	{
		public int Mid, Time;
		public string Msg = "";
	}

	public partial class User
	{
		public List<Friendship> Friends = new List<Friendship>();
		public List<Alert> Alerts = new List<Alert>();
		public List<SysMsg> SysMsgs = new List<SysMsg>();
		public List<ChatMsg> ChatMsgs = new List<ChatMsg>(); // received
		public List<Notice> Notices = new List<Notice>();
		public double Lo = double.NaN, La = double.NaN; // the last location the player sent
		public int LastWorldMsg; // the last world message handed to this user
		public int LastServerNotice; // the last of the operator's ticker notices handed to this user
		public string SeenSysNotice = ""; // the operator's notice as this user last got it
	}

	public partial class Server
	{
		public List<WorldMsg> WorldMsgs = new List<WorldMsg>();
		public List<WorldMsg> ServerNotices = new List<WorldMsg>(); // the operator's ticker notices (worldSysMsgs), each handed once to each user by /Sync/
		public string SysNotice = ""; // the operator's notice of the moment (sysNotice), handed once to each user by /Sync/
		static readonly int[] VipFriendMax = { 50, 60, 70, 80, 90, 100, 100, 100, 100, 100, 100 };
		public const int HornId = 80001;

		public static string MsgTime(int t)
		{
			return DateTimeOffset.FromUnixTimeSeconds(t).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
		}

		JObject SocialReply(User u, JObject data)
		{
			RefreshCounts(u);
			return Reply(u, data);
		}

		// Keeps the login's and the sync's newSysMsgs, newChatMsgs and newAlertMsgs up to date.
		public void MsgCounts(User u)
		{
			u.NewSysMsgs = u.SysMsgs.Count(m => !m.Read);
			u.NewChatMsgs = u.ChatMsgs.Where(m => !m.Read).Select(m => m.FromId).Distinct().Count();
			u.NewAlertMsgs = u.Alerts.Count;
		}

		public Friendship FriendOf(User u, User f)
		{
			return u.Friends.FirstOrDefault(x => x.Other(u) == f);
		}

		// Adds friend exp between two users; the flv object DogDatabase.setFriendLevel reads ({} when they are not friends).
		public JObject FriendExp(User u, User f, int exp)
		{
			Friendship fs = FriendOf(u, f);
			if (fs == null)
				return new JObject();
			fs.Exp += exp;
			int lvup = 0;
			while (fs.Exp >= fs.LvupExp)
			{
				fs.Exp -= fs.LvupExp;
				fs.Level++;
				lvup = 1;
			}
			return new JObject { ["addExp"] = exp, ["exp"] = fs.Exp, ["lvup"] = lvup, ["level"] = fs.Level, ["lvupExp"] = fs.LvupExp };
		}

		public Alert AddAlert(User to, int type, string msg, User from, params int[] args)
		{
			Alert a = new Alert { Msid = NewId(), Type = type, Msg = msg, FromId = from != null ? from.Id : 0, Args = args ?? new int[0] };
			to.Alerts.Add(a);
			MsgCounts(to);
			return a;
		}

		public SysMsg AddSysMsg(User to, int type, string msg, User from, int itemId = 0, int itemNum = 0)
		{
			SysMsg m = new SysMsg { Mid = NewId(), Type = type, Msg = msg, FromId = from != null ? from.Id : 0, Time = Now(), ItemId = itemId, ItemNum = itemNum };
			to.SysMsgs.Add(m);
			MsgCounts(to);
			return m;
		}

		public void AddNotice(User to, string msg)
		{
			to.Notices.Add(new Notice { Mid = NewId(), Msg = msg, Time = Now() });
			if (to.Notices.Count > 50)
				to.Notices.RemoveAt(0);
		}

		void Locate(User u, Req r)
		{
			double lo, la;
			if (r.Has("lo") && r.Has("la") && double.TryParse(r.S("lo"), NumberStyles.Float, CultureInfo.InvariantCulture, out lo)
				&& double.TryParse(r.S("la"), NumberStyles.Float, CultureInfo.InvariantCulture, out la))
			{
				u.Lo = lo;
				u.La = la;
			}
		}

		static double Km(User a, User b)
		{
			if (double.IsNaN(a.Lo) || double.IsNaN(b.Lo))
				return double.MaxValue;
			double r = Math.PI / 180, dla = (b.La - a.La) * r, dlo = (b.Lo - a.Lo) * r;
			double h = Math.Sin(dla / 2) * Math.Sin(dla / 2) + Math.Cos(a.La * r) * Math.Cos(b.La * r) * Math.Sin(dlo / 2) * Math.Sin(dlo / 2);
			return 6371 * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
		}

		static string DistanceText(User a, User b)
		{
			double km = Km(a, b);
			if (km == double.MaxValue)
				return "未知";
			return km < 1 ? (int)(km * 1000) + "m" : km.ToString("0.0", CultureInfo.InvariantCulture) + "km";
		}

		IEnumerable<User> Others(User u)
		{
			return Users.Values.Where(x => x != u && x.Created);
		}

		User UserArg(Req r, string key)
		{
			User f = UserById(r.I(key));
			if (!f.Created)
				throw new Fail("no such user");
			return f;
		}

		// A person as /User/userInfo and the visit describe them.
		JObject PersonJson(User u, User f)
		{
			Friendship fs = FriendOf(u, f);
			return new JObject
			{
				["userId"] = f.Id, ["nickname"] = f.Nickname, ["gender"] = f.Gender, ["level"] = f.Level, ["exp"] = f.Exp, ["lvupExp"] = f.LvupExp,
				["money"] = f.Money, ["sign"] = f.Sign, ["head"] = HeadUrl(f), ["vip"] = f.Vip,
				["flv"] = fs != null ? fs.Level : 0, ["fexp"] = fs != null ? fs.Exp : 0, ["flvupExp"] = fs != null ? fs.LvupExp : 0,
			};
		}

		// ---- friends ----

		[Path("/Friend/flist")]
		JObject OnFriendList(Req r)
		{
			User u = Me(r);
			Locate(u, r);
			JArray list = new JArray(u.Friends.Select(fs =>
			{
				User f = fs.Other(u);
				Litter(f);
				return new JObject
				{
					["id"] = f.Id, ["h"] = HeadUrl(f), ["flv"] = fs.Level, ["fexp"] = fs.Exp, ["fup"] = fs.LvupExp, ["n"] = f.Nickname, ["g"] = f.Gender,
					["d"] = DistanceText(u, f), ["m"] = u.ChatMsgs.Count(m => !m.Read && m.FromId == f.Id), ["vip"] = f.Vip, ["garb"] = f.Garbs.Count > 0 ? 1 : 0,
				};
			}));
			return SocialReply(u, new JObject { ["friends"] = list });
		}

		// gender 0 both, 1 men, 2 women; the nearest first.
		[Path("/Friend/nlist")]
		JObject OnNeighborList(Req r)
		{
			User u = Me(r);
			Locate(u, r);
			int gender = r.Has("gender") ? r.I("gender") : 0;
			JArray list = new JArray(Others(u).Where(f => gender == 0 || f.Gender == gender).OrderBy(f => Km(u, f)).ThenBy(f => f.Id).Take(20)
				.Select(f => new JObject { ["id"] = f.Id, ["h"] = HeadUrl(f), ["n"] = f.Nickname, ["g"] = f.Gender, ["d"] = DistanceText(u, f), ["vip"] = f.Vip }));
			return SocialReply(u, new JObject { ["users"] = list });
		}

		// The players around (of at least the level asked), the nearest first.
		[Path("/Friend/map")]
		JObject OnFriendMap(Req r)
		{
			User u = Me(r);
			Locate(u, r);
			int level = r.Has("level") ? r.I("level") : 0;
			JArray list = new JArray(Others(u).Where(f => f.Level >= level).OrderBy(f => Km(u, f)).ThenBy(f => f.Id).Take(20)
				.Select(f => new JObject { ["id"] = f.Id, ["head"] = HeadUrl(f), ["name"] = f.Nickname, ["gn"] = f.Gender, ["dt"] = DistanceText(u, f) }));
			return SocialReply(u, new JObject { ["players"] = list });
		}

		// The star players: the most gold, the most money, the most charming dog, the strongest dog (three each).
		[Path("/Friend/star")]
		JObject OnStar(Req r)
		{
			User u = Me(r);
			Func<Func<User, int>, JArray> top = key => new JArray(Users.Values.Where(x => x.Created).OrderByDescending(key).ThenBy(x => x.Id).Take(3)
				.Select(x => new JObject { ["uid"] = x.Id, ["head"] = HeadUrl(x), ["name"] = x.Nickname, ["gender"] = x.Gender }));
			return SocialReply(u, new JObject
			{
				["pay"] = top(x => x.Gold), ["consume"] = top(x => x.Money),
				["flower"] = top(x => x.Pets.Count == 0 ? 0 : x.Pets.Max(p => p.Charm)), ["stren"] = top(x => x.Pets.Count == 0 ? 0 : x.Pets.Max(p => p.Strength)),
			});
		}

		[Path("/Friend/search")]
		JObject OnSearch(Req r)
		{
			User u = Me(r);
			string name = r.S("nickname").Trim();
			User f = Users.Values.Where(x => x.Created && name != "").OrderBy(x => x.Nickname == name ? 0 : 1).ThenBy(x => x.Id)
				.FirstOrDefault(x => x.Nickname.Contains(name));
			JObject user = f == null ? new JObject()
				: new JObject { ["userId"] = f.Id, ["head"] = HeadUrl(f), ["nickname"] = f.Nickname, ["gender"] = f.Gender, ["vip"] = f.Vip };
			return SocialReply(u, new JObject { ["user"] = user });
		}

		// People who are not friends yet, the closest in level first.
		[Path("/Friend/recommend")]
		JObject OnRecommend(Req r)
		{
			User u = Me(r);
			JArray list = new JArray(Others(u).Where(f => FriendOf(u, f) == null).OrderBy(f => Math.Abs(f.Level - u.Level)).ThenBy(f => f.Id).Take(6)
				.Select(f => new JObject { ["uid"] = f.Id, ["uname"] = f.Nickname, ["gender"] = f.Gender, ["head"] = HeadUrl(f) }));
			return SocialReply(u, new JObject { ["users"] = list });
		}

		[Path("/User/userInfo")]
		JObject OnUserInfo(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "uid");
			JObject info = PersonJson(u, f);
			info["distance"] = DistanceText(u, f);
			return SocialReply(u, new JObject { ["userInfo"] = info });
		}

		int FriendMax(User u)
		{
			return VipFriendMax[Math.Max(0, Math.Min(10, u.Vip))];
		}

		void MakeFriends(User a, User b)
		{
			if (FriendOf(a, b) != null)
				return;
			if (a.Friends.Count >= FriendMax(a) || b.Friends.Count >= FriendMax(b))
				throw new Fail("好友数量已达上限");
			Friendship fs = new Friendship { A = a, B = b };
			a.Friends.Add(fs);
			b.Friends.Add(fs);
		}

		// Immediate when the other user does not ask to validate friends; otherwise a request goes to their inbox
		// and the reply is status 1 with that news (a success would make the client show them as a friend already).
		[Path("/Friend/add")]
		JObject OnAddFriend(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "friendId");
			if (f == u)
				throw new Fail("不能添加自己为好友");
			if (FriendOf(u, f) != null)
				throw new Fail("你们已经是好友了！");
			if (u.Friends.Count >= FriendMax(u))
				throw new Fail("好友数量已达上限");
			if (f.AddFriendValid == 1)
			{
				if (!f.SysMsgs.Any(m => m.Type == 1 && m.FromId == u.Id))
					AddSysMsg(f, 1, u.Nickname + " 请求加你为好友", u);
				throw new Fail("好友请求已发送，请等待对方验证");
			}
			MakeFriends(u, f);
			AddSysMsg(f, 0, u.Nickname + " 加你为好友了", u);
			AddExp(u, 5);
			r.Info = "已添加" + f.Nickname + "为好友";
			return SocialReply(u, new JObject());
		}

		[Path("/Friend/delete")]
		JObject OnDeleteFriend(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "friendId");
			Friendship fs = FriendOf(u, f);
			if (fs == null)
				throw new Fail("你们还不是好友");
			u.Friends.Remove(fs);
			f.Friends.Remove(fs);
			return SocialReply(u, new JObject());
		}

		// ---- visiting ----

		[Path("/Friend/visit")]
		JObject OnVisit(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			if (f == u)
				throw new Fail("不可以访问自己家哦！");
			Litter(f);
			JObject friend = PersonJson(u, f);
			friend["dt"] = DistanceText(u, f);
			friend["babyNum"] = f.BabyNum;
			friend["furns"] = new JArray(f.Furns.Select(FurnJson));
			friend["garbs"] = new JArray(f.Garbs);
			Act(u, "visit");
			return SocialReply(u, new JObject { ["friend"] = friend, ["pets"] = new JArray(HomePets(f).Take(3).Select(PetJson)) });
		}

		Pet FriendPet(User f, int petId)
		{
			Pet p = HomePets(f).FirstOrDefault(x => x.Id == petId);
			if (p == null)
				throw new Fail("no such pet");
			Age(p);
			return p;
		}

		void NeedFriend(User u, User f)
		{
			if (FriendOf(u, f) == null)
				throw new Fail("对方还不是您的好友！");
		}

		// Food or drink from the visitor's bag, for all the friend's dogs at home.
		[Path("/FriendPet/feeding")]
		JObject OnFriendFeeding(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			Item it = ItemOf(u, r.I("itemSid"));
			List<Pet> pets = HomePets(f).Take(3).ToList();
			if (pets.Count == 0)
				throw new Fail("对方没有宠物");
			Feed(u, it, pets);
			AddNotice(f, u.Nickname + " 喂了你的狗狗" + it.Row.Name);
			return SocialReply(u, new JObject
			{
				["petStatus"] = new JArray(pets.Select(p => PetStatus(p, "hungry", "thirsty", "happy"))), ["flv"] = FriendExp(u, f, 2),
			});
		}

		[Path("/FriendPet/takePill")]
		JObject OnFriendPill(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			NeedFriend(u, f);
			Pet p = FriendPet(f, r.I("pid"));
			Cure(u, p, ItemOf(u, r.I("itemSid")));
			AddExp(u, 5);
			FriendExp(u, f, 5);
			AddNotice(f, u.Nickname + " 给你的狗狗" + p.Name + "喂了药");
			return SocialReply(u, new JObject { ["pid"] = p.Id, ["health"] = p.Health });
		}

		[Path("/FriendPet/fondle")]
		JObject OnFriendFondle(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			Pet p = FriendPet(f, r.I("petId"));
			if (p.Happy < 100)
			{
				AddExp(u, 1);
				FriendExp(u, f, 1);
			}
			p.Happy = Clamp(p.Happy + 5);
			return SocialReply(u, new JObject { ["petStatus"] = PetStatus(p, "happy") });
		}

		// Washing a friend's dog with the visitor's shampoo (phase: the wash steps done, 0-2).
		[Path("/FriendPet/bathe")]
		JObject OnFriendBathe(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			NeedFriend(u, f);
			Pet p = FriendPet(f, r.I("petId"));
			Wash(u, p, r);
			FriendExp(u, f, 3);
			AddNotice(f, u.Nickname + " 给你的狗狗" + p.Name + "洗了澡");
			return SocialReply(u, new JObject { ["petStatus"] = PetStatus(p, "clean", "happy") });
		}

		// Sweeping a friend's home (Home.cs) earns friend exp.
		partial void FriendSwept(User u, User f, JObject data)
		{
			data["flv"] = FriendExp(u, f, 2);
			AddNotice(f, u.Nickname + " 帮你打扫了房间");
		}

		// ---- chat ----

		// The unread messages from one user, now read.
		JArray TakeChats(User u, User from)
		{
			List<ChatMsg> list = u.ChatMsgs.Where(m => !m.Read && m.FromId == from.Id).ToList();
			foreach (ChatMsg m in list)
				m.Read = true;
			MsgCounts(u);
			return new JArray(list.Select(m => new JObject { ["msg"] = m.Msg }));
		}

		// The first user with unread messages for the player, and those messages.
		[Path("/Chat/findFirst")]
		JObject OnChatFirst(Req r)
		{
			User u = Me(r);
			ChatMsg first = u.ChatMsgs.FirstOrDefault(m => !m.Read);
			if (first == null)
				throw new Fail("没有新的私聊消息");
			User f = UserById(first.FromId);
			return SocialReply(u, new JObject { ["fid"] = f.Id, ["nickname"] = f.Nickname, ["chatMsgs"] = TakeChats(u, f) });
		}

		[Path("/Chat/send")]
		JObject OnChatSend(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			string msg = r.S("msg").Trim();
			if (f == u)
				throw new Fail("不能和自己聊天");
			if (msg.Length == 0 || msg.Length > 100)
				throw new Fail("消息长度应为1-100个字");
			f.ChatMsgs.Add(new ChatMsg { FromId = u.Id, Msg = msg, Time = Now() });
			if (f.ChatMsgs.Count > 200)
				f.ChatMsgs.RemoveAt(0);
			MsgCounts(f);
			return SocialReply(u, new JObject { ["chatMsgs"] = TakeChats(u, f) });
		}

		[Path("/Chat/select")]
		JObject OnChatSelect(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			return SocialReply(u, new JObject { ["chatMsgs"] = TakeChats(u, f) });
		}

		// ---- world message board ----

		public int Horns(User u)
		{
			return u.Bag.Where(it => IsHorn(it.ItemId)).Sum(it => it.Num);
		}

		static bool IsHorn(int itemId)
		{
			ItemRow row;
			return itemId == HornId || Tables.Items.TryGetValue(itemId, out row) && row.Name.Contains("喇叭");
		}

		JObject WorldMsgJson(WorldMsg w)
		{
			User f;
			Users.TryGetValue(w.UserId, out f);
			return new JObject
			{
				["id"] = w.UserId, ["name"] = f != null ? f.Nickname : "", ["wid"] = w.Wid, ["words"] = w.Words, ["time"] = MsgTime(w.Time),
				["head"] = f != null ? HeadUrl(f) : "", ["gender"] = f != null ? f.Gender : 1, ["vip"] = f != null ? f.Vip : 0,
			};
		}

		// Twenty a page, the newest first.
		[Path("/WorldMsgBoard/query")]
		JObject OnWorldQuery(Req r)
		{
			User u = Me(r);
			int page = Math.Max(1, r.Has("page") ? r.I("page") : 1);
			JArray infos = new JArray(WorldMsgs.AsEnumerable().Reverse().Skip((page - 1) * 20).Take(20).Select(WorldMsgJson));
			return SocialReply(u, new JObject { ["infos"] = infos, ["spnum"] = Horns(u) });
		}

		// Costs one horn from the bag.
		[Path("/WorldMsgBoard/send")]
		JObject OnWorldSend(Req r)
		{
			User u = Me(r);
			string words = r.S("words").Trim();
			if (words.Length == 0)
				throw new Fail("请输入内容");
			if (words.Length > 30)
				throw new Fail("信息过长，请控制在30个字以内");
			Item horn = u.Bag.FirstOrDefault(it => IsHorn(it.ItemId) && it.Num > 0);
			if (horn == null)
				throw new Fail("小喇叭不足，请先购买小喇叭");
			Take(u, horn);
			WorldMsgs.Add(new WorldMsg { Wid = NewId(), UserId = u.Id, Words = words, Time = Now() });
			if (WorldMsgs.Count > 200)
				WorldMsgs.RemoveAt(0);
			return SocialReply(u, new JObject { ["spnum"] = Horns(u) });
		}

		// The board of the login (and of /Pet/create, whose client replaces its list with it) and the sync's new world messages.
		partial void LoginExtras(User u, JObject data)
		{
			data["worldMsgBoard"] = new JArray(WorldMsgs.Skip(Math.Max(0, WorldMsgs.Count - 20)).Select(WorldMsgJson));
			u.LastWorldMsg = WorldMsgs.Count > 0 ? WorldMsgs[WorldMsgs.Count - 1].Wid : 0;
			MsgCounts(u);
		}

		partial void SyncExtras(User u, JObject data)
		{
			List<WorldMsg> fresh = WorldMsgs.Where(w => w.Wid > u.LastWorldMsg).ToList();
			data["worldMsgs"] = new JArray(fresh.Skip(Math.Max(0, fresh.Count - 20)).Select(WorldMsgJson));
			if (fresh.Count > 0)
				u.LastWorldMsg = fresh[fresh.Count - 1].Wid;
			List<WorldMsg> notices = ServerNotices.Where(w => w.Wid > u.LastServerNotice).ToList();
			data["worldSysMsgs"] = new JArray(notices.Select(w => new JObject { ["wid"] = w.Wid, ["msg"] = w.Words }));
			if (notices.Count > 0)
				u.LastServerNotice = notices[notices.Count - 1].Wid;
			if (SysNotice != u.SeenSysNotice)
				data["sysNotice"] = u.SeenSysNotice = SysNotice;
		}

		// ---- inbox and alerts ----

		[Path("/SysMsg/listMsgs")]
		JObject OnSysList(Req r)
		{
			User u = Me(r);
			JArray list = new JArray(u.SysMsgs.AsEnumerable().Reverse().Select(m =>
			{
				User f;
				Users.TryGetValue(m.FromId, out f);
				m.Read = true;
				return new JObject { ["mid"] = m.Mid, ["type"] = m.Type, ["msg"] = m.Msg, ["time"] = MsgTime(m.Time), ["targetHead"] = f != null ? HeadUrl(f) : "", ["targetId"] = m.FromId };
			}));
			MsgCounts(u);
			return SocialReply(u, new JObject { ["messages"] = list });
		}

		SysMsg MySysMsg(User u, int mid)
		{
			SysMsg m = u.SysMsgs.FirstOrDefault(x => x.Mid == mid);
			if (m == null)
				throw new Fail("消息不存在");
			return m;
		}

		// operate 0 accepts a friend request, 1 refuses it.
		[Path("/SysMsg/confirmAdd")]
		JObject OnConfirmAdd(Req r)
		{
			User u = Me(r);
			SysMsg m = MySysMsg(u, r.I("mid"));
			if (m.Type != 1)
				throw new Fail("这不是好友请求");
			User f = UserById(m.FromId);
			bool yes = r.I("operate") == 0;
			if (yes)
				MakeFriends(u, f);
			u.SysMsgs.Remove(m);
			MsgCounts(u);
			AddSysMsg(f, 0, u.Nickname + (yes ? " 同意了你的好友请求" : " 拒绝了你的好友请求"), u);
			r.Info = (yes ? "已添加" : "已拒绝") + f.Nickname + (yes ? "为好友" : "的好友请求");
			return SocialReply(u, new JObject { ["mid"] = m.Mid });
		}

		// Takes a gift from the inbox into the bag.
		[Path("/Gift/receive")]
		JObject OnGiftReceive(Req r)
		{
			User u = Me(r);
			SysMsg m = MySysMsg(u, r.I("mid"));
			if (m.Type != 2)
				throw new Fail("这个礼物已经领取过了");
			if (m.ItemId != 0 && m.ItemNum > 0)
				Give(u, m.ItemId, m.ItemNum);
			m.Type = 3;
			return SocialReply(u, new JObject { ["itemId"] = m.ItemId, ["itemNum"] = m.ItemNum });
		}

		[Path("/Message/listMsgs")]
		JObject OnMessageList(Req r)
		{
			User u = Me(r);
			JArray list = new JArray(u.Notices.AsEnumerable().Reverse().Select(n => new JObject { ["mid"] = n.Mid, ["msg"] = n.Msg, ["time"] = MsgTime(n.Time) }));
			return SocialReply(u, new JObject { ["msgs"] = list });
		}

		[Path("/AlertMsg/query")]
		JObject OnAlertQuery(Req r)
		{
			User u = Me(r);
			MsgCounts(u);
			JArray list = new JArray(u.Alerts.Select(a => new JObject
			{
				["msid"] = a.Msid, ["type"] = a.Type, ["msg"] = a.Args.Length == 0 ? a.Msg : a.Msg + "\t" + string.Join("\t", a.Args),
			}));
			return SocialReply(u, new JObject { ["msgs"] = list });
		}

		// The answer to an alert (opera: 0 ok/no, 1/2 yes/no of type 1, 3/4 of type 2, 5 yes of type 3). The alert goes away
		// either way (the client drops it on a failure too); an alert with an Answer applies it and adds its fields.
		[Path("/AlertMsg/operation")]
		JObject OnAlertOperation(Req r)
		{
			User u = Me(r);
			int msid = r.I("msid"), opera = r.I("opera");
			Alert a = u.Alerts.FirstOrDefault(x => x.Msid == msid);
			if (a == null)
				throw new Fail("消息不存在");
			u.Alerts.Remove(a);
			MsgCounts(u);
			JObject data = new JObject();
			if (a.Answer != null)
			{
				JObject extra = a.Answer(opera);
				if (extra != null)
					foreach (var kv in extra)
						data[kv.Key] = kv.Value;
			}
			else if (a.Type == 3 && opera == 5)
				throw new Fail("这个请求已经失效了");
			return SocialReply(u, data);
		}
	}
}
