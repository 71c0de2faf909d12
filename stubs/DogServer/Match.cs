// Stand-in for the game's web server: leaderboards, the race campaign, the pet arena and friend PK races.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	public class RankReport
	{
		public string Content = "", RankInfo = "";
		public int Time;
	}

	public partial class User
	{
		public Dictionary<int, int> Stars = new Dictionary<int, int>(); // stage key (world*10000 + cup*100 + stage) → stars won
		public List<RankReport> RankReports = new List<RankReport>();
	}

	public partial class Pet
	{
		public int RankRewardTime; // when the arena points can next be taken (0: now)
	}

	public partial class Server
	{
		// The campaign: one world of cups, each of 15 stages with a boss at 5, 10 and 15.
		static readonly string[] WorldNames = { "阳光小镇" };
		static readonly string[] CupNames = { "铜骨头杯", "银骨头杯" };
		public const int StageCount = 15, RaceEnergy = 10, RaceNeed = 60, RankRewardEvery = 86400, NoPrize = 90003; // 谢谢参与

		// The arena ladder: pet ids, the first is rank 1.
		public List<int> Ladder = new List<int>();

		static int StageKey(int world, int cup, int stage) { return world * 10000 + cup * 100 + stage; }
		static bool IsBoss(int stage) { return stage % 5 == 0; }
		static int StageLevel(int cup, int stage) { return (cup - 1) * StageCount + stage; } // the stage's difficulty, from 1

		int StarsOf(User u, int world, int cup, int stage)
		{
			int s;
			return u.Stars.TryGetValue(StageKey(world, cup, stage), out s) ? s : 0;
		}

		bool CupOpen(User u, int world, int cup)
		{
			return cup == 1 || StarsOf(u, world, cup - 1, StageCount) > 0;
		}

		// -1 locked, else the stars won (0 open, not won yet).
		int StageState(User u, int world, int cup, int stage)
		{
			if (!CupOpen(u, world, cup) || stage > 1 && StarsOf(u, world, cup, stage - 1) == 0)
				return -1;
			return StarsOf(u, world, cup, stage);
		}

		// The prizes shown for a stage: three items of the table (food, drink, care, toys, snacks, gems).
		static int[] StagePrizes(int level)
		{
			List<int> ids = Tables.Items.Values.Where(x => x.Type >= 1 && x.Type <= 5 || x.Type == 14 || x.Type == 16).Select(x => x.Id).OrderBy(x => x).ToList();
			if (ids.Count == 0)
				return new int[0];
			return new[] { ids[level % ids.Count], ids[(level + 1) % ids.Count], ids[(level + 2) % ids.Count] };
		}

		static int StageExp(int level) { return 10 + level * 2; }

		void StageOpen(User u, int w, int c, int s)
		{
			if (w < 1 || w > WorldNames.Length || c < 1 || c > CupNames.Length || s < 1 || s > StageCount)
				throw new Fail("没有这个关卡");
			if (StageState(u, w, c, s) < 0)
				throw new Fail("关卡还没有开启");
		}

		// The exp a race's pet wins, and the pet as a result's reply gives it.
		JObject RacePet(Pet p, int exp)
		{
			AddPetExp(p, exp);
			return new JObject { ["petId"] = p.Id, ["level"] = p.Level, ["exp"] = p.Exp, ["lvupExp"] = p.LvupExp, ["addExp"] = exp };
		}

		static int RaceExp(Pet them, bool win) { return (10 + them.Level) / (win ? 1 : 2); }

		[Path("/Game/getSche")]
		JObject OnGetSche(Req r)
		{
			User u = Me(r);
			JArray worlds = new JArray();
			for (int w = 1; w <= WorldNames.Length; w++)
			{
				JArray cups = new JArray();
				for (int c = 1; c <= CupNames.Length; c++)
				{
					JArray subs = new JArray();
					int score = 0, total = 0;
					for (int s = 1; s <= StageCount; s++)
					{
						int st = StageState(u, w, c, s);
						score += Math.Max(0, st);
						total += IsBoss(s) ? 1 : 2;
						subs.Add(new JObject { ["id"] = s, ["s"] = st, ["e"] = StageExp(StageLevel(c, s)), ["i"] = new JArray(StagePrizes(StageLevel(c, s))) });
					}
					cups.Add(new JObject { ["id"] = c, ["sts"] = CupOpen(u, w, c) ? 0 : -1, ["n"] = CupNames[c - 1], ["p"] = score, ["tp"] = total, ["subs"] = subs });
				}
				worlds.Add(new JObject { ["id"] = w, ["sts"] = 0, ["n"] = WorldNames[w - 1], ["gts"] = cups });
			}
			return SocialReply(u, new JObject { ["worlds"] = worlds });
		}

		// A race costs energy and needs the dog in good shape.
		void RaceReady(Pet p)
		{
			if (p.Hungry < RaceNeed || p.Thirsty < RaceNeed || p.Clean < RaceNeed || p.Happy < RaceNeed)
				throw new Fail("狗狗状态不佳，不能参加比赛");
			if (p.Energy < RaceEnergy)
				throw new Fail("狗狗体力不足");
		}

		void RaceCost(Pet p, int needs)
		{
			if (p.Energy >= p.EnergyMax)
				p.EnergyTick = Now();
			p.Energy -= RaceEnergy;
			p.Hungry = Clamp(p.Hungry - needs);
			p.Thirsty = Clamp(p.Thirsty - needs);
			p.Clean = Clamp(p.Clean - needs);
			p.Happy = Clamp(p.Happy - needs);
		}

		// The speed as the client's race reads it (DogDatabase.matchEnemy speed).
		static string RaceSpeed(int speed)
		{
			return (1.2 + (speed - 40) * 0.001).ToString("0.000", CultureInfo.InvariantCulture);
		}

		// Starts a campaign race: the enemies of the stage (diff: the share of their speed they run at, in %).
		[Path("/Game/getSubDiff")]
		JObject OnGetSubDiff(Req r)
		{
			User u = Me(r);
			int w = r.I("worldId"), c = r.I("gateId"), s = r.I("subId");
			StageOpen(u, w, c, s);
			Pet p = MyPet(r);
			RaceReady(p);
			RaceCost(p, 5);
			int lv = StageLevel(c, s);
			int strength = 8 + lv, speed = 8 + lv;
			List<string> races = Tables.Races.Values.OrderBy(x => x.Id).Select(x => x.Name).ToList();
			int count = IsBoss(s) ? 1 : 3;
			JArray names = new JArray();
			for (int i = 0; i < count; i++)
			{
				string race = races.Count > 0 ? races[(lv + i) % races.Count] : "狗狗";
				names.Add(IsBoss(s) ? "BOSS " + race : race + " " + (i + 1) + "号");
			}
			MissionStep(u, 20020);
			return SocialReply(u, new JObject
			{
				["enemy"] = new JObject { ["strength"] = strength, ["speed"] = RaceSpeed(speed), ["diff"] = Math.Min(99, 60 + 2 * lv), ["count"] = count, ["names"] = names },
				["pet"] = new JObject { ["speed"] = p.Speed, ["strength"] = p.Strength },
			});
		}

		// A campaign race's result, the pet's place in it: the first wins 2 stars (a boss 1), the second of four 1.
		// A stage won keeps its best stars, opens the next stage (after the 15th the next cup), gives the stage's exp,
		// and the turned card (the first) is a prize drawn from the stage's items, put in the bag; a lost race turns up 谢谢参与.
		[Path("/Game/sendResult")]
		JObject OnSendResult(Req r)
		{
			User u = Me(r);
			int w = r.I("worldId"), c = r.I("gateId"), s = r.I("subId"), place = r.I("rank");
			StageOpen(u, w, c, s);
			Pet p = MyPet(r);
			int stars = place == 1 ? (IsBoss(s) ? 1 : 2) : place == 2 && !IsBoss(s) ? 1 : 0;
			int lv = StageLevel(c, s), open = 0;
			List<int> cards = StagePrizes(lv).OrderBy(x => rand.Next()).ToList();
			if (stars > 0)
			{
				u.Stars[StageKey(w, c, s)] = Math.Max(stars, StarsOf(u, w, c, s));
				Give(u, cards[0]);
				open = s < StageCount ? StageKey(w, c, s + 1) : c < CupNames.Length ? StageKey(w, c + 1, 1) : 0;
			}
			else
				cards.Insert(0, NoPrize);
			return SocialReply(u, new JObject
			{
				["pet"] = RacePet(p, stars > 0 ? StageExp(lv) : 0), ["score"] = StarsOf(u, w, c, s), ["open"] = open,
				["items"] = new JArray(cards.Take(3).Select(id => new JObject { ["id"] = id, ["num"] = 1 })),
			});
		}

		// ---- the arena ----

		// Brings the ladder up to date: every pet of a created user is on it, newcomers at the bottom.
		void UpdateLadder()
		{
			HashSet<int> alive = new HashSet<int>(Users.Values.Where(x => x.Created).SelectMany(x => x.Pets).Select(p => p.Id));
			Ladder.RemoveAll(id => !alive.Contains(id));
			HashSet<int> on = new HashSet<int>(Ladder);
			Ladder.AddRange(alive.Where(id => !on.Contains(id)).OrderBy(id => id));
		}

		int RankOf(Pet p) { return Ladder.IndexOf(p.Id) + 1; }

		Pet AnyPet(int petId, out User owner)
		{
			foreach (User x in Users.Values)
				foreach (Pet p in x.Pets)
					if (p.Id == petId)
					{
						owner = x;
						return p;
					}
			throw new Fail("no such pet");
		}

		static int RankPoints(int rank) { return Math.Max(10, 200 - rank * 10); }

		[Path("/Rank/query")]
		JObject OnRankQuery(Req r)
		{
			User u = Me(r);
			UpdateLadder();
			JArray pets = new JArray();
			foreach (Pet p in HomePets(u).Take(3))
			{
				int rank = RankOf(p);
				JArray targets = new JArray();
				for (int k = Math.Max(1, rank - 5); k <= Math.Min(Ladder.Count, rank + 2); k++)
				{
					User owner;
					Pet t = AnyPet(Ladder[k - 1], out owner);
					int opera = t == p ? 3 : k < rank && owner != u ? 1 : 2;
					targets.Add(new JObject { ["petId"] = t.Id, ["rank"] = k, ["level"] = t.Level, ["name"] = t.Name, ["master"] = owner.Nickname, ["veins"] = t.Veins, ["opera"] = opera });
				}
				pets.Add(new JObject { ["petId"] = p.Id, ["rank"] = rank, ["nextTime"] = p.RankRewardTime, ["point"] = RankPoints(rank), ["targets"] = targets });
			}
			return SocialReply(u, new JObject { ["pets"] = pets });
		}

		void AddRankReport(User u, string content, string rankInfo)
		{
			u.RankReports.Add(new RankReport { Content = content, RankInfo = rankInfo, Time = Now() });
			if (u.RankReports.Count > 20)
				u.RankReports.RemoveAt(0);
		}

		// The two dogs of an arena race, on the ladder as it stands: the challenger's (myPetId) and the one challenged (petId).
		Pet Rivals(Req r, out Pet them, out User owner)
		{
			UpdateLadder();
			Pet mine = MyPet(r, "myPetId");
			them = AnyPet(r.I("petId"), out owner);
			return mine;
		}

		// Challenges a dog up to five places higher: starts the race (diff: the share of its speed the defender runs at, in %).
		[Path("/Rank/challenge")]
		JObject OnRankChallenge(Req r)
		{
			User u = Me(r), owner;
			Pet them, mine = Rivals(r, out them, out owner);
			int myRank = RankOf(mine), theirRank = RankOf(them);
			if (theirRank != r.I("rank") || myRank != r.I("myPetRank"))
				throw new Fail("排名已经变化，请刷新后再挑战");
			if (owner == u)
				throw new Fail("不能挑战自己的狗狗");
			if (theirRank >= myRank || myRank - theirRank > 5)
				throw new Fail("只能挑战排名在前5名以内的狗狗");
			RaceReady(mine);
			RaceCost(mine, 5);
			Age(them);
			MissionStep(u, 20020);
			int lv = mine.Level;
			JObject data = new JObject
			{
				["strength"] = them.Strength, ["speed"] = them.Speed, ["diff"] = Math.Min(99, 80 + them.Level), ["name"] = them.Name,
				["petId"] = them.Id, ["raceId"] = them.RaceId, ["veins"] = them.Veins,
				["mapId"] = lv <= 15 ? lv % 5 : lv <= 25 ? 5 + lv % 10 : lv <= 35 ? 15 + lv % 10 : lv <= 55 ? 25 + lv % 10 : 35 + lv % 10,
				["selfStren"] = mine.Strength, ["selfSpeed"] = mine.Speed,
			};
			string[] places = { "head", "eye", "neck", "body", "foot" };
			for (int i = 0; i < places.Length; i++)
			{
				data[places[i]] = them.WornId(6 + i);
				data[places[i] + "Lv"] = them.WornLv(6 + i);
			}
			return SocialReply(u, data);
		}

		// The arena race's result, as the challenger's race came out: a win over a dog still above swaps the two places,
		// and both owners' report lists tell it.
		[Path("/Rank/sendResult")]
		JObject OnRankResult(Req r)
		{
			User u = Me(r), owner;
			Pet them, mine = Rivals(r, out them, out owner);
			int myRank = RankOf(mine), theirRank = RankOf(them);
			bool win = r.I("win") == 1 && theirRank < myRank;
			if (win)
			{
				Ladder[theirRank - 1] = mine.Id;
				Ladder[myRank - 1] = them.Id;
			}
			string text = u.Nickname + "的" + mine.Name + " 挑战 " + owner.Nickname + "的" + them.Name + (win ? "，挑战者胜" : "，守擂者胜");
			AddRankReport(u, text, win ? "排名 " + myRank + " → " + theirRank : "排名不变");
			AddRankReport(owner, text, win ? "排名 " + theirRank + " → " + myRank : "排名不变");
			return SocialReply(u, new JObject { ["pet"] = RacePet(mine, RaceExp(them, win)), ["rank"] = RankOf(mine) });
		}

		[Path("/Rank/reportList")]
		JObject OnRankReports(Req r)
		{
			User u = Me(r);
			JArray list = new JArray(u.RankReports.AsEnumerable().Reverse()
				.Select(x => new JObject { ["content"] = x.Content, ["rankinfo"] = x.RankInfo, ["stime"] = MsgTime(x.Time) }));
			return SocialReply(u, new JObject { ["reports"] = list });
		}

		// The points of a dog's place, once a day.
		[Path("/Rank/rewards")]
		JObject OnRankRewards(Req r)
		{
			User u = Me(r);
			UpdateLadder();
			Pet p = MyPet(r);
			if (p.RankRewardTime > Now())
				throw new Fail("还没到领取时间");
			int points = RankPoints(RankOf(p));
			u.Points += points;
			p.RankRewardTime = Now() + RankRewardEvery;
			return SocialReply(u, new JObject { ["rewardPoints"] = points, ["currentPoints"] = u.Points, ["petId"] = p.Id, ["nextTime"] = p.RankRewardTime });
		}

		// ---- friend PK ----

		[Path("/FriendPet/query")]
		JObject OnFriendPetQuery(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			JArray pets = new JArray(HomePets(f).Take(3).Select(p => new JObject
			{
				["pid"] = p.Id, ["rid"] = p.RaceId, ["name"] = p.Name, ["lv"] = p.Level, ["vid"] = p.Veins, ["str"] = p.Strength, ["chm"] = p.Charm, ["spd"] = p.Speed,
				["head"] = p.WornId(6), ["eye"] = p.WornId(7), ["neck"] = p.WornId(8), ["body"] = p.WornId(9), ["foot"] = p.WornId(10), ["features"] = p.Features,
			}));
			return SocialReply(u, new JObject { ["pets"] = pets });
		}

		[Path("/FriendPet/pk")]
		JObject OnFriendPk(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			NeedFriend(u, f);
			Pet mine = MyPet(r, "pid");
			FriendPet(f, r.I("fpid"));
			if (mine.Energy < RaceEnergy)
				throw new Fail("狗狗体力不足");
			RaceCost(mine, 5);
			FriendExp(u, f, 2);
			MissionStep(u, 20020);
			return SocialReply(u, new JObject { ["energy"] = mine.Energy, ["hungry"] = mine.Hungry, ["thirsty"] = mine.Thirsty, ["clean"] = mine.Clean, ["happy"] = mine.Happy });
		}

		[Path("/FriendPet/pkResult")]
		JObject OnFriendPkResult(Req r)
		{
			User u = Me(r);
			User f = UserArg(r, "fid");
			NeedFriend(u, f);
			Pet mine = MyPet(r, "pid");
			return SocialReply(u, new JObject { ["pet"] = RacePet(mine, RaceExp(FriendPet(f, r.I("fpid")), r.I("win") == 1)) });
		}

		// ---- leaderboards, ten a page ----

		static int ChartPage(Req r) { return Math.Max(1, r.Has("page") ? r.I("page") : 1); }

		IEnumerable<T> OnPage<T>(IEnumerable<T> all, Req r) { return all.Skip((ChartPage(r) - 1) * 10).Take(10); }

		List<User> ChartPlayers() { return Users.Values.Where(x => x.Created).ToList(); }

		[Path("/Charts/userLv")]
		JObject OnChartsUser(Req r)
		{
			User u = Me(r);
			List<User> order = ChartPlayers().OrderByDescending(x => x.Level).ThenByDescending(x => x.Exp).ThenBy(x => x.Id).ToList();
			JArray charts = new JArray(OnPage(order.Select((x, i) => new JObject
			{
				["id"] = x.Id, ["name"] = x.Nickname, ["head"] = HeadUrl(x), ["vip"] = x.Vip, ["lv"] = x.Level, ["rank"] = i + 1, ["gender"] = x.Gender,
			}), r));
			return SocialReply(u, new JObject { ["charts"] = charts, ["userRank"] = order.IndexOf(u) + 1 });
		}

		// id is the owner (the client looks the owner up); userRank lists "petId-rank" for the player's own dogs.
		[Path("/Charts/petLv")]
		JObject OnChartsPet(Req r)
		{
			User u = Me(r);
			var order = ChartPlayers().SelectMany(x => x.Pets.Select(p => new { Owner = x, Pet = p }))
				.OrderByDescending(x => x.Pet.Level).ThenByDescending(x => x.Pet.Exp).ThenBy(x => x.Pet.Id).ToList();
			JArray charts = new JArray(OnPage(order.Select((x, i) => new JObject
			{
				["id"] = x.Owner.Id, ["name"] = x.Owner.Nickname, ["vip"] = x.Owner.Vip, ["lv"] = x.Pet.Level, ["rank"] = i + 1,
				["pname"] = x.Pet.Name, ["rid"] = x.Pet.RaceId, ["veins"] = x.Pet.Veins,
			}), r));
			JArray mine = new JArray(order.Select((x, i) => new { x, i }).Where(y => y.x.Owner == u).Select(y => y.x.Pet.Id + "-" + (y.i + 1)));
			return SocialReply(u, new JObject { ["charts"] = charts, ["userRank"] = mine });
		}

		// Each player's most strengthened piece of clothing.
		Item TopEquip(User x)
		{
			return x.Bag.Where(it => Tables.Items.ContainsKey(it.ItemId) && it.Row.Type >= 6 && it.Row.Type <= 10)
				.OrderByDescending(it => it.Lv).ThenBy(it => it.ItemId).FirstOrDefault();
		}

		[Path("/Charts/equipLv")]
		JObject OnChartsEquip(Req r)
		{
			User u = Me(r);
			var order = ChartPlayers().Select(x => new { User = x, Top = TopEquip(x) }).Where(x => x.Top != null)
				.OrderByDescending(x => x.Top.Lv).ThenBy(x => x.User.Id).ToList();
			JArray charts = new JArray(OnPage(order.Select((x, i) => new JObject
			{
				["id"] = x.User.Id, ["name"] = x.User.Nickname, ["head"] = HeadUrl(x.User), ["vip"] = x.User.Vip, ["lv"] = x.Top.Lv,
				["rank"] = i + 1, ["gender"] = x.User.Gender, ["eid"] = x.Top.ItemId,
			}), r));
			Item top = TopEquip(u);
			return SocialReply(u, new JObject
			{
				["charts"] = charts, ["userRank"] = order.FindIndex(x => x.User == u) + 1, ["topElv"] = top != null ? top.Lv : 0, ["topEid"] = top != null ? top.ItemId : 0,
			});
		}

		// The campaign progress: the furthest stage won ("cup-stage"), then the stars.
		int Furthest(User x)
		{
			return x.Stars.Where(kv => kv.Value > 0).Select(kv => kv.Key).DefaultIfEmpty(0).Max();
		}

		static string StageProgress(int key)
		{
			return key == 0 ? "" : CupNames[Math.Min(CupNames.Length, key / 100 % 100) - 1] + " 第" + key % 100 + "关";
		}

		[Path("/Charts/gateway")]
		JObject OnChartsGateway(Req r)
		{
			User u = Me(r);
			List<User> order = ChartPlayers().Where(x => Furthest(x) > 0)
				.OrderByDescending(Furthest).ThenByDescending(x => x.Stars.Values.Sum()).ThenBy(x => x.Id).ToList();
			JArray charts = new JArray(OnPage(order.Select((x, i) => new JObject
			{
				["id"] = x.Id, ["name"] = x.Nickname, ["head"] = HeadUrl(x), ["vip"] = x.Vip, ["rank"] = i + 1, ["gender"] = x.Gender, ["gateway"] = StageProgress(Furthest(x)),
			}), r));
			return SocialReply(u, new JObject { ["charts"] = charts, ["userRank"] = order.IndexOf(u) + 1, ["userProg"] = StageProgress(Furthest(u)) });
		}
	}
}
