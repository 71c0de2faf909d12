// The start: the Room's parts for missions, the guide, rewards and lottery, exchange, settings, profile and photo, feedback and help.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Fills the references that the Room's daily scripts read, for parts the scene leaves unset.
	/// </summary>
	static void Room_Daily()
	{
		UIManager ui = GameObject.Find("UI Root").GetComponent<UIManager>();
		// First throws when no panel of that name is in panelList, so a renamed panel stops the
		// scene's setup.
		Func<string, GameObject> panel = n => ui.panelList.First(p => p.name == n);
		// GameObject.Find skips inactive objects, so these three must be active when this runs.
		GameObject room = GameObject.Find("RoomUIHdl"), act = GameObject.Find("Activities"), account = GameObject.Find("Account");

		// missions: the task list (items with SelTask), and the daily activity on its own object (its ReqTask is not the missions' ReqTask)
		TaskInfo task = act.GetComponent<TaskInfo>();
		task.TaskList = Child(panel("Panel_Task"), "TaskList", typeof(UIDraggablePanel));
		Item(List(task.TaskList, "TaskTable").instItem, "Info", "rewards", "YesButton:UIImageButton").AddComponent<SelTask>();
		task.backObj = Child(panel("Panel_Task"), "TaskBack");
		// A Missing object is null to the script after the first frame, so SelObj starts as no
		// selection.
		task.SelObj = Missing("SelObj");
		DayHotScript hot = panel("Panel_dayhot").GetComponent<DayHotScript>();
		hot.TaskList = Child(panel("Panel_dayhot"), "DayHotList", typeof(UIDraggablePanel));
		Item(List(hot.TaskList, "DayHotTable").instItem, "TaskInfo", "Taskcount", "Taskaward");
		hot.backObj = Child(panel("Panel_dayhot"), "DayHotBack");
		hot.hotnum = Child(panel("Panel_dayhot"), "hotnum", typeof(UILabel)).GetComponent<UILabel>();
		hot.DayHot = Child(panel("Panel_dayhot"), "DayHot", typeof(UILabel)).GetComponent<UILabel>();
		// The box names count from 1 but the array from 0: boxSpr[0] is Box1. The GetLab and
		// GetTex names count from 0.
		hot.boxSpr = Enumerable.Range(1, 4).Select(i => Child(panel("Panel_dayhot"), "Box" + i, typeof(UISprite)).GetComponent<UISprite>()).ToArray();
		hot.getLab = Enumerable.Range(0, 3).Select(i => Child(panel("Panel_dayhot"), "GetLab" + i, typeof(UILabel)).GetComponent<UILabel>()).ToArray();
		hot.getTex = Enumerable.Range(0, 3).Select(i => Child(panel("Panel_dayhot"), "GetTex" + i, typeof(UISprite)).GetComponent<UISprite>()).ToArray();

		// the guide's six show objects and the reward it shows
		UserGuide guide = room.GetComponent<UserGuide>();
		// The reward labels below are looked up under showObj[5], so showObj must be filled first.
		guide.showObj = Enumerable.Range(0, 6).Select(i => Child(room, "GuideShow" + i)).ToArray();
		guide.selObj = Missing("selObj");
		guide.getLab = Enumerable.Range(0, 2).Select(i => Child(guide.showObj[5], "GuideLab" + i, typeof(UILabel)).GetComponent<UILabel>()).ToArray();
		guide.getTex = Enumerable.Range(0, 2).Select(i => Child(guide.showObj[5], "GuideTex" + i, typeof(UISlicedSprite)).GetComponent<UISlicedSprite>()).ToArray();

		// login rewards (five days), the lottery's twelve prizes, the bonus, the activities list
		RoomUIHdl hdl = room.GetComponent<RoomUIHdl>();
		// dayOk[0] is DayOk1 and dayOk[4] is DayOk5.
		hdl.dayOk = Enumerable.Range(1, 5).Select(i => Child(room, "DayOk" + i)).ToArray();
		hdl.dayStar = Enumerable.Range(1, 5).Select(i => Child(room, "DayStar" + i)).ToArray();
		ChouJiangScript draw = act.GetComponent<ChouJiangScript>();
		GameObject wheel = Child(panel("Panel_choujiang"), "Wheel");
		// btns[i] is Prize i, from Prize0 to Prize11.
		draw.btns = Enumerable.Range(0, 12).Select(i => Item(Child(wheel, "Prize" + i), "TexItemPic:UISlicedSprite", "Numb")).ToArray();
		draw.intro = Child(panel("Panel_choujiang"), "DrawIntro", typeof(UILabel)).GetComponent<UILabel>();
		draw.money = Child(panel("Panel_choujiang"), "DrawGold", typeof(UILabel)).GetComponent<UILabel>();
		draw.back = Child(panel("Panel_choujiang"), "DrawBack");
		FuliScript fuli = act.GetComponent<FuliScript>();
		fuli.leftNum = Child(panel("Panel_fuli"), "FuliLeft", typeof(UILabel)).GetComponent<UILabel>();
		fuli.money = Child(panel("Panel_fuli"), "FuliMoney", typeof(UILabel)).GetComponent<UILabel>();
		fuli.btn = Child(panel("Panel_fuli"), "FuliBtn", typeof(UILabel)).GetComponent<UILabel>();
		ActiveScript active = act.GetComponent<ActiveScript>();
		active.back = Child(panel("Panel_Activity"), "ActiveBack");
		active.actList = Child(active.back, "ActList", typeof(UIDraggablePanel));
		Item(List(active.actList, "ActTable").instItem, "lb_time", "lb_get");

		// exchange: the debris and point lists, the three check groups, the question
		ExchangeScript ex = act.GetComponent<ExchangeScript>();
		GameObject exPanel = panel("Panel_Exchange");
		ex.DebrisList = Child(exPanel, "DebrisList", typeof(UIDraggablePanel));
		Item(List(ex.DebrisList, "DebrisTable").instItem, "Lab_name", "Lab_Item1", "Lab_Item2", "Lab_Item3", "Lab_Item4", "Lab_Item5").AddComponent<DebrisChange>();
		ex.PointList = Child(exPanel, "PointList", typeof(UIDraggablePanel));
		Item(List(ex.PointList, "PointTable").instItem, "Lab_name", "Lab_point").AddComponent<PointChange>();
		ex.PointObj = Child(exPanel, "PointObj");
		ex.PointLab = Child(ex.PointObj, "PointLab", typeof(UILabel)).GetComponent<UILabel>();
		ex.ChangeUcg = Group(exPanel, "ChangeUcg", act, "OnCheckMainMenu", "suipian", "jifen");
		// Each default is the first button in its group's buttonList.
		ex.ChangeDef = ex.ChangeUcg.buttonList[0];
		ex.TypeUcg = Group(exPanel, "TypeUcg", act, "OnCheckMenu", "All", "Cloth", "Fur");
		ex.TypeDef = ex.TypeUcg.buttonList[0];
		ex.PointTypeUcg = Group(exPanel, "PointTypeUcg", act, "OnCheckPointMenu", "All", "treasures", "Cloth", "Fur");
		ex.PointTypeDef = ex.PointTypeUcg.buttonList[0];
		ex.ReqObj = Child(exPanel, "ReqObj");
		ex.LabShow = Child(ex.ReqObj, "LabShow", typeof(UILabel)).GetComponent<UILabel>();
		ex.LabInfo = Child(ex.ReqObj, "LabInfo", typeof(UILabel)).GetComponent<UILabel>();
		ex.backObj = Child(exPanel, "ExchangeBack");

		// settings: the four check boxes, the bind form (its inputs are the names BindAcccount reads)
		EditScript edit = account.GetComponent<EditScript>();
		GameObject editPanel = panel("Panel_edit");
		Child(editPanel, "EditList", typeof(UIDraggablePanel)); // the settings' scroll view, which OpenEdit resets
		edit.cbBg_music = Child(editPanel, "cbBg_music", typeof(UICheckButton)).GetComponent<UICheckButton>();
		edit.cbAuto_save = Child(editPanel, "cbAuto_save", typeof(UICheckButton)).GetComponent<UICheckButton>();
		edit.cbPush_notify = Child(editPanel, "cbPush_notify", typeof(UICheckButton)).GetComponent<UICheckButton>();
		edit.cbAdd_friend_valid = Child(editPanel, "cbAdd_friend_valid", typeof(UICheckButton)).GetComponent<UICheckButton>();
		edit.backObj = Child(editPanel, "EditBack");
		edit.ZhuCe = Child(editPanel, "ZhuCe");
		edit.bindObj = Child(editPanel, "BindObj");
		// Nothing keeps these inputs; they only need to exist under those names.
		foreach (string n in new[] { "InputRegName", "InputRegPwd", "InputConPwd" })
			Child(edit.bindObj, n, typeof(UIInput));
		// The bind form starts hidden.
		edit.bindObj.SetActive(false);

		// profile: the user's page, the three dog heads, the head check group (four buttons), the camera choice
		NewUserInfo info = panel("Panel_userinfo").GetComponent<NewUserInfo>();
		info.DogHead = Enumerable.Range(1, 3).Select(i => Item(Child(info.gameObject, "InfoDogHead" + i), "Tex:UITexture")).ToArray();
		info.headUcg = Group(info.gameObject, "headUcg", info.gameObject, "OnCheckHead", "Head1", "Head2", "Head3", "HeadUser");
		info.CameraObj = Child(panel("Panel_userinfo"), "CameraObj");
		info.showDog = Missing("showDog");
		MainUIHdl main = room.GetComponent<MainUIHdl>();
		// The scene's own heads are kept when all three are there and the first is set.
		if (main.DogHead == null || main.DogHead.Length < 3 || main.DogHead[0] == null)
			main.DogHead = Enumerable.Range(1, 3).Select(i => Item(Child(room, "DogHead" + i), "Tex:UITexture")).ToArray();

		// feedback: the idea input and the reply list on the box that OpenSendIdea shows
		SendIdea idea = account.GetComponent<SendIdea>();
		hdl.sendIdea = Child(room, "sendIdea");
		idea.chatInput = Child(hdl.sendIdea, "InputIdea", typeof(UIInput)).GetComponent<UIInput>();
		idea.textList = Child(hdl.sendIdea, "IdeaList", typeof(UITextList)).GetComponent<UITextList>();
		// The feedback box starts hidden.
		hdl.sendIdea.SetActive(false);

		// help: the mascot's menu
		HelphandScript help = room.GetComponent<HelphandScript>();
		help.back = Child(panel("Panel_Helphand"), "HelpBack");
		// The menu's message goes to the room object, not to help.back.
		help.checkGroup = Group(help.back, "HelpMenu", room, "OnCheckMainMenu", "QianhuaButton", "JiaopeiButton");
		help.qianghuaInfo = Child(help.back, "qianghuaInfo");
		help.jiaopeiInfo = Child(help.back, "jiaopeiInfo");
	}

	// A reference the scene left empty ("None" in the scene file): an object destroyed at the end of the first frame, so the blank fill leaves it and the script sees null.
	static GameObject Missing(string name)
	{
		// Each call makes its own object, so two fields never share one.
		GameObject go = new GameObject(name);
		UnityEngine.Object.Destroy(go);
		return go;
	}
}
