// The start: the scene table — for each scene the game loads, the root objects with the game's scripts on them and the objects the scripts look up by name
// (what the scene files held; the engine stand-in gives blank placeholders for the references a scene leaves empty).
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	public static readonly Vector3 Off = new Vector3(2000, 2000, 0);

	public static void Register(Player player)
	{
		Host.RegisterScene("Intro", () =>
		{
			GameObject intro = Obj("Intro", typeof(Intro));
			Child(intro, "netCollider").SetActive(false);
			GameObject single = Obj("SingletonObj", typeof(DogDatabase), typeof(WebNetwork), typeof(RunMgr));
			single.GetComponent<WebNetwork>().site_url = player.Site;
			Obj("MyMsgObj", typeof(PlatformAgent));
		});
		Host.RegisterScene("Logon", () =>
		{
			UIManager ui = Ui("Panel_intro", "Panel_logon", "Panel_regist", "Panel_SetUser", "Panel_selType", "Panel_setPetName", "Panel_CreateOver");
			Input(ui, "Panel_logon", "InputAcc", "InputPwd");
			Input(ui, "Panel_regist", "InputRegName", "InputRegPwd", "InputConPwd");
			Input(ui, "Panel_SetUser", "InputNickname");
			Input(ui, "Panel_setPetName", "InputPetName");
			Obj("LogonUIHdl", typeof(LogonUIHdl), typeof(HelphandScript));
		});
		Host.RegisterScene("Loading", () =>
		{
			Obj("LoadingScript", typeof(LoadingScript));
		});
		Host.RegisterScene("Create", () =>
		{
			UIManager ui = Ui("Panel_selType", "Panel_setPetName", "Panel_CreateOver");
			Input(ui, "Panel_setPetName", "InputPetName");
			Obj("CreateNewPetScript", typeof(CreateNewPetScript), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("Room", () =>
		{
			UIManager ui = Ui("Panel_Activity", "Panel_BeautyContest", "Panel_Helphand", "Panel_Loveqin", "Panel_choujiang", "Panel_dayhot", "Panel_edit",
				"Panel_friendPush", "Panel_fuli", "Panel_hotelmenu", "Panel_leadBoard", "Panel_newChat", "Panel_newfriendinfo", "Panel_sysinfo",
				"Panel_touchMask", "Panel_NewPack", "Panel_useFur", "Panel_Shop", "Panel_Pay", "Panel_make", "Panel_newfriend", "Panel_PK",
				"Panel_userinfo", "Panel_Task", "Panel_Exchange", "Panel_SetFurTime", "Panel_SetFurRepair", "Panel_worldMsg", "Panel_sendIdea");
			Input(ui, "Panel_newChat", "InputChat");
			Input(ui, "Panel_newfriend", "InputSearch");
			Input(ui, "Panel_worldMsg", "InputWorldMsg");
			Input(ui, "Panel_sendIdea", "InputIdea");
			Input(ui, "Panel_edit", "InputBindAcc", "InputBindPwd", "InputBindConPwd");
			Camera();
			Obj("DogMgr", typeof(DogMgr), typeof(DogNeed), typeof(FurnitureData));
			Obj("RoomUIHdl", typeof(RoomUIHdl), typeof(MainUIHdl), typeof(ClipAlphaCtrl), typeof(UserGuide), typeof(HelphandScript));
			Obj("Pack", typeof(NewPackScript), typeof(NewShopScript), typeof(Pay), typeof(MakeScript), typeof(SetFurTime), typeof(SetFurRepair));
			Obj("Friends", typeof(NewFriend), typeof(NewFriendInfo), typeof(FriendPK), typeof(FriendPushScript), typeof(LoveqinScript));
			Obj("Messages", typeof(NewChat), typeof(WorldMsg), typeof(SysInfoScript), typeof(SysMsg), typeof(AllSrvMsg), typeof(ShowAlertMsg));
			Obj("Account", typeof(NewUserInfo), typeof(EditScript), typeof(SendIdea));
			Obj("Activities", typeof(LeaderBoard), typeof(TaskInfo), typeof(TaskOver), typeof(DayHotScript), typeof(ActiveScript), typeof(ChouJiangScript),
				typeof(FuliScript), typeof(ExchangeScript), typeof(OpenHotelScript), typeof(BeautyContest));
		});
		Host.RegisterScene("SelMatch", () =>
		{
			Ui("Panel_selMatch", "Panel_PVP", "Panel_result");
			Obj("showselectpetScript", typeof(showselectpetScript), typeof(UserGuide), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("Run", () =>
		{
			Ui("Panel_result", "Panel_jiangli", "Panel_choujiang");
			Camera();
			Obj("RunMatchScript", typeof(ShowGo), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("Visit", () =>
		{
			UIManager ui = Ui("Panel_NewPack", "Panel_Shop", "Panel_newfriend", "Panel_newfriendinfo", "Panel_newChat", "Panel_sysinfo", "Panel_userinfo",
				"Panel_touchMask", "Panel_SelDate");
			Input(ui, "Panel_newChat", "InputChat");
			Camera();
			Obj("DogMgr", typeof(DogMgr), typeof(DogNeed), typeof(FurnitureData));
			Obj("VisitRoom", typeof(VisitRoom), typeof(VisitMain), typeof(VisitPack), typeof(VisitUserInfo), typeof(ClipAlphaCtrl), typeof(UserGuide));
			Obj("Panels", typeof(NewShopScript), typeof(NewFriend), typeof(NewFriendInfo), typeof(NewChat), typeof(SysInfoScript), typeof(SelDate));
		});
		Host.RegisterScene("wash", () =>
		{
			Ui();
			Camera();
			Obj("DogWashScript", typeof(DogWashScript), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("Date", () =>
		{
			Ui();
			Camera();
			Obj("DateRoom", typeof(DateRoom), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("Pregnant", () =>
		{
			Ui();
			Obj("PregnantState", typeof(PregnantState), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("Born", () =>
		{
			Ui();
			Obj("BornRoom", typeof(BornRoom), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("BabyRoom", () =>
		{
			Ui();
			Obj("BabyRoom", typeof(BabyRoom), typeof(ClipAlphaCtrl));
		});
		Host.RegisterScene("xuanmei", () =>
		{
			Ui("Panel_vote", "Panel_rank");
			Camera();
			Obj("XuanMei", typeof(XuanMei), typeof(Vote), typeof(XMRankScript), typeof(ClipAlphaCtrl));
		});
	}

	public static GameObject Obj(string name, params Type[] scripts)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in scripts)
			go.AddComponent(t);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, params Type[] scripts)
	{
		GameObject go = Obj(name, scripts);
		go.transform.parent = parent.transform;
		return go;
	}

	// The camera system of a 3D scene: CamCtrl on "CameraSys", the main camera under it.
	static void Camera()
	{
		GameObject sys = Obj("CameraSys", typeof(CamCtrl));
		GameObject cam = Child(sys, "Main Camera", typeof(UnityEngine.Camera));
		cam.transform.localPosition = new Vector3(0, 1.2f, -2.2f);
		sys.GetComponent<CamCtrl>().mainCamera = cam.GetComponent<UnityEngine.Camera>();
	}

	// The NGUI root: UIManager with the scene's panels (kept off screen until shown) and its dialogs, each with its DlgLable.
	static UIManager Ui(params string[] panels)
	{
		GameObject root = Obj("UI Root", typeof(UIManager));
		UIManager ui = root.GetComponent<UIManager>();
		ui.panelList = panels.Select(p => Child(root, p)).ToArray();
		foreach (GameObject p in ui.panelList)
			p.transform.localPosition = Off;
		ui.dialogOK = Dialog(root, "dialogOK");
		ui.dialogYesNo = Dialog(root, "dialogYesNo");
		ui.dialogConfirm = Dialog(root, "dialogConfirm");
		ui.dialogItem = Dialog(root, "dialogItem");
		ui.dialogMessage = Child(root, "dialogMessage");
		ui.dialogMessage.transform.localPosition = Off;
		return ui;
	}

	static UIDialogEx Dialog(GameObject root, string name)
	{
		GameObject dlg = Child(root, name, typeof(UIDialogEx));
		dlg.transform.localPosition = Off;
		Child(dlg, "DlgLable", typeof(UILabel));
		return dlg.GetComponent<UIDialogEx>();
	}

	static void Input(UIManager ui, string panel, params string[] names)
	{
		GameObject p = ui.panelList.First(x => x.name == panel);
		foreach (string n in names)
			Child(p, n, typeof(UIInput));
	}
}
