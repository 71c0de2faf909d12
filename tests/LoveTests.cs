// Tests of the beauty contest (J23) and breeding (J24): the jobs through the game's own scripts, then the rules they rest on.
using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class LoveTests
{
	readonly ITestOutputHelper output;
	public LoveTests(ITestOutputHelper output) { this.output = output; }

	static void LogOn(Game g, int seed)
	{
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed" + seed, "type InputPwd seed" + seed, "click OnBtnSendLogon", "wait 3");
	}

	static void Log(string text) { System.IO.File.AppendAllText("/tmp/love/out" + System.Environment.ProcessId + ".txt", "\n" + text); }
	static void Errs() { Log(string.Join("\n---\n", UnityEngine.Host.Errors.Select(e => e.ToString()).Distinct().Where(e => !e.Contains("DogNeed") && !e.Contains(".Start()") && !e.Contains("Room_Home")))); UnityEngine.Host.Errors.Clear(); }

	// Lily (seed1) signs her dog up with a slogan; a day later the vote runs: the stages, a free vote, the rank, a visit.
	[Fact]
	public void BeautyContestSignUpVoteRankAndVisit()
	{
		using (Game g = new Game())
		{
			LogOn(g, 1);
			string shown = g.Do("click OpenBeautyContest RoomUIHdl", "wait 1", "show");
			Assert.Contains("正在报名", shown);
			g.Do("click StartButton", "type signInput 我最美", "click sendSignUp", "wait 1");
			Assert.Contains("报名成功", g.Do("show"));
			DogServer.ContestEntry mine = g.Server.Entries.Single(e => e.User.Account == "seed1");
			Assert.Equal("我最美", mine.Slogan);
			Assert.Equal(9000, mine.User.Money);

			g.Server.Clock += DogServer.Server.ContestPhase;
			g.Do("click OnBtnOKYes", "click OpenBeautyContest RoomUIHdl", "wait 1", "click StartButton", "wait 4");
			Assert.Equal("xuanmei", g.Scene);
			Assert.Contains("选票 3/3", g.Do("show"));
			g.Do("click sendSignUp XuanMei", "wait 1");
			Assert.Contains("选票 2/3", g.Do("show"));
			Assert.Equal(1, g.Server.Entries.Sum(e => e.Votes));
			shown = g.Do("click ReqDogRank", "wait 1", "show"); Log(shown); Log(string.Join("\n", UnityEngine.Host.Errors));
			Assert.Contains("Table/0/Name: Lily", shown);
			g.Do("click OnClick Table/1", "click ReqVisit Table/1", "wait 4");
			Assert.Equal("Visit", g.Scene);
		}
	}

	// Tom (seed2) goes on a blind date: Max's male dog in the list, a visit to Max, the date panel with Max's second dog chosen.
	static string DateMax(Game g)
	{
		LogOn(g, 2);
		return g.Do("click OpenLoveqin RoomUIHdl", "wait 1", "click OnClick Table/0/Head", "click Visit", "wait 1", "click ReqVisit", "wait 5",
			"click OpenDate", "wait 2", "click OnPress FriendHeads/Dog2");
	}

	[Fact]
	public void BreedingProposeMateBearAndRaise()
	{
		using (Game g = new Game())
		{
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Account == "seed2"), max = g.Server.Users.Values.Single(u => u.Account == "seed4");
			DogServer.Friendship fs = new DogServer.Friendship { A = tom, B = max, Level = 10 };
			tom.Friends.Add(fs);
			max.Friends.Add(fs);
			DogServer.Pet she = tom.Pets[0], he = max.Pets[1];
			g.Server.RelationOf(she, he).Level = 4; // lovers after their dates
			Log(DateMax(g) + g.Do("click StartDate", "wait 1", "show", "click sendYes Panels", "wait 1", "show"));
			Errs();
			Log("tom money " + tom.Money + " max alerts " + max.Alerts.Count);
			g.Start();
			LogOn(g, 4);
			Log(g.Do("wait 31", "show", "click sendYes Messages", "wait 2", "show"));
			Errs();
			Log(he.SpouseName);
			g.Start();
			Log(DateMax(g) + g.Do("click StartDate", "wait 1", "show", "click sendYes Panels", "wait 1"));
			Errs();
			Log("max alerts " + max.Alerts.Count);
			max.Gold = 300;
			g.Start();
			LogOn(g, 4);
			Log(g.Do("wait 31", "show", "click sendYes Messages", "wait 4", "show"));
			for (int i = 0; i < 30; i++)
				g.Do("click Buy");
			for (int i = 0; i < 200 && she.BabyTime == 0; i++)
				g.Do("click PressPregnant");
			Log(g.Do("wait 1", "show"));
			Log("she " + she.BabyTime + " " + max.Gold);
			Errs();
			g.Server.Clock += 72 * 3600 + 60;
			g.Start();
			LogOn(g, 2);
			Log(g.Do("click born1", "wait 1", "show", "click OnBtnOKYes", "wait 4", "show", "click startBorn", "wait 9", "show", "click OnBtnOKYes", "wait 4", "show"));
			Log("babies " + tom.Babies.Count);
			Errs();
		}
	}
}
