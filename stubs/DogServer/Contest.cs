// Stand-in for the game's web server: the beauty contest (sign-up, stages, votes, ranking, awards and the champions' history).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	// A pet signed up for the current contest; its stage id (rsid) is 10000 + its place in the sign-up order.
	public class ContestEntry
	{
		public int Rsid, Votes;
		public User User;
		public Pet Pet;
		public string Slogan = "";
	}

	public partial class User
	{
		public int VoteDay = -1, VotesUsed; // free votes used on VoteDay
	}

	public partial class Server
	{
		// A contest lasts three days from the server's start: a day of sign-up (status 0), a day of votes (1), a day of awards (2).
		public const int ContestPhase = 86400, SignUpMoney = 1000, FreeVotes = 3, VoteGold = 10;
		public int ContestStart, ContestNumber;
		public bool ContestAwarded;
		public List<ContestEntry> Entries = new List<ContestEntry>();
		public List<JObject> Champions = new List<JObject>(); // {bn, un, pn}

		public int ContestStatus() { ContestTick(); return (Now() - ContestStart) / ContestPhase % 3; }

		// Moves the contest on with the server clock: awards a finished vote, opens the next contest.
		void ContestTick()
		{
			if (ContestNumber == 0)
			{
				ContestStart = Now();
				ContestNumber = 1;
				OpenContest();
			}
			int number = (Now() - ContestStart) / (3 * ContestPhase) + 1;
			while (ContestNumber < number)
			{
				if (!ContestAwarded)
					AwardContest();
				ContestNumber++;
				OpenContest();
			}
			if ((Now() - ContestStart) / ContestPhase % 3 == 2 && !ContestAwarded)
				AwardContest();
		}

		// A new contest: the seeded users' pets sign up first (but seed1's, left to sign up by hand).
		void OpenContest()
		{
			Entries.Clear();
			ContestAwarded = false;
			foreach (User u in Users.Values.Where(x => x.Account.StartsWith("seed") && x.Account != "seed1").OrderBy(x => x.Id))
			{
				Pet p = HomePets(u).FirstOrDefault();
				if (p != null)
					Entries.Add(new ContestEntry { Rsid = 10000 + Entries.Count, User = u, Pet = p, Slogan = p.Name + "，请投我一票！" });
			}
		}

		List<ContestEntry> Ranked()
		{
			return Entries.OrderByDescending(e => e.Votes).ThenBy(e => e.Rsid).ToList();
		}

		// Rewards by rank, as ShowAlertMsg shows them: gold for the first ten, money for 11-20.
		static int RewardGold(int rank) { return rank == 1 ? 500 : rank == 2 ? 200 : rank == 3 ? 100 : rank <= 10 ? 50 : 0; }
		static int RewardMoney(int rank) { return rank >= 11 && rank <= 20 ? 8000 : 0; }

		void AwardContest()
		{
			ContestAwarded = true;
			List<ContestEntry> ranked = Ranked();
			if (ranked.Count > 0)
				Champions.Add(new JObject { ["bn"] = ContestNumber, ["un"] = ranked[0].User.Nickname, ["pn"] = ranked[0].Pet.Name });
			for (int i = 0; i < ranked.Count; i++)
			{
				int rank = i + 1;
				User u = ranked[i].User;
				u.Gold += RewardGold(rank);
				u.Money += RewardMoney(rank);
				string msg = "第" + ContestNumber + "届选美大赛结束，" + ranked[i].Pet.Name + "获得第" + rank + "名";
				AddAlert(u, 6, msg, null, rank <= 20 ? rank : 0);
			}
		}

		int FreeVotesLeft(User u)
		{
			if (u.VoteDay != DayNumber())
			{
				u.VoteDay = DayNumber();
				u.VotesUsed = 0;
			}
			return Math.Max(0, FreeVotes - u.VotesUsed);
		}

		JObject StageJson(ContestEntry e, string idKey, int id)
		{
			Pet p = e.Pet;
			return new JObject
			{
				[idKey] = id, ["votes"] = e.Votes,
				["pet"] = new JObject
				{
					["uid"] = e.User.Id, ["nickname"] = e.User.Nickname, ["gender"] = e.User.Gender, ["headUrl"] = HeadUrl(e.User),
					["name"] = p.Name, ["sex"] = p.Sex, ["charm"] = p.Charm, ["rid"] = p.RaceId, ["vid"] = p.Veins, ["slogan"] = e.Slogan,
					["head"] = p.WornId(6), ["eye"] = p.WornId(7), ["neck"] = p.WornId(8), ["body"] = p.WornId(9), ["foot"] = p.WornId(10),
					["features"] = p.Features,
				},
			};
		}

		[Path("/BeautyContest/getStatus")]
		JObject ContestGetStatus(Req r)
		{
			User u = SessionUser(r);
			int status = ContestStatus();
			return Counted(u, new JObject { ["number"] = ContestNumber, ["status"] = status, ["count"] = Entries.Count, ["votes"] = FreeVotesLeft(u) });
		}

		[Path("/BeautyContest/signUp")]
		JObject ContestSignUp(Req r)
		{
			User u = SessionUser(r);
			Pet p = PetOf(u, r.I("pid"));
			string slogan = r.S("slogan").Trim();
			if (ContestStatus() != 0)
				throw new Fail("现在不是报名时间");
			if (slogan.Length == 0 || slogan.Length > 20)
				throw new Fail("比赛宣言应为1-20个字");
			if (Entries.Any(e => e.User == u))
				throw new Fail("你已经报名了");
			if (u.Money < SignUpMoney)
				throw new Fail("银币不足，报名需要" + SignUpMoney + "银币");
			u.Money -= SignUpMoney;
			Entries.Add(new ContestEntry { Rsid = 10000 + Entries.Count, User = u, Pet = p, Slogan = slogan });
			r.Info = "报名成功！";
			return Counted(u, new JObject { ["currentMoney"] = u.Money });
		}

		[Path("/BeautyContest/browse")]
		JObject ContestBrowse(Req r)
		{
			User u = SessionUser(r);
			ContestTick();
			int limit = Math.Max(1, r.I("limit")), page = Math.Max(1, r.I("page"));
			JArray stages = new JArray(Entries.Skip((page - 1) * limit).Take(limit).Select(e => StageJson(e, "rsid", e.Rsid)));
			return Counted(u, new JObject { ["stages"] = stages });
		}

		// The stages around a place (number = 9999 + place), three on each side, wrapping round.
		[Path("/BeautyContest/locating")]
		JObject ContestLocating(Req r)
		{
			User u = SessionUser(r);
			ContestTick();
			int at = r.I("number") - 10000;
			JArray stages = new JArray();
			int n = Entries.Count;
			for (int i = -3; i <= 3 && n > 0 && stages.Count < n; i++)
			{
				ContestEntry e = Entries[((at + i) % n + n) % n];
				stages.Add(StageJson(e, "rsid", e.Rsid));
			}
			return Counted(u, new JObject { ["stages"] = stages });
		}

		[Path("/BeautyContest/beautyResult")]
		JObject ContestResult(Req r)
		{
			User u = SessionUser(r);
			ContestTick();
			List<ContestEntry> ranked = Ranked();
			int limit = r.Has("limit") ? Math.Max(1, r.I("limit")) : 10, page = r.Has("page") ? Math.Max(1, r.I("page")) : 1;
			JArray stages = new JArray(ranked.Select((e, i) => StageJson(e, "rank", i + 1)).Skip((page - 1) * limit).Take(limit));
			return Counted(u, new JObject { ["stages"] = stages });
		}

		[Path("/BeautyContest/history")]
		JObject ContestHistory(Req r)
		{
			User u = SessionUser(r);
			ContestTick();
			return Counted(u, new JObject { ["champs"] = new JArray(Champions.AsEnumerable().Reverse().Select(c => c.DeepClone())) });
		}

		[Path("/BeautyContest/vote")]
		JObject ContestVote(Req r)
		{
			User u = SessionUser(r);
			int rsid = r.I("rsid");
			if (ContestStatus() != 1)
				throw new Fail("现在不是投票时间");
			ContestEntry e = Entries.FirstOrDefault(x => x.Rsid == rsid);
			if (e == null)
				throw new Fail("没有这个参赛狗狗");
			if (FreeVotesLeft(u) > 0)
				u.VotesUsed++;
			else if (u.Gold < VoteGold)
				throw new Fail("金币不足");
			else
				u.Gold -= VoteGold;
			e.Votes++;
			Act(u, "vote");
			return Counted(u, new JObject { ["currentGold"] = u.Gold });
		}

		[Path("/BeautyContest/currentRank")]
		JObject ContestCurrentRank(Req r)
		{
			User u = SessionUser(r);
			ContestTick();
			JArray players = new JArray(Ranked().Select(e => new JObject
			{
				["sid"] = e.Rsid, ["uid"] = e.User.Id, ["un"] = e.User.Nickname, ["pn"] = e.Pet.Name, ["vs"] = e.Votes,
			}));
			return Counted(u, new JObject { ["players"] = players });
		}
	}
}
