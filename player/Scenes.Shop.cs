// The start: the Room's bag, shop, strengthening and top-up screens (NewPackScript, NewShopScript, MakeScript, Pay): their lists, tabs and named widgets.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Runs after the Room builder, which put each screen's script on its panel.
	/// </summary>
	static void Room_Shop()
	{
		// First throws when a script is absent; Scene catches it and records it in Host.Errors,
		// and the screens after it are then not built.
		PackScreen(ShopPanel<NewPackScript>("Panel_NewPack"));
		ShopScreen(ShopPanel<NewShopScript>("Panel_Shop"));
		MakeScreen(ShopPanel<MakeScript>("Panel_make"));
		PayScreen(ShopPanel<Pay>("Panel_Pay"));
	}

	static void Visit_Shop()
	{
		// In Visit the shop may be absent; FirstOrDefault then gives null and the screen is
		// skipped without an error.
		NewShopScript shop = Host.Objects.Select(o => o.GetComponent<NewShopScript>()).FirstOrDefault(x => x != null);
		if (shop != null)
			ShopScreen(shop);
	}

	// The screen's script on its panel of the scene.
	static T ShopPanel<T>(string panel) where T : Component
	{
		// The name picks the panel and the type its script; a panel of that name without T is
		// passed over.
		return Host.Objects.Where(o => o.name == panel).Select(o => o.GetComponent<T>()).First(x => x != null);
	}

	// The MakeSuc/MakeFail sprite animations MakeScript shows after /Dress/strengthen.
	public static void Prefabs_Shop()
	{
		Host.RegisterPrefab("Prefabs/UIPre/MakeSuc", root => root.AddComponent<UISpriteAnimation>());
		Host.RegisterPrefab("Prefabs/UIPre/MakeFail", root => root.AddComponent<UISpriteAnimation>());
	}

	// A widget of type T on a new child of parent.
	static T ShopW<T>(GameObject parent, string name) where T : Component
	{
		// Each call makes a new child, so two calls with one name give two objects.
		return Child(parent, name, typeof(T)).GetComponent<T>();
	}

	// The three pet heads of the bag and the shop (a check button with the head texture and sprite each).
	static GameObject[] ShopHeads(UICheckGroup head)
	{
		// Group already gave each button its "Sprite"; this adds the head texture and back.
		foreach (UICheckButton b in head.buttonList)
		{
			Child(b.gameObject, "Tex", typeof(UITexture));
			Child(b.gameObject, "Back", typeof(UISlicedSprite));
		}
		// Same order as the group's buttons, so DogHead[i] and headUcg.buttonList[i] are one dog.
		return head.buttonList.Select(b => b.gameObject).ToArray();
	}

	// A scrolled list (UIDraggablePanel with a UITableEx) under page, its item template with the named parts.
	static GameObject ShopListPage(GameObject page, params string[] parts)
	{
		// Only a UIDraggablePanel here; MatchList also adds a UIPanel.
		GameObject drag = Child(page, "Scroll", typeof(UIDraggablePanel));
		GameObject item = List(drag).instItem;
		Item(item, parts);
		return item;
	}

	static void PackScreen(NewPackScript p)
	{
		GameObject panel = p.gameObject;
		p.SelPage = Child(panel, "SelPage");
		GameObject item = ShopListPage(p.SelPage, "TexItemPic:UISlicedSprite", "TexItemBack:UISlicedSprite", "Label_num", "Label_lv", "ItemSel:UISprite", "ItemUse:UISprite");
		// A tap on a bag item sends "selPackItem".
		item.AddComponent<SelectPackScript>().function = "selPackItem";
		p.SellPage = Child(panel, "SellPage");
		p.sellNumLab = ShopW<UILabel>(p.SellPage, "sellNumLab");
		p.sellPriceLab = ShopW<UILabel>(p.SellPage, "sellPriceLab");
		p.sellNameLab = ShopW<UILabel>(p.SellPage, "sellNameLab");
		// Hidden only after its labels exist, so the script finds them filled when it shows the
		// page.
		p.SellPage.SetActive(false);
		p.showDay = Child(panel, "showDay");
		p.ItemDay = ShopW<UILabel>(p.showDay, "ItemDay");
		p.DaySpr = ShopW<UISlicedSprite>(p.showDay, "DaySpr");
		p.ItemNameLab = ShopW<UILabel>(panel, "ItemNameLab");
		p.ItemLvLab = ShopW<UILabel>(panel, "ItemLvLab");
		p.ItemInfoLab = ShopW<UILabel>(panel, "ItemInfoLab");
		p.ItemNumLab = ShopW<UILabel>(panel, "ItemNumLab");
		p.UseLable = ShopW<UILabel>(panel, "UseLable");
		p.EditLable = ShopW<UISprite>(panel, "EditLable");
		p.mainUI = Child(panel, "mainUI");
		// The groups' target is the panel itself, where NewPackScript lives, so their messages
		// reach only this screen.
		p.headUcg = Group(panel, "headUcg", panel, "OnCheckHead", "Dog1", "Dog2", "Dog3");
		p.DogHead = ShopHeads(p.headUcg);
		p.menuUcg = Group(panel, "menuUcg", panel, "OnCheckMainMenu", "jiaju", "shipin", "riyong");
		p.ItemUcg = Group(panel, "ItemUcg", panel, "OnCheckMenu", "huli", "treasures", "debris", "durgs");
		// Fixed indexes: 0 is "huli" and 3 is "durgs"; reordering the names above changes which
		// buttons these are.
		p.HuLiBtn = p.ItemUcg.buttonList[0];
		p.drugBtn = p.ItemUcg.buttonList[3];
		p.ClothUcg = Group(panel, "ClothUcg", panel, "OnCheckMenu", "toushi", "yanjing", "xiangquan", "yifu", "xie");
		p.FurUcg = Group(panel, "FurUcg", panel, "OnCheckMenu", "shafa", "bizhi", "diban");
	}

	static void ShopScreen(NewShopScript s)
	{
		GameObject panel = s.gameObject;
		s.SelPage = Child(panel, "SelPage");
		GameObject item = ShopListPage(s.SelPage, "TexItemPic:UISlicedSprite", "TexItemBack:UISlicedSprite", "TexItemDays:UISlicedSprite", "Label_price",
			"Sprite_money:UISprite", "ItemSel:UISprite", "ItemTest:UISprite");
		item.AddComponent<SelectBuyScript>().function = "selShopItem";
		s.BuyPage = Child(panel, "BuyPage");
		s.buyNumLab = ShopW<UILabel>(s.BuyPage, "buyNumLab");
		s.buyPriceLab = ShopW<UILabel>(s.BuyPage, "buyPriceLab");
		s.buyNameLab = ShopW<UILabel>(s.BuyPage, "buyNameLab");
		s.buyType = ShopW<UISprite>(s.BuyPage, "buyType");
		// Both buy pages start hidden.
		s.BuyPage.SetActive(false);
		s.BuyVipPage = Child(panel, "BuyVipPage");
		s.vipInfoLab = ShopW<UILabel>(s.BuyVipPage, "vipInfoLab");
		s.BuyVipPage.SetActive(false);
		s.ItemNameLab = ShopW<UILabel>(panel, "ItemNameLab");
		s.ItemLvLab = ShopW<UILabel>(panel, "ItemLvLab");
		s.ItemInfoLab = ShopW<UILabel>(panel, "ItemInfoLab");
		s.TZObj = Child(panel, "TZObj");
		Child(s.TZObj, "TaozhuangName", typeof(UILabel));
		s.headUcg = Group(panel, "headUcg", panel, "OnCheckHead", "Dog1", "Dog2", "Dog3");
		s.DogHead = ShopHeads(s.headUcg);
		s.menuUcg = Group(panel, "menuUcg", panel, "OnCheckMainMenu", "jiaju", "shipin", "riyong");
		// Index 1 of menuUcg is "shipin".
		s.shipin = s.menuUcg.buttonList[1];
		// Unlike the bag, the shop's item tabs have "shouce" and "vip" instead of "debris".
		s.ItemUcg = Group(panel, "ItemUcg", panel, "OnCheckMenu", "huli", "treasures", "shouce", "vip", "durgs");
		s.ClothUcg = Group(panel, "ClothUcg", panel, "OnCheckMenu", "toushi", "yanjing", "xiangquan", "yifu", "xie");
		s.FurUcg = Group(panel, "FurUcg", panel, "OnCheckMenu", "shafa", "bizhi", "diban");
	}

	static void MakeScreen(MakeScript m)
	{
		GameObject panel = m.gameObject;
		m.BackObj = Child(panel, "BackObj");
		m.MakeTab = Child(panel, "MakeTab");
		m.ItemTex = ShopW<UISlicedSprite>(panel, "ItemTex");
		m.SprGems = ShopW<UISprite>(panel, "SprGems");
		// Each name is both the child's name and a public field of MakeScript; GetField returns
		// null for a name with no such field, and SetValue on it throws.
		foreach (string n in new[] { "ItemNameLab", "ItemSpeedLab", "ItemStrengthLab", "ItemSpellLab", "ItemNextNameLab", "ItemNextSpeedLab", "ItemNextStrengthLab",
			"ItemNextSpellLab", "MakeGemsLab", "MakeMoneyLab", "MakeGoldLab", "MakeResult", "GemsGoldLab", "MoneyGoldLab" })
			typeof(MakeScript).GetField(n).SetValue(m, ShopW<UILabel>(panel, n));
		// the three toggles (no group): a tap flips them
		foreach (string n in new[] { "ProtectButton", "GemsGold", "MoneyGold" })
		{
			// Each toggle's target is a sprite on its own object; it gets no checkGroup.
			UICheckButton b = ShopW<UICheckButton>(panel, n);
			b.target = b.gameObject.AddComponent<UISprite>();
			typeof(MakeScript).GetField(n).SetValue(m, b);
		}
	}

	static void PayScreen(Pay p)
	{
		GameObject panel = p.gameObject;
		p.payObj = Child(panel, "payObj");
		p.InfoList = Child(p.payObj, "InfoList");
		// A top-up item: two labels and a sprite, driven by PaySelInfo.
		GameObject item = ShopListPage(p.InfoList, "Labnum", "Lab_pay", "Item1:UISprite");
		item.AddComponent<PaySelInfo>();
		p.vipObj = Child(panel, "vipObj");
		p.VIPTextList = ShopW<UITextList>(p.vipObj, "VIPTextList");
		p.lbHead = ShopW<UILabel>(p.vipObj, "lbHead");
		p.toLeft = Child(p.vipObj, "toLeft");
		p.toRight = Child(p.vipObj, "toRight");
		// These widgets sit on the panel, outside payObj and vipObj.
		p.expBar = ShopW<UISlicedSprite>(panel, "expBar");
		p.levelLabel = ShopW<UILabel>(panel, "levelLabel");
		p.checklb = ShopW<UILabel>(panel, "checklb");
		p.lvLb = ShopW<UILabel>(panel, "lvLb");
		p.lvUpLb = ShopW<UILabel>(panel, "lvUpLb");
	}
}
