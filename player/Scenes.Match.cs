// The start: the scene parts of the leaderboards (Room), the race's choice of stage, dog and arena target (SelMatch) and the race itself (Run).
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// The panels a scene's scripts switch to that its base builder did not make.
	static GameObject MatchPanel(string name)
	{
		// Finds the scene's NGUI root by name, so the Ui builder of the scene must have run first;
		// Scene calls each builder before its named parts.
		UIManager ui = GameObject.Find("UI Root").GetComponent<UIManager>();
		// A panel the base builder already made is reused rather than copied, so repeated calls
		// with one name, as in Run_Match's loop, all return the same object.
		GameObject p = ui.panelList.FirstOrDefault(x => x.name == name);
		if (p != null)
			return p;
		p = Child(ui.gameObject, name);
		// Kept off screen like the panels Ui makes, until a script shows it.
		p.transform.localPosition = Off;
		// panelList is an array, so it is rebuilt with the new panel at the end; later lookups by
		// name, here or in Input, then find it.
		ui.panelList = ui.panelList.Concat(new[] { p }).ToArray();
		return p;
	}

	// A scrolled list: the UIDraggablePanel named name under parent, holding the UITableEx; gives the item template.
	static GameObject MatchList(GameObject parent, string name = "Scroll")
	{
		// Unlike ShopListPage, the scroll also gets a UIPanel; List puts the "Table" with its
		// UITableEx under it.
		GameObject scroll = Child(parent, name, typeof(UIPanel), typeof(UIDraggablePanel));
		return List(scroll).instItem;
	}

	static void Room_Match()
	{
		// Both objects come from the Room builder: the panel from Ui, and "Activities" with
		// LeaderBoard from Obj.
		GameObject panel = GameObject.Find("Panel_leadBoard");
		LeaderBoard board = GameObject.Find("Activities").GetComponent<LeaderBoard>();
		board.rankList = Child(panel, "rankList");
		GameObject item = MatchList(board.rankList);
		Item(item, "lb_title", "lb_name", "lb_numb");
		// The rank item's head picture sends "SelectHead" through its SelectHeadScript.
		GameObject head = Child(item, "Head", typeof(UITexture), typeof(DownloadTexture), typeof(SelectHeadScript));
		head.GetComponent<SelectHeadScript>().function = "SelectHead";
		board.myRankList = Child(panel, "myRankList");
		Item(MatchList(board.myRankList), "lb_title", "lb_name", "lb_numb");
		// Four tabs whose checks reach OnCheckMainMenu on the Activities object, where LeaderBoard
		// sits.
		board.checkGroup = Group(panel, "checkGroup", board.gameObject, "OnCheckMainMenu", "playerButton", "petButton", "guankaButton", "strongerButton");
		FriendPK pk = GameObject.Find("Friends").GetComponent<FriendPK>();
		// Arrays of three empty slots, one per dog; the friend side has no energy label or slider
		// arrays.
		pk.myCheckBack = new UICheckButton[3];
		pk.myDogTex = new UITexture[3];
		pk.MySpeedLab = new UILabel[3];
		pk.MyStrengthLab = new UILabel[3];
		pk.MySpellLab = new UILabel[3];
		pk.MyEnergyLab = new UILabel[3];
		pk.MySliEnergy = new UISlicedSprite[3];
		pk.MyDogNameLab = new UILabel[3];
		pk.friendCheckBack = new UICheckButton[3];
		pk.friendDogTex = new UITexture[3];
		pk.FrdSpeedLab = new UILabel[3];
		pk.FrdStrengthLab = new UILabel[3];
		pk.FrdSpellLab = new UILabel[3];
		pk.FrdDogNameLab = new UILabel[3];
	}

	static void SelMatch_Match()
	{
		// Names that match a panel of the SelMatch builder are reused; the others are added to
		// panelList.
		foreach (string p in new[] { "Panel_selCity", "Panel_selCup", "Panel_selectpet", "Panel_selPVP", "Panel_Result" })
			MatchPanel(p);
		showselectpetScript s = GameObject.Find("showselectpetScript").GetComponent<showselectpetScript>();
		GameObject go = s.gameObject;
		s.SelectCity = Child(go, "SelectCity");
		// The city and cup lists keep a bare item template with no named parts.
		MatchList(s.SelectCity);
		s.SelectCup = Child(go, "SelectCup");
		MatchList(s.SelectCup);
		s.SelectMatch = Child(go, "SelectMatch");
		GameObject stage = MatchList(s.SelectMatch);
		// "Boss:UITexture" makes a child with a UITexture; a name without a type gets a UILabel.
		Item(stage, "Label_num", "Label_boss", "Boss:UITexture");
		stage.AddComponent<StartMatchScript>().function = "selectMatch";
		s.TargetList = Child(go, "TargetList");
		GameObject target = MatchList(s.TargetList);
		Item(target, "NameLab", "LvLab", "RankLab", "MasterLab", "GetTimeLab", "HeadTex:UITexture", "MatchButton:UIImageButton", "GetButton:UIImageButton");
		target.AddComponent<PVPSelInfo>();
		s.ResultList = Child(go, "ResultList");
		Item(MatchList(s.ResultList), "ResultLab", "RankLab", "TimeLab");
		// checkBack holds the same array as headUcg.buttonList, so both name the same three
		// buttons.
		s.headUcg = Group(go, "headUcg", go, "OnCheckHead", "Dog1", "Dog2", "Dog3");
		s.checkBack = s.headUcg.buttonList;
		// Empty slots: one world lock, two cup locks, two stage backs, three of the rest.
		s.WorldLock = new UISprite[1];
		s.World1CupLock = new UISprite[2];
		s.selMatchBack = new UISlicedSprite[2];
		s.DogTex = new UITexture[3];
		s.PVPDogTex = new UITexture[3];
		s.ItemTex = new UISlicedSprite[3];
		s.MatchStar = new UISprite[3];
		s.SpeedLab = new UILabel[3];
		s.StrengthLab = new UILabel[3];
		s.SpellLab = new UILabel[3];
		s.EnergyLab = new UILabel[3];
		s.SliEnergy = new UISlicedSprite[3];
		s.SelectPVPPet = new GameObject[3];
		s.StartPVP = new GameObject[3];
		s.PVPNameLab = new UILabel[3];
		s.PVPLvLab = new UILabel[3];
		s.PVPRankLab = new UILabel[3];
		s.PVPEnergyLab = new UILabel[3];
		s.selPVPPetBack = new UISlicedSprite[3];
		s.PVPSliEnergy = new UISlicedSprite[3];
	}

	static void Run_Match()
	{
		// Neither panel is made by the Run builder, so both are added here.
		foreach (string p in new[] { "Panel_PVPResult", "Panel_teach" })
			MatchPanel(p);
		// the labels on the panel that shows them: the times, the prize cards, the arena's result
		for (int i = 0; i < 4; i++)
		{
			// i = 0..3 makes ResultTime0..3 and ResultName0..3; only i = 0..2 also makes
			// ChouJIangLab and ChouJIangNum, three cards.
			Child(MatchPanel("Panel_result"), "ResultTime" + i);
			Child(MatchPanel("Panel_result"), "ResultName" + i);
			if (i < 3)
			{
				Child(MatchPanel("Panel_choujiang"), "ChouJIangLab" + i);
				Child(MatchPanel("Panel_choujiang"), "ChouJIangNum" + i);
			}
		}
		// Plain objects: Child with no types adds no UILabel.
		foreach (string l in new[] { "PVLabel", "PVPResultLab", "PVPRankLab" })
			Child(MatchPanel("Panel_PVPResult"), l);
		// The object the Run builder made with ShowGo; GoObj points back at it.
		GameObject go = GameObject.Find("RunMatchScript");
		go.AddComponent<UITexture>();
		go.AddComponent<RunMatchScript>().GoObj = go;
		RunResultScript r = Obj("RunResultScript", typeof(RunResultScript)).GetComponent<RunResultScript>();
		r.ResultTime = new UILabel[4];
		r.ResultName = new UILabel[4];
		r.ResultHead = new UITexture[4];
		r.bossHead = new UITexture[2];
		r.ResultObj = new GameObject[4];
		r.tp = new TweenPosition[4];
		r.ChouJIangTex = new UISlicedSprite[3];
		r.ChouJIangSpr = new UISprite[3];
		r.ChouJIangBackSpr = new UISprite[3];
		r.ChouJIangLab = new UILabel[3];
		r.ChouJIangNum = new UILabel[3];
		// TeachSpr0..3, each a UISprite with an Animation; the array holds their sprites in index
		// order.
		r.TeachSpr = Enumerable.Range(0, 4).Select(i => Child(r.gameObject, "TeachSpr" + i, typeof(UISprite), typeof(Animation)).GetComponent<UISprite>()).ToArray();
	}
}
