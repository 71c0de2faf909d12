/*
 * Drives the screens before a race: choosing a world, cup, stage and pet for PVE, and an opponent,
 * reports and point rewards for PVP. Choices are kept in the shared DogDatabase singleton
 * (matchWorld, matchCup, matchNum, matchDog, matchType), and later requests read them back from
 * there. The PVE path goes from city to cup to stage grid to pet panel, then reqStageDiff, whose
 * callback fills the enemy data and loads the "Loading" scene headed for "Run". The PVP path is
 * OpenPVP, optionally reqRank, then selectPVP and setTargetList, then StartPVPMatch, ReqPVP and
 * GetPVP. When the player comes back from a match, Start restores the previous panel and Update
 * reveals newly earned stars one by one.
 */
using UnityEngine;
using LitJson;

public class showselectpetScript : MonoBehaviour {
	/// <summary>
	/// Number of the next star that Update will light during the new-score animation. It starts at
	/// 1 and is only ever incremented.
	/// </summary>
	private int showStar = 1;
	public GameObject SelectPet;
	public GameObject SelectMatch;
	public GameObject SelectCity;
	public GameObject SelectCup;
	public BoxCollider maskPanel;
	public GameObject SelectPVEHead;
	public GameObject[] SelectPVPPet;
	public GameObject[] StartPVP;
	public GameObject TargetList;
	public GameObject ResultList;
	public UISprite[] WorldLock;
	public UISprite[] World1CupLock;
	public UITexture[] DogTex;
	public UISlicedSprite[] ItemTex;
	public UILabel[] SpeedLab;
	public UILabel[] StrengthLab;
	public UILabel[] SpellLab;
	public UILabel[] EnergyLab;
	public UILabel WorldLab;
	public UILabel CupLab;
	public UILabel[] PVPNameLab;
	public UILabel[] PVPLvLab;
	public UILabel[] PVPRankLab;
	public UILabel[] PVPEnergyLab;
	public UITexture[] PVPDogTex;
	public UISlicedSprite[] selPVPPetBack;
	public UISlicedSprite[] PVPSliEnergy;
	public UICheckButton[] checkBack;
	public UISlicedSprite[] SliEnergy;
	public UISlicedSprite[] selMatchBack;
	public UISprite[] MatchStar;
	public UILabel MatchNumLab;
	public UICheckGroup headUcg;
	public UILabel MatchScoreLab;
	/// <summary>
	/// Minimum value that each of hungry, thirsty, clean and happy must reach for the pet to race.
	/// A value of 59 in any one of them blocks the match.
	/// </summary>
	private int needNum = 60;

	/// <summary>
	/// Slot index (0 to 2) in mainUser.dogs of the pet chosen on the PVP panel. setTargetList and
	/// ReqPVP read it.
	/// </summary>
	private int selPvpPet;
	public AudioSource BackMusic;
	/// <summary>
	/// True while Update is still lighting stars on showObj. setMatch sets it, and selectMatch and
	/// CloseSelectMatch stop it.
	/// </summary>
	private bool bShowNewScore;
	/// <summary>
	/// Stage grid item whose stars are animated. setMatch assigns it when the stage matches
	/// newScoreMatchNum.
	/// </summary>
	private GameObject showObj;
	/// <summary>
	/// Time.time at the last SetRunTime. GetRunTime measures from here to pace the star reveal.
	/// </summary>
	public float StateStartTime;
	/// <summary>
	/// Opponent picked in StartPVPMatch. ReqPVP sends its rank and id.
	/// </summary>
	public PVPInfo selPvpInfo;

	public static showselectpetScript g_showselectpetScript = null;
	
	private void Awake() {	
		// Static instance reference so other scripts can reach this component through Instance().
		// It holds whichever instance woke last.
		g_showselectpetScript = this;
	}
	
	public static showselectpetScript Instance()
	{
		return g_showselectpetScript;
	}

	void Start () {
		// Always opens on the city panel first. The matchBack branch below may switch to another
		// panel afterwards.
		UIManager.Instance().Switch("Panel_selCity");

		// Index 0 is the PVE tab and index 1 the PVP tab. The selected tab gets pic_back2 at 90
		// high, and the other gets pic_back6 at 70 high, as selectPVE/selectPVP also do.
		selMatchBack[0].spriteName = "pic_back2";
		selMatchBack[0].transform.localScale = new Vector3(400, 90, 1);

		selMatchBack[1].spriteName = "pic_back6";
		selMatchBack[1].transform.localScale = new Vector3(400, 70, 1);

		WorldLab.text = string.Empty; 
		CupLab.text = string.Empty;
		
		// The first dog slot is the default racer. selectpet1 assigns it with no > 0 check, so
		// slot 0 is assumed to be filled.
		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[0];

		// Unless returning from a match, the mode resets to PVE. On return, the stored matchType
		// decides which panel to rebuild.
		if (!DogDatabase.Instance().matchBack) {
			DogDatabase.Instance().matchType = MatchType.MATCHTYPE_PVE;
		}
		for (int i = 0; i < 3; i++) {
			// Each slot's material is copied so that the per-dog SetTexture in OpenSet changes
			// only that widget, not a material shared between all three heads.
			Material mainmat = Instantiate(DogTex[i].material) as Material;
			DogTex[i].material = mainmat;
			Material mainmat2 = Instantiate(PVPDogTex[i].material) as Material;
			PVPDogTex[i].material = mainmat2;
		}
		UIDraggablePanel dPanel = SelectCity.GetComponentInChildren<UIDraggablePanel>();
		dPanel.ResetPosition();
	
		if (DogDatabase.Instance() != null) {
			// Music is off if either the user's bg_music setting is 0 or the database flag is
			// false.
			if (DogDatabase.Instance().mainUser.bg_music == 0 || !DogDatabase.Instance().bg_music) {
				BackMusic.enabled = false;
			}
			
			// OpenSet clears WorldLab and CupLab. The labels restored in the matchBack branch must
			// be set after it, or they would be wiped.
			OpenSet();

			setLock();
		
			// Returning from a race: rebuild the stage grid for the same world and cup and show
			// its names, or go back to the PVP panel. The flag is then cleared so a later Start
			// acts as a fresh entry.
			if(DogDatabase.Instance().matchBack){
				if (DogDatabase.Instance().matchType == MatchType.MATCHTYPE_PVE) {
					setMatch();
					UIManager.Instance().Switch("Panel_selMatch");
					MatchWorldInfo wi = DogDatabase.Instance().getMatchWorld(DogDatabase.Instance().matchWorld);
					if (wi != null) {
						WorldLab.text = wi.name;
					}
					
					// Cup keys are matchWorld*100 + matchCup. For example, world 1 and cup 3 give
					// 103.
					MatchCupInfo ci = DogDatabase.Instance().getMatchCup(DogDatabase.Instance().matchWorld * 100 + DogDatabase.Instance().matchCup);
					if (ci != null) {
						CupLab.text = ci.name;
					}
				}
				else{
					selectPVP();
				}
				
				DogDatabase.Instance().matchBack = false;
				
				// The guide advances only at these specific GuideID/GuideStep pairs. The step 6
				// check happens only on return from a match, and the two step 2 checks run on
				// every entry.
				if (DogDatabase.Instance().mainUser.GuideID == 10130 && DogDatabase.Instance().mainUser.GuideStep == 6) {
					UserGuide.Instance().SetGuide();
				}
			}	
			if (DogDatabase.Instance().mainUser.GuideID == 10130 && DogDatabase.Instance().mainUser.GuideStep == 2) {
				UserGuide.Instance().SetGuide();
			}	
			if (DogDatabase.Instance().mainUser.GuideID == 10220 && DogDatabase.Instance().mainUser.GuideStep == 2) {
				UserGuide.Instance().SetGuide();
			}	
			
			// Starts the timer used by Update, so the first star appears about 0.8s after the
			// scene starts.
			SetRunTime();
		}
	}
	
	void Update () {
		if(bShowNewScore){
			// One star is lit per 0.8s interval until showStar exceeds newScore. With newScore 2,
			// stars 1 and 2 light at about 0.8s and 1.6s, and then the flag turns off.
			if(GetRunTime() > 0.8f && DogDatabase.Instance().newScore >= showStar && showObj != null){
				UISprite[] slist = showObj.GetComponentsInChildren<UISprite>();
				foreach(UISprite spr in slist){
					// Stages 5, 10 and 15 are boss stages with a single star, StarSpr3. For them,
					// each iteration relights that same star and animation instead of stepping
					// through StarSpr1..3.
					if(DogDatabase.Instance().newScoreMatchNum != 15 && DogDatabase.Instance().newScoreMatchNum != 5 && DogDatabase.Instance().newScoreMatchNum != 10){
						if(spr.name == "StarSpr" + showStar){
							spr.spriteName = "pic_star";
							TweenScale ts = spr.GetComponent<TweenScale>();
							ts.enabled = true;
						}
						if(spr.name == "Ani" + showStar){
							UISpriteAnimation sa = spr.GetComponent<UISpriteAnimation>();
							sa.enabled = true;
						}
					}
					else{
						if(spr.name == "StarSpr3"){
							spr.spriteName = "pic_star";
							TweenScale ts = spr.GetComponent<TweenScale>();
							ts.enabled = true;
						}
						if(spr.name == "Ani3"){
							UISpriteAnimation sa = spr.GetComponent<UISpriteAnimation>();
							sa.enabled = true;
						}
					}
				}
				
				showStar++;
				// The timer restarts after each star, so the next one waits another 0.8s.
				SetRunTime();
				if(DogDatabase.Instance().newScore < showStar){
					bShowNewScore = false;
				}
			}		
		}
	}

	private float GetRunTime(){
		return Time.time - StateStartTime;
	}
	private void SetRunTime(){
		StateStartTime = Time.time;
	}
	private void setLock(){		
		// World ids are 1-based. id 1 maps to WorldLock[0], and a negative lockState shows the
		// lock.
		foreach (var wd in DogDatabase.Instance().matchWorldList) {
			if(wd.Value.lockState < 0){
				WorldLock[wd.Value.id - 1].enabled = true;
			}
			else{
				WorldLock[wd.Value.id - 1].enabled = false;
			}
		}
		
		foreach (var md in DogDatabase.Instance().matchCupList) {
			// Only cups with id below 200 get a lock icon, since World1CupLock covers a single
			// world. id % 100 - 1 gives the index, so id 103 uses World1CupLock[2].
			if(md.Value.id < 200){
				int i = md.Value.id % 100 - 1;
				if(md.Value.lockState < 0){
					World1CupLock[i].enabled = true;
				}
				else{
					World1CupLock[i].enabled = false;
				}
			}						
		}	
	}
	
	/// <summary>
	/// Asks the server for the enemy setup of the chosen PVE stage. Only PVE mode sends, and the
	/// wait indicator stays up until GetStageDiff handles the reply.
	/// </summary>
	public void reqStageDiff(){
		if(DogDatabase.Instance() == null){
			return;
		}
		if(DogDatabase.Instance().matchType != MatchType.MATCHTYPE_PVE){
			return;
		}
		
		WWWForm form = new WWWForm();	
		form.AddField( "worldId", DogDatabase.Instance().matchWorld );	
		form.AddField( "gateId", DogDatabase.Instance().matchCup );	
		form.AddField( "subId", DogDatabase.Instance().matchNum );
		form.AddField( "petId", DogDatabase.Instance().matchDog );
		form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id );
        WebNetwork.Instance().Request("/Game/getSubDiff", form, new ProtoCallback(GetStageDiff));
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// Server reply for the stage: fills up to three matchEnemy entries and the player's own speed
	/// and strength, then loads the race. On any failure it shows the message and clears the wait
	/// indicator. On success the indicator is left up while the scene changes.
	/// </summary>
	private void GetStageDiff(bool ok, string text)	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				DogDatabase.Instance().matchType = MatchType.MATCHTYPE_PVE;
				
				JsonData enemy = cmd.data["enemy"];				
				int strength = (int)enemy["strength"];
				string speed = (string)enemy["speed"];
				// The enemy speed arrives as a string, unlike the integer fields, and is parsed to
				// float.
				float eSpeed = float.Parse(speed);			
				int AI = (int)enemy["diff"];
				DogDatabase.Instance().matchDogNum = (int)enemy["count"];
				JsonData names = enemy["names"];
				
				for (int i = 0; i < names.Count; i++) {
					// Only the first min(3, count) names are used. Extra names are skipped and
					// missing ones leave the remaining enemy slots untouched.
					if (i < 3 && i < DogDatabase.Instance().matchDogNum) {
						// Later enemies get slightly lower speed and AI. Random.Range(0, 2) with
						// integers returns 0 or 1, so enemy i's AI is either diff or diff - i, and
						// its speed drops by up to 0.01*i.
						DogDatabase.Instance().matchEnemy[i].speed = eSpeed - i * Random.Range(0, 0.01f);
						DogDatabase.Instance().matchEnemy[i].AI = AI - i * Random.Range(0, 2);
						DogDatabase.Instance().matchEnemy[i].hp = strength;
						DogDatabase.Instance().matchEnemy[i].name = (string)names[i];
					}
				}
				
				JsonData self = cmd.data["pet"];
				int dSpeed = (int)self["speed"];
				// Converts the server speed stat into a run speed: 1.2 plus 0.001 per point above
				// 40. A stat of 140 gives 1.3, and 40 gives 1.2.
				DogDatabase.Instance().matchDogSpeed = 1.2f + (dSpeed - 40) * 0.001f;
				DogDatabase.Instance().matchDogStrength = (int)self["strength"];
				
				// Completed missions and active gifts come back with every successful reply and
				// are stored before moving on.
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
				DogDatabase.Instance().gameState = GameState.GAMESTATE_MATCH;
				DogDatabase.Instance().LoadingScene = "Run";
				Application.LoadLevel("Loading");
			}
			else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
				UIManager.Instance().setSendWait(false);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
			UIManager.Instance().setSendWait(false);
		}
    }
	
	/// <summary>
	/// Refreshes the three dog slots on both the PVE pet panel and the PVP panel from
	/// mainUser.dogs. Filled slots show the head texture, stats and energy bars, and an empty slot
	/// (id 0 or less) has its widgets hidden and cleared.
	/// </summary>
	public void OpenSet(){
		if (DogDatabase.Instance() != null){
            for (int i = 0; i < 3; i++){
                if (DogDatabase.Instance().mainUser.dogs[i] > 0){
					DogTex[i].gameObject.SetActiveRecursively(true);
					checkBack[i].gameObject.SetActiveRecursively(true);
                    DogInfo selInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
                    if (selInfo != null) {
						// The head texture is chosen by the dog's veins value, and the same
						// texture is reused for the PVP head below.
						Texture texture = Resources.Load("Texture/MainHead/mainhead_" + selInfo.veins, typeof(Texture2D)) as Texture;
						DogTex[i].material.SetTexture("_MainTex", texture);
						SpeedLab[i].text = selInfo.speed.ToString();
						StrengthLab[i].text = selInfo.strength.ToString();
						SpellLab[i].text = selInfo.charm.ToString();
						EnergyLab[i].text = selInfo.energy + "/" + selInfo.energyMax;
						
						//新血条
						float maxE = 104 * selInfo.energy / selInfo.energyMax;
						if(maxE > 104f){
							maxE = 104f;
						}
						SliEnergy[i].transform.localScale = new Vector3(maxE, 22, 1);
						
						//宠物竞技
						SelectPVPPet[i].SetActiveRecursively(true);
						// The PVP bar uses the same ratio over 94 units, capped at 94.
						float pvpE = 94 * selInfo.energy / selInfo.energyMax;
						if(pvpE > 94f){
							pvpE = 94f;
						}
						PVPNameLab[i].text = selInfo.name;
						PVPLvLab[i].text = "Lv." + selInfo.level;
						PVPEnergyLab[i].text = selInfo.energy + "/" + selInfo.energyMax;
						PVPRankLab[i].text = "排名:" + selInfo.PvPrank;
						PVPSliEnergy[i].transform.localScale = new Vector3(pvpE, 22, 1);
						
						PVPDogTex[i].material.SetTexture("_MainTex", texture);
					}
					else{
						// A slot whose dog id is set but not found in the database hides only its
						// PVP entry. The PVE head and stat labels keep their previous contents.
						SelectPVPPet[i].SetActiveRecursively(false);
					}
                }
                else { 
					DogTex[i].gameObject.SetActiveRecursively(false);
					checkBack[i].gameObject.SetActiveRecursively(false);
					SpeedLab[i].text = string.Empty;
					StrengthLab[i].text = string.Empty; 
					SpellLab[i].text = string.Empty; 
					EnergyLab[i].text = string.Empty;
					
					SliEnergy[i].transform.localScale = new Vector3(0, 22, 1);
					
					SelectPVPPet[i].SetActiveRecursively(false);
                }
            }
			
			WorldLab.text = string.Empty; 
			CupLab.text = string.Empty; 
        }
	}
	
	/// <summary>
	/// Leaves the selection screens. It sets the next scene to "Room" and lets the fade-out call
	/// EnterLoading when it finishes.
	/// </summary>
	void closeMatch(){
		DogDatabase.Instance().LoadingScene = "Room";
		ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
		ClipAlphaCtrl.Instance().FadeOut();
	}

	/// <summary>
	/// Rebuilds the stage grid for the current world and cup. It tries stages 1 to 15 and skips any
	/// missing ones. Each item shows its number or lock, its stars, and a boss head on stages 5, 10
	/// and 15. Each item's StartMatchScript gets the lock state and stage number, with this object
	/// as its target.
	/// </summary>
	void setMatch(){
		if (DogDatabase.Instance() == null) {
			return;
		}	
		int key = DogDatabase.Instance().matchWorld * 100 + DogDatabase.Instance().matchCup;
		MatchCupInfo ci = DogDatabase.Instance().getMatchCup(key);
		if (ci != null) {
			MatchScoreLab.text = ci.score + "/" + ci.totalScore;
		}
		
		// The list is cleared and repositioned before refilling, and repositioned again with
		// scroll transforms updated at the end, so the draggable panel fits the new item set.
		UITableEx SelectItem = SelectMatch.GetComponentInChildren<UITableEx>();
		SelectItem.ClearItem();
		UIGrid grid = SelectItem.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		
		for(int i = 1; i < 16; i ++){
			// Stage keys are world*10000 + cup*100 + stage. World 1, cup 2 and stage 7 give 10207.
			int nkey = DogDatabase.Instance().matchWorld * 10000 + DogDatabase.Instance().matchCup * 100 + i;
			MatchStageInfo si = DogDatabase.Instance().getMatchStage(nkey);
			
			if (si == null){
				continue;
			}
			GameObject item = SelectItem.AddItem("task" + nkey);
			UISprite[] slist = item.GetComponentsInChildren<UISprite>();
			UILabel[] llist = item.GetComponentsInChildren<UILabel>();
			UITexture itex = item.GetComponentInChildren<UITexture>();				
			// The head material is copied per item so each boss head keeps its own texture.
			Material mainmat = (Material)Instantiate(itex.material);
			itex.material = mainmat;																																							
			
			bool bScore = true;
			// The stage just finished on return from a race draws dark stars (bScore false), so
			// Update can light them in turn instead of showing them already earned.
			if(DogDatabase.Instance().matchBack){
				if(DogDatabase.Instance().newScoreMatchNum == i){
					bShowNewScore = true;
					bScore = false;
					showObj = item;
				}
			}
			foreach(UILabel ll in llist){
				if(ll.name == "Label_num"){
					// A negative lockState marks a locked stage: no number is shown and the
					// MatchNum lock sprite is enabled.
					if(si.lockState < 0){
						ll.text = string.Empty;
					}
					else{
						if(i != 15 && i != 5 && i != 10){
							ll.text = i.ToString();
						}
						else{
							ll.text = string.Empty;
							ll.transform.localScale = new Vector3(30, 30, 1);
						}
					}
				}				
				if(ll.name == "Label_boss"){
					if(i == 5 || i == 10 || i == 15){
						ll.text = "BOSS";
					}
					else{
						ll.text = string.Empty;
					}	
				}		
			}

			foreach(UISprite sl in slist){
				if(sl.name == "MatchNum"){
					if(si.lockState < 0){
						sl.enabled = true;
					}
					else{
						sl.enabled = false;
					}
				}
				if(sl.name == "StarSpr1"){
					if(i != 15 && i != 5 && i != 10){
						// Normal stages show two stars. The first is lit at lockState 1 or more,
						// the second at 2 or more, so lockState 1 shows one bright and one dark
						// star.
						if(si.lockState >= 1 && bScore){
							sl.spriteName = "pic_star";
						}
						else{
							sl.spriteName = "pic_stardark";
						}
					}		
					else{
						sl.enabled = false;
					}
				}
				if(sl.name == "StarSpr2"){
					if(i != 15 && i != 5 && i != 10){
						if(si.lockState >= 2 && bScore){
							sl.spriteName = "pic_star";
						}
						else{
							sl.spriteName = "pic_stardark";
						}
					}	
					else{
						sl.enabled = false;
					}
				}
				if(sl.name == "StarSpr3"){
					// A boss stage shows only StarSpr3, lit once lockState reaches 1.
					if(i == 15 || i == 5 || i == 10){
						if(si.lockState >= 1 && bScore){
							sl.spriteName = "pic_star";
						}
						else{
							sl.spriteName = "pic_stardark";
						}
					}	
					else{
						sl.enabled = false;
					}
				}
			}
			
			if(i == 5 || i == 10 || i == 15){
				itex.enabled = true;
				if(DogDatabase.Instance().getMatchBoss(nkey) != null){
					Texture2D headTex2D = (Texture2D)Resources.Load("Texture/MainHead/mainhead_" + DogDatabase.Instance().getMatchBoss(nkey).headId);
					itex.material.SetTexture("_MainTex", headTex2D);
				}
			}
			else{
				itex.enabled = false;
			}
			
			StartMatchScript js = item.GetComponent<StartMatchScript>();
			js.lockState = si.lockState;
			js.matchNum = i;
			js.target = this.gameObject;
		}

		grid.Reposition();
		UIDraggablePanel dPanel = SelectMatch.GetComponentInChildren<UIDraggablePanel>();
		dPanel.gameObject.SendMessage("UpdateTransforms");
		dPanel.ResetPosition();		
	}

	/// <summary>
	/// Selects world 1 and opens the cup panel showing its name. Other worlds have no handler here.
	/// </summary>
	void selectCity1(){
		UIManager.Instance().Switch("Panel_selCup");

		if(DogDatabase.Instance() != null){
			DogDatabase.Instance().matchWorld = 1;
			MatchWorldInfo wi = DogDatabase.Instance().getMatchWorld(1);
			if (wi != null) {
				WorldLab.text = wi.name;
			}
		}			
	}
	
	void CloseSelCup(){
		UIManager.Instance().Switch("Panel_selCity");
		UIDraggablePanel dPanel = SelectCity.GetComponentInChildren<UIDraggablePanel>();
		dPanel.ResetPosition();
		WorldLab.text = string.Empty;
	}

	/// <summary>
	/// Selects cup 1 of the current world without the lock check that selectCup applies.
	/// </summary>
	void selectCup1(){		
		if (DogDatabase.Instance() != null) {
			DogDatabase.Instance().matchCup = 1;
			setMatch();
		}
		UIManager.Instance().Switch("Panel_selMatch");		
	}
	
	void	CloseSelectPet(){
		UIManager.Instance().Switch("Panel_selMatch");
	}

	/// <summary>
	/// Dispatches the head check buttons by object name "Dog1".."Dog3" to the matching slot.
	/// </summary>
	void OnCheckHead(UICheckButton button)
	{
		if (button.name == "Dog1")
		{
			selectpet1();
		}
		
		if (button.name == "Dog2")
		{
			selectpet2();
		}
		
		if (button.name == "Dog3")
		{
			selectpet3();
		}		
    }
	
	void selectpet1(){
		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[0];
	}
	
	/// <summary>
	/// Slots 2 and 3 change matchDog only when a dog is present. Otherwise the earlier choice
	/// stays.
	/// </summary>
	void selectpet2(){
		if (DogDatabase.Instance().mainUser.dogs[1] > 0) {
			DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[1];
		}
	}
	
	void selectpet3(){
		if (DogDatabase.Instance().mainUser.dogs[2] > 0) {
			DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[2];
		}
	}
	
	/// <summary>
	/// Starts the PVE request only if the chosen pet's needs are all high enough. Otherwise it
	/// lists the failing needs in a message box.
	/// </summary>
	void StartMatch(){
		if (checkDogState()) {	
			reqStageDiff();
		}	
		else {
			string tips = "状态不佳( " + getDogState() + ")不能参加比赛";
			UIManager.Instance().MsgBoxOK(tips, null);
		}
	}
	
	/// <summary>
	/// Callback taking a yes/no answer. The request runs only on true.
	/// </summary>
	void sendReq(bool yes) {
        if (yes){
			reqStageDiff();
        }
    }
	
	/// <summary>
	/// A dog missing from the database passes the check. For a found dog, any of the four needs
	/// below needNum fails it.
	/// </summary>
	bool checkDogState(){
		DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().matchDog);
		if (info != null) {
			if (info.hungry < needNum) {
				return false;
			}
			
			if (info.thirsty < needNum) {
				return false;
			}
			
			if (info.clean < needNum) {
				return false;
			}
			
			if (info.happy < needNum) {
				return false;
			}							
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds the list of needs below needNum, wrapped in NGUI colour markup ([FFFF00] ... [-]). It
	/// returns an empty string if the dog is not found.
	/// </summary>
	string getDogState(){
		string tips = string.Empty;
		DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().matchDog);
		if (info != null) {
			tips += "[FFFF00]";
			
			if (info.hungry < needNum) {
				tips += "饥饱 ";
			}
			
			if (info.thirsty < needNum) {
				tips += "口渴 ";
			}
			
			if (info.clean < needNum) {
				tips += "清洁 ";
			}
			
			if (info.happy < needNum) {
				tips += "开心 ";
			}
			tips += "[-]";
		}
		
		return tips;
	}
	void CloseSelectMatch(){
		UIManager.Instance().Switch("Panel_selCup");
		UIDraggablePanel dPanel = SelectCup.GetComponentInChildren<UIDraggablePanel>();
		dPanel.ResetPosition();
		CupLab.text = string.Empty;
		bShowNewScore = false;
	}
	
	/// <summary>
	/// Opens the pet panel for stage num. It stores matchNum, rebuilds the grid (which also stops
	/// any star animation), then fills the stage number, reward item icons and star row for that
	/// stage.
	/// </summary>
	void selectMatch(int num){
		bShowNewScore = false;
		DogDatabase.Instance().matchNum = num;
		setMatch();
		int key = DogDatabase.Instance().matchWorld * 10000 + DogDatabase.Instance().matchCup * 100 + num;
		MatchStageInfo si = DogDatabase.Instance().getMatchStage(key);
		if (si != null) {
			// The stage number is the last two digits of the stage id, so id 10207 shows 7.
			int bnum = si.id % 100;
			MatchNumLab.text = bnum.ToString();
			for(int i = 0; i < 3; i++){	
				MatchStar[i].enabled = true;
				ItemTex[i].spriteName = "item_" + si.item[i];
				// Normal stages use stars 0 and 1, lit while lockState > i, so lockState 2 lights
				// both. Star 2 is hidden.
				if(bnum != 15 && bnum != 5 && bnum != 10){
					if(si.lockState > i){			
						MatchStar[i].spriteName = "pic_star";
					}
					else{			
						MatchStar[i].spriteName = "pic_stardark";
					}
					
					if(i == 2){
						MatchStar[i].enabled = false;
					}
				}
				else{
					// Boss stages show only star 2, lit once lockState is above 0.
					if(i == 2){
						if(si.lockState > 0){			
							MatchStar[i].spriteName = "pic_star";
						}
						else{			
							MatchStar[i].spriteName = "pic_stardark";
						}
					}
					else{
						MatchStar[i].enabled = false;
					}
				}
			}
		}
		
		// The head selection is reset to the first button each time the pet panel opens.
		headUcg.Checked(headUcg.buttonList[0]); 
		headUcg.buttonList[0].SetCheck(true);
		
		UIManager.Instance().Switch("Panel_selectpet");
	}
	
	/// <summary>
	/// Chooses cup num of the current world. A missing or locked cup returns before the panel
	/// switch, so the cup panel stays open.
	/// </summary>
	void selectCup(int num){
		if (DogDatabase.Instance() != null) {
			MatchCupInfo ci = DogDatabase.Instance().getMatchCup(DogDatabase.Instance().matchWorld * 100 + num);
			if (ci == null) {
				return;
			}
			
			if (ci.lockState < 0) {
				return;
			}
			
			CupLab.text = ci.name; 
			DogDatabase.Instance().matchCup = num;
			setMatch();
		}	
		
		UIManager.Instance().Switch("Panel_selMatch");		
	}
	
	/// <summary>
	/// Switches back to PVE mode. It resets the tab backgrounds and labels, defaults the racer to
	/// slot 0, and empties the PVP opponent list.
	/// </summary>
	void selectPVE(){
		UIManager.Instance().Switch("Panel_selCity");		
		
		DogDatabase.Instance().matchType = MatchType.MATCHTYPE_PVE;
		
		selMatchBack[0].spriteName = "pic_back2";
		selMatchBack[0].transform.localScale = new Vector3(400, 90, 1);

		selMatchBack[1].spriteName = "pic_back6";
		selMatchBack[1].transform.localScale = new Vector3(400, 70, 1);
		
		SelectPVEHead.SetActiveRecursively(true);
		
		WorldLab.text = string.Empty; 
		CupLab.text = string.Empty;	
		
		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[0];
		
		UITableEx SelectItem = TargetList.GetComponentInChildren<UITableEx>();
		SelectItem.ClearItem();
	}

	/// <summary>
	/// Shows the PVP panel, selects the first pet (which rebuilds the opponent list), and replays
	/// every TweenPosition under the now-current panel from its start.
	/// </summary>
	void selectPVP(){
		UIManager.Instance().Switch("Panel_selPVP");
		DogDatabase.Instance().matchType = MatchType.MATCHTYPE_PVP;
		
		selMatchBack[1].spriteName = "pic_back2";
		selMatchBack[1].transform.localScale = new Vector3(400, 90, 1);

		selMatchBack[0].spriteName = "pic_back6";
		selMatchBack[0].transform.localScale = new Vector3(400, 70, 1);
		
		selPvpPet1();
		
		SelectPVEHead.SetActiveRecursively(false);
		
		// GetCurPanel is read after Switch, so the tweens restarted are those of Panel_selPVP.
		TweenPosition[] tList = UIManager.Instance().GetCurPanel().gameObject.GetComponentsInChildren<TweenPosition>() as TweenPosition[];
		foreach(TweenPosition t in tList){
			t.enabled = true;
			t.Reset();
		}
	}
	
	/// <summary>
	/// When the database asks for fresh ranks, the panel opens from the GetRank callback once they
	/// arrive. Otherwise it opens at once with the ranks already held.
	/// </summary>
	void OpenPVP(){
		if(DogDatabase.Instance().reqPVP){
			reqRank();
		}
		else{
			selectPVP();
		}
	}
	
	/// <summary>
	/// The three selPvpPet handlers differ only in slot index. Each highlights its slot with
	/// pic_back9, shows only that slot's start button, and rebuilds the opponent list.
	/// </summary>
	void selPvpPet1(){
		selPvpPet = 0;

		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[selPvpPet];
		selPVPPetBack[0].spriteName = "pic_back9";
		selPVPPetBack[1].spriteName = "pic_back10";
		selPVPPetBack[2].spriteName = "pic_back10";	
		StartPVP[0].SetActiveRecursively(true);
		StartPVP[1].SetActiveRecursively(false);
		StartPVP[2].SetActiveRecursively(false);
		
		setTargetList();
	}
	
	void selPvpPet2(){
		selPvpPet = 1;
		
		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[selPvpPet];
		selPVPPetBack[1].spriteName = "pic_back9";
		selPVPPetBack[0].spriteName = "pic_back10";
		selPVPPetBack[2].spriteName = "pic_back10";	
		
		StartPVP[1].SetActiveRecursively(true);
		StartPVP[0].SetActiveRecursively(false);
		StartPVP[2].SetActiveRecursively(false);
		
		setTargetList();
	}

	void selPvpPet3(){
		selPvpPet = 2;
		
		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[selPvpPet];
		selPVPPetBack[2].spriteName = "pic_back9";
		selPVPPetBack[1].spriteName = "pic_back10";
		selPVPPetBack[0].spriteName = "pic_back10";	
		StartPVP[2].SetActiveRecursively(true);
		StartPVP[1].SetActiveRecursively(false);
		StartPVP[0].SetActiveRecursively(false);
		
		setTargetList();
	}
	
	/// <summary>
	/// Fills the opponent list for the chosen pet from its PVPInfoList and scrolls so the player's
	/// own entry (type 3) is in view. Type 1 entries get a match button, type 2 a different
	/// background, and type 3 shows points and the reward button or countdown.
	/// </summary>
	void setTargetList(){
		UITableEx SelectItem = TargetList.GetComponentInChildren<UITableEx>();
		SelectItem.ClearItem();
		UIGrid grid = SelectItem.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		UIDraggablePanel dPanel = TargetList.GetComponentInChildren<UIDraggablePanel>();
		dPanel.gameObject.SendMessage("UpdateTransforms");
		dPanel.ResetPosition();
		
		DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selPvpPet]);
		if(info == null){
			return;
		}
		
		// Scroll target row. It defaults to 8 when no type 3 entry exists, and otherwise becomes
		// the 1-based position of the last type 3 entry.
		int itemH = 8;
		int n = 1;
		foreach(PVPInfo pi in info.PVPInfoList){
			GameObject item = SelectItem.AddItem("Target" + n);
			UILabel[] ilist = item.GetComponentsInChildren<UILabel>();
			foreach(UILabel il in ilist){
				if(il.name == "NameLab"){
					il.text = pi.name;
				}
				if(il.name == "LvLab"){
					il.text = "Lv." + pi.level;
				}
				if(il.name == "RankLab"){
					il.text = "排名: " + pi.rank;
				}
				if(il.name == "MasterLab"){
					if(pi.type != 3){
						il.text = "主人: " + pi.master;
					}
					else{
						il.text = "积分: " + DogDatabase.Instance().mainUser.point;
					}
				}
				if(il.name == "GetTimeLab"){
					if(pi.type != 3){
						il.text = string.Empty;
					}
					else{
						// Countdown to the next reward. For example, 3725 seconds left shows 1
						// hour and "02" minutes, since stime % 3600 / 60 is 2 and "d2" pads it.
						// Once the time is reached the label keeps whatever the item was created
						// with.
						if(info.nextTime > RunMgr.Instance().GetSyncTime()){
							int stime = info.nextTime - RunMgr.Instance().GetSyncTime();
							int point = info.point;
							il.text = stime / 3600 + "小时" + (stime % 3600 / 60).ToString("d2") + "分后\n\n可领取\n" + point + "积分";
						}
					}
				}
			}
			
			UITexture[] slist = item.GetComponentsInChildren<UITexture>();
			foreach(UITexture sl in slist){
				if(sl.name == "HeadTex"){
					Texture texture = Resources.Load("Texture/MainHead/mainhead_" + pi.head, typeof(Texture2D)) as Texture;
					Material mat = (Material)(Instantiate(sl.material) as Material);
					mat.SetTexture("_MainTex", texture);
					sl.material = mat;
				}
			}
			
			UIImageButton[] ulist = item.GetComponentsInChildren<UIImageButton>();
			foreach(UIImageButton ul in ulist){
				if(ul.name == "MatchButton"){
					if(pi.type != 1){
						ul.gameObject.SetActiveRecursively(false);	
					}
				}
				
				if(ul.name == "GetButton"){
					if(pi.type != 3){
						ul.gameObject.SetActiveRecursively(false);	
					}
					else{
						// The reward button appears only for the player's own entry once nextTime
						// has passed on the synced server clock.
						if(info.nextTime <= RunMgr.Instance().GetSyncTime()){
							ul.gameObject.SetActiveRecursively(true);	
						}
						else{
							ul.gameObject.SetActiveRecursively(false);	
						}
					}
				}
			}			
			
			UISlicedSprite[] tlist = item.GetComponentsInChildren<UISlicedSprite>();		
			foreach(UISlicedSprite tl in tlist){
				if(tl.name == "Back"){
					if(pi.type == 2){
						tl.spriteName = "pic_back8";
					}

					if(pi.type == 3){
						tl.spriteName = "pic_back9";
					}
				}
			}				
			
			if(pi.type == 3){
				itemH = n;
			}
			
			PVPSelInfo ps = item.GetComponentInChildren<PVPSelInfo>();
			// Each row's PVPSelInfo carries its PVPInfo and this object as target, so button
			// presses come back to StartPVPMatch or GetMyScore with that entry.
			ps.pvpInfo = pi;
			ps.target = this.gameObject;
			n ++;
		}

		grid.Reposition();
		dPanel.gameObject.SendMessage("UpdateTransforms");
		// Scroll offset: 110 units per row, less 280. itemH 3 gives 50 and the default 8 gives
		// 600. The clip centre and the panel position move in opposite directions by the same
		// amount, so the view shifts without moving the content relative to the clip.
		float dy = 110 * itemH - 280 + Random.Range(0, 0.1f);
		Vector4 clip = dPanel.mPanel.clipRange;
		clip.y = -dy;
		dPanel.mPanel.clipRange = clip;
		dPanel.gameObject.transform.localPosition = new Vector3(dPanel.transform.localPosition.x, dy, dPanel.gameObject.transform.localPosition.z);
	}
	
	/// <summary>
	/// Clears the report list before returning, since GetReqPVPReport leaves old rows when the
	/// server returns none.
	/// </summary>
	void closeResult(){
		UITableEx SelectItem = ResultList.GetComponentInChildren<UITableEx>();
		SelectItem.ClearItem();
		selectPVP();
	}
	
	/// <summary>
	/// Opens the report panel, replays its tween if present, and requests the PVP report list.
	/// GetReqPVPReport clears the wait indicator in every case.
	/// </summary>
	void OpenResult(){
		UIManager.Instance().Switch("Panel_Result");
		TweenPosition tw = UIManager.Instance().GetCurPanel().gameObject.GetComponent<TweenPosition>();
			if(tw != null){
			tw.enabled = true;
			tw.Reset();
		}
		
		WWWForm form = new WWWForm();	
		form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id );
        WebNetwork.Instance().Request("/Rank/reportList", form, new ProtoCallback(GetReqPVPReport));
		UIManager.Instance().setSendWait(true);		
	}
	
	private void GetReqPVPReport(bool ok, string text)	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				JsonData reports = cmd.data["reports"];
				// The list is rebuilt only when at least one report arrives. Each row shows the
				// content, rank info and time strings as given.
				if(reports.Count > 0){
					UITableEx SelectItem = ResultList.GetComponentInChildren<UITableEx>();
					SelectItem.ClearItem();
					UIGrid grid = SelectItem.gameObject.GetComponent<UIGrid>();
					grid.Reposition();
					UIDraggablePanel dPanel = ResultList.GetComponentInChildren<UIDraggablePanel>();
					dPanel.gameObject.SendMessage("UpdateTransforms");
					dPanel.ResetPosition();
					
					for(int i = 0; i < reports.Count; i++){
						GameObject item = SelectItem.AddItem("List" + i);
						UILabel[] ilist = item.GetComponentsInChildren<UILabel>();
						foreach(UILabel il in ilist){
							if(il.name == "ResultLab"){
								il.text = (string)reports[i]["content"];
							}
							if(il.name == "RankLab"){
								il.text = (string)reports[i]["rankinfo"];
							}
							if(il.name == "TimeLab"){
								il.text = (string)reports[i]["stime"];
							}
						}
					}
					grid.Reposition();
					dPanel.gameObject.SendMessage("UpdateTransforms");
					dPanel.ResetPosition();
				}
				
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
    }	

	/// <summary>
	/// Only type 1 entries can be challenged. Other types are ignored here even after selPvpInfo is
	/// stored.
	/// </summary>
	void StartPVPMatch(PVPInfo pvpInfo){
		selPvpInfo = pvpInfo;
		if(pvpInfo.type == 1){
			if (checkDogState()) {	
				ReqPVP();
			}	
			else{
				string tips = "状态不佳( " + getDogState() + ")不能参加比赛";
				UIManager.Instance().MsgBoxOK(tips, null);
			}
		}
	}
	
	void sendReqPVP(bool yes) {
        if (yes){
			ReqPVP();
        }
    }
	
	/// <summary>
	/// Sends the challenge with the opponent's rank and pet id and the player's own pet id and
	/// rank. It does nothing outside PVP mode or when the chosen slot's dog is not found.
	/// </summary>
	void ReqPVP(){
		if(DogDatabase.Instance().matchType != MatchType.MATCHTYPE_PVP){
			return;
		}	
		DogInfo myInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selPvpPet]);
		if(myInfo == null){
			return;
		}
		WWWForm form = new WWWForm();	
		form.AddField( "rank", selPvpInfo.rank );
		form.AddField( "petId", selPvpInfo.id);
		form.AddField("myPetId", myInfo.id );
		form.AddField("myPetRank", myInfo.PvPrank );
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id );
        WebNetwork.Instance().Request("/Rank/challenge", form, new ProtoCallback(GetPVP));
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// Challenge reply: sets up one enemy with speed, AI and strength, plus its appearance and
	/// decoration levels for display, the map id and the player's own stats, then loads the race.
	/// Failures show a message and clear the wait indicator.
	/// </summary>
	private void GetPVP(bool ok, string text)	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				DogDatabase.Instance().matchType = MatchType.MATCHTYPE_PVP;
				int strength = (int)cmd.data["strength"];
				int speed = (int)cmd.data["speed"];		
				int AI = (int)cmd.data["diff"];
				DogDatabase.Instance().matchDogNum = 1;
				// Uses the same speed formula as the player's dog: 1.2 + (speed - 40) * 0.001, so
				// 60 gives 1.22.
				DogDatabase.Instance().matchEnemy[0].speed = 1.2f + (speed - 40) * 0.001f;
				DogDatabase.Instance().matchEnemy[0].AI = AI;
				DogDatabase.Instance().matchEnemy[0].hp = strength;
				DogDatabase.Instance().matchEnemy[0].name = (string)cmd.data["name"];
				DogDatabase.Instance().matchPvpEnemy.id = (int)cmd.data["petId"];
				DogDatabase.Instance().matchPvpEnemy.raceId = (int)cmd.data["raceId"];
				DogDatabase.Instance().matchPvpEnemy.veins = (int)cmd.data["veins"];
				DogDatabase.Instance().matchPvpEnemy.head_decoration = (int)cmd.data["head"];
				DogDatabase.Instance().matchPvpEnemy.eye_decoration = (int)cmd.data["eye"];
				DogDatabase.Instance().matchPvpEnemy.neck_decoration = (int)cmd.data["neck"];
				DogDatabase.Instance().matchPvpEnemy.body_decoration = (int)cmd.data["body"];
				DogDatabase.Instance().matchPvpEnemy.foot_decoration = (int)cmd.data["foot"];
				
				DogDatabase.Instance().matchPvpEnemy.head_Lv = (int)cmd.data["headLv"];
				DogDatabase.Instance().matchPvpEnemy.eye_Lv = (int)cmd.data["eyeLv"];
				DogDatabase.Instance().matchPvpEnemy.body_Lv = (int)cmd.data["bodyLv"];
				DogDatabase.Instance().matchPvpEnemy.neck_Lv = (int)cmd.data["neckLv"];
				DogDatabase.Instance().matchPvpEnemy.foot_Lv = (int)cmd.data["footLv"];
				
				DogDatabase.Instance().PVPMap = (int)cmd.data["mapId"];
				int dStrenght = (int)cmd.data["selfStren"];
				int dSpeed = (int)cmd.data["selfSpeed"];
				DogDatabase.Instance().matchDogSpeed = 1.2f + (dSpeed - 40) * 0.001f;
				DogDatabase.Instance().matchDogStrength = dStrenght;

				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
				DogDatabase.Instance().gameState = GameState.GAMESTATE_MATCH;
				DogDatabase.Instance().LoadingScene = "Run";
				Application.LoadLevel("Loading");
			}
			else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
				UIManager.Instance().setSendWait(false);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
			UIManager.Instance().setSendWait(false);
		}
    }
	
	void reqRank(){		
		WWWForm form = new WWWForm();
		form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id );		
        WebNetwork.Instance().Request("/Rank/query", form, new ProtoCallback(GetRank));
		UIManager.Instance().setSendWait(true);
	}

	/// <summary>
	/// Stores the new ranks. If the reqPVP flag was set it clears it, opens the PVP panel and
	/// refreshes the rank labels on all filled slots. Otherwise it just rebuilds the opponent list
	/// with the new ranks.
	/// </summary>
	private void GetRank(bool ok, string text){
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				DogDatabase.Instance().AddRank(cmd.data["pets"]);
				if(DogDatabase.Instance().reqPVP){
					DogDatabase.Instance().reqPVP = false;
					selectPVP();
					for(int i = 0; i < 3; i++){
						if (DogDatabase.Instance().mainUser.dogs[i] > 0) {
							DogInfo selInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
							if(selInfo != null){
								PVPRankLab[i].text = "排名: " + selInfo.PvPrank;					
							}					
						}
					}
				}
				else{
					setTargetList();					
				}
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);		
    }

	/// <summary>
	/// Claims points for the player's own entry. The pvpInfo id is looked up as one of the player's
	/// dogs, and nothing is sent while its nextTime is still in the future or if the dog is not
	/// found.
	/// </summary>
	void GetMyScore(PVPInfo pvpInfo){
		DogInfo petInfo = DogDatabase.Instance().GetDog(pvpInfo.id);
		if(petInfo != null){
			if(petInfo.nextTime > RunMgr.Instance().GetSyncTime()){
				UIManager.Instance().MsgBoxOK("还没到领取时间", null);
			}
			else{
				WWWForm form = new WWWForm();
				form.AddField( "petId", petInfo.id );
				form.AddField( "rank", petInfo.PvPrank );
				form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id );
				WebNetwork.Instance().Request("/Rank/rewards", form, new ProtoCallback(GetRewards));
				UIManager.Instance().setSendWait(true);
			}
		}
	}
	
	/// <summary>
	/// On success it shows the points gained, stores the new total and the dog's next claim time,
	/// then rebuilds the list so the button and countdown reflect the new time.
	/// </summary>
	private void GetRewards(bool ok, string text){
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				int getPoint = (int)cmd.data["rewardPoints"];
				UIManager.Instance().setDialogMessage("获得积分" + getPoint);
				DogDatabase.Instance().mainUser.point = (int)cmd.data["currentPoints"];
				int petId = (int)cmd.data["petId"];
				DogInfo selInfo = DogDatabase.Instance().GetDog(petId);
				if(selInfo !=null){
					selInfo.nextTime = (int)cmd.data["nextTime"];
				}
				setTargetList();
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);				
	}
}
