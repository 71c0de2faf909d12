// Stand-in for the game's web server: the bag, the shop, selling, repairs, strengthening, gifts and the paid top-up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	// One record of Text/database/itemlv: strengthening an item type to a level.
	public class ItemLvRow
	{
		public int Type, Level, Prob, AddStrength, AddSpeed, Money, GemId, GemNum, ProtectGold;
	}

	// A top-up order; only a test's MarkPaid confirms the payment.
	public class Order
	{
		public string Id;
		public int UserId, ItemId, Num, Price;
		public bool Paid, Credited;
	}

	public partial class User
	{
		public int PayCount; // yuan paid, for the VIP progress
	}

	public partial class Server
	{
		static Dictionary<int, ItemLvRow> itemLv;
		static string itemLvDir;
		public Dictionary<string, Order> Orders = new Dictionary<string, Order>();
		// Tests only: called with each new order's id, where a test may mark it paid (no request can set it).
		public Action<string> OrderCreatedForTest;

		// The paid gold packages: id, price in yuan, gold, bonus gold.
		static readonly int[][] GoldPacks = { new[] { 100001, 2, 20, 0 }, new[] { 100002, 5, 50, 5 }, new[] { 100003, 10, 100, 15 }, new[] { 100004, 20, 200, 40 }, new[] { 100005, 30, 300, 70 } };

		// itemlv records end with ';', fields split by '-': [1] type, [2] target level, [3] prob, [4] +strength, [5] +speed, [6] money, [7] gem, [8] gems, [9] protect gold.
		public static ItemLvRow ItemLv(int type, int level)
		{
			if (itemLv == null || itemLvDir != Tables.Dir)
			{
				itemLvDir = Tables.Dir;
				itemLv = new Dictionary<int, ItemLvRow>();
				string file = Tables.Dir == null ? null : Path.Combine(Tables.Dir, "itemlv.txt");
				if (file != null && File.Exists(file))
				{
					string[] recs = File.ReadAllText(file).Split(';');
					for (int i = 0; i < recs.Length - 1; i++)
					{
						int[] f = recs[i].Trim().Split('-').Skip(1).Select(int.Parse).ToArray();
						itemLv[f[0] * 100 + f[1]] = new ItemLvRow { Type = f[0], Level = f[1], Prob = f[2], AddStrength = f[3], AddSpeed = f[4], Money = f[5], GemId = f[6], GemNum = f[7], ProtectGold = f[8] };
					}
				}
			}
			ItemLvRow row;
			return itemLv.TryGetValue(type * 100 + level, out row) ? row : null;
		}

		// The strength and speed a piece of clothing gives at its level.
		public static int ClothStrength(Item it) { ItemLvRow l = it.Lv > 0 ? ItemLv(it.Row.Type, it.Lv) : null; return it.Row.P1 + (l != null ? l.AddStrength : 0); }
		public static int ClothSpeed(Item it) { ItemLvRow l = it.Lv > 0 ? ItemLv(it.Row.Type, it.Lv) : null; return it.Row.P2 + (l != null ? l.AddSpeed : 0); }

		[Path("/User/package")]
		JObject Package(Req r)
		{
			User u = Me(r);
			JObject data = new JObject();
			foreach (string cat in new[] { "arts", "toys", "gems", "durgs", "debris", "furns", "clothes" })
				data[cat] = new JArray(u.Bag.Where(it => Category(it.Row) == cat).Select(ItemJson));
			return Reply(u, data);
		}

		[Path("/Shop/sell")]
		JObject Sell(Req r)
		{
			User u = Me(r);
			Item it = ItemOf(u, r.I("itemSid"));
			int num = r.I("num");
			if (num < 1)
				throw new Fail("bad num");
			Furn placed = u.Furns.FirstOrDefault(f => f.Item == it);
			if (placed != null && it.Expiry < Now())
				Unplace(u, placed); // an expired piece is sold from where it stands (SetFurRepair.SellObj)
			if (it.WornBy != 0 || it.PlacedAt >= 0)
				throw new Fail("正在使用的物品不能出售");
			Take(u, it, num);
			int got = SellPrice(it.Row) * num;
			u.Money += got;
			return Reply(u, new JObject { ["totalMoney"] = u.Money, ["currentNum"] = it.Num, ["getMoney"] = got });
		}

		// A tenth of the silver price, as the bag's sell page shows it (NewPackScript.OpenSell).
		static int SellPrice(ItemRow row)
		{
			return row.Price / 10;
		}

		[Path("/User/repairItem")]
		JObject RepairItem(Req r)
		{
			User u = Me(r);
			Item it = ItemOf(u, r.I("itemSid"));
			string cat = Category(it.Row);
			if ((cat != "clothes" && cat != "furns") || it.Row.Validity == 0)
				throw new Fail("这个物品不需要修理");
			if (it.Expiry >= Now())
				throw new Fail("这个物品还没有过期");
			Pay(u, it.Row.Gold > 0 ? 0 : it.Row.Price, it.Row.Gold);
			it.Expiry = ExpiryFrom(it.Row, Now());
			return Reply(u, new JObject { ["itemSid"] = it.Sid, ["validity"] = it.Expiry, ["money"] = u.Money, ["gold"] = u.Gold });
		}

		// Gold asked for a gem when goldConvGem is set (as MakeScript shows it).
		static int GemGold(int gemId)
		{
			return gemId == 16003 ? 50 : gemId == 16002 ? 25 : 10;
		}

		[Path("/Dress/strengthen")]
		JObject Strengthen(Req r)
		{
			User u = Me(r);
			Item it = ItemOf(u, r.I("itemSid"));
			if (it.Lv != r.I("itemLv"))
				throw new Fail("物品等级不符");
			ItemLvRow next = ItemLv(it.Row.Type, it.Lv + 1);
			if (next == null)
				throw new Fail("这件饰品不能强化");
			bool protect = r.I("protect") == 1, gemGold = r.I("goldConvGem") == 1, moneyGold = r.I("goldConvMoney") == 1;
			Item gem = u.Bag.FirstOrDefault(x => x.ItemId == next.GemId);
			int gold = (protect ? next.ProtectGold : 0) + (gemGold ? GemGold(next.GemId) * next.GemNum : 0) + (moneyGold ? (next.Money + 99) / 100 : 0);
			if (!gemGold && (gem == null || gem.Num < next.GemNum))
				throw new Fail("宝石不足");
			Pay(u, moneyGold ? 0 : next.Money, gold);
			if (!gemGold)
				Take(u, gem, next.GemNum);
			bool ok = rand.Next(100) < next.Prob;
			if (ok)
				it.Lv++;
			else if (!protect && it.Lv > 0)
				it.Lv--;
			Pet p = u.Pets.FirstOrDefault(x => x.Id == it.WornBy);
			JObject pet = p == null ? new JObject() : new JObject { ["petId"] = p.Id, ["strength"] = p.Strength, ["speed"] = p.Speed, ["charm"] = p.Charm };
			return Reply(u, new JObject { ["result"] = ok ? 1 : 0, ["itemLv"] = it.Lv, ["money"] = u.Money, ["gold"] = u.Gold,
				["gemSid"] = gem != null ? gem.Sid : 0, ["gemNum"] = gem != null ? gem.Num : 0, ["pet"] = pet });
		}

		// The shop's list each item is shown in ("" for items the shop does not sell).
		static string ShopList(ItemRow row)
		{
			if (row.Price == 0 && row.Gold == 0)
				return "";
			if (row.Id >= 81001 && row.Id <= 81015)
				return "vip";
			switch (row.Type)
			{
				case 1: case 2: case 3: case 4: case 14: return "articles";
				case 5: return "toys";
				case 11: return "handbooks";
				case 15: case 16: return "treasures";
				case 17: return "wallpaper";
				case 12: case 13: case 20: return "furniture";
				case 18: case 19: return "floorboard";
				case 6: return "head";
				case 7: return "eye";
				case 8: return "neck";
				case 9: return "clothing";
				case 10: return "shoes";
			}
			return Category(row) == "durgs" ? "durgs" : row.Id == HornId || row.Id == 80002 ? "articles" : "";
		}

		static int GiftPrice(ItemRow row)
		{
			return row.Gold > 0 ? row.Gold : Math.Max(1, row.Price / 100);
		}

		[Path("/Shop/listAllGoods")]
		JObject ListAllGoods(Req r)
		{
			User u = Me(r);
			JObject data = new JObject();
			foreach (string cat in new[] { "articles", "toys", "handbooks", "treasures", "vip", "wallpaper", "furniture", "floorboard", "durgs", "head", "eye", "neck", "clothing", "shoes" })
				data[cat] = new JArray(Tables.Items.Values.Where(x => ShopList(x) == cat).OrderBy(x => x.Id)
					.Select(x => new JObject { ["id"] = x.Id, ["p"] = x.Price, ["d"] = 0, ["g"] = x.Gold, ["gp"] = GiftPrice(x) }));
			return Reply(u, data);
		}

		[Path("/Shop/buy")]
		JObject Buy(Req r)
		{
			User u = Me(r);
			ItemRow row = Tables.Item(r.I("itemId"));
			int num = r.I("number");
			if (ShopList(row) == "" || num < 1 || num > 99)
				throw new Fail("不能购买");
			bool vip = ShopList(row) == "vip";
			if (vip && num > 1)
				throw new Fail("VIP卡每次只能购买一张"); // the shop's VIP page buys one (NewShopScript.OpenVipBuy)
			if (!vip && u.Bag.Count + (row.Hold > 1 ? 1 : num) > u.PackageMax && !u.Bag.Any(x => x.ItemId == row.Id && row.Hold > 1))
				throw new Fail("背包已满");
			Pay(u, row.Gold > 0 ? 0 : row.Price * num, row.Gold * num);
			int sid = 0;
			if (vip)
				AddVip(u, row.Id, num);
			else
				sid = Give(u, row.Id, num).Sid;
			AddExp(u, 1);
			r.Info = vip ? "您已成为VIP" + u.Vip + "会员，剩余" + u.VipRem + "天" : "购买成功";
			return Reply(u, new JObject { ["currentMoney"] = u.Money, ["currentGold"] = u.Gold, ["itemSid"] = sid, ["vipLevel"] = u.Vip, ["vipDays"] = u.VipRem });
		}

		// A VIP card (81001-81015, three to a level: a week, a month, a season): its days added to the same level's, or its level in place of another.
		public void AddVip(User u, int cardId, int num)
		{
			int level = (cardId - 81001) / 3 + 1, days = new[] { 90, 7, 30 }[cardId % 3] * num;
			u.VipRem = level == u.Vip ? u.VipRem + days : days;
			u.Vip = level;
		}

		[Path("/Gift/give")]
		JObject GiveGift(Req r)
		{
			User u = Me(r);
			User f = UserById(r.I("fid"));
			ItemRow row = Tables.Item(r.I("gid"));
			int num = r.I("num");
			if (f == u || ShopList(row) == "" || ShopList(row) == "vip" || num < 1 || num > 99)
				throw new Fail("不能赠送");
			Pay(u, 0, GiftPrice(row) * num);
			AddSysMsg(f, 2, u.Nickname + " 送给你 " + row.Name + " x" + num, u, row.Id, num); // taken into the bag by /Gift/receive
			AddExp(u, 1);
			r.Info = "礼物已送给" + f.Nickname + "，等待对方领取";
			return Reply(u, new JObject { ["currentGold"] = u.Gold });
		}

		[Path("/Mall/listGoods")]
		JObject MallGoods(Req r)
		{
			User u = Me(r);
			return Reply(u, new JObject { ["gold"] = new JArray(GoldPacks.Select(g => new JObject { ["id"] = g[0], ["p"] = g[1].ToString(), ["gold"] = g[2], ["gift"] = g[3] })) });
		}

		[Path("/User/payInfo")]
		JObject PayInfo(Req r)
		{
			User u = Me(r);
			return Reply(u, new JObject { ["payCount"] = u.PayCount });
		}

		[Path("/Order/getOrderId")]
		JObject GetOrderId(Req r)
		{
			User u = Me(r);
			int[] pack = GoldPacks.FirstOrDefault(g => g[0] == r.I("itemId"));
			int num = r.I("num");
			if (pack == null || num < 1 || num > 99)
				throw new Fail("没有这个商品");
			Order o = new Order { Id = "D" + NewId() + Token().Substring(0, 8), UserId = u.Id, ItemId = pack[0], Num = num, Price = pack[1] * num };
			Orders[o.Id] = o;
			if (OrderCreatedForTest != null)
				OrderCreatedForTest(o.Id);
			return new JObject { ["orderId"] = o.Id, ["itemId"] = o.ItemId, ["price"] = o.Price, ["oprice"] = o.Price, ["num"] = o.Num };
		}

		// Marks an order paid, as the payment provider would; called by tests only, never by a request.
		public void MarkPaid(string orderId)
		{
			lock (gate)
			{
				Order o;
				if (Orders.TryGetValue(orderId, out o))
					o.Paid = true;
			}
		}

		[Path("/Order/CmccPaySuccess")]
		JObject PaySuccess(Req r)
		{
			User u = Me(r);
			Order o;
			if (!Orders.TryGetValue(r.S("orderId"), out o) || o.UserId != u.Id)
				throw new Fail("订单不存在");
			if (!o.Paid)
				throw new Fail("订单未支付");
			if (o.Credited)
				throw new Fail("订单已处理");
			o.Credited = true;
			int[] pack = GoldPacks.First(g => g[0] == o.ItemId);
			u.Gold += (pack[2] + pack[3]) * o.Num;
			u.PayCount += o.Price;
			return new JObject { ["curtGold"] = u.Gold };
		}
	}
}
