// The social jobs' tests (friends, visits, chat, world board, inbox and alerts), driven by typed commands.
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// Types the account name as both account and password. The 2.5-second wait lets the intro hand
	/// over to the logon panel, and the closing 3 seconds let the logon reply come back before the
	/// caller goes on.
	/// </summary>
	static void LogOn(Game g, string account)
	{
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc " + account, "type InputPwd " + account, "click OnBtnSendLogon", "wait 3");
	}

	// Answers a request as another (seeded) user, as their own client would.
	static JObject As(Game g, string session, string path, params string[] form)
	{
		// Sends the request straight to the server, skipping the game client; the session id picks
		// which seeded user the call acts as.
		DogServer.Req r = new DogServer.Req { Path = path };
		r.Form["session_id"] = session;
		// form holds alternating key/value pairs, and the i + 1 bound drops a trailing key that
		// has no value: ("mid", "7", "operate") sets only mid.
		for (int i = 0; i + 1 < form.Length; i += 2)
			r.Form[form[i]] = form[i + 1];
		// The tests read the "status" field of this JSON reply to tell whether the call worked.
		return g.Server.Answer(r);
	}

	[Fact]
	public void AsksAFriendWhoAcceptsAndListsThem()
	{
		using (Game g = new Game())
		{
			LogOn(g, "seed1");
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search");
			// Clicking the search result fills lookUser and opens the NewFriendInfo panel that the
			// next clicks act on.
			Assert.Equal("Tom", g.Db.lookUser.name);
			g.Do("click AddFriend NewFriendInfo");
			Assert.Contains("好友请求已发送", g.Do("show"));
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			// The friend request reaches Tom as his only type 1 system message. Confirming it with
			// operate "0" from Tom's session accepts it.
			DogServer.SysMsg ask = tom.SysMsgs.Single(m => m.Type == 1);
			Assert.Equal(0, (int)As(g, "seed-session-2", "/SysMsg/confirmAdd", "mid", ask.Mid.ToString(), "operate", "0")["status"]);
			// Switching mode and refreshing reloads the list, so Tom must show up both as the
			// first drawn row and in Db.friendList.
			g.Do("click returnFriend NewFriendInfo", "click OnCheckModeMenu fujin", "click ReFresh NewFriend", "wait 1");
			Assert.Contains("FriendList/Drag/Table/friend0/Label_name: Tom", g.Do("show"));
			Assert.Contains(g.Db.friendList.Cast<FriendInfo>(), f => f.name == "Tom");
		}
	}

	[Fact]
	public void ListsNeighboursStarsMapAndRecommendations()
	{
		using (Game g = new Game())
		{
			// Sets the position the host reports before logon, so the neighbour and map lists
			// below are fetched with it.
			UnityEngine.Host.Latitude = 39.9f;
			UnityEngine.Host.Longitude = 116.3f;
			LogOn(g, "seed1");
			g.Do("click OpenFriend", "click OnCheckModeMenu NeighborButton", "wait 1");
			Assert.True(g.Db.neighborList.Count >= 3);
			g.Do("click OnCheckModeMenu StarButton");
			Assert.NotEmpty(g.Db.StarList);
			g.Do("click OnCheckModeMenu MapButton", "wait 1");
			Assert.NotEmpty(g.Db.nearList);
			g.Do("click CloseFriend NewFriendInfo", "click OpenFriendPush", "click OnClick 0");
			// The second line of the show output names the top panel; opening the first pushed
			// friend must bring up the new-friend info panel.
			Assert.Equal("panel: Panel_newfriendinfo", g.Do("show").Split('\n')[1]);
		}
	}

	[Fact]
	public void VisitsAFriendAndFeedsTheirDog()
	{
		using (Game g = new Game())
		{
			// Tom's server record is kept so the test can set his dogs' stats and then see the
			// feeding and petting land on the server.
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			LogOn(g, "seed1");
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click ReqVisit NewFriendInfo", "wait 4");
			Assert.Equal("Visit", g.Scene);
			Assert.Equal("Tom", g.Db.visitInfo.name);
			foreach (DogServer.Pet p in tom.Pets)
			{
				// Hungry 20 and Happy 50 leave room for the feeding and petting below to raise
				// them.
				p.Hungry = 20;
				p.Happy = 50;
			}
			g.Do("click OpenPack", "click OnCheckMenu Panel_Pack/menuUcg/huli");
			// The index is counted only over pack items that have a base entry, and it is then
			// used as the ShopItem slot number of the first food (type 1).
			int food = g.Db.articlesList.Cast<ItemBaseInfo>().Where(it => g.Db.getItemBase(it.id) != null).ToList().FindIndex(it => g.Db.getItemBase(it.id).type == 1);
			g.Do("click OnClick ShopItem" + food, "click UseItem Panel_Pack");
			Assert.True(tom.Pets[0].Hungry > 20);
			Assert.True(g.Db.visitInfo.dogs.Cast<DogInfo>().First().hungry > 20);
			// The 10-second wait lets the visited dog settle before the first tap; the taps at
			// (300, 320) and (660, 320) land on it.
			g.Do("click closePack VisitRoom", "wait 10", "tap dogAgent(Clone) 300 320", "wait 0.5");
			int happy = tom.Pets[0].Happy;
			// Six rounds of taps at two spots must raise the server's Happy by exactly 5 over the
			// value read just before the loop.
			for (int i = 0; i < 6; i++)
				g.Do("tap dogAgent(Clone) 300 320", "tap dogAgent(Clone) 660 320");
			Assert.Equal(happy + 5, tom.Pets[0].Happy);
			Assert.Contains("panel: Panel_touchMask", g.Do("show"));
			Assert.DoesNotContain("Panel_touchMask", g.Do("click AbortTouch", "wait 1", "show"));
			// A press and release away from the dog, at (480, 100), must make the first dog hear a
			// call.
			g.Do("press 480 100", "release");
			Assert.Equal(EPetHear.HearCall, DogMgr.Instance().Dog[0].GetComponent<PetFeel>().hearType);
			g.Do("click OpenUserInfo VisitRoom");
			Assert.Contains("Panel_userinfo/UserName: Tom", g.Do("show"));
			g.Do("click CloseUserInfo VisitRoom");
			g.Do("click GoHome VisitRoom", "wait 4");
			Assert.Equal("Room", g.Scene);
		}
	}

	[Fact]
	public void ChatsWithAFriendThroughTheWordFilter()
	{
		using (Game g = new Game())
		{
			LogOn(g, "seed1");
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click openChat NewFriendInfo");
			g.Do("type InputChat hello Tom", "click sendMessage NewChat");
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			Assert.Equal("hello Tom", tom.ChatMsgs.Last().Msg);
			// Reading the chat as Tom (seed-session-2) shows the stored message; Tom's reply is
			// then sent the same way.
			JObject seen = As(g, "seed-session-2", "/Chat/select", "fid", g.Db.mainUser.id.ToString());
			Assert.Equal("hello Tom", (string)seen["data"]["chatMsgs"][0]["msg"]);
			As(g, "seed-session-2", "/Chat/send", "fid", g.Db.mainUser.id.ToString(), "msg", "hi Lily");
			// Tom's reply reaches the client only through its periodic fetch, so the 31-second
			// wait gives that fetch time to run before the text list is checked.
			g.Do("wait 31");
			Assert.Contains("Panel_newChat/textList: Tom:hi Lily\n", g.Do("show"));
			// The first non-empty forbidden word is wrapped in "a" and "b"; the filter turns the
			// word into three asterisks, so the server stores "a***b".
			string bad = g.Db.ForbidText.Cast<string>().First(w => w.Length > 0);
			g.Do("type InputChat a" + bad + "b", "click sendMessage NewChat");
			Assert.Equal("a***b", tom.ChatMsgs.Last().Msg);
		}
	}

	[Fact]
	public void PostsOnTheWorldBoardWithAHorn()
	{
		using (Game g = new Game())
		{
			LogOn(g, "seed1");
			DogServer.User lily = g.Server.Users.Values.Single(u => u.Nickname == "Lily");
			// One horn is given after logon, and opening the world board must read the count back
			// as spnum 1.
			g.Server.Give(lily, DogServer.Server.HornId, 1);
			g.Do("click OpenInput WorldMsg");
			Assert.Equal(1, g.Db.spnum);
			// 31 characters is one over the limit, so the post is refused with the 30-character
			// warning and the horn is kept. The short post then spends it, leaving 0.
			g.Do("type InputWorldMsg " + new string('a', 31), "click sendMessage WorldMsg");
			Assert.Contains("30个字以内", g.Do("show"));
			g.Do("type InputWorldMsg hello all", "click sendMessage WorldMsg");
			Assert.Equal("hello all", g.Server.WorldMsgs.Last().Words);
			Assert.Equal(0, g.Server.Horns(lily));
			Assert.Contains("MsgInfo: Lily: hello all\n", g.Do("show"));
		}
	}

	[Fact]
	public void AcceptsOrRefusesFriendRequestsFromTheInboxAndDeletesAFriend()
	{
		using (Game g = new Game())
		{
			DogServer.User lily = g.Server.Users.Values.Single(u => u.Nickname == "Lily");
			DogServer.User max = g.Server.Users.Values.Single(u => u.Nickname == "Max");
			// Tom (session 2) and Max (session 4) each ask Lily before she logs on; the server
			// answers status 1 to each request.
			Assert.Equal(1, (int)As(g, "seed-session-2", "/Friend/add", "friendId", lily.Id.ToString())["status"]);
			Assert.Equal(1, (int)As(g, "seed-session-4", "/Friend/add", "friendId", lily.Id.ToString())["status"]);
			LogOn(g, "seed1");
			g.Do("click OpenSysInfo");
			Assert.Contains("Tom 请求加你为好友", g.Do("show"));
			// Row 1 holds Tom's request; accepting it makes Tom Lily's only friend.
			g.Do("click OnClick 1/YesButton");
			Assert.Equal("Tom", lily.Friends.Single().Other(lily).Nickname);
			g.Do("click OnBtnOKYes dialogOK");
			Assert.Contains("Max 请求加你为好友", g.Do("show"));
			// Refusing Max at row 0 leaves the friend count at one and sends Max a message
			// containing "拒绝".
			g.Do("click OnClick 0/NoButton");
			Assert.Single(lily.Friends);
			Assert.Contains(max.SysMsgs, m => m.Msg.Contains("拒绝"));
			// Tom is already a friend, so the AddFriend button on his info panel now deletes him.
			g.Do("click OnBtnOKYes dialogOK", "click CloseSysInfo", "click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click AddFriend NewFriendInfo");
			Assert.Contains("删除成功", g.Do("show"));
			Assert.Empty(lily.Friends);
		}
	}

	[Fact]
	public void AlertsComeOneAtATimeAndARefusedProposalGivesTheMoneyBack()
	{
		using (Game g = new Game())
		{
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			DogServer.User max = g.Server.Users.Values.Single(u => u.Nickname == "Max");
			// Tom's first dog and Max's second dog are given relation level 4 before Tom proposes.
			// The proposal costs Tom all his money, leaving 0.
			g.Server.RelationOf(tom.Pets[0], max.Pets[1]).Level = 4;
			// This welcome alert is queued ahead of the proposal, so the proposal alert shows only
			// after the welcome one is dismissed.
			g.Server.AddAlert(max, 0, "欢迎回来", null);
			Assert.Equal(0, (int)As(g, "seed-session-2", "/Mate/petPropose", "fid", max.Id.ToString(), "pid", tom.Pets[0].Id.ToString(), "fpid", max.Pets[1].Id.ToString())["status"]);
			Assert.Equal(0, tom.Money);
			LogOn(g, "seed4");
			Assert.Contains("欢迎回来", g.Do("wait 31", "show"));
			g.Do("click sendOK Messages");
			Assert.Contains("求婚，同意吗？", g.Do("show"));
			g.Do("click sendNo Messages");
			Assert.Empty(max.Alerts);
			// Refusing the proposal returns 10000 to Tom, gives him a single refusal alert and
			// leaves Max's dog without a spouse.
			Assert.Equal(10000, tom.Money);
			Assert.Contains("拒绝了", tom.Alerts.Single().Msg);
			Assert.Equal("", max.Pets[1].SpouseName);
		}
	}

	[Fact]
	public void OnlyAFriendCuresAFriendsSickDog()
	{
		using (Game g = new Game())
		{
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			// Health -1 marks Tom's dog as sick. The first pass runs without friendship and must
			// be refused; the second pass makes the two friends and then cures the dog, bringing
			// health to 0 on both sides.
			tom.Pets[0].Health = -1;
			for (int friends = 0; friends < 2; friends++)
			{
				if (friends == 1)
				{
					DogServer.User lily = g.Server.Users.Values.Single(u => u.Nickname == "Lily");
					As(g, "seed-session-2", "/Friend/add", "friendId", lily.Id.ToString());
					As(g, lily.Session, "/SysMsg/confirmAdd", "mid", lily.SysMsgs.Single(m => m.Type == 1).Mid.ToString(), "operate", "0");
					// Restarts the game after the friendship is set up on the server, so the
					// second pass logs on fresh.
					g.Start();
				}
				LogOn(g, "seed1");
				g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click ReqVisit NewFriendInfo", "wait 4");
				g.Do("click OpenPack", "click OnCheckMenu Panel_Pack/menuUcg/durgs", "click OnClick ShopItem0", "click UseItem Panel_Pack");
				if (friends == 0)
					Assert.Contains("对方还不是您的好友！", g.Do("show"));
			}
			Assert.Equal(0, tom.Pets[0].Health);
			Assert.Equal(0, ((DogInfo)g.Db.visitInfo.dogs[0]).health);
		}
	}

	[Fact]
	public void TheOperatorsNoticesComeWithTheSync()
	{
		using (Game g = new Game())
		{
			LogOn(g, "seed1");
			// Both notices are set after logon, so only the next sync (wait 31) can bring them to
			// their labels.
			g.Server.ServerNotices.Add(new DogServer.WorldMsg { Wid = 1, Words = "服务器今晚维护" });
			g.Server.SysNotice = "新版本上线";
			g.Do("wait 31");
			Assert.Equal("服务器今晚维护", Player.Find("AllSrvMsg").GetComponent<AllSrvMsg>().showLbl.text);
			Assert.Equal("新版本上线", Player.Find("Messages").GetComponent<SysMsg>().LabSys.text);
		}
	}
}
