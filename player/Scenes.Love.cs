// The scene table's parts for the beauty contest and breeding: what BeautyContest, LoveqinScript, ShowAlertMsg, the adoption centre
// of OpenHotelScript, XuanMei, XMRankScript, SelectRankVisit, SelDate and BabyRoom look up or index.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// The prefabs of these jobs: the contest's stage (StageInfo).
	public static void Prefabs_Love()
	{
		Host.RegisterPrefab("Prefabs/xuanmei/wutai", root => root.AddComponent<StageInfo>());
	}

	static void xuanmei_Love()
	{
		// Panel_rank is looked up by name, so a scene without it makes the next line throw on a
		// null reference before any field is set.
		GameObject rank = GameObject.Find("Panel_rank");
		XMRankScript xm = rank.GetComponent<XMRankScript>();
		xm.rankList = Child(rank, "rankList");
		GameObject item = List(Child(xm.rankList, "Panel", typeof(UIDraggablePanel))).instItem;
		Item(item, "ID", "Name", "VoteNum", "Num");
		// The rank item gets SelectRankVisit next to the four fields Item gave it, with the method
		// name SelRankItem as a plain string and its BtnPanel child as the group it controls.
		SelectRankVisit visit = item.AddComponent<SelectRankVisit>();
		visit.function = "SelRankItem";
		visit.btnGroup = Child(item, "BtnPanel");
	}

	static void Room_Love()
	{
		GameObject panel = GameObject.Find("Panel_BeautyContest");
		BeautyContest bc = panel.GetComponent<BeautyContest>();
		bc.headUcg = Group(panel, "DogHeads", panel, "OnCheckHead", "Dog1", "Dog2", "Dog3");
		// The head array is taken from the check group's own buttons, so DogHead[i] and
		// headUcg.buttonList[i] are the same object, and the Head texture is then added under
		// each.
		bc.DogHead = bc.headUcg.buttonList.Select(b => b.gameObject).ToArray();
		foreach (GameObject head in bc.DogHead)
			Child(head, "Head", typeof(UITexture));
		bc.xuanMeiUcg = Group(panel, "Menu", panel, "OnCheckMenu", "xuanmei", "jiangli");
		// The order of this array matters: the champion panel must stay at index 2, because
		// championList is made under bc.panels[2] a few lines down.
		bc.panels = new[] { Child(panel, "Panel_xuanmei"), Child(panel, "Panel_jiangli"), Child(panel, "Panel_champion", typeof(TweenPosition)) };
		bc.signObj = Child(panel, "signObj");
		bc.signInput = Child(bc.signObj, "signInput", typeof(UIInput)).GetComponent<UIInput>();
		bc.HeadLab = Child(panel, "HeadLab", typeof(UILabel)).GetComponent<UILabel>();
		bc.ButtonLab = Child(panel, "ButtonLab", typeof(UILabel)).GetComponent<UILabel>();
		bc.championList = Child(bc.panels[2], "championList");
		Item(List(Child(bc.championList, "Panel", typeof(UIDraggablePanel))).instItem, "Num", "Name", "petName");

		// the pop-up alert (proposals, mating requests, births): its text, its buttons, the two dogs' heads
		ShowAlertMsg alert = GameObject.Find("Messages").GetComponent<ShowAlertMsg>();
		// The box is filled only while MsgLab is still empty, so a Messages object whose
		// references are already set keeps them untouched.
		if (alert.MsgLab == null)
		{
			GameObject box = alert.gameObject;
			alert.MsgLab = Child(box, "MsgLab", typeof(UILabel)).GetComponent<UILabel>();
			alert.YesBtn = Child(box, "YesBtn");
			alert.NoBtn = Child(box, "NoBtn");
			alert.OKBtn = Child(box, "OKBtn");
			GameObject heads = Child(box, "Heads");
			alert.myDogHead = Child(heads, "myDogHead", typeof(UITexture)).GetComponent<UITexture>();
			alert.frdDogHead = Child(heads, "frdDogHead", typeof(UITexture)).GetComponent<UITexture>();
			alert.rewardGroup = Child(box, "rewardGroup");
			Child(alert.rewardGroup, "CupGroup");
			alert.rewardCoin = Child(alert.rewardGroup, "rewardCoin", typeof(UILabel)).GetComponent<UILabel>();
			alert.rewardSpr = Child(alert.rewardGroup, "rewardSpr", typeof(UISprite)).GetComponent<UISprite>();
		}

		// the adoption centre's inputs in the hotel panel (the adoption number, the new dog's name)
		OpenHotelScript hotel = GameObject.Find("Panel_hotelmenu").GetComponent<OpenHotelScript>();
		// Same guard as the alert: the adoption inputs are added only when adoptInput is still
		// null, and nameInput is made under AdoptObj, not directly under the hotel panel.
		if (hotel.adoptInput == null)
		{
			hotel.adoptInput = Child(hotel.gameObject, "adoptInput", typeof(UIInput)).GetComponent<UIInput>();
			hotel.AdoptObj = Child(hotel.gameObject, "AdoptObj");
			hotel.nameInput = Child(hotel.AdoptObj, "adoptName", typeof(UIInput)).GetComponent<UIInput>();
		}

		LoveqinScript love = GameObject.Find("Friends").GetComponent<LoveqinScript>();
		GameObject lovePanel = GameObject.Find("Panel_Loveqin");
		love.List = Child(lovePanel, "List");
		GameObject item = List(Child(love.List, "Panel", typeof(UIDraggablePanel))).instItem;
		Item(item, "lb_pname", "lb_xuetong", "lb_player", "headTex1:UITexture", "ItemSel:UISprite");
		// The Head child gets SelectHeadScript, and its function is the method name SelectHead,
		// stored as a string.
		Child(item, "Head", typeof(SelectHeadScript)).GetComponent<SelectHeadScript>().function = "SelectHead";
	}

	// SelDate's panel (it slides in "Panel_date"): both sides' dog heads, the relation labels, the request box.
	static void Visit_Love()
	{
		GameObject panel = Root().FindPanel("Panel_date");
		SelDate sd = panel.GetComponent<SelDate>();
		// Both head groups use the same three button names, Dog1 to Dog3, but they sit under
		// different parents and send different messages, so they stay separate.
		sd.myHeadUcg = Group(panel, "MyHeads", panel, "OnCheckMyHead", "Dog1", "Dog2", "Dog3");
		sd.myCheckBack = sd.myHeadUcg.buttonList;
		sd.friendHeadUcg = Group(panel, "FriendHeads", panel, "OnCheckFriendHead", "Dog1", "Dog2", "Dog3");
		sd.friendCheckBack = sd.friendHeadUcg.buttonList;
		// Each array below follows the order of its group's buttonList, so myDogTex[i] and
		// myNameLab[i] belong to the same head; only the friend side gets a Friendly label.
		sd.myDogTex = sd.myCheckBack.Select(b => Child(b.gameObject, "Tex", typeof(UITexture)).GetComponent<UITexture>()).ToArray();
		sd.myNameLab = sd.myCheckBack.Select(b => Child(b.gameObject, "Name", typeof(UILabel)).GetComponent<UILabel>()).ToArray();
		sd.friendDogTex = sd.friendCheckBack.Select(b => Child(b.gameObject, "Tex", typeof(UITexture)).GetComponent<UITexture>()).ToArray();
		sd.friendNameLab = sd.friendCheckBack.Select(b => Child(b.gameObject, "Name", typeof(UILabel)).GetComponent<UILabel>()).ToArray();
		sd.friendlyLab = sd.friendCheckBack.Select(b => Child(b.gameObject, "Friendly", typeof(UILabel)).GetComponent<UILabel>()).ToArray();
		sd.msgObj = Child(panel, "msgObj");
		sd.msgInfoLab = Child(sd.msgObj, "msgInfoLab", typeof(UILabel)).GetComponent<UILabel>();
		sd.DogGroup = Child(sd.msgObj, "DogGroup");
		sd.myBtn = Child(sd.DogGroup, "myBtn", typeof(UICheckButton)).GetComponent<UICheckButton>();
		// myBtn starts checked, so the request box opens with my dog as the one chosen.
		sd.myBtn.isChecked = true;
		GameObject heads = Child(sd.msgObj, "SelHeads");
		sd.selMyDogHead = Child(heads, "selMyDogHead", typeof(UITexture)).GetComponent<UITexture>();
		sd.selFrdDogHead = Child(heads, "selFrdDogHead", typeof(UITexture)).GetComponent<UITexture>();
	}

	// The baby room: the three babies' heads (a check group), the adoption box with its name input.
	static void BabyRoom_Love()
	{
		GameObject obj = GameObject.Find("BabyRoom");
		BabyRoom room = obj.GetComponent<BabyRoom>();
		GameObject root = Root().gameObject;
		// Unlike the other groups here, this one is made under the UI root, while the BabyRoom
		// object is passed as its third argument.
		UICheckGroup heads = Group(root, "BabyHeads", obj, "OnCheckHead", "Dog1", "Dog2", "Dog3");
		room.DogObj = heads.buttonList.Select(b => b.gameObject).ToArray();
		foreach (GameObject head in room.DogObj)
			Child(head, "Tex", typeof(UITexture));
		room.AdoptObj = Child(root, "AdoptObj");
		room.nameInput = Child(room.AdoptObj, "babyName", typeof(UIInput)).GetComponent<UIInput>();
		// AdoptObj is switched off only after its name input exists, so the input is ready when a
		// script shows the box; until then Show skips its labels because they are not active in
		// the hierarchy.
		room.AdoptObj.SetActive(false);
	}
}
