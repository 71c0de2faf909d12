// Tests of the bag, strengthening, the shop and the top-up, driven as a player types them in the Room (logged on as seed1).
using System.Linq;
using Xunit;

/// <summary>
/// Every test logs on as seed1, with 10000 money, 100 gold and five of item 1001 at the start. Both
/// the server's user and the client's mainUser are checked.
/// </summary>
public class ShopTests
{
	static Game Room()
	{
		Game g = new Game();
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
		Assert.Equal("Room", g.Scene);
		// The error log is cleared after logon, so MyErrors counts only errors raised by the
		// test's own steps.
		UnityEngine.Host.Errors.Clear();
		return g;
	}

	static DogServer.User Me(Game g)
	{
		return g.Server.Users.Values.Single(u => u.Account == "seed1");
	}

	// Errors raised in this group's scripts (other screens of the Room are others' work).
	static string[] MyErrors()
	{
		// Substring match over whole error texts. "Pay." keeps the dot, so names that only begin
		// with Pay, such as PaySelInfo, need their own entry.
		string[] mine = { "NewPackScript", "NewShopScript", "MakeScript", "Pay.", "PaySelInfo", "PlatformAgent" };
		return UnityEngine.Host.Errors.Where(e => mine.Any(e.Contains)).ToArray();
	}

	/// <summary>
	/// The single piece of clothing 9001 in seed1's bag. Single throws if there are none or
	/// several.
	/// </summary>
	static DogServer.Item Cloth(Game g)
	{
		return Me(g).Bag.Single(x => x.ItemId == 9001);
	}

	[Fact]
	public void BagSellsRepairsEquipsAndPlacesWallpaper()
	{
		using (Game g = Room())
		{
			DogServer.User me = Me(g);
			// The clothing's expiry is set 10 s in the past, so equipping it must first ask for a
			// repair.
			Cloth(g).Expiry = g.Server.Now() - 10;
			g.Do("click OpenPack RoomUIHdl", "wait 1");
			Assert.Contains("PackItem0/Label_num: x5", g.Do("show"));
			// setSellAdd takes the amount to two, priced 20 in all. Selling them takes money from
			// 10000 to 10020 and item 1001 from 5 to 3.
			g.Do("click OnClick PackItem0", "click OpenSell Panel_NewPack", "click setSellAdd Panel_NewPack");
			Assert.Contains("sellPriceLab: 20", g.Do("show"));
			g.Do("click SellObj Panel_NewPack");
			Assert.Equal(10020, me.Money);
			Assert.Equal(3, me.Bag.Single(x => x.ItemId == 1001).Num);
			Assert.Contains("PackItem0/Label_num: x3", g.Do("show"));

			g.Do("click OnPress Panel_NewPack/menuUcg/shipin", "click OnPress Panel_NewPack/ClothUcg/yifu", "click OnClick PackItem0", "click UseItem Panel_NewPack");
			// The repair costs 600 silver: 10020 - 600 = 9420, on the server and the client alike.
			// The expiry then lies in the future.
			Assert.Contains("dialogYesNo/DlgLable: 这件衣服已经过期,是否花费600个银币修理?", g.Do("show"));
			g.Do("click OnBtnOKYes dialogYesNo");
			Assert.True(Cloth(g).Expiry > g.Server.Now());
			Assert.Equal(9420, me.Money);
			Assert.Equal(9420, g.Db.mainUser.money);
			g.Do("click OnClick PackItem0", "click UseItem Panel_NewPack");
			// The second use wears the repaired cloth. The server records the first pet as wearer,
			// and the dog model gets a cloth_9001 child.
			Assert.Equal(me.Pets[0].Id, Cloth(g).WornBy);
			Assert.Contains(DogMgr.Instance().Dog[0].GetComponentsInChildren<UnityEngine.Transform>(), t => t.name == "cloth_9001(Clone)");

			g.Do("click OnPress Panel_NewPack/menuUcg/jiaju", "click OnPress Panel_NewPack/FurUcg/bizhi", "click OnClick PackItem0", "click UseItem Panel_NewPack");
			// The first use of the wallpaper only picks it. The second places it as furniture Pid
			// 20 holding item 17001.
			Assert.DoesNotContain(me.Furns, f => f.Pid == 20);
			g.Do("click UseItem Panel_NewPack");
			Assert.Equal(17001, me.Furns.Single(f => f.Pid == 20).Item.ItemId);
			Assert.Empty(MyErrors());
		}
	}

	[Fact]
	public void DebrisIsListedAsDebrisAndCuresNoDog()
	{
		using (Game g = new Game())
		{
			// The debris is given and the pet made sick before logon, so the client loads both.
			DogServer.Item piece = g.Server.Give(Me(g), 82001, 2);
			Me(g).Pets[0].Health = -1;
			g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnPress Panel_NewPack/ItemUcg/debris", "click OnClick PackItem0");
			Assert.Contains("ItemNameLab: 服装碎片", g.Do("show"));
			// Debris 82001 must not appear among the client's drugs.
			Assert.DoesNotContain(g.Db.drugsList.Cast<ItemBaseInfo>(), i => i.id == 82001);
			// A takePill request sent straight to the server with the debris must get status 1 and
			// leave Health at -1, without any client check involved.
			DogServer.Req r = new DogServer.Req { Path = "/Pet/takePill" };
			r.Form["session_id"] = Me(g).Session;
			r.Form["petId"] = Me(g).Pets[0].Id.ToString();
			r.Form["itemSid"] = piece.Sid.ToString();
			Assert.Equal(1, (int)g.Server.Answer(r)["status"]);
			Assert.Equal(-1, Me(g).Pets[0].Health);
		}
	}

	[Fact]
	public void SellingMoreThanHeldIsRefused()
	{
		using (Game g = Room())
		{
			// The maximum is picked while the bag holds 5. The server count is then cut to 2, so
			// the sale of 5 is refused with 物品数量不足.
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnClick PackItem0", "click OpenSell Panel_NewPack", "click setSellMax Panel_NewPack");
			Me(g).Bag.Single(x => x.ItemId == 1001).Num = 2;
			g.Do("click SellObj Panel_NewPack");
			Assert.Contains("dialogOK/DlgLable: 物品数量不足", g.Do("show"));
			Assert.Equal(10000, Me(g).Money);
			// Nothing changes: money stays 10000 and the bag keeps 2.
			Assert.Equal(2, Me(g).Bag.Single(x => x.ItemId == 1001).Num);
		}
	}

	[Fact]
	public void StrengthenRaisesOrKeepsTheLevelAsTheServerRolls()
	{
		using (Game g = Room())
		{
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnPress Panel_NewPack/menuUcg/shipin", "click OnPress Panel_NewPack/ClothUcg/yifu",
				"click OnClick PackItem0", "click useEdit Panel_NewPack");
			string show = g.Do("show");
			Assert.Contains("panel: Panel_make", show);
			// Strengthening costs 200 of the 10000 money, and GemsGold adds 10 gold: money 9800,
			// gold 90.
			Assert.Contains("MakeMoneyLab: 200/10000", show);
			g.Do("click OnPress GemsGold", "click sendMake Panel_make");
			Assert.Equal(9800, Me(g).Money);
			Assert.Equal(90, Me(g).Gold);
			// The level may rise or stay, so it is read back from the server. The client item and
			// the +lv name suffix must match it.
			int lv = Cloth(g).Lv;
			Assert.Equal(lv, g.Db.getItem(Cloth(g).Sid).lv);
			Assert.Contains("ItemNameLab: 小背心+" + lv, g.Do("show"));
			Assert.Empty(MyErrors());
		}
	}

	[Fact]
	public void ShopBuysGoodsVipAndClothes()
	{
		using (Game g = Room())
		{
			DogServer.User me = Me(g);
			g.Do("click OpenShop RoomUIHdl", "wait 1", "click OnPress Panel_Shop/menuUcg/shipin", "click OnPress Panel_Shop/ClothUcg/toushi",
				"click OnClick ShopItem0", "click OpenBuy Panel_Shop", "click buyItem Panel_Shop");
			// The headwear costs 500 (10000 to 9500) and is worn by the first pet as soon as it is
			// bought.
			Assert.Equal(9500, me.Money);
			Assert.Equal(me.Pets[0].Id, me.Bag.Single(x => x.ItemId == 6001).WornBy);

			g.Do("click OnPress Panel_Shop/menuUcg/riyong", "click OnClick ShopItem0", "click OpenBuy Panel_Shop", "click setBuyMax Panel_Shop");
			// At 100 each, 9500 money buys 95. The bag goes from 5 to 100 and money to 0.
			Assert.Contains("buyNumLab: 95", g.Do("show"));
			g.Do("click buyItem Panel_Shop");
			Assert.Equal(0, me.Money);
			Assert.Equal(100, me.Bag.Single(x => x.ItemId == 1001).Num);

			// VIP is bought with 5 gold: 100 to 95, and the label shows VIP1.
			g.Do("click OnPress Panel_Shop/ItemUcg/vip", "click OnClick ShopItem0", "click OpenBuy Panel_Shop", "click buyItem Panel_Shop");
			Assert.Equal(1, me.Vip);
			Assert.Equal(95, me.Gold);
			Assert.Contains("VipLab: VIP1", g.Do("show"));
			Assert.Empty(MyErrors());
		}
	}

	[Fact]
	public void ThreePiecesThatDoNotStackCostThreeTimesAndAreThreeInTheBag()
	{
		using (Game g = Room())
		{
			g.Do("click OpenShop RoomUIHdl", "wait 1", "click OnPress Panel_Shop/menuUcg/jiaju", "click OnClick ShopItem0", "click OpenBuy Panel_Shop",
				"click setBuyAdd Panel_Shop", "click setBuyAdd Panel_Shop", "click buyItem Panel_Shop");
			// Furniture 18001 does not stack. Three bought make three bag entries of 1 each and
			// cost 3 × 500 = 1500.
			Assert.Equal(3, Me(g).Bag.Count(x => x.ItemId == 18001 && x.Num == 1));
			Assert.Equal(10000 - 3 * 500, Me(g).Money);
			Assert.Equal(Me(g).Money, g.Db.mainUser.money);
		}
	}

	[Fact]
	public void BuyingWithTooLittleMoneyIsRefusedAndShown()
	{
		using (Game g = Room())
		{
			// 50 money is below the first item's price, so the purchase is refused with 银币不足 and
			// nothing changes.
			Me(g).Money = 50;
			g.Do("click OpenShop RoomUIHdl", "wait 1", "click OnClick ShopItem0", "click OpenBuy Panel_Shop", "click buyItem Panel_Shop");
			Assert.Contains("dialogOK/DlgLable: 银币不足", g.Do("show"));
			Assert.Equal(50, Me(g).Money);
			Assert.Equal(5, Me(g).Bag.Single(x => x.ItemId == 1001).Num);
		}
	}

	[Fact]
	public void TopUpAnsweredUnpaidLeavesGoldAndLiftsTheWaitMask()
	{
		using (Game g = Room())
		{
			g.Do("click OpenMoneyShop RoomUIHdl", "wait 1");
			Assert.Contains("100002/Lab_pay: 5元", g.Do("show"));
			g.Do("click Buy 100002", "wait 1");
			// Buying 100002 makes exactly one server order. It stays uncredited, gold stays 100,
			// and the wait mask is lifted again.
			DogServer.Order order = g.Server.Orders.Values.Single();
			Assert.Equal(100002, order.ItemId);
			Assert.False(order.Credited);
			Assert.Equal(100, Me(g).Gold);
			Assert.Equal(100, g.Db.mainUser.gold);
			Assert.False(UIManager.Instance().sendWaitCollider.activeSelf);
			Assert.Empty(MyErrors());
		}
	}

	[Fact]
	public void TopUpPaidInATestAddsTheServersGold()
	{
		using (Game g = Room())
		{
			// The billing singleton is shared across tests, so finally always resets it to answer
			// unpaid.
			CmBillingAndroid.Instance.AnswerPaidForTest(true);
			try
			{
				// The hook marks each new order paid on creation. Item 100002 then adds 55 gold:
				// 100 to 155.
				g.Server.OrderCreatedForTest = id => g.Server.MarkPaid(id);
				g.Do("click OpenMoneyShop RoomUIHdl", "wait 1", "click Buy 100002", "wait 1");
				Assert.Equal(155, Me(g).Gold);
				Assert.Equal(155, g.Db.mainUser.gold);
				Assert.Contains("dialogOK/DlgLable: 充值成功", g.Do("show"));
			}
			finally
			{
				CmBillingAndroid.Instance.AnswerPaidForTest(false);
			}
		}
	}

	[Fact]
	public void TopUpAnsweredPaidButNotMarkedPaidOnTheServerAddsNothing()
	{
		using (Game g = Room())
		{
			CmBillingAndroid.Instance.AnswerPaidForTest(true);
			try
			{
				// Without MarkPaid, a paid answer from billing alone credits nothing. Gold stays
				// 100 and the client shows 订单未支付.
				g.Do("click OpenMoneyShop RoomUIHdl", "wait 1", "click Buy 100002", "wait 1");
				Assert.Equal(100, Me(g).Gold);
				Assert.Equal(100, g.Db.mainUser.gold);
				Assert.Contains("订单未支付", g.Do("show"));
			}
			finally
			{
				CmBillingAndroid.Instance.AnswerPaidForTest(false);
			}
		}
	}

	[Fact]
	public void ShopInAVisitGivesAGift()
	{
		using (Game g = Room())
		{
			DogServer.User tom = g.Server.Users.Values.Single(u => u.Nickname == "Tom");
			int held = tom.Bag.Single(x => x.ItemId == 1001).Num;
			g.Do("click OpenFriend", "click OnCheckModeMenu SearchButton", "type InputSearch Tom", "click SearchUser", "click OnClick search", "click ReqVisit NewFriendInfo", "wait 4");
			Assert.Equal("Visit", g.Scene);
			// setBuyAdd makes two gifts priced 2. setBuyReduce brings it back to one, so gold goes
			// from 100 to 99.
			g.Do("click OpenShop VisitRoom", "wait 1", "click OnClick Panel_Shop/SelPage/Scroll/Table/ShopItem0", "click OpenBuy Panel_Shop", "click setBuyAdd Panel_Shop");
			Assert.Contains("buyPriceLab: 2\n", g.Do("show"));
			g.Do("click setBuyReduce Panel_Shop", "click buyItem Panel_Shop");
			Assert.Equal(99, Me(g).Gold);
			Assert.Empty(MyErrors());
			Assert.Equal(99, g.Db.mainUser.gold);
			// Tom takes it from his inbox into his bag
			g.Start();
			g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed2", "type InputPwd seed2", "click OnBtnSendLogon", "wait 3", "click OpenSysInfo");
			Assert.Contains("Lily 送给你", g.Do("show"));
			// The gift waits in Tom's inbox, so his count of item 1001 is unchanged until he
			// accepts it, and then rises by one.
			Assert.Equal(held, tom.Bag.Single(x => x.ItemId == 1001).Num);
			g.Do("click OnClick 0/YesButton");
			Assert.Equal(held + 1, tom.Bag.Single(x => x.ItemId == 1001).Num);
			Assert.Contains("(已接收)", g.Do("show"));
		}
	}
}
