// Tests of the beauty contest and breeding: the jobs through the game's own scripts, then the rules they rest on.
using System.Linq;
using Xunit;

public class LoveTests
{
	static void LogOn(Game g, int seed)
	{
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed" + seed, "type InputPwd seed" + seed, "click OnBtnSendLogon", "wait 3");
	}

	static DogServer.User Seed(Game g, int seed)
	{
		return g.Server.Users.Values.Single(u => u.Account == "seed" + seed);
	}

	// The errors thrown by these jobs' own scripts (other screens of the same scenes are others' work).
	static string[] OwnErrors()
	{
		string[] mine = { "BeautyContest.", "XuanMei.", "Vote.", "XMRankScript.", "StageInfo.", "SelectRankVisit.", "LoveqinScript.", "SelDate.",
			"DateRoom.", "ShowAlertMsg.", "PregnantState.", "BornRoom.", "BabyRoom.", "Scenes.Love" };
		// Only the message and the top stack frame of each error are checked, so an error that
		// merely passes through these scripts further down the stack is not counted.
		return UnityEngine.Host.Errors.Where(e => mine.Any(m => e.Split('\n').Take(2).Any(l => l.Contains(" " + m)))).ToArray();
	}

	// Lily (seed1) signs her dog up with a slogan; a day later the vote runs: the stages, a free vote, the rank, a visit.
	[Fact]
	public void BeautyContestSignUpVoteRankAndVisit()
	{
		using (Game g = new Game())
		{
			LogOn(g, 1);
			Assert.Contains("正在报名", g.Do("click OpenBeautyContest RoomUIHdl", "wait 1", "show"));
			g.Do("click StartButton", "type signInput 我最美", "click sendSignUp", "wait 1");
			Assert.Contains("报名成功", g.Do("show"));
			DogServer.ContestEntry mine = g.Server.Entries.Single(e => e.User.Account == "seed1");
			Assert.Equal("我最美", mine.Slogan);
			Assert.Equal(9000, mine.User.Money);

			// One phase on, sign-up ends and voting opens.
			g.Server.Clock += DogServer.Server.ContestPhase;
			// OnBtnOKYes closes the sign-up success dialog left on screen.
			g.Do("click OnBtnOKYes", "click OpenBeautyContest RoomUIHdl", "wait 1", "click StartButton", "wait 4");
			Assert.Equal("xuanmei", g.Scene);
			string shown = g.Do("show");
			// Each player starts the day with three free votes.
			Assert.Contains("选票 3/3", shown);
			Assert.Contains("PetSlogan: 我最美", shown);
			g.Do("click sendSignUp XuanMei", "wait 1");
			Assert.Contains("选票 2/3", g.Do("show"));
			Assert.Equal(1, mine.Votes);
			shown = g.Do("click ReqDogRank", "wait 1", "show");
			Assert.Contains("Table/0/Name: Lily", shown);
			Assert.Contains("Table/1/Name: Tom", shown);
			g.Do("click OnClick Table/1", "click ReqVisit Table/1", "wait 4");
			Assert.Equal("Visit", g.Scene);
			Assert.Equal(Seed(g, 2).Id, g.Db.visitInfo.id);

			g.Server.Clock += DogServer.Server.ContestPhase; // the awards: Lily's dog won, with one vote
			// The client is restarted so that it logs on afresh and reads the new phase.
			g.Start();
			LogOn(g, 1);
			Assert.Contains("正在颁奖", g.Do("click OpenBeautyContest RoomUIHdl", "wait 1", "show"));
			Assert.Contains("Panel_champion/championList/Panel/Table/0/Name: Lily", g.Do("click OpenHistoryRank Panel_BeautyContest", "wait 1", "show"));
			Assert.Single(g.Server.Champions);
			Assert.Empty(OwnErrors());
		}
	}

	// Tom (seed2) goes on a blind date: Max's male dog in the list, a visit to Max, the date panel with Max's second dog chosen.
	static void DateMax(Game g)
	{
		LogOn(g, 2);
		g.Do("click OpenLoveqin RoomUIHdl", "wait 1", "click OnClick Table/0/Head", "click Visit", "wait 1", "click ReqVisit", "wait 5",
			"click OpenDate", "wait 2", "click OnPress FriendHeads/Dog2");
	}

	// Tom proposes to Max's dog, Max accepts the alert; Tom asks to mate, Max accepts and buys the drug; 72 h later Tom's dog gives birth;
	// in the baby room one baby goes to the adoption centre, one is abandoned; Lily adopts the first from the centre.
	[Fact]
	public void BreedingProposeMateBearAndRaise()
	{
		using (Game g = new Game())
		{
			DogServer.User tom = Seed(g, 2), max = Seed(g, 4);
			DogServer.Friendship fs = new DogServer.Friendship { A = tom, B = max, Level = 10 }; // dates need friends of level 10
			tom.Friends.Add(fs);
			max.Friends.Add(fs);
			DogServer.Pet she = tom.Pets[0], he = max.Pets[1];

			DateMax(g);
			g.Do("click StartDate", "wait 4");
			Assert.Equal("Date", g.Scene);
			g.Do("click Action1", "wait 8");
			// One date action gives the pair 100 relationship exp.
			Assert.Equal(100, g.Server.RelationOf(she, he).Exp);
			g.Do("click GoHome", "wait 4");
			Assert.Equal("Visit", g.Scene);
			// The level is set directly to skip the many dates it would take; level 4 shows as
			// lovers.
			g.Server.RelationOf(she, he).Level = 4; // lovers after many dates

			g.Start();
			DateMax(g);
			Assert.Equal("Visit", g.Scene);
			Assert.Contains("FriendHeads/Dog2/Friendly: 爱人关系", g.Do("show"));
			g.Do("click StartDate", "click sendYes Panel_date", "wait 1");
			// The proposal takes all of Tom's money.
			Assert.Equal(0, tom.Money);
			// The proposal waits as an alert for Max, who reads it on his next sync.
			Assert.Single(max.Alerts);

			g.Start();
			LogOn(g, 4);
			Assert.Contains("求婚，同意吗？", g.Do("wait 31", "show")); // the 30 s sync brings the alert
			g.Do("click sendYes Messages", "wait 2");
			Assert.Equal(she.Name, he.SpouseName);

			g.Start();
			DateMax(g);
			g.Do("click StartDate", "click sendYes Panel_date", "wait 1");
			// The mating request replaces the proposal alert; Single fails if both are still
			// there.
			Assert.Equal(3, max.Alerts.Single().Type);

			// 300 gold is exactly what buying the drug up to 100% costs; the 30 clicks go on past
			// that point, and the gold ends at 0.
			max.Gold = 300;
			g.Start();
			LogOn(g, 4);
			Assert.Contains("生狗宝宝，同意吗？", g.Do("wait 31", "show"));
			g.Do("click sendYes Messages", "wait 4");
			Assert.Equal("Pregnant", g.Scene);
			for (int i = 0; i < 30; i++)
				g.Do("click Buy");
			Assert.Contains("SucLab: 100%", g.Do("show"));
			// The presses continue until the server records a birth time. The loop is capped at
			// 200 so a broken press fails the test instead of hanging.
			for (int i = 0; i < 200 && she.BabyTime == 0; i++)
				g.Do("click PressPregnant");
			Assert.Contains("怀孕了", g.Do("wait 1", "show"));
			Assert.Equal(0, max.Gold);
			g.Do("click OnBtnOKYes", "wait 4");
			Assert.Equal("Room", g.Scene);

			// The extra minute puts the clock safely past the end of the pregnancy.
			g.Server.Clock += DogServer.Server.PregnancyTime + 60;
			g.Start();
			LogOn(g, 2);
			Assert.Contains("狗狗准备好生小宝宝了", g.Do("click born1", "wait 1", "show"));
			g.Do("click OnBtnOKYes", "wait 4", "click startBorn", "wait 9");
			Assert.Equal(0, she.BabyTime);
			// At least two babies are needed, one for the adoption centre and one to abandon.
			Assert.True(tom.Babies.Count >= 2);
			int babies = tom.Babies.Count;
			g.Do("click OnBtnOKYes", "wait 4");
			Assert.Equal("BabyRoom", g.Scene);

			string num = tom.Babies[0].AdoptNum;
			Assert.Contains(num, g.Do("click showAdoptNum", "wait 1", "show"));
			Assert.True(g.Server.AdoptionCentre.ContainsKey(num));
			g.Do("click OnBtnOKYes", "wait 4", "click SendBabyRoom RoomUIHdl", "wait 4");
			Assert.Equal("BabyRoom", g.Scene);
			g.Do("click delDog", "click OnBtnOKYes", "wait 1");
			// Two fewer: one went to the centre and one was abandoned.
			Assert.Equal(babies - 2, tom.Babies.Count);
			Assert.Empty(OwnErrors());

			g.Start();
			LogOn(g, 1);
			g.Do("type adoptInput " + num, "click GetAdopt", "wait 1", "type adoptName Lucky", "click sendAdopt", "wait 1");
			Assert.Contains("Lucky", Seed(g, 1).Pets.Select(p => p.Name));
			// Adoption takes the entry out of the centre.
			Assert.Empty(g.Server.AdoptionCentre);

			g.Start();
			LogOn(g, 2);
			g.Do("click OpenUserInfo Panel_userinfo", "wait 1", "click SelDog1 Panel_userinfo", "click SelDivorce Panel_userinfo", "click OnBtnOKYes", "wait 1");
			// A divorce clears the spouse name on both dogs.
			Assert.Equal("", she.SpouseName);
			Assert.Equal("", he.SpouseName);
		}
	}

	// The blind date needs a dog of level 20: Lily's dog is level 1; the list holds grown dogs only.
	[Fact]
	public void BlindDateNeedsADogOfLevelTwenty()
	{
		using (Game g = new Game())
		{
			LogOn(g, 1);
			Assert.Contains("你还没有大于20级的狗狗", g.Do("click OpenLoveqin RoomUIHdl", "wait 1", "show"));
			// The level is set before the restart, so the new logon loads it.
			Seed(g, 1).Pets[0].Level = 20;
			g.Start();
			LogOn(g, 1);
			string shown = g.Do("click OpenLoveqin RoomUIHdl", "wait 1", "show");
			Assert.Contains("lb_player: Max", shown);
			Assert.DoesNotContain("lb_player: Coco", shown); // Coco's male dog is level 1
		}
	}

	// A slogan of more than 20 characters is refused by the screen and by the server.
	[Fact]
	public void ContestSloganIsTwentyCharactersAtMost()
	{
		using (Game g = new Game())
		{
			LogOn(g, 1);
			g.Do("click OpenBeautyContest RoomUIHdl", "wait 1", "click StartButton", "type signInput " + new string('美', 21), "click sendSignUp", "wait 1");
			Assert.Contains("比赛宣言超过20个字", g.Do("show"));
			Assert.DoesNotContain(g.Server.Entries, e => e.User.Account == "seed1");
			// A direct request skips the screen's own check; status 1 is the server's refusal.
			DogServer.Req r = new DogServer.Req { Path = "/BeautyContest/signUp" };
			r.Form["session_id"] = "seed-session-1";
			r.Form["pid"] = Seed(g, 1).Pets[0].Id.ToString();
			r.Form["slogan"] = new string('美', 21);
			Assert.Equal(1, (int)g.Server.Answer(r)["status"]);
		}
	}

	// Three free votes a day; the fourth asks for 10 gold and takes it on yes.
	[Fact]
	public void ThreeFreeVotesADayThenTenGold()
	{
		using (Game g = new Game())
		{
			// Asking for the status first opens the contest at the current clock, so the phase
			// added next lands in voting.
			g.Server.ContestStatus(); // the contest opens with the server
			g.Server.Clock += DogServer.Server.ContestPhase;
			LogOn(g, 1);
			g.Do("click OpenBeautyContest RoomUIHdl", "wait 1", "click StartButton", "wait 4");
			Assert.Equal("xuanmei", g.Scene);
			g.Do("type selInput 2", "click SelPos", "wait 3"); // to the second stage: Coco's dog
			Assert.Contains("UserName: Coco", g.Do("show"));
			for (int i = 0; i < 3; i++)
				g.Do("click sendSignUp XuanMei", "wait 1");
			// The three free votes leave the 100 gold untouched.
			Assert.Equal(100, Seed(g, 1).Gold);
			Assert.Contains("选票 0/3", g.Do("show"));
			Assert.Contains("10[-] 个金币继续投票", g.Do("click sendSignUp XuanMei", "show"));
			g.Do("click OnBtnOKYes", "wait 1");
			Assert.Equal(90, Seed(g, 1).Gold);
			// Four votes in all: three free and one paid.
			Assert.Equal(4, g.Server.Entries.Sum(e => e.Votes));
		}
	}
}
