// Tests of the leaderboards, the race (PvE), the pet arena and the friend PK race and the rules they rest on.
using System.Linq;
using Xunit;

/// <summary>
/// Each test makes its own Game, logs on a seeded account, drives the screens by Do strings and
/// checks the server's records, the client's Db and label text.
/// </summary>
public class MatchTests
{
	/// <summary>
	/// Logs on with the same string as account and password. The caller owns the returned Game and
	/// must dispose it.
	/// </summary>
	static Game LogOn(string who)
	{
		Game g = new Game();
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc " + who, "type InputPwd " + who, "click OnBtnSendLogon", "wait 3");
		return g;
	}

	/// <summary>
	/// First returns whichever match the dictionary yields first and throws when no user has the
	/// account.
	/// </summary>
	static DogServer.User User(Game g, string account)
	{
		return g.Server.Users.Values.First(u => u.Account == account);
	}

	/// <summary>
	/// Returns null when no object has that path, so Assert.Null can check for a missing row. A
	/// found object is taken to carry a UILabel.
	/// </summary>
	static string Label(string path)
	{
		UnityEngine.GameObject go = UnityEngine.GameObject.Find(path);
		return go != null ? go.GetComponent<UILabel>().text : null;
	}

	// Errors thrown by the scripts of these jobs (other screens of the same scenes are others' work).
	static string[] MyErrors()
	{
		// Plain substring match anywhere in an error's text. A name such as FriendPK counts even
		// outside a stack frame.
		string[] mine = { "LeaderBoard", "showselectpetScript", "StartMatchScript", "PVPSelInfo", "RunMatchScript", "RunResultScript", "FriendPK", "NewFriendInfo.openPK", "GetFrdQuery" };
		return UnityEngine.Host.Errors.Where(e => mine.Any(e.Contains)).ToArray();
	}

	[Fact]
	public void LeaderboardsRankTheUsersAndVisitFromABoard()
	{
		using (Game g = LogOn("seed1"))
		{
			g.Do("click OpenLeadBoard");
			// The expected leader is ordered by level down, then exp down, then id up, among
			// created users only. StartsWith allows the title to hold more than the nickname.
			DogServer.User top = g.Server.Users.Values.Where(u => u.Created).OrderByDescending(u => u.Level).ThenByDescending(u => u.Exp).ThenBy(u => u.Id).First();
			Assert.StartsWith(top.Nickname, Label("Panel_leadBoard/rankList/Scroll/Table/Lv0/lb_title"));
			Assert.Equal("1", Label("Panel_leadBoard/rankList/Scroll/Table/Lv0/lb_numb"));
			// Visiting every tab and paging down and up fills each board list before the counts
			// are checked.
			g.Do("click OnCheckMainMenu petButton", "click OnCheckMainMenu guankaButton", "click OnCheckMainMenu strongerButton", "click DownPage", "click UpPage");
			// The seed data has four created users, so the player board has four rows. The paging
			// test adds eight and gets 12.
			Assert.Equal(4, g.Db.userLvList.Count);
			// The pet board has one row per pet of every created user, not one per user.
			Assert.Equal(g.Server.Users.Values.Where(u => u.Created).Sum(u => u.Pets.Count), g.Db.petLvList.Count);
			// Row Lv1 is the second rank. Its head opens the info panel for a user other than the
			// one logged on.
			g.Do("click OnCheckMainMenu playerButton", "click OnClick Lv1/Head");
			Assert.Contains("panel: Panel_newfriendinfo", g.Do("show"));
			Assert.NotEqual(g.Db.mainUser.id, g.Db.lookUser.id);
			g.Do("click ReqVisit", "wait 3");
			Assert.Equal("Visit", g.Scene);
			Assert.Empty(MyErrors());
		}
	}

	// The race's result is sent; the turned prize card's item goes in the bag and the next stage opens.
	[Fact]
	public void RaceFromTheRoomToTheResultAndBack()
	{
		using (Game g = LogOn("seed1"))
		{
			DogServer.User u = User(g, "seed1");
			DogServer.Pet dog = u.Pets[0];
			int items = u.Bag.Sum(x => x.Num);
			g.Do("click StartMatch RoomUIHdl", "wait 3");
			Assert.Equal("SelMatch", g.Scene);
			g.Do("click selectCity1", "click selectCup1", "click OnClick task10101");
			Assert.Contains("panel: Panel_selectpet", g.Do("show"));
			g.Do("click StartMatch", "wait 3");
			Assert.Equal("Run", g.Scene);
			// Starting the race takes 10 energy: 100 at logon, 90 here.
			Assert.Equal(90, dog.Energy);
			g.Do("wait 25");
			Assert.Contains("panel: Panel_result", g.Do("show"));
			// The race has four runners, and the first result row names the rank-one runner.
			Assert.Equal(4, RunMatchScript.Instance().matchNum);
			Assert.Equal(RunMatchScript.Instance().rankList[0].name, Label("Panel_result/ResultName0"));
			// The label must read "+" followed by the pet's Exp on the server after the race.
			Assert.Equal("+" + dog.Exp, Label("RunResultScript/GetExp"));
			g.Do("click OpenChouJIang", "click select2");
			Assert.Contains("panel: Panel_choujiang", g.Do("show"));
			// The prize id is read from the first card the client received. The bag grows by
			// exactly one piece of it.
			int prize = RunResultScript.Instance().getItemInfo[0].itemID;
			Assert.Equal(g.Db.getItemBase(prize).name, Label("Panel_choujiang/ChouJIangLab1"));
			Assert.Equal(items + 1, u.Bag.Sum(x => x.Num));
			Assert.Contains(u.Bag, x => x.ItemId == prize);
			// The second select2 after 1.5 s leaves the prize panel for the stage list, where
			// task10102's Label_num now reads 2.
			g.Do("wait 1.5", "click select2", "wait 3");
			Assert.Equal("SelMatch", g.Scene);
			Assert.Contains("panel: Panel_selMatch", g.Do("show"));
			Assert.Equal("2", Label("SelectMatch/Scroll/Table/task10102/Label_num"));
			Assert.Empty(MyErrors());
		}
	}

	// The race decides the challenge; a won race moves the challenger up the ladder, a lost one leaves it, and the result list says which.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ArenaRaceMovesTheLadderOnlyWhenWon(bool fastDefender)
	{
		using (Game g = LogOn("seed4"))
		{
			// seed4's pet starts at rank 5 and challenges Target4. With fastDefender, seed3's
			// first pet, taken here as the rank-4 defender, gets level 20 and base speed 400 so
			// the challenger loses.
			DogServer.Pet mine = User(g, "seed4").Pets[0];
			if (fastDefender)
			{
				User(g, "seed3").Pets[0].Level = 20;
				User(g, "seed3").Pets[0].BaseSpeed = 400;
			}
			g.Do("click StartMatch RoomUIHdl", "wait 3", "click OpenPVP");
			Assert.Contains("panel: Panel_selPVP", g.Do("show"));
			Assert.Equal("排名: 5", Label("TargetList/Scroll/Table/Target5/RankLab"));
			g.Do("click StartPVP Target4", "wait 3");
			Assert.Equal("Run", g.Scene);
			// IndexOf is zero-based, so the rank is IndexOf + 1. During the race the ladder has
			// not moved yet.
			Assert.Equal(5, g.Server.Ladder.IndexOf(mine.Id) + 1);
			g.Do("wait 25", "click OpenChouJIang");
			Assert.Equal(fastDefender ? "失败" : "胜利", Label("Panel_PVPResult/PVPResultLab"));
			g.Do("click select1", "wait 1.5", "click select1", "wait 3");
			// A win moves the challenger from 5 to 4, and a loss leaves it at 5.
			Assert.Equal(fastDefender ? 5 : 4, g.Server.Ladder.IndexOf(mine.Id) + 1);
			g.Do("click OpenResult");
			Assert.Contains(fastDefender ? "守擂者胜" : "挑战者胜", Label("ResultList/Scroll/Table/List0/ResultLab"));
			Assert.Empty(MyErrors());
		}
	}

	[Fact]
	public void FriendPkRacesAFriendsDog()
	{
		using (Game g = LogOn("seed1"))
		{
			DogServer.User me = User(g, "seed1");
			// Each user keeps its own friend list, so one Friendship is added to both sides. Level
			// is left at its default.
			foreach (DogServer.User f in g.Server.Users.Values.Where(u => u != me && u.Created))
			{
				DogServer.Friendship fs = new DogServer.Friendship { A = me, B = f };
				me.Friends.Add(fs);
				f.Friends.Add(fs);
			}
			g.Do("click OpenLeadBoard", "click OnClick Lv1/Head", "click openPK");
			Assert.Contains("panel: Panel_PK", g.Do("show"));
			// frdPetList is not generic, hence the cast. Its first pet must name slot 0.
			Assert.Equal(((DogInfo)g.Db.frdPetList[0]).name, Label("Friends/FrdDogNameLab0"));
			g.Do("click StartPk", "wait 3");
			Assert.Equal("Run", g.Scene);
			// The friend race runs as MATCHTYPE_PVF and costs 10 energy like the race.
			Assert.Equal(MatchType.MATCHTYPE_PVF, g.Db.matchType);
			Assert.Equal(90, me.Pets[0].Energy);
			g.Do("wait 25");
			Assert.True(me.Pets[0].Exp > 0);
			Assert.Equal("+" + me.Pets[0].Exp, Label("RunResultScript/GetExp"));
			g.Do("click OpenChouJIang", "click select1", "wait 1.5", "click returnRoom", "wait 3");
			Assert.Equal("Room", g.Scene);
			Assert.Empty(MyErrors());
		}
	}

	// A board shows ten a page: the next page holds the eleventh and on, and back up again.
	[Fact]
	public void BoardPagesTenAtATime()
	{
		using (Game g = LogOn("seed1"))
		{
			// Eight extra created users make 4 + 8 = 12 board rows.
			for (int i = 0; i < 8; i++)
			{
				DogServer.User u = new DogServer.User { Id = g.Server.NewId(), Account = "page" + i, Nickname = "Page" + i, Created = true, Level = 1 };
				g.Server.Users[u.Id] = u;
			}
			g.Do("click OpenLeadBoard");
			Assert.Equal(12, g.Db.userLvList.Count);
			// Page one shows ranks 1 to 10, so row Lv9 is rank 10.
			Assert.Equal("10", Label("Panel_leadBoard/rankList/Scroll/Table/Lv9/lb_numb"));
			g.Do("click DownPage");
			Assert.Equal("11", Label("Panel_leadBoard/rankList/Scroll/Table/Lv0/lb_numb"));
			// Page two holds ranks 11 and 12 only, so rows Lv0 and Lv1 exist and Lv2 does not.
			Assert.Null(UnityEngine.GameObject.Find("Panel_leadBoard/rankList/Scroll/Table/Lv2"));
			g.Do("click UpPage");
			Assert.Equal("1", Label("Panel_leadBoard/rankList/Scroll/Table/Lv0/lb_numb"));
			Assert.Empty(MyErrors());
		}
	}

	// The needs check: a dog under 60 in any need is refused before the race is asked for.
	[Fact]
	public void HungryDogIsRefusedTheRace()
	{
		using (Game g = new Game())
		{
			// Hungry is set before logon, which is why the LogOn helper is not used: the client
			// must load 30.
			DogServer.Pet dog = User(g, "seed1").Pets[0];
			dog.Hungry = 30;
			g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
			g.Do("click StartMatch RoomUIHdl", "wait 3", "click selectCity1", "click selectCup1", "click OnClick task10101", "click StartMatch", "wait 1");
			Assert.Equal("SelMatch", g.Scene);
			Assert.Contains("dialog: dialogOK", g.Do("show"));
			Assert.Contains("饥饱", UIManager.Instance().dialogOK.GetComponentInChildren<UILabel>().text);
			// The stage list stays open with a dialog about 饥饱, and Energy is still 100, so no
			// race was started or charged.
			Assert.Equal(100, dog.Energy);
		}
	}

	// A dog that comes last wins no stars and no prize (谢谢参与), and the next stage stays locked.
	[Fact]
	public void LastDogWinsNothing()
	{
		using (Game g = LogOn("seed1"))
		{
			DogServer.User u = User(g, "seed1");
			// A base speed of -500 makes the pet finish fourth of four, in result row 3.
			u.Pets[0].BaseSpeed = -500;
			int items = u.Bag.Sum(x => x.Num);
			g.Do("click StartMatch RoomUIHdl", "wait 3", "click selectCity1", "click selectCup1", "click OnClick task10101", "click StartMatch", "wait 3", "wait 25");
			Assert.Equal(4, RunMatchScript.Instance().GetMyRank());
			Assert.Equal(u.Pets[0].Name, Label("Panel_result/ResultName3"));
			// Item 90003 is the card a last place gets. The bag total is unchanged, no stars are
			// stored for 10101, and stage 10102 keeps lockState -1.
			Assert.Equal(90003, RunResultScript.Instance().getItemInfo[0].itemID);
			Assert.Equal(items, u.Bag.Sum(x => x.Num));
			Assert.False(u.Stars.ContainsKey(10101));
			Assert.Equal(-1, g.Db.getMatchStage(10102).lockState);
			Assert.Empty(MyErrors());
		}
	}

	// The arena's points come once a day: asked again before the time, the game refuses and the points stay.
	[Fact]
	public void ArenaRewardAskedBeforeItsTimeIsRefused()
	{
		using (Game g = LogOn("seed4"))
		{
			DogServer.User u = User(g, "seed4");
			// Target5 is seed4's own row at rank 5. Collecting its reward gives 150 points on both
			// the server and the client.
			g.Do("click StartMatch RoomUIHdl", "wait 3", "click OpenPVP", "click GetScore Target5");
			Assert.Equal(150, u.Points);
			Assert.Equal(150, g.Db.mainUser.point);
			g.Do("click GetScore Target5");
			Assert.Contains("还没到领取时间", UIManager.Instance().dialogOK.GetComponentInChildren<UILabel>().text);
			// The second collect is refused with 还没到领取时间, and the points stay 150.
			Assert.Equal(150, u.Points);
			Assert.Empty(MyErrors());
		}
	}
}
