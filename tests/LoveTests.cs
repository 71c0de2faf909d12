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

	[Fact]
	public void Probe()
	{
		using (Game g = new Game())
		{
			LogOn(g, 1);
			System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + g.Scene);
			System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + g.Do("click OpenBeautyContest", "wait 1", "show", "click StartButton", "type signInput 我最美", "click sendSignUp", "wait 1", "show")); g.Server.Clock += 86400; System.IO.File.AppendAllText("/tmp/love/out.txt", g.Do("click OnOK", "click OpenBeautyContest", "wait 1", "click StartButton", "wait 4", "show", "click sendSignUp", "wait 1", "show"));
			System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + string.Join("\n---\n", UnityEngine.Host.Errors.Select(e => e.ToString()).Distinct()));
		}
	}

	static void Log(string text) { System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + text); }
	static void Errs() { Log(string.Join("\n---\n", UnityEngine.Host.Errors.Select(e => e.ToString()).Distinct().Where(e => !e.Contains("DogNeed")))); }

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
		}
	}

	[Fact]
	public void Probe2()
	{
		using (Game g = new Game())
		{
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Account == "seed2"), max = g.Server.Users.Values.Single(u => u.Account == "seed4");
			DogServer.Friendship fs = new DogServer.Friendship { A = tom, B = max, Level = 10 };
			tom.Friends.Add(fs);
			max.Friends.Add(fs);
			LogOn(g, 2);
			Log(g.Do("click OpenLoveqin RoomUIHdl", "wait 1", "show", "click OnClick Table/0/Head", "click Visit", "wait 1", "show", "click ReqVisit", "wait 5", "show"));
			Log(g.Do("click OpenDate", "wait 2", "show", "click OnPress FriendHeads/Dog2", "click StartDate", "wait 4", "show"));
			Errs();
		}
	}
}
