// The social jobs' tests (J14 friends, J15 visits, J16 chat, J17 world board, J18 inbox and alerts), driven by typed commands.
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class SocialTests
{
	static void LogOn(Game g, string account)
	{
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc " + account, "type InputPwd " + account, "click OnBtnSendLogon", "wait 3");
	}

	// Answers a request as another (seeded) user, as their own client would.
	static JObject As(Game g, string session, string path, params string[] form)
	{
		DogServer.Req r = new DogServer.Req { Path = path };
		r.Form["session_id"] = session;
		for (int i = 0; i + 1 < form.Length; i += 2)
			r.Form[form[i]] = form[i + 1];
		return g.Server.Answer(r);
	}

	[Fact]
	public void AsksAFriendWhoAcceptsAndListsThem()
	{
		using (Game g = new Game())
		{
			LogOn(g, "seed1");
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search");
			Assert.Equal("Tom", g.Db.lookUser.name);
			g.Do("click AddFriend NewFriendInfo");
			Assert.Contains("好友请求已发送", g.Do("show"));
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			DogServer.SysMsg ask = tom.SysMsgs.Single(m => m.Type == 1);
			Assert.Equal(0, (int)As(g, "seed-session-2", "/SysMsg/confirmAdd", "mid", ask.Mid.ToString(), "operate", "0")["status"]);
			g.Do("click returnFriend NewFriendInfo", "click OnCheckModeMenu FriendButton", "click ReFresh NewFriend", "wait 1");
			Assert.Contains("FriendList/Drag/Table/friend0/Label_name: Tom", g.Do("show"));
			Assert.Contains(g.Db.friendList.Cast<FriendInfo>(), f => f.name == "Tom");
		}
	}

	[Fact]
	public void ListsNeighboursStarsMapAndRecommendations()
	{
		using (Game g = new Game())
		{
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
			Assert.Equal("panel: Panel_newfriendinfo", g.Do("show").Split('\n')[1]);
		}
	}

	[Fact]
	public void VisitsAFriendAndFeedsTheirDog()
	{
		using (Game g = new Game())
		{
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			LogOn(g, "seed1");
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click ReqVisit NewFriendInfo", "wait 4");
			Assert.Equal("Visit", g.Scene);
			Assert.Equal("Tom", g.Db.visitInfo.name);
			foreach (DogServer.Pet p in tom.Pets)
				p.Hungry = 20;
			g.Do("click OpenPack", "click OnCheckMenu huli");
			int food = g.Db.articlesList.Cast<ItemBaseInfo>().Where(it => g.Db.getItemBase(it.id) != null).ToList().FindIndex(it => g.Db.getItemBase(it.id).type == 1);
			g.Do("click OnClick ShopItem" + food, "click UseItem Panel_Pack");
			Assert.True(tom.Pets[0].Hungry > 20);
			Assert.True(g.Db.visitInfo.dogs.Cast<DogInfo>().First().hungry > 20);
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
			JObject seen = As(g, "seed-session-2", "/Chat/select", "fid", g.Db.mainUser.id.ToString());
			Assert.Equal("hello Tom", (string)seen["data"]["chatMsgs"][0]["msg"]);
			As(g, "seed-session-2", "/Chat/send", "fid", g.Db.mainUser.id.ToString(), "msg", "hi Lily");
			g.Do("wait 31");
			Assert.Contains("Tom:hi Lily", Player.Find("textList").GetComponent<UITextList>().lines);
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
			g.Server.Give(lily, DogServer.Server.HornId, 1);
			g.Do("click OpenInput WorldMsg");
			Assert.Equal(1, g.Db.spnum);
			g.Do("type InputWorldMsg " + new string('a', 31), "click sendMessage WorldMsg");
			Assert.Contains("30个字以内", g.Do("show"));
			g.Do("type InputWorldMsg hello all", "click sendMessage WorldMsg");
			Assert.Equal("hello all", g.Server.WorldMsgs.Last().Words);
			Assert.Equal(0, g.Server.Horns(lily));
		}
	}

	[Fact]
	public void AcceptsAFriendRequestFromTheInbox()
	{
		using (Game g = new Game())
		{
			Assert.Equal(1, (int)As(g, "seed-session-2", "/Friend/add", "friendId", g.Server.Users.Values.Single(u => u.Nickname == "Lily").Id.ToString())["status"]);
			LogOn(g, "seed1");
			g.Do("click OpenSysInfo");
			Assert.Contains("Tom 请求加你为好友", g.Do("show"));
			g.Do("click OnClick 0/YesButton");
			DogServer.User lily = g.Server.Users.Values.Single(u => u.Nickname == "Lily");
			Assert.Single(lily.Friends);
		}
	}
}
