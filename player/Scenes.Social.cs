// The scene table's social parts: the friend, chat, world board and inbox panels of Room and Visit, and the friend's home menu and bag of Visit.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void Room_Social()
	{
		// Room and Visit both build the friend, friend info, chat and inbox panels here, so a
		// change to those panels touches both scenes.
		FriendPanels();
		FriendPushScript push = Named("FriendPush").GetComponent<FriendPushScript>();
		// The friend push list uses the same item layout and SelectHead handler as the friend
		// lists.
		push.List = PeopleList(Named("Panel_friendPush"), "PushList", "SelectHead");

		// the world board with its input: InputBack, which OpenInput shows and closeInput hides
		WorldMsg world = Named("WorldMsg").GetComponent<WorldMsg>();
		world.InputBack = Child(world.gameObject, "InputBack");
		world.chatInput = Child(world.InputBack, "InputWorldMsg", typeof(UIInput)).GetComponent<UIInput>();
		world.NumLab = Child(world.InputBack, "NumLab", typeof(UILabel)).GetComponent<UILabel>();
		world.MsgList = Child(world.InputBack, "MsgList");
		// Each message item is a copy of this template, so every child and the SelMsgInfo added
		// below end up on each copy.
		UITableEx msgs = List(Child(world.MsgList, "Drag", typeof(UIDraggablePanel)));
		Item(msgs.instItem, "MsgInfo", "TimeInfo", "UserPic:UISlicedSprite", "UserHead:UISprite", "Head:DownloadTexture");
		msgs.instItem.AddComponent<SelMsgInfo>().function = "OpenInfo";
		// Deactivated only after its children are built, so the board starts hidden with all its
		// references already set.
		world.InputBack.SetActive(false);
	}

	static void Visit_Social()
	{
		FriendPanels();
		// Root() looks the root up by name, because this scene's UIManager has not woken yet and
		// its instance would still be the previous scene's.
		UIManager ui = Root();
		GameObject packPanel = ui.FindPanel("Panel_Pack");
		GameObject visit = Named("VisitRoom");
		VisitPack pack = packPanel.GetComponent<VisitPack>();
		// The three head buttons send OnCheckHead back to the pack panel itself, where VisitPack
		// sits.
		pack.headUcg = Group(packPanel, "headUcg", packPanel, "OnCheckHead", "Dog1", "Dog2", "Dog3");
		pack.DogHead = ShopHeads(pack.headUcg);
		pack.menuUcg = Group(packPanel, "menuUcg", packPanel, "OnCheckMenu", "huli", "durgs");
		pack.SelPage = Child(packPanel, "SelPage");
		UITableEx items = List(Child(pack.SelPage, "Drag", typeof(UIDraggablePanel)));
		Item(items.instItem, "TexItemPic:UISlicedSprite", "TexItemBack:UISlicedSprite", "Label_num", "ItemSel:UISprite", "ItemUse:UISprite");
		items.instItem.AddComponent<SelectPackScript>().function = "selPackItem";
		pack.ItemNameLab = Child(packPanel, "ItemNameLab", typeof(UILabel)).GetComponent<UILabel>();

		// The same need, pregnancy and weakness bubbles that Room_Pet builds for the room's
		// DogMgr.
		Bubbles(Named("DogMgr").GetComponent<DogNeed>());
		VisitMain main = visit.GetComponent<VisitMain>();
		main.DogHead = new GameObject[3];
		main.DogCheck = new UICheckButton[3];
		main.petLevelLabel = new UILabel[3];
		main.petNameLabel = new UILabel[3];
		GameObject heads = Child(visit, "DogHeads");
		for (int i = 0; i < 3; i++)
		{
			// Unlike Room's heads, which Item gives Level and Name labels, these get Tex and Back
			// here and their labels Lv and Name just below.
			main.DogHead[i] = Item(Child(heads, "Head" + (i + 1), typeof(UICheckButton)), "Tex:UITexture", "Back:UISlicedSprite");
			main.DogCheck[i] = main.DogHead[i].GetComponent<UICheckButton>();
			main.petLevelLabel[i] = Child(main.DogHead[i], "Lv", typeof(UILabel)).GetComponent<UILabel>();
			main.petNameLabel[i] = Child(main.DogHead[i], "Name", typeof(UILabel)).GetComponent<UILabel>();
		}

		VisitUserInfo info = visit.GetComponent<VisitUserInfo>();
		GameObject infoPanel = Named("Panel_userinfo");
		info.UserName = Child(infoPanel, "UserName", typeof(UILabel)).GetComponent<UILabel>();
		info.lv = Child(infoPanel, "lv", typeof(UILabel)).GetComponent<UILabel>();
		info.exp = Child(infoPanel, "exp", typeof(UILabel)).GetComponent<UILabel>();
	}

	// The friend list and friend info, private chat and inbox panels that Room and Visit both have.
	static void FriendPanels()
	{
		NewFriend nf = Named("NewFriend").GetComponent<NewFriend>();
		GameObject panel = Named("Panel_newfriend");
		// Room's Input call has already made an InputSearch under Panel_newfriend and that one is
		// reused; Visit makes none, so one is created here.
		GameObject search = Host.Objects.FirstOrDefault(o => o.name == "InputSearch") ?? Child(panel, "InputSearch", typeof(UIInput));
		nf.chatInput = search.GetComponent<UIInput>();
		nf.FriendList = PeopleList(panel, "FriendList", "SelectHead");
		nf.NeighborList = PeopleList(panel, "NeighborList", "SelectHead");
		nf.StarList = PeopleList(panel, "StarList", "SelectHead");
		nf.NearList = PeopleList(panel, "NearList", "SelectHead");
		// Both groups send OnCheckModeMenu to the same object, which tells the modes apart by the
		// button checked.
		nf.ModeGroup = Group(panel, "ModeGroup", nf.gameObject, "OnCheckModeMenu", "FriendButton", "NeighborButton", "StarButton");
		nf.MapGroup = Group(panel, "MapGroup", nf.gameObject, "OnCheckModeMenu", "fujin", "SearchButton", "MapButton");
		nf.FriNumLab = Child(panel, "FriNumLab", typeof(UILabel)).GetComponent<UILabel>();

		NewFriendInfo fi = Named("NewFriendInfo").GetComponent<NewFriendInfo>();
		GameObject infoPanel = Named("Panel_newfriendinfo");
		fi.UserName = Child(infoPanel, "UserName", typeof(UILabel)).GetComponent<UILabel>();
		fi.lv = Child(infoPanel, "lv", typeof(UILabel)).GetComponent<UILabel>();
		fi.friendlv = Child(infoPanel, "friendlv", typeof(UILabel)).GetComponent<UILabel>();

		NewChat chat = Named("NewChat").GetComponent<NewChat>();
		GameObject chatPanel = Named("Panel_newChat");
		chat.chatInput = Named("InputChat").GetComponent<UIInput>();
		chat.HeadLab = Child(chatPanel, "HeadLab", typeof(UILabel)).GetComponent<UILabel>();
		chat.textList = Child(chatPanel, "textList", typeof(UITextList)).GetComponent<UITextList>();

		GameObject sysPanel = Named("Panel_sysinfo");
		SysInfoScript sys = sysPanel.GetComponent<SysInfoScript>();
		sys.InfoList = Child(sysPanel, "InfoList");
		UITableEx msgs = List(Child(sys.InfoList, "Drag", typeof(UIDraggablePanel)));
		Item(msgs.instItem, "Info", "YesButton:UIImageButton", "NoButton:UIImageButton");
		// The Yes and No buttons carry different functions, and every copied message item keeps
		// both.
		msgs.instItem.transform.Find("YesButton").gameObject.AddComponent<SendSysScript>().function = "SendYes";
		msgs.instItem.transform.Find("NoButton").gameObject.AddComponent<SendSysScript>().function = "SendNo";
		sys.menuUcg = Group(sysPanel, "menuUcg", sys.gameObject, "OnCheckMenu", "msg1", "msg2");
	}

	static GameObject Named(string name)
	{
		// Takes the last object with the name, so the most recently made one wins when a name
		// repeats; with no match Last throws, and Scene logs it to Host.Errors while the scene's
		// other parts still run.
		return Host.Objects.Last(o => o.name == name);
	}

	// A list of people (a draggable panel with a UITableEx); each item's SelectHeadScript sends function with the item when tapped.
	static GameObject PeopleList(GameObject parent, string name, string function)
	{
		GameObject box = Child(parent, name);
		UITableEx table = List(Child(box, "Drag", typeof(UIDraggablePanel)));
		Item(table.instItem, "Label_name", "Label_dis", "LabelUserVip", "UserHead:UISprite", "UserGender:UISlicedSprite", "Head:DownloadTexture");
		// Put on the template so every copied person item sends function when tapped; the box, not
		// the table, is returned for the script's list field.
		table.instItem.AddComponent<SelectHeadScript>().function = function;
		return box;
	}
}
