// Tests of the home: furniture and its output, sweeping garbage, the pet hotel, and the rules they rest on.
using System.Linq;
using Xunit;

public class HomeTests
{
	/// <summary>
	/// The server clock counts in seconds.
	/// </summary>
	const int Day = 86400;

	// Logs on as a seeded user (seed1 has a sofa with its output under way, wallpaper, floor and garbage) and reaches the Room.
	static Game Room(string account = "seed1", int clock = 0, System.Action<Game> setup = null)
	{
		Game g = new Game();
		// The clock is set before logon, so the sofa's timer and expiry are already at that point
		// when the Room loads.
		g.Server.Clock = clock;
		if (setup != null)
			setup(g);
		// The 2.5 s wait lets the intro finish, and the 3 s wait covers the logon reply and the
		// Room loading.
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc " + account, "type InputPwd " + account, "click OnBtnSendLogon", "wait 3");
		Assert.Equal("Room", g.Scene);
		// Only errors raised after the Room is reached count against a test.
		UnityEngine.Host.Errors.Clear();
		return g;
	}

	static DogServer.User User(Game g, string account = "seed1")
	{
		// This throws if the account is missing or appears more than once.
		return g.Server.Users.Values.Single(u => u.Account == account);
	}

	static DogServer.Furn Furn(Game g, int itemId)
	{
		// Null once the piece has left the home, which is how the tests check removal.
		return User(g).Furns.SingleOrDefault(f => f.Item.ItemId == itemId);
	}

	// No exception from the home's own scripts.
	static void NoHomeErrors()
	{
		string[] mine = { "FurnitureData", "FurniCtrl", "FurState", "SetFurTime", "SetFurRepair", "SelGrab", "OpenHotelScript" };
		// The match needs a space before the script name and a dot after it, as in a stack frame's
		// type-and-method, so a script with a longer name that merely starts the same does not
		// count.
		Assert.DoesNotContain(UnityEngine.Host.Errors, e => mine.Any(m => e.Contains(" " + m + ".")));
	}

	/// <summary>
	/// The steps are separated by '|' for Lines: open the bag, then its furniture page, then the
	/// sofa tab.
	/// </summary>
	const string Bag = "click OpenPack RoomUIHdl|click OnCheckMainMenu jiaju|click OnCheckMenu shafa";

	static string[] Lines(string s)
	{
		return s.Split('|');
	}

	[Fact]
	public void FurnitureIsPlacedMovedAndRemovedFromTheBag()
	{
		// The bookcase is given before logon, so it is already in the bag the client loads.
		using (Game g = Room(setup: x => x.Server.Give(User(x), 20002)))
		{
			// the bookcase, second in the bag's furniture page, goes where the camera looks (slot 2)
			g.Do(Lines(Bag + "|click OnClick PackItem1|click UseItem|wait 0.2|click SendPutFurni"));
			Assert.Equal(2, Furn(g, 20002).Pid);
			Assert.NotNull(Player.Find("20002").GetComponent<FurniCtrl>());
			// taking it away: the bag's edit mode, a tap on the piece, its menu's remove button
			g.Do(Lines(Bag + "|click useEdit|tap 20002|click SendRemoveFurni"));
			Assert.Null(Furn(g, 20002));
			// The client's own record of slot 2 must be emptied too; an itemId of 0 is an empty
			// slot.
			Assert.Equal(0, ((furnsInfo)g.Db.mainUser.furns[2]).itemId);
			// moving the sofa from slot 0 to where the camera looks
			g.Do(Lines(Bag + "|click useEdit|tap 20001|click BeginModifFurni|wait 0.2|click SendModifFurni"));
			Assert.Equal(2, Furn(g, 20001).Pid);
			Assert.Equal(20001, ((furnsInfo)g.Db.mainUser.furns[2]).itemId);
			NoHomeErrors();
		}
	}

	[Fact]
	public void OutputIsCollectedWhenTheTimeIsUpAndANewTimeSet()
	{
		// the sofa's 10 minutes have passed when the player logs on
		using (Game g = Room(clock: 11 * 60))
		{
			DogServer.User me = User(g);
			int money = me.Money, exp = me.Pets[0].Exp, level = me.Pets[0].Level;
			g.Do("tap 20001", "wait 1");
			Assert.True(me.Money > money);
			Assert.Equal(me.Money, g.Db.mainUser.money);
			// Collected experience may roll over into a level, so either one changing counts.
			Assert.True(me.Pets[0].Exp != exp || me.Pets[0].Level != level);
			// An OutputEnd of 0 means no output is under way until a new time is set.
			Assert.Equal(0, Furn(g, 20001).OutputEnd);
			// the next tap opens the time panel; 30 minutes
			Assert.Contains("panel: Panel_SetFurTime", g.Do("tap 20001", "show"));
			g.Do("click SetTime TimeList/Scroll/Table/1");
			// Now() may have moved on a few seconds since the time was set, hence the 5-second
			// margin.
			Assert.InRange(Furn(g, 20001).OutputEnd - g.Server.Now(), 30 * 60 - 5, 30 * 60);
			Assert.Contains("FurState/TimeLab: 0:30", g.Do("show"));
			NoHomeErrors();
		}
	}

	[Fact]
	public void OutputIsNotCollectedBeforeTheTimeButCanBeSpedUpWithGold()
	{
		using (Game g = Room())
		{
			DogServer.User me = User(g);
			int money = me.Money, gold = me.Gold, end = Furn(g, 20001).OutputEnd;
			// too early: the tap shows the time left and the price of a speed-up, and nothing is paid out
			string shown = g.Do("tap 20001", "wait 1", "show");
			// The remaining time may have crossed a minute boundary, so either 9 or 10 is
			// accepted.
			Assert.Matches("FurState/TimeLab: 0:(09|10)", shown);
			Assert.Contains("FurState/GoldLab: x1加速", shown);
			Assert.Equal(money, me.Money);
			Assert.Equal(end, Furn(g, 20001).OutputEnd);
			// the speed-up button pays a gold piece and collects at once
			g.Do("click AddSpeed", "wait 1");
			Assert.Equal(gold - 1, me.Gold);
			Assert.Equal(me.Gold, g.Db.mainUser.gold);
			Assert.True(me.Money > money);
			Assert.Equal(0, Furn(g, 20001).OutputEnd);
			NoHomeErrors();
		}
	}

	[Fact]
	public void AnExpiredPieceIsRepairedOrSold()
	{
		// 31 days on, the sofa (30 days) has expired: a tap opens the repair panel
		using (Game g = Room(clock: 31 * Day))
		{
			DogServer.User me = User(g);
			int money = me.Money;
			Assert.Contains("panel: Panel_SetFurRepair", g.Do("tap 20001", "show"));
			g.Do("click OpenRepair", "click OnBtnOKYes dialogYesNo");
			// A repair costs 800 money and adds about 30 days, so the expiry lands more than 29
			// days past now.
			Assert.Equal(money - 800, me.Money);
			Assert.True(Furn(g, 20001).Item.Expiry > g.Server.Now() + 29 * Day);
			NoHomeErrors();
		}
		using (Game g = Room(clock: 31 * Day))
		{
			DogServer.User me = User(g);
			int money = me.Money;
			g.Do("tap 20001", "click OpenFurSell", "click SellObj");
			// Selling an expired sofa pays 80 and clears its slot on both sides.
			Assert.Equal(money + 80, me.Money);
			Assert.Null(Furn(g, 20001));
			Assert.Equal(0, ((furnsInfo)g.Db.mainUser.furns[0]).itemId);
			NoHomeErrors();
		}
	}

	[Fact]
	public void GarbageIsSweptWithATap()
	{
		using (Game g = Room())
		{
			DogServer.User me = User(g);
			int money = me.Money, pieces = me.Garbs.Count;
			UnityEngine.GameObject garb = UnityEngine.Host.Objects.First(o => o.GetComponent<SelGrab>() != null);
			g.Do("tap " + garb.name, "wait 1");
			Assert.Equal(pieces - 1, me.Garbs.Count);
			// Each swept piece pays 10 money.
			Assert.Equal(money + 10, me.Money);
			Assert.Equal(me.Money, g.Db.mainUser.money);
			// A destroyed Unity object compares as false, so this checks that the tapped piece is
			// gone.
			Assert.False(garb);
			// new garbage comes with the 30-second sync
			int shown = UnityEngine.Host.Objects.Count(o => o.GetComponent<SelGrab>() != null);
			me.Garbs.Add(2);
			// The wait runs past the 30-second sync that brings the new piece to the client.
			g.Do("wait 31");
			Assert.Equal(shown + 1, UnityEngine.Host.Objects.Count(o => o.GetComponent<SelGrab>() != null));
			NoHomeErrors();
		}
	}

	[Fact]
	public void HotelTakesADogAndGivesItBack()
	{
		// Tom (seed2) has two dogs at home
		using (Game g = Room("seed2"))
		{
			DogServer.User me = User(g, "seed2");
			// dogs[1] is the second dog, the one the Deposit2 button acts on.
			int gold = me.Gold, second = g.Db.mainUser.dogs[1];
			g.Do("click OpenHotel RoomUIHdl", "click OnCheckModeMenu jiyangButton", "click Deposit2", "click OnBtnOKYes dialogYesNo");
			Assert.True(me.Pets.Single(p => p.Id == second).InHotel);
			Assert.Equal(gold - 100, me.Gold);
			Assert.Single(g.Db.mainUser.HotelPetList);
			// getDogCount counts only the dogs at home, not those in the hotel.
			Assert.Equal(1, g.Db.getDogCount());
			// closing the hotel reloads the room with the dogs left at home
			g.Do("click closeHotel RoomUIHdl", "wait 5");
			Assert.Equal("Room", g.Scene);
			Assert.Equal(1, DogMgr.Instance().DogNum);
			g.Do("click OpenHotel RoomUIHdl", "click OnCheckModeMenu jiyangButton", "click GetBack1", "click OnBtnOKYes dialogYesNo");
			Assert.False(me.Pets.Single(p => p.Id == second).InHotel);
			Assert.Empty(g.Db.mainUser.HotelPetList);
			Assert.Equal(2, g.Db.getDogCount());
			g.Do("click closeHotel RoomUIHdl", "wait 5");
			Assert.Equal(2, DogMgr.Instance().DogNum);
			NoHomeErrors();
		}
	}

	[Fact]
	public void ADogIsGivenUpForGoodAndTheHomeLimitRaisedWithGold()
	{
		// 1000 gold: giving up the dog costs 200 (down to 800), and raising the home limit to 3
		// costs 500 (down to 300).
		using (Game g = Room("seed2", setup: x => User(x, "seed2").Gold = 1000))
		{
			DogServer.User me = User(g, "seed2");
			int second = g.Db.mainUser.dogs[1];
			g.Do("click OpenHotel RoomUIHdl", "click OnCheckModeMenu yiqiButton", "click Remove2", "click OnBtnOKYes dialogYesNo");
			Assert.DoesNotContain(me.Pets, p => p.Id == second);
			Assert.Equal(800, me.Gold);
			Assert.Equal(1, g.Db.getDogCount());
			g.Do("click OnCheckModeMenu lingyangButton", "click reqAddHomeMax2", "click OnBtnOKYes dialogYesNo");
			Assert.Equal(3, me.HomePetMax);
			Assert.Equal(300, me.Gold);
			Assert.Equal(3, g.Db.mainUser.homePetMax);
			NoHomeErrors();
		}
	}

	[Fact]
	public void AVisitorStealsAFriendsReadyOutputAndSweepsTheirGarbage()
	{
		using (Game g = Room(clock: 11 * 60))
		{
			DogServer.User me = User(g), tom = User(g, "seed2");
			// Both sides hold the same Friendship object.
			DogServer.Friendship fs = new DogServer.Friendship { A = me, B = tom };
			me.Friends.Add(fs);
			tom.Friends.Add(fs);
			// Pid 0 is Tom's sofa slot; its stored output is what a visitor steals from.
			int money = me.Money, output = tom.Furns.Single(f => f.Pid == 0).OutputMoney;
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click ReqVisit NewFriendInfo", "wait 4");
			Assert.Equal("Visit", g.Scene);
			// Errors raised while loading the Visit scene are not counted.
			UnityEngine.Host.Errors.Clear();
			g.Do("tap 20001", "wait 1");
			int stolen = me.Money - money;
			Assert.True(stolen > 0);
			// What the visitor gains is taken out of the owner's output.
			Assert.Equal(output - stolen, tom.Furns.Single(f => f.Pid == 0).OutputMoney);
			Assert.Equal(me.Money, g.Db.mainUser.money);
			// once only: the piece is emptied for this visitor
			g.Do("tap 20001", "wait 1");
			Assert.Equal(money + stolen, me.Money);
			int garbs = tom.Garbs.Count;
			UnityEngine.GameObject garb = UnityEngine.Host.Objects.First(o => o.GetComponent<SelGrab>() != null);
			g.Do("tap " + garb.name, "wait 1");
			Assert.Equal(garbs - 1, tom.Garbs.Count);
			// Sweeping a friend's garbage removes it from the friend's home and pays the visitor
			// 10.
			Assert.Equal(money + stolen + 10, me.Money);
			NoHomeErrors();
		}
	}

	[Fact]
	public void OnlyAFriendOnAVisitSteals()
	{
		using (Game g = Room(clock: 11 * 60))
		{
			DogServer.User me = User(g), tom = User(g, "seed2");
			// No Friendship is added here, so Tom is a stranger.
			int money = me.Money, output = tom.Furns.Single(f => f.Pid == 0).OutputMoney;
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click ReqVisit NewFriendInfo", "wait 4");
			Assert.Equal("Visit", g.Scene);
			// not friends: the tap only tells so
			g.Do("tap 20001", "wait 1");
			Assert.Equal(money, me.Money);
			Assert.Equal(output, tom.Furns.Single(f => f.Pid == 0).OutputMoney);
			NoHomeErrors();
		}
	}

	[Fact]
	public void AFullHotelTakesNoMoreDogsUntilItIsRaisedWithGold()
	{
		// Tom has two dogs at home and one in the hotel, whose one place is taken
		using (Game g = Room("seed2", setup: x =>
		{
			DogServer.User t = User(x, "seed2");
			// The extra pet is put in the hotel before logon, so its single place is already full.
			x.Server.NewPet(t, 1, "Rex", 1, 0).InHotel = true;
			t.Gold = 1000;
		}))
		{
			DogServer.User tom = User(g, "seed2");
			g.Do("click OpenHotel RoomUIHdl", "click OnCheckModeMenu jiyangButton", "click Deposit2");
			Assert.Contains("你没有寄养宠物的位置了", g.Do("show"));
			Assert.Equal(1, tom.Pets.Count(p => p.InHotel));
			// the second place costs 200 gold; then the dog goes in
			g.Do("click OnBtnOKYes dialogOK", "click GetBack2", "click OnBtnOKYes dialogYesNo");
			Assert.Equal(2, tom.HotelPetMax);
			Assert.Equal(800, tom.Gold);
			g.Do("click Deposit2", "click OnBtnOKYes dialogYesNo");
			Assert.Equal(2, tom.Pets.Count(p => p.InHotel));
			Assert.Equal(700, tom.Gold);
			NoHomeErrors();
		}
	}
}
