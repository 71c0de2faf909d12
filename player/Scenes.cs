// The start: the scene table — for each scene the game loads, the root objects with the game's scripts on them and the objects the scripts look up by name
// (what the scene files held; the engine stand-in gives blank placeholders for the references a scene leaves empty).
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static readonly Vector3 Off = new Vector3(2000, 2000, 0);

	public static void Register(Player player)
	{
		Scene("Intro", () =>
		{
			GameObject intro = Obj("Intro", typeof(Intro));
			Child(intro, "netCollider").SetActive(false);
			GameObject single = Obj("SingletonObj", typeof(DogDatabase), typeof(WebNetwork), typeof(RunMgr));
			single.GetComponent<WebNetwork>().site_url = player.Site;
			Obj("MyMsgObj", typeof(PlatformAgent));
		});
		Scene("Logon", () =>
		{
			UIManager ui = Ui("Panel_intro", "Panel_logon", "Panel_regist", "Panel_SetUser", "Panel_selType", "Panel_setPetName", "Panel_CreateOver");
			Input(ui, "Panel_logon", "InputAcc", "InputPwd");
			Input(ui, "Panel_regist", "InputRegName", "InputRegPwd", "InputConPwd");
			Input(ui, "Panel_SetUser", "InputNickname");
			Input(ui, "Panel_setPetName", "InputPetName");
			Obj("LogonUIHdl", typeof(LogonUIHdl), typeof(HelphandScript));
		});
		Scene("Loading", () =>
		{
			Obj("LoadingScript", typeof(LoadingScript));
		});
		Scene("Create", () =>
		{
			UIManager ui = Ui("Panel_selType", "Panel_setPetName", "Panel_CreateOver");
			Input(ui, "Panel_setPetName", "InputPetName");
			GameObject create = Obj("CreateNewPetScript", typeof(CreateNewPetScript));
			Child(create, "toLeftAni", typeof(TweenPosition));
			Child(create, "toRightAni", typeof(TweenPosition));
			GameObject selPet = Child(create, "SelPet", typeof(UIDraggablePanel));
			Item(List(selPet).instItem, "Label_name", "Tex:UITexture").AddComponent<UIDogTypeItem>();
			Fade();
		});
		Scene("Room", () =>
		{
			UIManager ui = Ui("Panel_Activity", "Panel_BeautyContest", "Panel_Helphand", "Panel_Loveqin", "Panel_choujiang", "Panel_dayhot", "Panel_edit",
				"Panel_friendPush", "Panel_fuli", "Panel_hotelmenu", "Panel_leadBoard", "Panel_newChat", "Panel_newfriendinfo", "Panel_sysinfo",
				"Panel_touchMask", "Panel_NewPack", "Panel_useFur", "Panel_Shop", "Panel_Pay", "Panel_make", "Panel_newfriend", "Panel_PK",
				"Panel_userinfo", "Panel_Task", "Panel_Exchange", "Panel_SetFurTime", "Panel_SetFurRepair");
			Input(ui, "Panel_newChat", "InputChat");
			Input(ui, "Panel_newfriend", "InputSearch");
			Camera();
			Obj("DogMgr", typeof(DogMgr), typeof(DogNeed), typeof(FurnitureData));
			Obj("RoomUIHdl", typeof(RoomUIHdl), typeof(MainUIHdl), typeof(UserGuide), typeof(HelphandScript));
			Fade();
			// each screen's script on its panel (a slide-in sends InOver to the panel; a check group's message reaches only that screen)
			ui.FindPanel("Panel_NewPack").AddComponent<NewPackScript>();
			ui.FindPanel("Panel_Shop").AddComponent<NewShopScript>();
			ui.FindPanel("Panel_Pay").AddComponent<Pay>();
			ui.FindPanel("Panel_make").AddComponent<MakeScript>();
			ui.FindPanel("Panel_userinfo").AddComponent<NewUserInfo>();
			ui.FindPanel("Panel_hotelmenu").AddComponent<OpenHotelScript>();
			ui.FindPanel("Panel_dayhot").AddComponent<DayHotScript>();
			ui.FindPanel("Panel_sysinfo").AddComponent<SysInfoScript>();
			Obj("FurPanels", typeof(SetFurTime), typeof(SetFurRepair));
			Obj("Friends", typeof(FriendPK), typeof(LoveqinScript));
			// scripts with handlers of the same name (SelectHead, AddFriend, sendMessage) each on their own object, as their panels held them
			Obj("NewFriend", typeof(NewFriend));
			Obj("NewFriendInfo", typeof(NewFriendInfo));
			Obj("FriendPush", typeof(FriendPushScript));
			Obj("NewChat", typeof(NewChat));
			Obj("WorldMsg", typeof(WorldMsg));
			Obj("Messages", typeof(SysMsg), typeof(ShowAlertMsg));
			Obj("AllSrvMsg", typeof(AllSrvMsg), typeof(TweenPosition));
			Obj("Account", typeof(EditScript), typeof(SendIdea));
			Obj("Activities", typeof(LeaderBoard), typeof(TaskInfo), typeof(TaskOver), typeof(ActiveScript), typeof(ChouJiangScript), typeof(FuliScript), typeof(ExchangeScript));
			ui.FindPanel("Panel_BeautyContest").AddComponent<BeautyContest>();
		});
		Scene("SelMatch", () =>
		{
			Ui("Panel_selMatch", "Panel_PVP", "Panel_result");
			Obj("showselectpetScript", typeof(showselectpetScript), typeof(UserGuide));
			Fade();
		});
		Scene("Run", () =>
		{
			Ui("Panel_result", "Panel_jiangli", "Panel_choujiang");
			Camera();
			Obj("RunMatchScript", typeof(ShowGo));
			Fade();
		});
		Scene("Visit", () =>
		{
			UIManager ui = Ui("Panel_Pack", "Panel_Shop", "Panel_newfriend", "Panel_newfriendinfo", "Panel_newChat", "Panel_sysinfo", "Panel_userinfo",
				"Panel_touchMask", "Panel_date");
			Input(ui, "Panel_newChat", "InputChat");
			Camera();
			Obj("DogMgr", typeof(DogMgr), typeof(DogNeed), typeof(FurnitureData));
			Obj("VisitRoom", typeof(VisitRoom), typeof(VisitMain), typeof(VisitUserInfo), typeof(UserGuide));
			Fade();
			ui.FindPanel("Panel_Pack").AddComponent<VisitPack>();
			ui.FindPanel("Panel_Shop").AddComponent<NewShopScript>();
			ui.FindPanel("Panel_date").AddComponent<SelDate>();
			ui.FindPanel("Panel_sysinfo").AddComponent<SysInfoScript>();
			Obj("NewFriend", typeof(NewFriend));
			Obj("NewFriendInfo", typeof(NewFriendInfo));
			Obj("NewChat", typeof(NewChat));
		});
		Scene("wash", () =>
		{
			Ui();
			Camera();
			Obj("DogWashScript", typeof(DogWashScript));
			Obj("stateSpr", typeof(UISprite), typeof(TweenScale)); // the phase's sign, which pops in by its tween
			Fade();
		});
		Scene("Date", () =>
		{
			Ui();
			Camera();
			Obj("DateRoom", typeof(DateRoom));
			Fade();
		});
		Scene("Pregnant", () =>
		{
			Ui();
			Obj("PregnantState", typeof(PregnantState));
			Fade();
		});
		Scene("Born", () =>
		{
			Ui();
			Obj("BornRoom", typeof(BornRoom));
			Fade();
		});
		Scene("BabyRoom", () =>
		{
			Ui();
			Obj("BabyRoom", typeof(BabyRoom));
			Fade();
		});
		Scene("xuanmei", () =>
		{
			UIManager ui = Ui();
			Camera();
			Obj("XuanMei", typeof(XuanMei), typeof(Vote));
			Child(ui.gameObject, "Panel_rank", typeof(TweenPosition), typeof(XMRankScript)); // the rank list slides in by its own tween
			Fade();
		});
	}

	// Registers a scene's builder; the static methods of Scenes named <scene>_* (in the other files of the table) add their parts after it.
	static void Scene(string name, Action build)
	{
		Host.RegisterScene(name, () =>
		{
			build();
			foreach (System.Reflection.MethodInfo m in typeof(Scenes).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
				.Where(x => x.Name.StartsWith(name + "_")).OrderBy(x => x.Name))
				try { m.Invoke(null, null); } // one part's slip does not keep the others out of the scene
				catch (System.Reflection.TargetInvocationException e) { Host.Errors.Add(e.InnerException.ToString()); }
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
	public static void Camera()
	{
		GameObject sys = Obj("CameraSys", typeof(CamCtrl));
		GameObject cam = Child(sys, "Main Camera", typeof(UnityEngine.Camera));
		cam.transform.localPosition = new Vector3(0, 1.2f, -2.2f);
		sys.GetComponent<CamCtrl>().mainCamera = cam.GetComponent<UnityEngine.Camera>();
	}

	// A list of the screens (UITableEx with its UIGrid) under parent; the item template is an empty child, kept off screen, that the scripts copy.
	public static UITableEx List(GameObject parent, string name = "Table")
	{
		GameObject table = Child(parent, name, typeof(UIGrid), typeof(UITableEx));
		UITableEx ex = table.GetComponent<UITableEx>();
		ex.instItem = Child(table, "instItem");
		ex.instItem.transform.localPosition = Off;
		return ex;
	}

	// A check group under parent whose named buttons (each with the child sprite UICheckButton.Start looks up) send method to target with the button checked.
	public static UICheckGroup Group(GameObject parent, string name, GameObject target, string method, params string[] buttons)
	{
		UICheckGroup g = Child(parent, name, typeof(UICheckGroup)).GetComponent<UICheckGroup>();
		g.targetObject = target;
		g.functionName = method;
		g.buttonList = buttons.Select(b => Child(g.gameObject, b, typeof(UICheckButton)).GetComponent<UICheckButton>()).ToArray();
		foreach (UICheckButton b in g.buttonList)
		{
			b.checkGroup = g;
			Child(b.gameObject, "Sprite", typeof(UISprite));
		}
		return g;
	}

	// Named children of a list item or widget: "Name" is a UILabel, "Name:Type" a child with that NGUI or game component.
	public static GameObject Item(GameObject item, params string[] parts)
	{
		foreach (string part in parts)
		{
			string[] p = part.Split(':');
			Type t = p.Length > 1 ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p[1])).First(x => x != null) : typeof(UILabel);
			Child(item, p[0], t);
		}
		return item;
	}

	// The fade curtain of a scene (ClipAlphaCtrl and its collider); a fade lasts 2 s.
	public static void Fade()
	{
		GameObject fade = Obj("ClipAlpha", typeof(BoxCollider), typeof(ClipAlphaCtrl));
		fade.GetComponent<ClipAlphaCtrl>().defaultSpeed = 640f;
	}

	// The NGUI root: UIManager with the scene's panels (kept off screen until shown) and its dialogs, each with its DlgLable.
	public static UIManager Ui(params string[] panels)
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
		Child(ui.dialogMessage, "Label", typeof(UILabel));
		return ui;
	}

	// The scene's NGUI root, for the parts added after it (its UIManager is not awake, so Instance() is still the last scene's).
	public static UIManager Root()
	{
		return GameObject.Find("UI Root").GetComponent<UIManager>();
	}

	public static UIDialogEx Dialog(GameObject root, string name)
	{
		GameObject dlg = Child(root, name, typeof(UIDialogEx));
		dlg.transform.localPosition = Off;
		Child(dlg, "DlgLable", typeof(UILabel));
		return dlg.GetComponent<UIDialogEx>();
	}

	public static void Input(UIManager ui, string panel, params string[] names)
	{
		GameObject p = ui.panelList.First(x => x.name == panel);
		foreach (string n in names)
			Child(p, n, typeof(UIInput));
	}
}
