// Stand-in for the game's web server: missions, daily activity, the guide, daily rewards, the lottery, the bonus, exchanges, settings, the head photo and feedback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	// One record of Text/database/MissionBase (taskid, type, content, rewards "id*num,...", cnum).
	public class MissionRow
	{
		public int Id, Type, Cnum;
		public string Content = "", Rewards = "";
	}

	// One record of Text/database/DebrisBase: an item made of up to five (debris or 90001 money, num) pairs.
	public class DebrisRow
	{
		public int ItemId, Type;
		public int[] Ids = new int[5], Nums = new int[5];
	}

	// The mission, debris, point and guide tables, read as DogDatabase reads them.
	public static class MoreTables
	{
		public static List<MissionRow> Missions = new List<MissionRow>();
		public static List<DebrisRow> Debris = new List<DebrisRow>();
		public static Dictionary<int, int> Points = new Dictionary<int, int>(); // itemId → points
		public static List<int> Guides = new List<int>(); // the guide ids below 10000 (the starting guide), in order
		static string loaded;

		public static void Load()
		{
			if (loaded == Tables.Dir)
				return;
			loaded = Tables.Dir;
			Missions = Records("MissionBase.txt", '~').Select(f => new MissionRow { Id = int.Parse(f[1]), Type = int.Parse(f[2]), Content = f[3], Rewards = f[4], Cnum = int.Parse(f[5]) }).ToList();
			Debris = Records("DebrisBase.txt", '-').Select(f =>
			{
				DebrisRow d = new DebrisRow { ItemId = int.Parse(f[1]), Type = int.Parse(f[2]) };
				for (int i = 0; i < 5; i++)
				{
					d.Ids[i] = int.Parse(f[3 + 2 * i]);
					d.Nums[i] = int.Parse(f[4 + 2 * i]);
				}
				return d;
			}).ToList();
			Points = Records("pointconvert.txt", '-').ToDictionary(f => int.Parse(f[1]), f => int.Parse(f[3]));
			Guides = Records("guide.txt", ',').Select(f => int.Parse(f[1])).Where(g => g < 10000).Distinct().OrderBy(g => g).ToList();
		}

		static IEnumerable<string[]> Records(string file, char sep)
		{
			if (Tables.Dir == null || !File.Exists(Path.Combine(Tables.Dir, file)))
				yield break;
			string[] recs = File.ReadAllText(Path.Combine(Tables.Dir, file)).Split(';');
			for (int i = 0; i < recs.Length - 1; i++)
				yield return recs[i].Trim('\r', '\n', ' ').Split(sep);
		}
	}

	public partial class User
	{
		public Dictionary<int, int> MissionParam = new Dictionary<int, int>(); // mission id → progress
		public HashSet<int> MissionsDone = new HashSet<int>(); // rewarded missions (the daily ones only for today)
		public Dictionary<string, int> Acts = new Dictionary<string, int>(); // today's activity counts
		public HashSet<int> ActGiftsTaken = new HashSet<int>();
		public int DailyDay = -1, LoginRewardDay = -1, LoginStreak, VipRewardDay = -1, Draws, Bonuses;
		public List<string> Suggestions = new List<string>();
	}

	public partial class Server
	{
		// The daily activities: key, name, times a day, activity points once done.
		static readonly (string Key, string Name, int Max, int Act)[] Activities =
		{
			("login", "领取每日登录奖励", 1, 10), ("draw", "每日抽奖", 1, 10), ("bonus", "开启福利", 1, 10), ("vote", "选美大赛投票", 3, 15),
			("date", "宠物约会", 3, 15), ("mission", "完成任务", 2, 20), ("visit", "拜访好友", 3, 20),
		};
		static readonly int[] GiftLevels = { 25, 50, 75, 100 };
		public const int GuideMoney = 200, GuideExp = 20, DrawGold = 10;

		public int DayNumber() { return Now() / 86400; }

		// Starts a new day for the user's daily counters.
		void NewDayFor(User u)
		{
			if (u.DailyDay == DayNumber())
				return;
			u.DailyDay = DayNumber();
			foreach (MissionRow m in MoreTables.Missions.Where(m => m.Type != 1))
			{
				u.MissionParam.Remove(m.Id);
				u.MissionsDone.Remove(m.Id);
			}
			u.Acts.Clear();
			u.ActGiftsTaken.Clear();
			u.Draws = 0;
			u.Bonuses = 0;
		}

		// The missions the user has now: the first guide mission not yet done, and today's other missions.
		List<MissionRow> UserMissions(User u)
		{
			MoreTables.Load();
			NewDayFor(u);
			List<MissionRow> list = new List<MissionRow>();
			MissionRow guide = MoreTables.Missions.Where(m => m.Type == 1 && !u.MissionsDone.Contains(m.Id)).OrderBy(m => m.Id).FirstOrDefault();
			if (guide != null)
				list.Add(guide);
			list.AddRange(MoreTables.Missions.Where(m => m.Type != 1 && !u.MissionsDone.Contains(m.Id)));
			return list;
		}

		int MissionParam(User u, MissionRow m)
		{
			int v;
			u.MissionParam.TryGetValue(m.Id, out v);
			if (m.Id == 10000 && u.Pets.Count > 0) // "get to know your dog"
				v = m.Cnum;
			if (m.Id == 10180 && u.Furns.Count > 0) // "place furniture at home"
				v = m.Cnum;
			return Math.Min(v, m.Cnum);
		}

		bool MissionDone(User u, MissionRow m) { return MissionParam(u, m) >= m.Cnum; }

		// Counts progress on a mission (other parts of the server call this when the player does what a mission asks).
		public void MissionStep(User u, int mid, int n = 1)
		{
			MoreTables.Load();
			NewDayFor(u);
			int v;
			u.MissionParam.TryGetValue(mid, out v);
			u.MissionParam[mid] = v + n;
			RefreshCounts(u);
		}

		// Counts a daily activity (keys in Activities; other parts of the server may call this too).
		public void Act(User u, string key, int n = 1)
		{
			NewDayFor(u);
			int v;
			u.Acts.TryGetValue(key, out v);
			u.Acts[key] = v + n;
			RefreshCounts(u);
		}

		int CurrentAct(User u)
		{
			NewDayFor(u);
			return Activities.Where(a => u.Acts.ContainsKey(a.Key) && u.Acts[a.Key] >= a.Max).Sum(a => a.Act);
		}

		// Keeps compMission and activeGift (read by Reply) up to date.
		public void RefreshCounts(User u)
		{
			u.CompMission = UserMissions(u).Count(m => MissionDone(u, m));
			int act = CurrentAct(u);
			u.ActiveGift = GiftLevels.Count(g => g <= act && !u.ActGiftsTaken.Contains(g));
		}

		// The user of the request's session (a request without one fails).
		static User SessionUser(Req r)
		{
			return r.User ?? throw new Fail("请先登录");
		}

		JObject Counted(User u, JObject data)
		{
			RefreshCounts(u);
			return Reply(u, data);
		}

		JArray MissionList(User u)
		{
			return new JArray(UserMissions(u).Select(m => new JObject { ["mid"] = m.Id, ["status"] = MissionDone(u, m) ? 1 : 0, ["param"] = MissionParam(u, m) }));
		}

		// The login's user.missions [{mid, st}].
		public JArray LoginMissions(User u)
		{
			return new JArray(UserMissions(u).Select(m => new JObject { ["mid"] = m.Id, ["st"] = MissionDone(u, m) ? 1 : 0 }));
		}

		// Gives "id*num,..." rewards.
		void GiveRewards(User u, string rewards)
		{
			foreach (string part in rewards.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = part.Split('*');
				Award(u, int.Parse(f[0]), int.Parse(f[1]));
			}
		}

		// Gives a reward or prize as what it is: 90001 money, 90000 experience, 90002 gold, a gold pack its gold, a VIP card its VIP,
		// 90003 (谢谢参与) nothing, other items to the bag.
		void Award(User u, int id, int num)
		{
			int[] pack = GoldPacks.FirstOrDefault(g => g[0] == id);
			ItemRow row;
			if (id == 90001)
				u.Money += num;
			else if (id == 90000)
				AddExp(u, num);
			else if (id == 90002 || pack != null)
				u.Gold += pack != null ? pack[2] * num : num;
			else if (!Tables.Items.TryGetValue(id, out row) || id == NoPrize)
				return;
			else if (ShopList(row) == "vip")
				AddVip(u, id, num);
			else
				Give(u, id, num);
		}

		[Path("/Mission/query")]
		JObject MissionQuery(Req r)
		{
			return Counted(SessionUser(r), new JObject { ["missions"] = MissionList(SessionUser(r)) });
		}

		[Path("/Mission/complete")]
		JObject MissionComplete(Req r)
		{
			User u = SessionUser(r);
			int mid = r.I("mid");
			MissionRow m = UserMissions(u).FirstOrDefault(x => x.Id == mid);
			if (m == null)
				throw new Fail("没有这个任务");
			if (!MissionDone(u, m))
				throw new Fail("任务还没有完成");
			u.MissionsDone.Add(m.Id);
			GiveRewards(u, m.Rewards);
			if (u.Guide == m.Id)
				u.Guide = 0;
			Act(u, "mission");
			return Counted(u, new JObject { ["currentMoney"] = u.Money, ["missionList"] = MissionList(u) });
		}

		[Path("/Active/current")]
		JObject ActiveCurrent(Req r)
		{
			User u = SessionUser(r);
			int act = CurrentAct(u);
			JArray gifts = new JArray(GiftLevels.Select(g => new JObject { ["status"] = u.ActGiftsTaken.Contains(g) ? 2 : g <= act ? 1 : 0 }));
			JArray list = new JArray(Activities.Select(a =>
			{
				int n;
				u.Acts.TryGetValue(a.Key, out n);
				return new JObject { ["name"] = a.Name, ["curtNum"] = Math.Min(n, a.Max), ["maxNum"] = a.Max, ["act"] = a.Act };
			}));
			return Counted(u, new JObject { ["curtAct"] = act, ["giftStatus"] = gifts, ["missions"] = list });
		}

		[Path("/Active/takeGift")]
		JObject ActiveTakeGift(Req r)
		{
			User u = SessionUser(r);
			int active = r.I("active");
			int i = Array.IndexOf(GiftLevels, active);
			if (i < 0)
				throw new Fail("没有这个礼包");
			if (CurrentAct(u) < active)
				throw new Fail("活跃度不足");
			if (u.ActGiftsTaken.Contains(active))
				throw new Fail("礼包已经领取过了");
			u.ActGiftsTaken.Add(active);
			// the boxes' contents as DayHotScript shows them
			GiveRewards(u, new[] { "90001*1000,80001*1", "90002*10,80001*1", "90001*3000,80001*1", "90002*30,80001*1" }[i]);
			return Counted(u, new JObject { ["active"] = active });
		}

		[Path("/User/completeGuide")]
		JObject CompleteGuide(Req r)
		{
			User u = SessionUser(r);
			MoreTables.Load();
			if (u.Guide == 0 || u.Guide >= 10000)
				throw new Fail("没有进行中的新手引导");
			u.Money += GuideMoney;
			AddExp(u, GuideExp);
			int next = MoreTables.Guides.FirstOrDefault(g => g > u.Guide);
			u.Guide = next;
			return Counted(u, new JObject
			{
				["reward1"] = "90001*" + GuideMoney, ["reward2"] = "90000*" + GuideExp, ["currentMoney"] = u.Money, ["nextGuide"] = next,
			});
		}

		[Path("/User/skipGuide")]
		JObject SkipGuide(Req r)
		{
			User u = SessionUser(r);
			MoreTables.Load();
			if (u.Guide > 0 && u.Guide < 10000)
			{
				// the rewards of the guide steps skipped
				int left = MoreTables.Guides.Count(g => g >= u.Guide);
				u.Money += left * GuideMoney;
				AddExp(u, left * GuideExp);
			}
			u.Guide = 0;
			return Counted(u, new JObject { ["currentMoney"] = u.Money, ["currentGold"] = u.Gold, ["currentGuide"] = u.Guide });
		}

		[Path("/User/getLoginRewards")]
		JObject GetLoginRewards(Req r)
		{
			User u = SessionUser(r);
			int today = DayNumber();
			if (u.LoginRewardDay == today)
				throw new Fail("今天已经领取过了");
			u.LoginStreak = u.LoginRewardDay == today - 1 ? Math.Min(5, u.LoginStreak + 1) : 1;
			u.LoginRewardDay = today;
			int money = 200 * u.LoginStreak;
			u.Money += money;
			Act(u, "login");
			return Counted(u, new JObject { ["money"] = money });
		}

		// The login's vipRewards: 1 when there is no VIP reward to take today.
		public int VipRewardsTaken(User u)
		{
			return u.Vip <= 0 || u.VipRewardDay == DayNumber() ? 1 : 0;
		}

		[Path("/User/getVipLoginRewards")]
		JObject GetVipLoginRewards(Req r)
		{
			User u = SessionUser(r);
			if (u.Vip <= 0)
				throw new Fail("您还不是VIP会员");
			if (u.VipRewardDay == DayNumber())
				throw new Fail("今天已经领取过了");
			u.VipRewardDay = DayNumber();
			int money = 500 * u.Vip;
			u.Money += money;
			return Counted(u, new JObject { ["money"] = money });
		}

		// The twelve prizes of the lottery wheel, spread over the item table.
		List<ItemRow> DrawPool()
		{
			List<ItemRow> all = Tables.Items.Values.OrderBy(x => x.Id).ToList();
			List<ItemRow> pool = new List<ItemRow>();
			for (int i = 0; i < 12 && all.Count > 0; i++)
				pool.Add(all[i * all.Count / 12]);
			return pool;
		}

		static int DrawNum(ItemRow row) { return row.Hold > 1 ? 3 : 1; }

		int FreeDraws(User u) { return 1 + u.Vip; }

		// The login's drawRewards {rewards[rid, num], free, count}.
		public JObject DrawRewardsJson(User u)
		{
			NewDayFor(u);
			return new JObject
			{
				["rewards"] = new JArray(DrawPool().Select(x => new JObject { ["rid"] = x.Id, ["num"] = DrawNum(x) })),
				["free"] = Math.Max(0, FreeDraws(u) - u.Draws), ["count"] = FreeDraws(u),
			};
		}

		[Path("/User/drawOverall")]
		JObject DrawOverall(Req r)
		{
			User u = SessionUser(r);
			NewDayFor(u);
			List<ItemRow> pool = DrawPool();
			if (pool.Count == 0)
				throw new Fail("没有奖品");
			if (u.Draws >= FreeDraws(u))
			{
				if (u.Gold < DrawGold)
					throw new Fail("金币不足");
				u.Gold -= DrawGold;
			}
			u.Draws++;
			int pid = rand.Next(pool.Count);
			Award(u, pool[pid].Id, DrawNum(pool[pid]));
			Act(u, "draw");
			return Counted(u, new JObject
			{
				["free"] = Math.Max(0, FreeDraws(u) - u.Draws), ["pid"] = pid, ["remGold"] = u.Gold, ["num"] = DrawNum(pool[pid]), ["rid"] = pool[pid].Id,
			});
		}

		int BonusMax(User u) { return 3 + u.Vip; }
		static int BonusGold(int n) { return 10 * (n + 1); }
		static int BonusMoney(int n) { return 1200 * (n + 1); }

		JObject BonusJson(User u)
		{
			NewDayFor(u);
			return new JObject
			{
				["curtNum"] = u.Bonuses, ["remNum"] = Math.Max(0, BonusMax(u) - u.Bonuses), ["nextGold"] = BonusGold(u.Bonuses), ["nextMoney"] = BonusMoney(u.Bonuses),
			};
		}

		[Path("/User/queryBonusNum")]
		JObject QueryBonusNum(Req r)
		{
			return Counted(SessionUser(r), BonusJson(SessionUser(r)));
		}

		[Path("/User/openBonus")]
		JObject OpenBonus(Req r)
		{
			User u = SessionUser(r);
			NewDayFor(u);
			if (u.Bonuses >= BonusMax(u))
				throw new Fail("今日开启次数已完");
			int gold = BonusGold(u.Bonuses), money = BonusMoney(u.Bonuses);
			if (u.Gold < gold)
				throw new Fail("金币不足");
			u.Gold -= gold;
			u.Money += money;
			u.Bonuses++;
			Act(u, "bonus");
			JObject data = BonusJson(u);
			data["addMoney"] = money;
			data["curtGold"] = u.Gold;
			data["curtMoney"] = u.Money;
			return Counted(u, data);
		}

		// The bag items that are debris of some DebrisBase record.
		IEnumerable<Item> DebrisItems(User u)
		{
			MoreTables.Load();
			HashSet<int> ids = new HashSet<int>(MoreTables.Debris.SelectMany(d => d.Ids).Where(id => id > 0 && id != 90001));
			return u.Bag.Where(it => ids.Contains(it.ItemId));
		}

		[Path("/Convert/userDebris")]
		JObject UserDebris(Req r)
		{
			return Counted(SessionUser(r), new JObject { ["debris"] = new JArray(DebrisItems(SessionUser(r)).Select(it => new JObject { ["bsid"] = it.Sid, ["id"] = it.ItemId, ["num"] = it.Num })) });
		}

		[Path("/Convert/payDebris")]
		JObject PayDebris(Req r)
		{
			User u = SessionUser(r);
			MoreTables.Load();
			int itemId = r.I("itemId");
			DebrisRow d = MoreTables.Debris.FirstOrDefault(x => x.ItemId == itemId);
			if (d == null)
				throw new Fail("不能兑换这个物品");
			Tables.Item(itemId);
			for (int i = 0; i < 5; i++)
			{
				if (d.Ids[i] <= 0)
					continue;
				int have = d.Ids[i] == 90001 ? u.Money : u.Bag.Where(it => it.ItemId == d.Ids[i]).Sum(it => it.Num);
				if (have < d.Nums[i])
					throw new Fail(d.Ids[i] == 90001 ? "银币不足" : "碎片不足");
			}
			JArray used = new JArray();
			for (int i = 0; i < 5; i++)
			{
				if (d.Ids[i] <= 0)
					continue;
				if (d.Ids[i] == 90001)
				{
					u.Money -= d.Nums[i];
					continue;
				}
				int need = d.Nums[i];
				foreach (Item it in u.Bag.Where(x => x.ItemId == d.Ids[i]).ToList())
				{
					int take = Math.Min(need, it.Num);
					Take(u, it, take);
					need -= take;
					used.Add(new JObject { ["bsid"] = it.Sid, ["num"] = it.Num });
					if (need == 0)
						break;
				}
			}
			Give(u, itemId);
			return Counted(u, new JObject { ["money"] = u.Money, ["debris"] = used });
		}

		[Path("/Convert/payPoint")]
		JObject PayPoint(Req r)
		{
			User u = SessionUser(r);
			MoreTables.Load();
			int itemId = r.I("itemId"), point;
			if (!MoreTables.Points.TryGetValue(itemId, out point))
				throw new Fail("不能兑换这个物品");
			if (u.Points < point)
				throw new Fail("积分不足");
			Give(u, itemId);
			u.Points -= point;
			return Counted(u, new JObject { ["currentPoint"] = u.Points });
		}

		[Path("/User/modifyConfig")]
		JObject ModifyConfig(Req r)
		{
			User u = SessionUser(r);
			foreach (string option in new[] { "hour_24", "bg_music", "auto_save", "push_notify", "add_friend_valid" })
			{
				if (!r.Has(option))
					continue;
				int v = r.I(option) != 0 ? 1 : 0;
				switch (option)
				{
					case "hour_24": u.Hour24 = v; break;
					case "bg_music": u.BgMusic = v; break;
					case "auto_save": u.AutoSave = v; break;
					case "push_notify": u.PushNotify = v; break;
					default: u.AddFriendValid = v; break;
				}
				return Counted(u, new JObject { ["option"] = option, ["value"] = v });
			}
			throw new Fail("没有这个设置");
		}

		[Path("/Upload/head")]
		JObject UploadHead(Req r)
		{
			User u = SessionUser(r);
			if (r.File == null || r.File.Length == 0)
				throw new Fail("没有收到图片");
			u.HeadImage = r.File;
			u.Head = HeadUrl(u);
			return Counted(u, new JObject { ["headUrl"] = u.Head });
		}

		[Path("/UserSug/send")]
		JObject SendSuggestion(Req r)
		{
			User u = SessionUser(r);
			string text = r.S("sugs").Trim();
			if (text.Length == 0)
				throw new Fail("内容不能为空");
			u.Suggestions.Add(text);
			return Counted(u, new JObject { ["hint"] = "系统:感谢您的第" + u.Suggestions.Count + "条建议，我们会认真考虑" });
		}
	}
}
