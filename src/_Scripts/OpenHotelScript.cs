/*
 * Drives a hotel screen with three modes chosen through ModeGroup: the lingyangPanel mode shows
 * home pet heads, paid home-slot unlocks and an adoption-code flow; the jiyangPanel mode moves
 * home pets into hotel slots and back; the yiqiPanel mode removes a home pet for good. Each server
 * action follows one path: a slot handler stores the pet id in sendId, asks for a yes/no
 * confirmation, the confirm callback posts a form with the session id through WebNetwork and shows
 * the wait indicator, and the response callback updates DogDatabase, refreshes the slots and
 * clears the wait. Any change to the home pets sets bChang, which makes closeHotel reload the Room
 * scene.
 */
using UnityEngine;

public class OpenHotelScript : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so Instance returns null until this component has woken.
	/// </summary>
	static public OpenHotelScript g_OpenHotelScript = null;
	public GameObject MainSys = null;
	public GameObject MainCam = null;
	public GameObject yiqiPanel = null;
	public GameObject lingyangPanel = null;
	public GameObject jiyangPanel = null;
	public GameObject backPanel = null;
	/// <summary>
	/// Start indexes entries 0 to 2 of this array and of HotelMyDogHead, HotelDogHead and
	/// RemoveDogHead, so each needs at least three entries with a material assigned.
	/// </summary>
	public UITexture[] DogHead = new UITexture[3];
	public UILabel[] HotelMyDogLab;
	public UILabel[] HotelDogLab;
	public UILabel[] HotelMyDogNameLab;
	public UILabel[] HotelDogNameLab;
	public UITexture[] HotelMyDogHead = new UITexture[3];
	public UITexture[] HotelDogHead = new UITexture[3];
	public UILabel[] HotelLockLab;
	public UILabel[] RemoveDogLab;
	public UILabel[] RemoveDogNameLab;
	public UITexture[] RemoveDogHead = new UITexture[3];
	public UILabel[] DogLab;
	public UISprite[] DogSpr;
	public UISprite[] GoldSpr;
	public UISprite[] HotelDogSpr;
	public UISprite[] HotelGoldSpr;
	public UICheckGroup ModeGroup;
	public UIInput nameInput;
	public UIInput adoptInput;
	public GameObject showHide = null;
	public GameObject rightObj = null;
	public GameObject leftObj = null;
	public UICheckButton openButton = null;
	/// <summary>
	/// Pet id picked by a Deposit, GetBack or Remove handler and read later by the confirm
	/// callback; being a single field, it holds only the most recent pending choice, and it is
	/// reset to 0 after a successful response.
	/// </summary>
	private int sendId = 0;
	/// <summary>
	/// Position in HotelPetList of the pet being retrieved; GetBackPet removes the entry at this
	/// position when the server confirms.
	/// </summary>
	private int getNum = 0;
	/// <summary>
	/// Set after a successful deposit, retrieval, removal or adoption; closeHotel checks it to
	/// decide whether to fade out and reload the Room scene.
	/// </summary>
	private bool bChang = false;
	public GameObject AdoptObj;
	public GameObject showDog;
	public UISlicedSprite sexSli;
	/// <summary>
	/// Code typed into adoptInput, kept after the preview so sendAdopt can send it with the chosen
	/// name; OnCheckModeMenu empties it on every mode switch.
	/// </summary>
	private string adoptNum = string.Empty;
		
	void Awake () {
		g_OpenHotelScript = this;
	}
			
	void Start () {
		// The two side objects are shifted by DogDatabase's widthChange in opposite directions,
		// right one left and left one right.
		if(rightObj != null && DogDatabase.Instance() != null) 
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
				
		if(leftObj != null && DogDatabase.Instance() != null) 
			leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
			
		// Each head texture gets its own material copy, because SetTexture on a shared material
		// would change every head that uses it.
		for(int i=0; i<3; i++){
			Material m = (Material)Instantiate(DogHead[i].material);
			DogHead[i].material = m;
			Material m1 = (Material)Instantiate(HotelMyDogHead[i].material);
			HotelMyDogHead[i].material = m1;
			Material m2 = (Material)Instantiate(HotelDogHead[i].material);
			HotelDogHead[i].material = m2;
			Material m3 = (Material)Instantiate(RemoveDogHead[i].material);
			RemoveDogHead[i].material = m3;
		}
	}
	
	void Update () { }

	static public OpenHotelScript Instance () {
		return g_OpenHotelScript;
	}

	/// <summary>
	/// showHide is parked off-screen at (2000,2000) until InOver brings it back. The hotel list is
	/// fetched only while reqHotel is set; GetHotelPet clears that flag, so later opens reuse the
	/// HotelPetList already held.
	/// </summary>
	public void OpenHotel () {
		backPanel.SetActiveRecursively(true);
		ModeGroup.Checked(openButton);
		openButton.SetCheck(true);
		showHide.transform.localPosition = new Vector3(2000,2000,0);
		if(DogDatabase.Instance().reqHotel){
			reqHotelPet();
		}
	}

	/// <summary>
	/// Puts showHide back at the origin and shows and refreshes the money display.
	/// </summary>
	void InOver () {
		MainUIHdl.Instance().openMoney();
		MainUIHdl.Instance().setMoney();
		showHide.transform.localPosition = new Vector3(0,0,0);
	}

	/// <summary>
	/// Shows only the lingyangPanel and fills its home heads and slot locks.
	/// </summary>
	void OpenPet () {
		yiqiPanel.SetActiveRecursively(false);
		jiyangPanel.SetActiveRecursively(false);
		lingyangPanel.SetActiveRecursively(true);
		setDogInfo();
		setLock();
	}
	
	/// <summary>
	/// Hides every panel and destroys the adoption preview dog; when bChang is set, the fade-out's
	/// callback is EnterLoading with "Room" as the target scene.
	/// </summary>
	public void closeHotel () {
		backPanel.SetActiveRecursively(false);
		yiqiPanel.SetActiveRecursively(false);
		lingyangPanel.SetActiveRecursively(false);
		jiyangPanel.SetActiveRecursively(false);
		if(showDog != null) Destroy(showDog);
		if(bChang){
			DogDatabase.Instance().LoadingScene = "Room";
			ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
			ClipAlphaCtrl.Instance().FadeOut();
		}
	}

	/// <summary>
	/// Adoption state is cleared before dispatching, so a previewed but unclaimed code is dropped
	/// whenever the mode changes. A button whose name matches none of the three leaves the panels
	/// as they were.
	/// </summary>
	void OnCheckModeMenu(UICheckButton button) {
		adoptNum = string.Empty;
		AdoptObj.SetActive(false);
		if(showDog != null) Destroy(showDog);
		if(button.name == "lingyangButton"){
			OpenPet();
		} else if(button.name == "jiyangButton") {
			setHotel();
		} else if(button.name == "yiqiButton") {
			setRemove();
		}
	}

	void BackHotel () {
		lingyangPanel.SetActiveRecursively(false);
	}

	/// <summary>
	/// Entry i (0 or 1) stands for home slot i+2 and stays locked while homePetMax &lt; i+2.
	/// Example: homePetMax 2 gives i=0 unlocked (2&lt;2 is false) and i=1 locked with the 500
	/// price.
	/// </summary>
	void setLock () {
		for(int i=0; i<2; i++){
			if(DogDatabase.Instance().mainUser.homePetMax < i+2){
				DogSpr[i].enabled = true;
				GoldSpr[i].enabled = true;
				if(i == 0)
					DogLab[i].text = "    100";
				else
					DogLab[i].text = "    500";
			} else {
				DogSpr[i].enabled = false;
				GoldSpr[i].enabled = false;
				DogLab[i].text = "已领取";
			}
		}
	}

	/// <summary>
	/// mainUser.dogs holds three ids where 0 or less marks an empty slot; if an id is set but
	/// GetDog returns null, that head is left unchanged.
	/// </summary>
	void setDogInfo () {
		if(DogDatabase.Instance() != null){
			for(int i=0; i<3; i++){
				if(DogDatabase.Instance().mainUser.dogs[i] > 0){
					DogInfo theDog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
					if(theDog != null){
						// The head image is picked by the dog's veins value appended to the path;
						// the same lookup is used by every panel in this class.
						Texture t = Resources.Load("Texture/MainHead/mainhead_"+theDog.veins, typeof(Texture2D)) as Texture;
						DogHead[i].material.SetTexture("_MainTex", t);
						DogHead[i].enabled = true;
					}
				} else {
					DogHead[i].enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Switches the game state to creation and fades out into the Create scene through
	/// EnterLoading.
	/// </summary>
	void CreatePet () {
		if(DogDatabase.Instance() != null) {
			DogDatabase.Instance().gameState = GameState.GAMESTATE_CREATE;
			DogDatabase.Instance().LoadingScene = "Create";
			ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
			ClipAlphaCtrl.Instance().FadeOut();
		}
	}

	/// <summary>
	/// Offered only while homePetMax is below 2, always at the 100 price.
	/// </summary>
	void reqAddHomeMax1 () {
		if(DogDatabase.Instance() != null && DogDatabase.Instance().mainUser.homePetMax < 2) {
			int num = 100;
			string str = "是否花"+num+"金币开启新的位置";
			UIManager.Instance().MsgBoxYesNo(str, AddHomeMax);
		}
	}

	/// <summary>
	/// Price shown is 100 while homePetMax is below 2 and 500 when it is exactly 2; at 3 or more
	/// nothing happens. The request itself carries only the session id, so the price here is
	/// display text.
	/// </summary>
	void reqAddHomeMax2 () {
		if(DogDatabase.Instance() != null && DogDatabase.Instance().mainUser.homePetMax < 3) {
			int num = 100;
			if(DogDatabase.Instance().mainUser.homePetMax == 2) num = 500;
			string str = "是否花"+num+"金币开启新的位置";
			UIManager.Instance().MsgBoxYesNo(str, AddHomeMax);
		}
	}

	/// <summary>
	/// Yes/no callback: a false bSend, meaning the user declined, sends nothing.
	/// </summary>
	void AddHomeMax (bool bSend) {
		if(DogDatabase.Instance() != null && bSend) {
			WWWForm form = new WWWForm ();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/addHomePet", form, GetAddHomeMax);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// On transport failure text holds the error; on a non-zero status cb.info is shown. On success
	/// the new gold and homePetMax come from the server and the lock icons are redrawn; the wait
	/// indicator is cleared on every path.
	/// </summary>
	void GetAddHomeMax (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				DogDatabase.Instance().mainUser.gold = (int)cb.data["currentGold"];
				DogDatabase.Instance().mainUser.homePetMax = (int)cb.data["homePetMax"];
				MainUIHdl.Instance().setMoney();
				setLock();
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Shows only the jiyangPanel and fills its lock labels and both pet columns.
	/// </summary>
	void setHotel () {
		jiyangPanel.SetActiveRecursively(true);
		yiqiPanel.SetActiveRecursively(false);
		lingyangPanel.SetActiveRecursively(false);
		setHotelLock();
		setHotelDog();
	}

	/// <summary>
	/// Same i+2 rule as setLock but against hotelPetMax, with 200 and 400 as the label prices; the
	/// two leading line breaks are part of the label text.
	/// </summary>
	void setHotelLock () {
		for(int i=0; i<2; i++){
			if(DogDatabase.Instance().mainUser.hotelPetMax < i+2){
				HotelDogSpr[i].enabled = true;
				HotelGoldSpr[i].enabled = true;
				if(i == 0)
					HotelLockLab[i].text = "\n\n    200";
				else
					HotelLockLab[i].text = "\n\n    400";
			} else {
				HotelDogSpr[i].enabled = false;
				HotelGoldSpr[i].enabled = false;
				HotelLockLab[i].text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Left column mirrors the three home slots, right column shows HotelPetList by position; a
	/// list entry past the third is never shown here.
	/// </summary>
	void setHotelDog () {
		if(DogDatabase.Instance() != null){
			for(int i=0; i<3; i++){
				if(DogDatabase.Instance().mainUser.dogs[i] > 0){
					DogInfo theDog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
					if(theDog != null){
						Texture t = Resources.Load("Texture/MainHead/mainhead_"+theDog.veins, typeof(Texture2D)) as Texture;
						HotelMyDogHead[i].material.SetTexture("_MainTex", t);
						HotelMyDogLab[i].text = "速度"+theDog.speed + "\n耐力"+theDog.strength + "\n魅力"+theDog.charm;
						HotelMyDogHead[i].enabled = true;
						HotelMyDogNameLab[i].text = theDog.name;
					}
				} else {
					HotelMyDogHead[i].enabled = false;
					HotelMyDogLab[i].text = string.Empty;
					HotelMyDogNameLab[i].text = string.Empty;
				}
				
				if(i < DogDatabase.Instance().mainUser.HotelPetList.Count){
					DogInfo theDog = (DogInfo)DogDatabase.Instance().mainUser.HotelPetList[i];
					if(theDog != null){
						Texture t = Resources.Load("Texture/MainHead/mainhead_"+theDog.veins, typeof(Texture2D)) as Texture;
						HotelDogHead[i].material.SetTexture("_MainTex", t);
						HotelDogLab[i].text = "速度"+theDog.speed + "\n耐力"+theDog.strength + "\n魅力"+theDog.charm;
						HotelDogHead[i].enabled = true;
						HotelDogNameLab[i].text = theDog.name;
					}
				} else {
					HotelDogHead[i].enabled = false;
					HotelDogLab[i].text = string.Empty;
					HotelDogNameLab[i].text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Fetches the pets currently held in the hotel for this session.
	/// </summary>
	void reqHotelPet () {
		if(DogDatabase.Instance() != null) {
			WWWForm form = new WWWForm ();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Hotel/listPets", form, GetHotelPet);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// Each entry of "pets" becomes a new DogInfo appended to HotelPetList; the panel is not
	/// redrawn here but by setHotelDog when the jiyangPanel mode is chosen.
	/// </summary>
	void GetHotelPet (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				LitJson.JsonData DogData = cb.data["pets"];
				for (int i = 0; i < DogData.Count; i++){
					DogInfo dog = new DogInfo();
					dog.id = (int)DogData[i]["petId"];
					dog.race_id = (int)DogData[i]["raceId"];
					dog.name = (string)DogData[i]["name"];
					dog.sex = (int)DogData[i]["sex"];
					dog.veins = (int)DogData[i]["veins"];
					dog.strength = (int)DogData[i]["strength"];
					dog.speed = (int)DogData[i]["speed"];
					dog.charm = (int)DogData[i]["charm"];
					DogDatabase.Instance().mainUser.HotelPetList.Add(dog);
				}
				// Clearing the flag after a successful load is what stops OpenHotel from
				// requesting the list again.
				DogDatabase.Instance().reqHotel = false;
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// A deposit is refused if it would leave no pet at home (getDogCount of 1 or less) or if
	/// HotelPetList already fills hotelPetMax; otherwise home slot 0's id is stored and confirmed.
	/// </summary>
	void Deposit1 () {
		if(DogDatabase.Instance().getDogCount() <= 1){
			UIManager.Instance().MsgBoxOK("不能寄养，家中至少要有一只宠物", null);
			return;
		}
		if(DogDatabase.Instance().mainUser.HotelPetList.Count >= DogDatabase.Instance().mainUser.hotelPetMax){
			UIManager.Instance().MsgBoxOK("你没有寄养宠物的位置了", null);
			return;
		}
		sendId = DogDatabase.Instance().mainUser.dogs[0];
		DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[0]);
		if(dog != null){
			UIManager.Instance().MsgBoxYesNo("是否花 100金币 寄养 "+dog.name+" ?", sendDeposit);
		}
	}

	/// <summary>
	/// Same checks as Deposit1, for home slot 1.
	/// </summary>
	void Deposit2 () {
		if(DogDatabase.Instance().getDogCount() <= 1){
			UIManager.Instance().MsgBoxOK("不能寄养，家中至少要有一只宠物", null);
			return;
		}
		if(DogDatabase.Instance().mainUser.HotelPetList.Count >= DogDatabase.Instance().mainUser.hotelPetMax){
			UIManager.Instance().MsgBoxOK("你没有寄养宠物的位置了", null);
			return;
		}
		sendId = DogDatabase.Instance().mainUser.dogs[1];
		DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[1]);
		if(dog != null){
			UIManager.Instance().MsgBoxYesNo("是否花 100金币 寄养 "+dog.name+" ?", sendDeposit);
		}
	}

	/// <summary>
	/// Same checks as Deposit1, for home slot 2.
	/// </summary>
	void Deposit3 () {
		if(DogDatabase.Instance().getDogCount() <= 1){
			UIManager.Instance().MsgBoxOK("不能寄养，家中至少要有一只宠物", null);
			return;
		}
		if(DogDatabase.Instance().mainUser.HotelPetList.Count >= DogDatabase.Instance().mainUser.hotelPetMax){
			UIManager.Instance().MsgBoxOK("你没有寄养宠物的位置了", null);
			return;
		}
		sendId = DogDatabase.Instance().mainUser.dogs[2];
		DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[2]);
		if(dog != null){
			UIManager.Instance().MsgBoxYesNo("是否花 100金币 寄养 "+dog.name+" ?", sendDeposit);
		}
	}

	/// <summary>
	/// Confirm callback for all three Deposit handlers, posting the stored sendId.
	/// </summary>
	void sendDeposit (bool bSend) {
		if(DogDatabase.Instance() != null && bSend) {
			WWWForm form = new WWWForm ();
			form.AddField("petId", sendId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Hotel/deposit", form, GetDeposit);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// The server echoes the pet id; the DogInfo found for it is appended to HotelPetList before
	/// RemoveDog takes it off the home list, then the jiyangPanel columns are redrawn.
	/// </summary>
	void GetDeposit (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				DogDatabase.Instance().mainUser.money = (int)cb.data["currentMoney"];
				DogDatabase.Instance().mainUser.gold = (int)cb.data["currentGold"];
				MainUIHdl.Instance().setMoney();
				int petId = (int)cb.data["petId"];
				DogInfo dog = DogDatabase.Instance().GetDog(petId);
				if(dog != null){
					DogDatabase.Instance().mainUser.HotelPetList.Add(dog);
					DogDatabase.Instance().RemoveDog(petId);
				}
				setHotelDog();
				bChang = true;
				sendId = 0;
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Hotel slot 0 is always open, so this only retrieves; with an empty list nothing happens.
	/// </summary>
	void GetBack1 () {
		if(DogDatabase.Instance().mainUser.HotelPetList.Count > 0){
			DogInfo dog = (DogInfo)DogDatabase.Instance().mainUser.HotelPetList[0];
			sendId = dog.id;
			getNum = 0;
			UIManager.Instance().MsgBoxYesNo("是否领回 "+dog.name+" ?", sendGetBack);
		}
	}

	/// <summary>
	/// While hotelPetMax is below 2 this slot works as an unlock button at 200 gold instead of a
	/// retrieval.
	/// </summary>
	void GetBack2 () {
		if(DogDatabase.Instance().mainUser.hotelPetMax < 2){
			int num = 200;
			string str = "是否花"+num+"金币开启新的寄养位置";
			UIManager.Instance().MsgBoxYesNo(str, AddDepositMax);
			return;
		}
		if(DogDatabase.Instance().mainUser.HotelPetList.Count > 1){
			DogInfo dog = (DogInfo)DogDatabase.Instance().mainUser.HotelPetList[1];
			sendId = dog.id;
			getNum = 1;
			UIManager.Instance().MsgBoxYesNo("是否领回 "+dog.name+" ?", sendGetBack);
		}
	}

	/// <summary>
	/// Unlock price is 200 while hotelPetMax is below 2 and 400 when it is 2. Example: hotelPetMax
	/// 3 with only two hotel pets skips both branches and does nothing.
	/// </summary>
	void GetBack3 () {
		if(DogDatabase.Instance().mainUser.hotelPetMax < 3){
			int num = 200;
			if(DogDatabase.Instance().mainUser.hotelPetMax == 2) num = 400;
			string str = "是否花"+num+"金币开启新的寄养位置";
			UIManager.Instance().MsgBoxYesNo(str, AddDepositMax);
			return;
		}
		if(DogDatabase.Instance().mainUser.HotelPetList.Count > 2){
			DogInfo dog = (DogInfo)DogDatabase.Instance().mainUser.HotelPetList[2];
			sendId = dog.id;
			getNum = 2;
			UIManager.Instance().MsgBoxYesNo("是否领回 "+dog.name+" ?", sendGetBack);
		}
	}

	/// <summary>
	/// Confirm callback for the three GetBack handlers, posting sendId.
	/// </summary>
	void sendGetBack (bool bSend) {
		if(DogDatabase.Instance() != null && bSend) {
			WWWForm form = new WWWForm ();
			form.AddField("petId", sendId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Hotel/getBack", form, GetBackPet);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// The hotel entry is found by getNum, not by id, so it relies on HotelPetList keeping the same
	/// order between the request and this response; the returned "pet" JSON is added to the user's
	/// home pets through AddDog.
	/// </summary>
	void GetBackPet (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				LitJson.JsonData DogData = cb.data["pet"];
				DogInfo dog = (DogInfo)DogDatabase.Instance().mainUser.HotelPetList[getNum];
				if(dog != null){
					DogDatabase.Instance().mainUser.HotelPetList.Remove(dog);
				}
				DogDatabase.Instance().AddDog(DogDatabase.Instance().mainUser.id, DogData);
				setHotelDog();
				bChang = true;
				sendId = 0;
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Yes/no callback for the hotel unlock offered by GetBack2 and GetBack3.
	/// </summary>
	void AddDepositMax (bool bSend) {
		if(DogDatabase.Instance() != null && bSend) {
			WWWForm form = new WWWForm ();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/addHotelPet", form, GetAddHotel);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// On success stores the new gold and hotelPetMax and redraws only the hotel lock labels.
	/// </summary>
	void GetAddHotel (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				DogDatabase.Instance().mainUser.gold = (int)cb.data["currentGold"];
				DogDatabase.Instance().mainUser.hotelPetMax = (int)cb.data["hotelPetMax"];
				MainUIHdl.Instance().setMoney();
				setHotelLock();
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Shows only the yiqiPanel and fills its home pet slots.
	/// </summary>
	void setRemove () {
		jiyangPanel.SetActiveRecursively(false);
		yiqiPanel.SetActiveRecursively(true);
		lingyangPanel.SetActiveRecursively(false);
		setRemoveDog();
	}

	/// <summary>
	/// Same per-slot rules as setHotelDog's home column, written to the removal widgets.
	/// </summary>
	void setRemoveDog () {
		if(DogDatabase.Instance() != null){
			for(int i=0; i<3; i++){
				if(DogDatabase.Instance().mainUser.dogs[i] > 0){
					DogInfo theDog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
					if(theDog != null){
						Texture t = Resources.Load("Texture/MainHead/mainhead_"+theDog.veins, typeof(Texture2D)) as Texture;
						RemoveDogHead[i].material.SetTexture("_MainTex", t);
						RemoveDogLab[i].text = "速度"+theDog.speed + "\n耐力"+theDog.strength + "\n魅力"+theDog.charm;
						RemoveDogHead[i].enabled = true;
						RemoveDogNameLab[i].text = theDog.name;
					}
				} else {
					RemoveDogHead[i].enabled = false;
					RemoveDogLab[i].text = string.Empty;
					RemoveDogNameLab[i].text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Slot 0 shows a refusal message when only one pet is at home, so the last pet can't be
	/// removed.
	/// </summary>
	void Remove1 () {
		if(DogDatabase.Instance().getDogCount() <= 1){
			UIManager.Instance().MsgBoxOK("不能遗弃，家中至少要有一只宠物", null);
			return;
		}
		sendId = DogDatabase.Instance().mainUser.dogs[0];
		DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[0]);
		if(dog != null){
			UIManager.Instance().MsgBoxYesNo("遗弃宠物要花费200金币\n选择遗弃后宠物会永远离开主人, 真的要遗弃 "+dog.name+" 吗?", sendRemove);
		}
	}

	/// <summary>
	/// Slot 1 is offered only when more than one pet is at home; otherwise nothing happens and no
	/// message is shown.
	/// </summary>
	void Remove2 () {
		if(DogDatabase.Instance().getDogCount() > 1){
			sendId = DogDatabase.Instance().mainUser.dogs[1];
			DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[1]);
			if(dog != null){
				UIManager.Instance().MsgBoxYesNo("遗弃宠物要花费200金币\n选择遗弃后宠物会永远离开主人, 真的要遗弃 "+dog.name+" 吗?", sendRemove);
			}
		}
	}

	/// <summary>
	/// Slot 2 needs more than two pets at home. Example: with two pets, this does nothing.
	/// </summary>
	void Remove3 () {
		if(DogDatabase.Instance().getDogCount() > 2){
			sendId = DogDatabase.Instance().mainUser.dogs[2];
			DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[2]);
			if(dog != null){
				UIManager.Instance().MsgBoxYesNo("遗弃宠物要花费200金币\n选择遗弃后宠物会永远离开主人, 真的要遗弃 "+dog.name+" 吗?", sendRemove);
			}
		}
	}

	/// <summary>
	/// Confirm callback for the Remove handlers, posting sendId to the foreverDeposit endpoint.
	/// </summary>
	void sendRemove (bool bSend) {
		if(DogDatabase.Instance() != null && bSend) {
			WWWForm form = new WWWForm ();
			form.AddField("petId", sendId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Hotel/foreverDeposit", form, GetRemove);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// Removes the returned pet id from the home pets, redraws the yiqiPanel slots and updates
	/// money and gold.
	/// </summary>
	void GetRemove (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				DogDatabase.Instance().mainUser.money = (int)cb.data["currentMoney"];
				DogDatabase.Instance().mainUser.gold = (int)cb.data["currentGold"];
				MainUIHdl.Instance().setMoney();
				int petId = (int)cb.data["petId"];
				DogInfo dog = DogDatabase.Instance().GetDog(petId);
				if(dog != null){
					DogDatabase.Instance().RemoveDog(petId);
				}
				setRemoveDog();
				bChang = true;
				sendId = 0;
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// An empty code shows a message and sends nothing; otherwise the input box is cleared and the
	/// code is sent for a preview only, with no pet added yet.
	/// </summary>
	void GetAdopt () {
		adoptNum = adoptInput.text;
		if(adoptNum == string.Empty){
			UIManager.Instance().MsgBoxOK("请输入领取码", null);
			return;
		}
		adoptInput.text = string.Empty;
		WWWForm form = new WWWForm ();
		form.AddField("adoptNum", adoptNum);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Mate/previewAdoptNum", form, GetPreviewAdopt);
		UIManager.Instance().setSendWait(true);
	}

	/// <summary>
	/// Builds a display-only DogInfo from race_id, veins, sex and the comma-separated "features"
	/// string. Its fields are parsed only when there are more than three; the first is "0" or three
	/// space-separated 0-255 values scaled to 0-1, so "255 128 0" gives (1, 0.502, 0), and the next
	/// three are the body, fore and hind veins ids. A non-numeric field makes int.Parse throw
	/// FormatException.
	/// </summary>
	void GetPreviewAdopt (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				DogInfo dog = new DogInfo();
				dog.race_id = (int)cb.data["race_id"];
				dog.veins = (int)cb.data["veins"];
				dog.sex = (int)cb.data["sex"];
				
				string str1 = (string)cb.data["features"];
				char[] ch1 = ",".ToCharArray();
				string[] spl1 = str1.Split(ch1);
				if(spl1.Length>3){
					string str2 = spl1[0];//ChangeColor
					if(str2 != "0"){
						char[] ch2 = " ".ToCharArray();
						string[] spl2 = spl1[0].Split(ch2);
						float red = int.Parse(spl2[0])/255f;
						float green = int.Parse(spl2[1])/255f;
						float blue = int.Parse(spl2[2])/255f;
						dog.ChangeColor.r = red;
						dog.ChangeColor.g = green;
						dog.ChangeColor.b = blue;
					}
					dog.BodyVeinsId = int.Parse(spl1[1]);
					dog.ForeVeinsId = int.Parse(spl1[2]);
					dog.HindVeinsId = int.Parse(spl1[3]);
				}
				
				AdoptObj.SetActive(true);
				// Sex 1 selects the first sprite; any other value selects the second.
				if(dog.sex == 1)
					sexSli.spriteName = "btn_man_nor";
				else
					sexSli.spriteName = "btn_woman_nor";
				// The preview stands at MainSys's x and z at height 0.07, faces the camera, moves
				// 0.3 along its own x axis and turns -60 degrees; x and z rotation are then zeroed
				// so only the yaw remains.
				if(showDog != null) Destroy(showDog);
				showDog = DogMgr.CreateNoAIDog(dog, 0);
				Vector3 pos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
				showDog.transform.position = pos;
				showDog.transform.LookAt(MainCam.transform);
				showDog.transform.Translate(0.3f, 0, 0);
				showDog.transform.Rotate(0, -60, 0);
				Vector3 eulerAngles = new Vector3(0, showDog.transform.eulerAngles.y, 0);
				showDog.transform.eulerAngles = eulerAngles;
				// The preview dog's petNoAiCtrl loops the "sleepLeft" animation.
				petNoAiCtrl script = showDog.GetComponent<petNoAiCtrl>();
				script.SetAniMode(WrapMode.Loop);
				script.PlayAni("sleepLeft");
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Sends the name with the adoptNum kept from the preview; an empty name or one flagged by
	/// bCheckForbid shows a message and sends nothing.
	/// </summary>
	void sendAdopt () {
		string petName = nameInput.text;
		if(petName == string.Empty){
			UIManager.Instance().MsgBoxOK("请输入名字", null);
			return;
		}
		if(DogDatabase.Instance().bCheckForbid(petName)){
			UIManager.Instance().MsgBoxOK("名字中含有非法字符", null);
			return;
		}
		WWWForm form = new WWWForm ();
		form.AddField("adoptNum", adoptNum);
		form.AddField("name", petName);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Mate/useAdoptNum", form, GetUseAdoptNum);
		UIManager.Instance().setSendWait(true);
	}

	/// <summary>
	/// On success the returned pet is added to the home pets, the preview is closed and destroyed,
	/// and bChang makes closeHotel reload the Room scene.
	/// </summary>
	void GetUseAdoptNum (bool ok, string text) {
		if(ok) {
			CmdBase cb = DogProtocol.GetCommand(text); 
			if (cb.status == 0) {
				DogDatabase.Instance().AddDog(DogDatabase.Instance().mainUser.id, cb.data["pet"]);
				UIManager.Instance().setDialogMessage("领取成功");
				bChang = true;
				AdoptObj.SetActive(false);
				if(showDog != null) Destroy(showDog);
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Each call turns the preview about world up by deltaTime*100 degrees, so a 0.02 s frame gives
	/// 2 degrees; the turn rate follows how often this is called.
	/// </summary>
	void TurnLeft () {
		if(showDog != null) showDog.transform.Rotate(0, Time.deltaTime*100, 0, Space.World);
	}

	/// <summary>
	/// Mirror of TurnLeft with the opposite sign.
	/// </summary>
	void TurnRight () {
		if(showDog != null) showDog.transform.Rotate(0, -Time.deltaTime*100, 0, Space.World);
	}
}
