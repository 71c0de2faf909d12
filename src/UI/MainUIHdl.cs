/*
 * Drives the main screen's HUD from DogDatabase: player level and exp bar, money, VIP text,
 * avatar, badges for messages, tasks and gifts, and up to three pet head buttons. Start fills
 * everything once, and other code calls the public Updata and set methods when data changes,
 * reaching this component through the static instance set in Awake. The current pet selection
 * lives in SelPet, which the press handlers, the info panel toggles and UpdataDogInfo all read to
 * place the info panel, move the other heads and fill that pet's stat bars. The avatar is either
 * downloaded from the stored head URL or loaded from a local file and uploaded, and both paths put
 * it into a per-instance copy of the head material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MainUIHdl : MonoBehaviour {
	
	public UILabel levelLabel;
	public UILabel messageNum;
	
	public UITexture headTex;
	
	public GameObject ShowDogInfo;
	public GameObject OpenDogInfo;
	public UICheckButton[] DogCheck;
	/// <summary>
	/// One head button per pet slot, indexed the same as mainUser.dogs, DogCheck, petLevelLabel and
	/// petNameLabel, so all of these need at least three entries.
	/// </summary>
	public GameObject[] DogHead=new GameObject[3];
	
	public UISlicedSprite expBar;
	
	public UISlicedSprite SliFood;
	public UISlicedSprite SliWater;
	public UISlicedSprite SliClean;
	public UISlicedSprite SliHeart;
	public UISlicedSprite SliEnergy;
	
	public UILabel[] petLevelLabel;
	public UILabel[] petNameLabel;
	public UILabel vipLab;

	public GameObject messageNew;
	public GameObject chatNew;
	public GameObject msgTipNew;
	public GameObject babyRoom;
	public UILabel chatNum;
	
	public UISprite	SprGender;
	
	public UITableEx LvUpTab;
	/// <summary>
	/// Set by LvUp and cleared by Update once the animation component is disabled, at which point
	/// the spawned table item is removed.
	/// </summary>
	UISpriteAnimation LvUpAni;
	
	public SprMove AddExpSpr;
	public UILabel AddExpLabel;
	
	public AudioSource AudioLvUp;
	
	public GameObject MoneyObj;
	public UILabel gold;
	public UILabel money;
	
	/// <summary>
	/// Resting local positions of the three pet heads, used while no later head has to move aside.
	/// </summary>
	private Vector3[] leftPos  = new Vector3[] {
		new Vector3(-280f,260f,0f),
		new Vector3(-180f,260f,0f),
		new Vector3(-80f,260f,0f)
    };
	
	/// <summary>
	/// Positions for heads after the selected one; these hold the same coordinates as leftPos, so
	/// those heads keep their place.
	/// </summary>
	private Vector3[] rightPos = new Vector3[] {
		new Vector3(-280f,260f,0f),
		new Vector3(-180f,260f,0f),
		new Vector3(-80f,260f,0f)
    };
	
	/// <summary>
	/// Info panel positions under each head; index 0 to 2 matches SelPet 1 to 3.
	/// </summary>
	private Vector3[] infoPos = new Vector3[] {
		new Vector3(-280f,110f,2f),
		new Vector3(-180f,110f,2f),
		new Vector3(-80f,110f,2f)
    };
	
	/// <summary>
	/// 0 means no pet selected; 1 to 3 is the selected slot plus one, which is why the press
	/// handlers index DogCheck[SelPet-1].
	/// </summary>
	public int SelPet;
	
	public GameObject rightObj;
	public GameObject leftObj;
	
	public GameObject TaskOverSpr;
	public GameObject GiftSpr;
	public GameObject TaskGuideSpr;
	
	private Texture2D AndroidTex;
	
	/// <summary>
	/// Holds the most recently awakened instance; Instance() returns it, and it stays null until
	/// some Awake has run.
	/// </summary>
	public static MainUIHdl g_MainUIHdl = null;
	void Awake() {
		g_MainUIHdl = this;
	}
	// Use this for initialization
	void Start () {
		if(DogDatabase.Instance() != null){
			setDogHead();
			setExp();
			// Copying the material gives this head its own material, so the SetTexture calls in
			// GetHead and LoadTexture do not change the shared asset; it has to happen before
			// ReqHead, whose callback writes into it.
			headTex.material = Instantiate (headTex.material) as Material;
			UpdataMessage();
			// With no stored head URL there is nothing to fetch, so the avatar texture stays
			// hidden.
			if(DogDatabase.Instance().mainUser.head != string.Empty)
				ReqHead();
			else
				headTex.enabled = false;
			setHeadGender();
			if(DogDatabase.Instance().mainUser.vipLevel > 0)
				vipLab.text = "VIP"+DogDatabase.Instance().mainUser.vipLevel;
			else
				vipLab.text = string.Empty;
			if(rightObj != null && DogDatabase.Instance() != null){
				// The right and left groups shift by widthChange in opposite directions, e.g. a
				// widthChange of 40 puts rightObj at x -40 and leftObj at x 40.
				rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange,0,0);
			}
			if(leftObj != null && DogDatabase.Instance() != null){
				leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange,0,0);
			}
			if(DogDatabase.Instance().taskOverNum > 0){
				TaskOverSpr.SetActiveRecursively(true);
				// The guide badge shows only when some task is finished and a guide task exists;
				// with no finished tasks both badges are hidden.
				if(DogDatabase.Instance().checkHaveGuideTask()){
					TaskGuideSpr.SetActiveRecursively(true);
				}else{
					TaskGuideSpr.SetActiveRecursively(false);
				}
			}else{
				TaskOverSpr.SetActiveRecursively(false);
				TaskGuideSpr.SetActiveRecursively(false);
			}
			if(DogDatabase.Instance().giftNum > 0)
				GiftSpr.SetActiveRecursively(true);
			else
				GiftSpr.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(LvUpAni != null) {
			// A disabled animation counts as finished, so the reference is dropped and the
			// level-up item is cleared from the table.
			if(!LvUpAni.enabled) {		
				LvUpAni = null;
				LvUpTab.ClearItem();
			}
		}
	}
	
	public static MainUIHdl Instance() {
        return g_MainUIHdl;
    }
	
	public void UpdataMessage()
	{
		// The system message badge follows newSysMsgs alone; UpdataChat handles the chat badge and
		// the combined tip.
		if(DogDatabase.Instance().mainUser.newSysMsgs > 0){
			messageNew.SetActiveRecursively(true);
		}else{
			messageNew.SetActiveRecursively(false);
		}
	}
	
	public void UpdataChat()
	{
		if(DogDatabase.Instance().mainUser.newChatMsgs > 0){
			chatNew.SetActiveRecursively(true);
			chatNum.text = "x"+DogDatabase.Instance().mainUser.newChatMsgs;
			// While chat messages are pending, the chat badge and count take over and the generic
			// tip is hidden; the tip shows only when there are no new chats but there are system
			// messages.
			msgTipNew.SetActiveRecursively(false);
		}else{
			chatNew.SetActiveRecursively(false);
			if(DogDatabase.Instance().mainUser.newSysMsgs > 0)
				msgTipNew.SetActiveRecursively(true);
			else
				msgTipNew.SetActiveRecursively(false);
		}
		if(DogDatabase.Instance().taskOverNum > 0){
			TaskOverSpr.SetActiveRecursively(true);
			if(DogDatabase.Instance().checkHaveGuideTask()){
				TaskGuideSpr.SetActiveRecursively(true);
			}else{
				TaskGuideSpr.SetActiveRecursively(false);
			}
		}else{
			TaskOverSpr.SetActiveRecursively(false);
			TaskGuideSpr.SetActiveRecursively(false);
		}
		if(DogDatabase.Instance().giftNum > 0)
			GiftSpr.SetActiveRecursively(true);
		else
			GiftSpr.SetActiveRecursively(false);
		if(DogDatabase.Instance().babyNum > 0){
			// The baby room button is placed by how many pets the player owns; a count other than
			// 1, 2 or 3 leaves it where it was.
			int num = DogDatabase.Instance().getDogCount();
			babyRoom.SetActive(true);
			if(num == 1)
				babyRoom.transform.localPosition = new Vector3(19.385f,-2138.041f,0);
			else if(num == 2)
				babyRoom.transform.localPosition = new Vector3(121.475f,-2138.041f,0);
			else if(num == 3)
				babyRoom.transform.localPosition = new Vector3(220.733f,-2138.041f,0);
		}else
			babyRoom.SetActive(false);
	}
	
	public void ChangeHead(){
		NewUserInfo.Instance().OpenCameraObj();
	}
	
	void AndroidCamera(string str){
		StartCoroutine(LoadTexture(str));
	}
	
	/// <summary>
	/// Builds a file URL under persistentDataPath for the given name, shows the loaded texture as
	/// the avatar, passes it to NewUserInfo and uploads it as PNG with the session id; UpOver
	/// handles the reply.
	/// </summary>
	IEnumerator LoadTexture(string name){
		string path = "file://" + Application.persistentDataPath + "/" + name;
		WWW www = new WWW(path);
		while (!www.isDone) {
		}
        yield return www;
		AndroidTex = www.texture;
		// A failed load leaves the current avatar and sends nothing.
		if(AndroidTex != null){
			headTex.enabled = true;
            headTex.material.SetTexture("_MainTex", AndroidTex);
			NewUserInfo.Instance().setHead(AndroidTex);
			byte[] bytes = AndroidTex.EncodeToPNG();
			WWWForm frm = new WWWForm();
        	frm.AddBinaryData("file", bytes);
			frm.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
        	WebNetwork.Instance().Request("/Upload/head",frm,new ProtoCallback(UpOver));
		}
	}
	
	void UpOver(bool ok, string text){
		if(ok){
			CmdBase cmd = DogProtocol.GetCommand(text);
			// Status 0 means success: the returned URL replaces the stored head, and the
			// finished-task and gift data in the reply are stored too; any other status shows the
			// server's info text.
			if(cmd.status == 0){
				DogDatabase.Instance().mainUser.head = (string)cmd.data["headUrl"];
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}else
				UIManager.Instance().MsgBoxOK(cmd.info,null);
		}else
			UIManager.Instance().MsgBoxOK(text,null);
	}
	
	/// <summary>
	/// Handles a server reply carrying a new head URL: stores it, hides the avatar until the image
	/// arrives through GetHead, and stores the task and gift data sent along.
	/// </summary>
	public void getReqHead(string info){
		CmdBase cmd = DogProtocol.GetCommand(info);
		if(cmd.status == 0){
			string headUrl = (string)cmd.data["headUrl"];
			DogDatabase.Instance().mainUser.head = headUrl;
			headTex.enabled = false;
			// The added query makes this request URL differ from the plain head URL that ReqHead
			// uses.
			WebNetwork.Instance().RequestHead(DogDatabase.Instance().mainUser.head + "?reload",new ImageCallback(GetHead));
			DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
			DogDatabase.Instance().setGift(cmd.data["activeGift"]);
		}
	}

	public void openMoney(){
		MoneyObj.SetActiveRecursively(true);
	}
	public void closeMoney(){
		MoneyObj.SetActiveRecursively(false);
	}
	public void setMoney(){
		// Both labels are written as "x " and the amount, e.g. gold 120 gives "x 120".
		money.text = "x "+DogDatabase.Instance().mainUser.money.ToString();
		gold.text = "x "+DogDatabase.Instance().mainUser.gold.ToString();
	}
	
	public void setHeadGender(){
		// Gender 1 picks the male head frame; every other value falls to the female one.
		if(DogDatabase.Instance().accInfo.gender == 1){
			SprGender.spriteName = "pic_headman";
		}else{
			SprGender.spriteName = "pic_headwoman";
		}
		NewUserInfo.Instance().setHeadSpr();
	}

	public void LvUp(){
		// Each level-up adds a fresh "add" item to LvUpTab at the table origin and plays the
		// sound; Update removes it once the animation is disabled.
		LvUpAni = LvUpTab.AddItem("add").GetComponent<UISpriteAnimation>();
		LvUpAni.transform.localPosition = Vector3.zero;
		LvUpAni.enabled = true;
		AudioLvUp.Play();
	}
	public void setExp(){
		levelLabel.text = "Lv"+DogDatabase.Instance().mainUser.level.ToString();
		// The bar width scales to 124 at a full level, e.g. exp 50 of lvupExp 200 gives 124*50/200
		// = 31; height stays 22.
		float wtmp = 124f*DogDatabase.Instance().mainUser.exp/DogDatabase.Instance().mainUser.lvupExp;
		expBar.transform.localScale = new Vector3(wtmp,22,1);
	}
	
	public void AddExp(int exp, bool levelup){
		if(levelup)
			AddExpSpr.Target = gameObject;
		else
			AddExpSpr.Target = null;
		AddExpLabel.text = "经验值增加\n+"+exp;
		AddExpSpr.startMove();
	}
	
	public void ReqHead(){
		// Hidden until GetHead succeeds; on failure it stays hidden.
		headTex.enabled = false;
		WebNetwork.Instance().RequestHead(DogDatabase.Instance().mainUser.head,new ImageCallback(GetHead));
	}
	
	void GetHead(bool ok, Texture tex){
		if(ok){
			headTex.enabled = true;
            headTex.material.SetTexture("_MainTex", tex);
			NewUserInfo.Instance().setHead(tex);
		}
	}
	
	void setDogHead()
	{
		if(DogDatabase.Instance() != null){
			for(int i = 0;i < 3;i++){
				// A dog id above 0 marks an occupied slot; an empty slot hides its head, while an
				// id with no matching DogInfo leaves the head unchanged.
				if(DogDatabase.Instance().mainUser.dogs[i] > 0){
					DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
					if(dog != null){
						DogHead[i].SetActiveRecursively(true);
						UITexture tmp = DogHead[i].GetComponentInChildren<UITexture>();
			        	// The head picture is picked by the dog's veins value from Resources; each
			        	// head gets its own material copy so the three heads can show different
			        	// textures.
			        	Texture tex = Resources.Load("Texture/MainHead/mainhead_"+dog.veins,typeof(Texture2D)) as Texture;
						
						Material mat = Instantiate(tmp.material) as Material;
			        	mat.SetTexture("_MainTex", tex);
			        	tmp.material = mat;
						petLevelLabel[i].text = "Lv"+dog.level.ToString();
						petNameLabel[i].text = dog.name;
						DogHead[i].transform.localPosition = leftPos[i];
						
						UICheckButton uicbtn = DogHead[i].GetComponent<UICheckButton>();
						if(uicbtn != null){
							// Sex 1 uses the male button and frame sprites; any other value uses
							// the female ones.
							if(dog.sex == 1){
								uicbtn.uncheckSprite = "btn_pethead_mnor";
								uicbtn.checkedSprite = "btn_pethead_mpre";
							}else{
								uicbtn.uncheckSprite = "btn_pethead_wnor";
								uicbtn.checkedSprite = "btn_pethead_wpre";
							}
						}
						UISlicedSprite focus = DogHead[i].GetComponentInChildren<UISlicedSprite>();
						if(focus != null){
							if(dog.sex == 1)
								focus.spriteName = "btn_pethead_mnor";
							else
								focus.spriteName = "btn_pethead_wnor";
						}
					}
				}else
					DogHead[i].SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Refreshes only the level labels of occupied slots, leaving heads, names and textures as
	/// setDogHead set them.
	/// </summary>
	public void setDogLevel(){
		if(DogDatabase.Instance() != null){
			for(int i = 0;i < 3;i++){
				if(DogDatabase.Instance().mainUser.dogs[i] > 0){
					DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
					if(dog != null){
						petLevelLabel[i].text = "Lv"+dog.level.ToString();
					}
				}
			}
		}
	}
	
	public void SelectDog1()
	{
		// Slot 0 can only be selected when DogMgr reports at least one dog; the heads after it
		// move only if those dogs exist.
		if(DogMgr.Instance().DogNum > 0){
			DogMgr.Instance().setFocus(0);
			OpenDogInfo.SetActiveRecursively(true);
			OpenDogInfo.transform.localPosition = infoPos[0];
			ShowDogInfo.SetActiveRecursively(false);
			DogHead[0].transform.localPosition = leftPos[0];
			if(DogMgr.Instance().DogNum > 1)
				DogHead[1].transform.localPosition = rightPos[1];
			if(DogMgr.Instance().DogNum > 2)
				DogHead[2].transform.localPosition = rightPos[2];
			SelPet = 1;
			if(DogDatabase.Instance() != null){
				DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[0]);
				if(dog != null){
					// Stat bars are 60 wide at full: hungry, thirsty, clean and happy are read out
					// of 100, e.g. hungry 50 gives 60*50/100 = 30.
					float ftmp = 60*dog.hungry/100;
					SliFood.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.thirsty/100;
					SliWater.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.clean/100;
					SliClean.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.happy/100;
					SliHeart.transform.localScale = new Vector3(ftmp,22,1);
					// Energy is read against energyMax and capped at 60, e.g. energy 150 of 100
					// gives 90, which is cut to 60.
					ftmp = 60*dog.energy/dog.energyMax;
					if(ftmp > 60)
						ftmp = 60;
					SliEnergy.transform.localScale = new Vector3(ftmp,22,1);
				}
			}
		}
	}
	
	/// <summary>
	/// Same steps as SelectDog1 for the second slot, which needs at least two dogs.
	/// </summary>
	public void SelectDog2()
	{
		if(DogMgr.Instance().DogNum > 1){
			DogMgr.Instance().setFocus(1);
			OpenDogInfo.SetActiveRecursively(true);
			OpenDogInfo.transform.localPosition = infoPos[1];
			ShowDogInfo.SetActiveRecursively(false);
			DogHead[0].transform.localPosition = leftPos[0];
			DogHead[1].transform.localPosition = leftPos[1];
			if(DogMgr.Instance().DogNum > 2)
				DogHead[2].transform.localPosition = rightPos[2];
			SelPet = 2;
			if(DogDatabase.Instance() != null){
				DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[1]);
				if(dog != null){
					float ftmp = 60*dog.hungry/100;
					SliFood.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.thirsty/100;
					SliWater.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.clean/100;
					SliClean.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.happy/100;
					SliHeart.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.energy/dog.energyMax;
					if(ftmp > 60)
						ftmp = 60;
					SliEnergy.transform.localScale = new Vector3(ftmp,22,1);
				}
			}
		}
	}
	
	/// <summary>
	/// Same steps as SelectDog1 for the third slot, which needs three dogs; all heads stay at
	/// leftPos as none follow it.
	/// </summary>
	public void SelectDog3()
	{
		if(DogMgr.Instance().DogNum > 2){
			DogMgr.Instance().setFocus(2);
			OpenDogInfo.SetActiveRecursively(true);
			OpenDogInfo.transform.localPosition = infoPos[2];
			ShowDogInfo.SetActiveRecursively(false);
			DogHead[0].transform.localPosition = leftPos[0];
			DogHead[1].transform.localPosition = leftPos[1];
			DogHead[2].transform.localPosition = leftPos[2];
			SelPet = 3;
			if(DogDatabase.Instance() != null){
				DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[2]);
				if(dog != null){
					float ftmp = 60*dog.hungry/100;
					SliFood.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.thirsty/100;
					SliWater.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.clean/100;
					SliClean.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.happy/100;
					SliHeart.transform.localScale = new Vector3(ftmp,22,1);
					ftmp = 60*dog.energy/dog.energyMax;
					if(ftmp > 60)
						ftmp = 60;
					SliEnergy.transform.localScale = new Vector3(ftmp,22,1);
				}
			}
		}
	}
	
	/// <summary>
	/// On check, any other selected pet is unchecked first so only one box stays on; on uncheck,
	/// only the currently selected pet is cleared, hiding both info panels and focusing the camera
	/// on DogMgr's object.
	/// </summary>
	public void pressDog1(){
		if(DogCheck[0].isChecked){
			if(SelPet == 0)
				SelectDog1();
			else{
				DogCheck[SelPet-1].SetCheck(false);
				SelectDog1();
			}
		}else{
			if(SelPet == 1){
				SelPet = 0;
				if(DogMgr.Instance().DogNum > 1)
					DogHead[1].transform.localPosition = leftPos[1];
				if(DogMgr.Instance().DogNum > 2)
					DogHead[2].transform.localPosition = leftPos[2];
				ShowDogInfo.SetActiveRecursively(false);
				OpenDogInfo.SetActiveRecursively(false);
				CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
			}
		}
	}
	
	/// <summary>
	/// Same as pressDog1 for the second slot; clearing it moves only the third head back.
	/// </summary>
	public void pressDog2(){
		if(DogCheck[1].isChecked){
			if(SelPet == 0)
				SelectDog2();
			else{
				DogCheck[SelPet-1].SetCheck(false);
				SelectDog2();
			}
		}else{
			if(SelPet == 2){
				SelPet = 0;
				if(DogMgr.Instance().DogNum > 2)
					DogHead[2].transform.localPosition = leftPos[2];
				ShowDogInfo.SetActiveRecursively(false);
				OpenDogInfo.SetActiveRecursively(false);
				CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
			}
		}
	}
	
	/// <summary>
	/// Same as pressDog1 for the third slot; clearing it has no later head to move back.
	/// </summary>
	public void pressDog3(){
		if(DogCheck[2].isChecked){
			if(SelPet == 0)
				SelectDog3();
			else{
				DogCheck[SelPet-1].SetCheck(false);
				SelectDog3();
			}
		}else{
			if(SelPet == 3){
				SelPet = 0;
				ShowDogInfo.SetActiveRecursively(false);
				OpenDogInfo.SetActiveRecursively(false);
				CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
			}
		}
	}
	
	/// <summary>
	/// Re-runs the Select method for the current pet to refresh position and bars, then sets the
	/// check boxes so only the SelPet box is on; with nothing selected, the camera goes back to
	/// DogMgr's object.
	/// </summary>
	public void UpdataDogInfo()
	{
		if(SelPet == 0){
			CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
		}else{
			if(SelPet == 1){
				SelectDog1();
			}else if(SelPet == 2){
				SelectDog2();
			}else if(SelPet == 3){
				SelectDog3();
			}
		}
		for(int i = 0;i < 3;i++){
			if(i+1 == SelPet)
				DogCheck[i].SetCheck(true);
			else
				DogCheck[i].SetCheck(false);
		}
	}
	
	/// <summary>
	/// Unchecks all heads, hides both info panels and drops camera focus; SelPet is not changed
	/// here.
	/// </summary>
	public void clearSel()
	{
		DogCheck[0].SetCheck(false);
		DogCheck[1].SetCheck(false);
		DogCheck[2].SetCheck(false);
		ShowDogInfo.SetActiveRecursively(false);
		OpenDogInfo.SetActiveRecursively(false);
		CamCtrl.Instance().setFocus(null);
		Vector3 tmp = CamCtrl.Instance().mainCamera.transform.localPosition;
		// Only the z coordinate of the camera is reset; x and y keep their values.
		tmp.z = -1.58f;
		CamCtrl.Instance().mainCamera.transform.localPosition = tmp;
		if(DogMgr.Instance().DogNum > 1)
			DogHead[1].transform.localPosition = leftPos[1];
		if(DogMgr.Instance().DogNum > 2)
			DogHead[2].transform.localPosition = leftPos[2];
	}
	
	void GuideSelDog()
	{
		// The box is checked before calling pressDog1 so the handler takes its selection branch.
		DogCheck[0].SetCheck(true);
		pressDog1();
	}
	
	/// <summary>
	/// Swaps the compact panel for the full info panel, placed under the selected head; with no
	/// selection it keeps its last position.
	/// </summary>
	void OpenInfo()
	{
		ShowDogInfo.SetActiveRecursively(true);
		OpenDogInfo.SetActiveRecursively(false);
		if(SelPet == 1){
			ShowDogInfo.transform.localPosition = infoPos[0];
		}else if(SelPet == 2){
			ShowDogInfo.transform.localPosition = infoPos[1];
		}else if(SelPet == 3){
			ShowDogInfo.transform.localPosition = infoPos[2];
		}
	}
	
	/// <summary>
	/// The reverse of OpenInfo: shows the compact panel under the selected head and hides the full
	/// one.
	/// </summary>
	void CloseInfo()
	{
		OpenDogInfo.SetActiveRecursively(true);
		ShowDogInfo.SetActiveRecursively(false);
		if(SelPet == 1){
			OpenDogInfo.transform.localPosition = infoPos[0];
		}else if(SelPet == 2){
			OpenDogInfo.transform.localPosition = infoPos[1];
		}else if(SelPet == 3){
			OpenDogInfo.transform.localPosition = infoPos[2];
		}
	}
	
	void SendBabyRoom()
	{
		WWWForm frm = new WWWForm();
		frm.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Mate/babyRoom",frm,new ProtoCallback(GetBabyRoom));
		// The wait indicator stays on until GetBabyRoom runs; that handler clears it after every
		// branch.
		UIManager.Instance().setSendWait(true);
	}
	
	void GetBabyRoom(bool ok, string text)
	{
		if(ok){
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status == 0){
				DogDatabase.Instance().addBaby(cmd.data["babies"]);
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
				// Stored babies come first, and the scene changes only if the list to show is then
				// non-empty.
				if(DogDatabase.Instance().showBabyList.Count > 0)
					GoToBabyRoom();
			}else
				UIManager.Instance().MsgBoxOK(cmd.info,null);
		}else
			UIManager.Instance().MsgBoxOK(text,null);
		UIManager.Instance().setSendWait(false);
	}
	
	void GoToBabyRoom()
	{
		// The target scene and origin are set before the fade, so EnterLoading, called back once
		// the fade-out finishes, reads them.
		DogDatabase.Instance().LoadingScene = "BabyRoom";
		DogDatabase.Instance().visitBabyFrom = 1;
		ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
		ClipAlphaCtrl.Instance().FadeOut();
	}
}
