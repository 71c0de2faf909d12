/*
 * Each test drives a Game through scripted UI steps (clicks, typing, taps, waits, messages) with
 * Do, then checks the server's record for seed1, the client's Db copy and the scene. Room logs
 * seed1 on and waits for the Room. Some tests change seed1 on the server before logon, so the
 * client loads those values, and others change it after. Clean checks that no logged host error
 * mentions a given script.
 */
using System.Linq;
using Xunit;

// Missions, the guide, rewards and lottery, exchange, settings, photo, feedback, help.
public class DailyTests
{
	static Game Room(DogServer.Server server = null)
	{
		Game g = new Game();
		// The three-second wait after sending the logon lets the Room scene load before a test
		// clicks its buttons.
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
		return g;
	}

	/// <summary>
	/// Single throws unless exactly one user has the account seed1, so a duplicate or missing seed
	/// fails the test here.
	/// </summary>
	static DogServer.User Seed1(Game g) { return g.Server.Users.Values.Single(u => u.Account == "seed1"); }

	/// <summary>
	/// This is a substring match, so any error text that contains the script's name counts against
	/// it.
	/// </summary>
	static bool Clean(string script) { return !UnityEngine.Host.Errors.Any(e => e.Contains(script)); }

	[Fact]
	public void MissionsListAndFinish()
	{
		using (Game g = Room())
		{
			int money = Seed1(g).Money;
			string shown = g.Do("click OpenTask RoomUIHdl", "show");
			Assert.Contains("新手任务 认识你的狗狗", shown);
			g.Do("click FinishTask task10000", "wait 1");
			// The reward for task10000 is 100 money, and it must reach both the server and the
			// client's mainUser.
			Assert.Equal(money + 100, Seed1(g).Money);
			Assert.Equal(money + 100, g.Db.mainUser.money);
			Assert.True(Clean("TaskInfo"));
		}
	}

	[Fact]
	public void LotteryFreeThenGold()
	{
		using (Game g = Room())
		{
			int gold = Seed1(g).Gold;
			g.Do("click OpenChouJiang RoomUIHdl", "click StartChouJiang Activities", "wait 9");
			// The first draw is free, so gold is unchanged and no free draws remain.
			Assert.Equal(gold, Seed1(g).Gold);
			Assert.Equal(0, g.Db.remRewardNum);
			Assert.Contains("dialogItem", g.Do("show"));
			// The item dialog from the free draw must be closed first, and the paid draw then asks
			// for confirmation through dialogYesNo.
			g.Do("click OnBtnOKYes dialogItem", "click StartChouJiang Activities", "click OnBtnOKYes dialogYesNo", "wait 9");
			Assert.Equal(gold - 10, Seed1(g).Gold);
			Assert.True(Clean("ChouJiang"));
		}
	}

	[Fact]
	public void ALotteryGoldPrizeAddsGold()
	{
		using (Game g = Room())
		{
			Seed1(g).Draws = 99; // every draw costs 10 gold
			g.Do("click OpenChouJiang RoomUIHdl");
			string shown = "";
			int gold = 0;
			// Draws repeat, up to 30 times, until the shown text contains the 20-gold prize. If
			// that prize never comes, the assertions below fail.
			for (int i = 0; i < 30 && !shown.Contains("你获得了20金币"); i++)
			{
				// Gold is read before each draw, so the check covers only the last draw. For
				// example, 50 gold becomes 50 - 10 + 20 = 60.
				gold = Seed1(g).Gold;
				shown = g.Do("click OnBtnOKYes dialogItem", "click StartChouJiang Activities", "click OnBtnOKYes dialogYesNo", "wait 12", "show");
			}
			Assert.Equal(gold - 10 + 20, Seed1(g).Gold);
			Assert.Contains("DrawGold: " + Seed1(g).Gold, shown);
		}
	}

	[Fact]
	public void FinishingAMissionNotYetDoneFails()
	{
		using (Game g = Room())
		{
			int money = Seed1(g).Money;
			// Task10010 is not finished for seed1, so finishing it pays nothing and does not
			// record it.
			g.Do("click OpenTask RoomUIHdl", "click FinishTask task10010");
			Assert.Equal(money, Seed1(g).Money);
			Assert.DoesNotContain(10010, Seed1(g).MissionsDone);
		}
	}

	[Fact]
	public void PaidDrawNeedsTenGold()
	{
		using (Game g = Room())
		{
			g.Do("click OpenChouJiang RoomUIHdl", "click StartChouJiang Activities", "wait 9", "click OnBtnOKYes dialogItem");
			// The free draw is used up above, so this draw is paid. With 5 gold, below the cost of
			// 10, it is refused and gold stays at 5.
			Seed1(g).Gold = 5;
			g.Do("click StartChouJiang Activities", "click OnBtnOKYes dialogYesNo");
			Assert.Contains("金币不足", g.Do("show"));
			Assert.Equal(5, Seed1(g).Gold);
		}
	}

	// seed1 with the first guide logs on; the Room asks once its update notes, free draw and shop advert are closed
	static Game GuideAsked()
	{
		Game g = new Game();
		// Setting Guide before logon lets the client receive it when seed1 logs on.
		Seed1(g).Guide = 1;
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
		// The guide question appears only after these three popups are closed.
		g.Do("click CloseUpdate RoomUIHdl", "click CloseChouJiang RoomUIHdl", "click CloseShowShop RoomUIHdl");
		Assert.Contains("是否开始新手引导", g.Do("show"));
		return g;
	}

	[Fact]
	public void GuideAskedFollowedToItsReward()
	{
		using (Game g = GuideAsked())
		{
			int money = Seed1(g).Money;
			Assert.Contains("guide: GuideShow0 (guide 1 step 1)", g.Do("click OnBtnOKYes dialogYesNo", "show"));
			// The guide is stepped through with RunGuide. It then taps the dog and alternates taps
			// at two screen points six times before AbortTouch ends the touch.
			g.Do("click RunGuide RoomUIHdl", "click RunGuide RoomUIHdl", "tap dogAgent(Clone) 300 320", "wait 0.5");
			for (int i = 0; i < 6; i++)
				g.Do("tap dogAgent(Clone) 300 320", "tap dogAgent(Clone) 660 320");
			Assert.Contains("GuideLab0: x200", g.Do("click AbortTouch", "wait 1", "show"));
			// On finishing, the guide moves from 1 to 2 on the server and the client, and 200
			// money is paid.
			Assert.Equal(2, Seed1(g).Guide);
			Assert.Equal(money + 200, Seed1(g).Money);
			Assert.Equal(2, g.Db.mainUser.GuideID);
			Assert.True(Clean("UserGuide"));
		}
	}

	[Fact]
	public void GuideAskedAndSkipped()
	{
		using (Game g = GuideAsked())
		{
			Assert.Contains("已跳过新手引导", g.Do("click OnNoCancel dialogYesNo", "show"));
			// Declining the guide sets it to 0 on both sides.
			Assert.Equal(0, Seed1(g).Guide);
			Assert.Equal(0, g.Db.mainUser.GuideID);
		}
	}

	[Fact]
	public void RewardsAndBonus()
	{
		using (Game g = Room())
		{
			int money = Seed1(g).Money;
			// The login reward adds 200 money.
			g.Do("click sendLoginRewards RoomUIHdl");
			Assert.Equal(money + 200, Seed1(g).Money);
			g.Do("click OpenFuli RoomUIHdl", "click Send Activities");
			Assert.Equal(1, Seed1(g).Bonuses);
			g.Do("click OpenActive RoomUIHdl");
			Assert.Contains("每日 12:00-13:00", g.Do("show"));
			// The draw dialog is dismissed here so the dayhot panel can be used. ReqTask then
			// shows the gift sprite, and taking box 1 records gift 25 and hides the sprite.
			g.Do("click OpenChouJiang RoomUIHdl", "click StartChouJiang Activities", "wait 9", "click OnBtnOKYes dialogItem");
			g.Do("click ReqTask Panel_dayhot");
			Assert.True(MainUIHdl.Instance().GiftSpr.activeSelf);
			g.Do("click SelectBox1 Panel_dayhot");
			Assert.Contains(25, Seed1(g).ActGiftsTaken);
			Assert.False(MainUIHdl.Instance().GiftSpr.activeSelf);
		}
	}

	[Fact]
	public void FeedbackAndHelp()
	{
		using (Game g = Room())
		{
			g.Do("click OpenSendIdea RoomUIHdl", "type InputIdea more dogs please", "click sendMessage Account");
			// The text is stored exactly once and appears in the idea list after the sender's
			// nickname.
			Assert.Equal("more dogs please", Seed1(g).Suggestions.Single());
			Assert.Contains("sendIdea/IdeaList: Lily:[801818]more dogs please[-]\n", g.Do("show"));
			g.Do("click OpenHelphand RoomUIHdl", "click OnCheckMainMenu JiaopeiButton");
			Assert.True(UnityEngine.GameObject.Find("jiaopeiInfo") != null);
			g.Do("click CloseHelphand RoomUIHdl");
			Assert.True(Clean("SendIdea") && Clean("Helphand"));
		}
	}

	[Fact]
	public void ExchangeDebrisAndPoints()
	{
		using (Game g = new Game())
		{
			// The debris and points are given before logon so the exchange tables start from them.
			g.Server.Give(Seed1(g), 82001, 5);
			Seed1(g).Points = 100;
			g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
			g.Do("click OpenExchange RoomUIHdl", "click ExchangeItem DebrisTable/0", "click sendReq Activities");
			Assert.Contains(Seed1(g).Bag, it => it.ItemId == 6001);
			g.Do("click OnCheckMainMenu jifen", "click ExchangeItem PointTable/0", "click sendReq Activities");
			// Point row 0 costs 10, so 100 becomes 90.
			Assert.Equal(90, Seed1(g).Points);
			Assert.True(Clean("ExchangeScript"));
		}
	}

	[Fact]
	public void SettingsAndLogout()
	{
		using (Game g = Room())
		{
			g.Do("click OpenEdit RoomUIHdl", "click sendChangeMusic Account");
			// Changing the music switches BgMusic to 1 on the server.
			Assert.Equal(1, Seed1(g).BgMusic);
			g.Do("click LoginOut Account", "click OnBtnOKYes dialogYesNo", "wait 5");
			Assert.Equal("Logon", g.Scene);
		}
	}

	[Fact]
	public void ThePanelsSlidInShowTheMoneyBar()
	{
		using (Game g = Room())
		{
			// InOver, sent to a panel that has slid in, reaches the script on it
			UnityEngine.GameObject bar = MainUIHdl.Instance().MoneyObj;
			g.Do("click OpenUserInfo RoomUIHdl", "wait 1");
			Assert.True(bar.activeSelf);
			g.Do("click CloseUserInfo RoomUIHdl");
			// Closing the panel hides the bar again.
			Assert.False(bar.activeSelf);
			g.Do("click OpenHotel RoomUIHdl", "wait 1");
			Assert.True(bar.activeSelf);
		}
	}

	[Fact]
	public void PhotoFromThePhoneIsUploadedAsTheHead()
	{
		using (Game g = Room())
		{
			// the phone's camera leaves a picture in the app's folder and calls back AndroidCamera with its name
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "head.png"),
				System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
			// The client reads the named file, uploads it, and sets head to the server's URL. The
			// stored image keeps the PNG signature.
			g.Do("click OpenCamera", "send RoomUIHdl AndroidCamera head.png", "wait 1");
			Assert.Equal(g.Server.HeadUrl(Seed1(g)), g.Db.mainUser.head);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Seed1(g).HeadImage.Take(4));
			Assert.True(Clean("MainUIHdl") && Clean("NewUserInfo"));
		}
	}

	[Fact]
	public void AGuestBindsAnAccountAndLogsOnWithItNextTime()
	{
		using (Game g = new Game())
		{
			g.Do("wait 2.5", "click OnClickAutoLogon", "type InputNickname Bob", "click OnBtnSetUser", "wait 3");
			g.Do("click OnClick SelPet/Table/1", "click selSkin", "type InputPetName Rex", "click setPet", "click EnterRoom", "wait 3");
			string guest = g.Db.accInfo.account;
			// The confirm password differs here, so binding must leave the guest account as it is.
			g.Do("click OpenEdit RoomUIHdl", "click OpenBindAcccount Account", "type InputRegName bobby", "type InputRegPwd secret1", "type InputConPwd secret2", "click BindAcccount Account");
			Assert.NotNull(g.Server.Users.Values.SingleOrDefault(u => u.Account == guest));
			g.Do("click OnBtnOKYes dialogOK", "type InputConPwd secret1", "click BindAcccount Account");
			Assert.Contains("绑定成功", g.Do("show"));
			// After the matching retry, the bound account keeps the guest's nickname.
			Assert.Equal("Bob", g.Server.Users.Values.Single(u => u.Account == "bobby").Nickname);
			// Start restarts the client, and auto logon then reaches the Room as the bound
			// account.
			g.Start();
			g.Do("wait 2.5", "click OnClickAutoLogon", "wait 3");
			Assert.Equal("Room", g.Scene);
			Assert.Equal("bobby", g.Db.accInfo.account);
		}
	}
}
