/*
 * Runs a sideways-scrolling contest walk: seven stage objects sit in a row, each showing one
 * entry's dog, and the player's dog walks left or right while the camera follows. When the walker
 * passes half a stage beyond the middle stage, the stage at the far end moves to the other end and
 * is refilled with the next entry, so seven objects cover the whole entry list in a loop. dogRank
 * holds the id of the entry on the middle stage. Entries not yet cached are fetched ten to a page,
 * and the stage and id waiting for that reply are kept in createObj and createID. RefreashPos
 * jumps straight to an entry, fetching the entries around it first if needed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class XuanMei : MonoBehaviour
{
	/// <summary>
	/// Walking direction of the player's dog; ForwardMid means standing still and facing the
	/// camera.
	/// </summary>
	enum DogForward{
		ForwardMid,
		ForwardLeft,
		ForwardRight
	}
	public GameObject myDog;
	public GameObject MainCamera;
	public List<GameObject> wutaiList = new List<GameObject>();
	public List<GameObject> ShowDogList = new List<GameObject>();
	private int showMaxDog = 5;
	/// <summary>
	/// Distance in world x between neighbouring stage centres; stages start at -3 to +3 times this,
	/// so the middle one sits at x = 0.
	/// </summary>
	private float WuTaiWidth = 0.4725f;
	private DogForward myDogForward;
	private petNoAiCtrl myPetCtrl;
	/// <summary>
	/// Id of the entry on the middle stage. Entry ids run from 10000 to 9999 + BeautyContestNum, so
	/// 10003 is the fourth entry, which Start places in the middle of entries 10000 to 10006.
	/// </summary>
	private int dogRank = 10003;
	private float moveSpeed = 0.5f;
	/// <summary>
	/// Stage and entry id recorded by createNewDog when it sends a page request; GetBrowse reads
	/// both when the reply arrives.
	/// </summary>
	private GameObject createObj;
	private int createID;
	/// <summary>
	/// Set in Awake, so Instance returns null until this component has woken.
	/// </summary>
	public static XuanMei g_XuanMei = null;
	/// <summary>
	/// Position RefreashPos asked for, kept for GetSelBrowse to apply once the locating reply
	/// arrives.
	/// </summary>
	private int selPos;
	/// <summary>
	/// One-based rank taken from an entry's stageId (10000 gives 1) and passed to
	/// SetAniGroupNumInBeauty to pick the dog's animation group; it keeps the value from the last
	/// entry that set it.
	/// </summary>
	private int rankId;
	private void Awake(){
		g_XuanMei = this;
	}
	void Start ()
	{
		if(DogDatabase.Instance() != null)
		{
			// The player's walking dog is built from the main user's first dog.
			DogInfo mdogInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[0]);
			if(mdogInfo != null)
			{
				myDog = DogMgr.CreateNoAIDog(mdogInfo,0);
			}

		}
		else
		{
			// Without a database, a default dog with race and veins 1 is used instead.
			DogInfo dogInfo = new DogInfo();
			dogInfo.race_id = 1;
			dogInfo.veins = 1;
			myDog = DogMgr.CreateNoAIDog(dogInfo,0);
		}
		// Seven stages from x = -3W to +3W: with W = 0.4725, stage 0 is at -1.4175 and stage 3 at
		// 0. Stage i shows entry 10000 + i, so entries 10000 to 10006 are on screen and 10003 is
		// in the middle, matching dogRank's start value.
		for(int i= 0;i < 7; i++){
			GameObject wutaiObj = Resources.Load("Prefabs/xuanmei/wutai") as GameObject;
			GameObject newWutaiObj = Instantiate(wutaiObj) as GameObject;
			newWutaiObj.transform.position = new Vector3(-WuTaiWidth * 3 + WuTaiWidth*i,0,0);
			wutaiList.Add(newWutaiObj);
			GameObject newDogObj = null;;
			if(DogDatabase.Instance() != null)
			{
				DogInfo dogInfo = new DogInfo();
				BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(10000 + i);
				// An entry with userID 0 or below has no dog; its stage still receives the entry
				// data, which may be null.
				if(BCInfo != null && BCInfo.userID > 0)
				{
					dogInfo.race_id =BCInfo.race_id;
					dogInfo.veins = BCInfo.veins;
					dogInfo.head_decoration = BCInfo.head_decoration;
					dogInfo.eye_decoration = BCInfo.eye_decoration;
					dogInfo.neck_decoration = BCInfo.neck_decoration;
					dogInfo.body_decoration = BCInfo.body_decoration;
					dogInfo.foot_decoration = BCInfo.foot_decoration;
					dogInfo.HindVeinsId = BCInfo.HindVeinsId;
					dogInfo.ForeVeinsId = BCInfo.ForeVeinsId;
					dogInfo.BodyVeinsId = BCInfo.BodyVeinsId;
					dogInfo.ChangeColor = BCInfo.ChangeColor;
					newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
					StageInfo stage = newWutaiObj.GetComponent<StageInfo>();
					stage.setBeautyContest(BCInfo);
					stage.dog = newDogObj;
					stage.setDog();
					// stageId 10000 gives rank 1, the rank used to choose the animation group.
					rankId = BCInfo.stageId - 9999;
				}
				else
				{
					StageInfo stage = newWutaiObj.GetComponent<StageInfo>();
					stage.setBeautyContest(BCInfo);
					if(BCInfo != null)
						rankId = BCInfo.stageId - 9999;
				}
			}
			else{
				DogInfo dogInfo = new DogInfo();
				// Without a database, a random race from 1 to 9 (the int form of Range excludes
				// its upper bound) with matching veins fills the stage.
				int a = UnityEngine.Random.Range(1,10);
				dogInfo.race_id = a;
				dogInfo.veins = a;
				newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
				StageInfo stage = newWutaiObj.GetComponent<StageInfo>();
				stage.dog = newDogObj;
				stage.setDog();
			}
			if(newDogObj != null){
				petNoAiCtrl rPetCtrl = newDogObj.GetComponent<petNoAiCtrl>();
				rPetCtrl.SetAniMode(WrapMode.Loop);
				rPetCtrl.SetAniGroupNumInBeauty(rankId);
				// Dogs stand on top of their stage, in front of it, turned to face the camera.
				newDogObj.transform.position = new Vector3(newWutaiObj.transform.position.x,0.2175862f,-0.5f);
				newDogObj.transform.localEulerAngles = new Vector3(0,180,0);
			}
		}
		// Sorting by x keeps index 0 leftmost and index 3 the middle stage, which checkWuTai
		// relies on.
		wutaiList.Sort(CompareDist);
		Vote.Instance().setSel(wutaiList[3]);
		myPetCtrl = myDog.GetComponent<petNoAiCtrl>();
		// The walker stands at x = 0 under the middle stage and nearer the camera than the stage
		// dogs (z -0.9 against -0.5).
		myDog.transform.position = new Vector3(0,0f,-0.9f);
		myDog.transform.localEulerAngles = new Vector3(0,0,0);
		myDog.transform.localScale = new Vector3(0.4f,0.4f,0.4f);
		myPetCtrl.SetAniMode(WrapMode.Loop);
		myPetCtrl.PlayAni("stand");
	}
	
	void Update ()
	{
	}
	/// <summary>
	/// Turns the walker toward the half of the screen under the pointer: yaw 90 faces +x and yaw
	/// -90 faces -x.
	/// </summary>
	void pressDown(){
		if(Input.mousePosition.x > Screen.width/2){
			myDog.transform.localEulerAngles = new Vector3(0,90,0);
			myDogForward = DogForward.ForwardRight;
		}
		else{
			myDog.transform.localEulerAngles = new Vector3(0,-90,0);
			myDogForward = DogForward.ForwardLeft;
		}
		myPetCtrl.PlayAni("runForward");
	}
	void press(){
		// Translate moves along the dog's own forward axis, so with yaw ±90 this step moves it
		// along ±x. The camera moves the same distance on its own x axis so the walker stays in
		// view.
		float offsetX = Time.deltaTime * moveSpeed;
		myDog.transform.Translate(0,0,offsetX);
		if(myDogForward == DogForward.ForwardRight){
			MainCamera.transform.Translate(offsetX,0,0);
			// Dragging the pointer across the screen centre turns the walker around in the middle
			// of a press.
			if(Input.mousePosition.x < Screen.width/2){
				myDog.transform.localEulerAngles = new Vector3(0,-90,0);
				myDogForward = DogForward.ForwardLeft;
			}
		}
		else if(myDogForward == DogForward.ForwardLeft){ 
			MainCamera.transform.Translate(-offsetX,0,0);
			if(Input.mousePosition.x > Screen.width/2){
				myDog.transform.localEulerAngles = new Vector3(0,90,0);
				myDogForward = DogForward.ForwardRight;
			}
		}
		// After each step, checks whether the walker has crossed into the next stage.
		checkWuTai(myDog.transform.position.x);
	}
	void pressUp(){
		myDog.transform.localEulerAngles = new Vector3(0,0,0);
		myPetCtrl.PlayAni("stand");
		myDogForward = DogForward.ForwardMid;
	}
	public static XuanMei Instance()
	{	
		return g_XuanMei;
	}
	/// <summary>
	/// Orders stages by ascending world x for List.Sort; equal x returns 0.
	/// </summary>
	public static int CompareDist(GameObject dist1, GameObject dist2)
	{
		if(dist1.transform.position.x < dist2.transform.position.x)
		{
				return -1;
		}
		if(dist1.transform.position.x > dist2.transform.position.x)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Recycles at most one stage per call. With W = 0.4725 and the middle stage at 0: once x
	/// passes 0.23625, stage 0 at -1.4175 moves to 1.4175 + 0.4725 = 1.89 and is refilled. After
	/// sorting, the middle stage is the one at 0.4725, so the next trigger is past 0.70875.
	/// </summary>
	void checkWuTai(float x){
		if(x > wutaiList[3].transform.position.x + WuTaiWidth/2){
			Vector3 position = new Vector3(wutaiList[6].transform.position.x + WuTaiWidth, 0,0);
			wutaiList[0].transform.position = position;
			// createNewDog reads myDogForward to decide which way dogRank moves, so this runs
			// while the walker's direction is still set.
			createNewDog(wutaiList[0]);
			wutaiList.Sort(CompareDist);
			Vote.Instance().setSel(wutaiList[3]);
		}
		else if(x < wutaiList[3].transform.position.x - WuTaiWidth/2){
			Vector3 position = new Vector3(wutaiList[0].transform.position.x - WuTaiWidth,0,0);
			wutaiList[6].transform.position = position;
			createNewDog(wutaiList[6]);
			wutaiList.Sort(CompareDist);
			Vote.Instance().setSel(wutaiList[3]);
		}
	}
	/// <summary>
	/// Fills a stage with an entry's dog. When createBci is given, that entry is used as is.
	/// Otherwise the walking direction moves dogRank by one, and the stage takes the entry three
	/// places beyond it, wrapping around the list. If that entry is not cached, a page is requested
	/// and GetBrowse fills the stage later.
	/// </summary>
	void createNewDog(GameObject WuTai,BeautyContestInfo createBci = null){
		GameObject newDogObj = null;
		BeautyContestInfo BCInfo = null;
		if(DogDatabase.Instance() != null)
		{
			if(createBci != null){
				BCInfo = createBci;
				DogInfo dogInfo = new DogInfo();
				if(BCInfo.userID > 0)
				{
					dogInfo.race_id =BCInfo.race_id;
					dogInfo.veins = BCInfo.veins;
					dogInfo.head_decoration = BCInfo.head_decoration;
					dogInfo.eye_decoration = BCInfo.eye_decoration;
					dogInfo.neck_decoration = BCInfo.neck_decoration;
					dogInfo.body_decoration = BCInfo.body_decoration;
					dogInfo.foot_decoration = BCInfo.foot_decoration;
					dogInfo.HindVeinsId = BCInfo.HindVeinsId;
					dogInfo.ForeVeinsId = BCInfo.ForeVeinsId;
					dogInfo.BodyVeinsId = BCInfo.BodyVeinsId;
					dogInfo.ChangeColor = BCInfo.ChangeColor;
					newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
				}
			}
			else if(myDogForward == DogForward.ForwardRight){
				dogRank ++;
				// Wraps past the last entry back to 10000; with BeautyContestNum 20, dogRank 10020
				// becomes 10000.
				if(dogRank > 9999 + DogDatabase.Instance().BeautyContestNum)
					dogRank = 10000;
				BCInfo = DogDatabase.Instance().getBeautyContestInfo(dogRank + 3);
				// Entry not cached. If all entries are loaded, or id dogRank + 3 lies past the
				// end, it wraps by subtracting BeautyContestNum: with 20 entries, dogRank 10018
				// wants 10021 and gets 10001.
				if(BCInfo == null){
					if(DogDatabase.Instance().getBeautyContestCount() == DogDatabase.Instance().BeautyContestNum 
					|| dogRank + 3 - 9999 > DogDatabase.Instance().BeautyContestNum)
					{
						int rankId = dogRank - DogDatabase.Instance().BeautyContestNum + 3;
						BCInfo = DogDatabase.Instance().getBeautyContestInfo(rankId);
					}
					else{
						// Pages hold ten entries, and page 1 starts at id 10000. Id 10015 is index
						// 15, so it is on page 15/10 + 1 = 2.
						int page = (dogRank + 3 - 10000)/10 + 1;
						reqBrowse(page); 
						createObj = WuTai;
						createID = dogRank + 3;
						// Returns before touching the stage, so its old dog stays until the reply
						// replaces it.
						return ;
					}
				}
				DogInfo dogInfo = new DogInfo();
				if(BCInfo.userID > 0)
				{
					dogInfo.race_id =BCInfo.race_id;
					dogInfo.veins = BCInfo.veins;
					dogInfo.head_decoration = BCInfo.head_decoration;
					dogInfo.eye_decoration = BCInfo.eye_decoration;
					dogInfo.neck_decoration = BCInfo.neck_decoration;
					dogInfo.body_decoration = BCInfo.body_decoration;
					dogInfo.foot_decoration = BCInfo.foot_decoration;
					dogInfo.HindVeinsId = BCInfo.HindVeinsId;
					dogInfo.ForeVeinsId = BCInfo.ForeVeinsId;
					dogInfo.BodyVeinsId = BCInfo.BodyVeinsId;
					dogInfo.ChangeColor = BCInfo.ChangeColor;
					newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
				}
				rankId = BCInfo.stageId - 9999;
			}
			else if(myDogForward == DogForward.ForwardLeft){
				dogRank --;
				// Wraps below 10000 to the last entry, 9999 + BeautyContestNum.
				if(dogRank < 10000)
					dogRank = DogDatabase.Instance().BeautyContestNum + 9999;
				// For dogRank up to 10002, the entry three places left lies before 10000, so it is
				// taken from the end: with 20 entries, dogRank 10001 gives 10001 + 20 - 3 = 10018.
				if(dogRank <= 10002){
					int count = dogRank + DogDatabase.Instance().BeautyContestNum - 3;
					BCInfo = DogDatabase.Instance().getBeautyContestInfo(count);
				}
				else
					BCInfo = DogDatabase.Instance().getBeautyContestInfo(dogRank - 3);
				if(BCInfo == null){
					if(DogDatabase.Instance().getBeautyContestCount() == DogDatabase.Instance().BeautyContestNum)
					{
						int rankId = dogRank + DogDatabase.Instance().BeautyContestNum - 3;
						BCInfo = DogDatabase.Instance().getBeautyContestInfo(rankId);
					}
					else{
						int page ;
						// Page of the wanted entry: for dogRank 10000 to 10002 it is one of the
						// last three entries (index N-3 to N-1); otherwise it is index dogRank -
						// 10003.
						if(dogRank == 10002)
							page = (DogDatabase.Instance().BeautyContestNum - 1)/10 + 1;
						else if(dogRank == 10001)
							page = (DogDatabase.Instance().BeautyContestNum - 2)/10 + 1;
						else if(dogRank == 10000)
							page = (DogDatabase.Instance().BeautyContestNum - 3)/10 + 1;
						else 	
							page = (dogRank - 10003)/10 + 1;
						reqBrowse(page);
						createObj = WuTai;
						if(dogRank < 10010)
							createID = dogRank+ DogDatabase.Instance().BeautyContestNum - 3;
						else
							createID = dogRank - 3;
						return;
					}
				}
				DogInfo dogInfo = new DogInfo();
				if(BCInfo.userID > 0)
				{
					dogInfo.race_id =BCInfo.race_id;
					dogInfo.veins = BCInfo.veins;
					dogInfo.head_decoration = BCInfo.head_decoration;
					dogInfo.eye_decoration = BCInfo.eye_decoration;
					dogInfo.neck_decoration = BCInfo.neck_decoration;
					dogInfo.body_decoration = BCInfo.body_decoration;
					dogInfo.foot_decoration = BCInfo.foot_decoration;
					dogInfo.HindVeinsId = BCInfo.HindVeinsId;
					dogInfo.ForeVeinsId = BCInfo.ForeVeinsId;
					dogInfo.BodyVeinsId = BCInfo.BodyVeinsId;
					dogInfo.ChangeColor = BCInfo.ChangeColor;
					newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
					rankId = BCInfo.stageId - 9999;
				}
			}
		}
		else{
			DogInfo dogInfo = new DogInfo();
			int a = UnityEngine.Random.Range(1,10);
			dogInfo.race_id = a;
			dogInfo.veins = a;
			newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
		}
		StageInfo stage = WuTai.GetComponent<StageInfo>();
		if(stage != null){
			// The stage's previous dog is destroyed before the new one is assigned. The new one
			// may be null, so an entry without a dog leaves the stage empty.
			if(stage.dog != null)
				Destroy(stage.dog);
			stage.setBeautyContest(BCInfo);
			stage.dog = newDogObj;
			stage.setDog();
		}
		if(newDogObj != null){
			Vector3 position = new Vector3(WuTai.transform.position.x,0.2175862f,-0.5f);
			newDogObj.transform.position = position;
			newDogObj.transform.localEulerAngles = new Vector3(0,180,0);
			petNoAiCtrl rPetCtrl = newDogObj.GetComponent<petNoAiCtrl>();
			// Sampling applies the current animation pose at once.
			rPetCtrl.petModel.animation.Sample();
			rPetCtrl.SetAniMode(WrapMode.Loop);
			rPetCtrl.SetAniGroupNumInBeauty(rankId);
		}
	}
	/// <summary>
	/// Asks for one page of ten entries; the wait indicator stays on until GetBrowse clears it.
	/// </summary>
	public void reqBrowse(int page){
		if(DogDatabase.Instance() != null){
			WWWForm form = new WWWForm();
			form.AddField("limit", 10);
			form.AddField("page",page);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			UIManager.Instance().setSendWait(true);
			WebNetwork.Instance().Request("/BeautyContest/browse", form, GetBrowse);
		}
	}
	/// <summary>
	/// On status 0 the page is merged into the database, then the entry stored as createID is
	/// looked up and its dog is placed on createObj. The wait indicator is cleared on every path.
	/// </summary>
	private void GetBrowse(bool ok,string text){
		if(ok){
			CmdBase cb = DogProtocol.GetCommand(text) ;
			if(cb.status == 0){
				DogDatabase.Instance().addStage(cb.data["stages"],false);
                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
				BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(createID);
				GameObject newDogObj = null;
				if(BCInfo != null && BCInfo.userID > 0)
				{
					DogInfo dogInfo = new DogInfo();
					dogInfo.race_id =BCInfo.race_id;
					dogInfo.veins = BCInfo.veins;
					dogInfo.head_decoration = BCInfo.head_decoration;
					dogInfo.eye_decoration = BCInfo.eye_decoration;
					dogInfo.neck_decoration = BCInfo.neck_decoration;
					dogInfo.body_decoration = BCInfo.body_decoration;
					dogInfo.foot_decoration = BCInfo.foot_decoration;
					dogInfo.HindVeinsId = BCInfo.HindVeinsId;
					dogInfo.ForeVeinsId = BCInfo.ForeVeinsId;
					dogInfo.BodyVeinsId = BCInfo.BodyVeinsId;
					dogInfo.ChangeColor = BCInfo.ChangeColor;
					rankId = BCInfo.stageId - 9999;
					newDogObj = DogMgr.CreateNoAIDog(dogInfo,0);
					Vector3 position = new Vector3(createObj.transform.position.x,0.2175862f,-0.5f);
					newDogObj.transform.position = position;
					newDogObj.transform.localEulerAngles = new Vector3(0,180,0);
					petNoAiCtrl rPetCtrl = newDogObj.GetComponent<petNoAiCtrl>();
					rPetCtrl.SetAniMode(WrapMode.Loop);
					rPetCtrl.SetAniGroupNumInBeauty(rankId);
				}
				StageInfo stage = createObj.GetComponent<StageInfo>();
				if(stage != null){
					if(stage.dog != null)
						Destroy(stage.dog);
					stage.setBeautyContest(BCInfo);
					stage.dog = newDogObj;
					stage.setDog();
				}
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	/// <summary>
	/// Jumps to entry pos. For pos up to 10002 it checks the last three entries, which fill the
	/// left stages by wrap-around; otherwise it checks the seven entries pos-3 to pos+3. If any is
	/// missing, a locating request is sent and setSelPos runs in its reply.
	/// </summary>
	public void RefreashPos(int pos){
		bool ok = true;
		if(pos <= 10002)
		{
			for(int i = 0; i < 3;i++)
			{
				BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(9999 - i + DogDatabase.Instance().BeautyContestNum);
				if(BCInfo == null)
				{
					ok = false;
					break;
				}
			}
		}
		else
		{
			for(int i = pos - 3;i < pos+4;i++)
			{
				BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(i);
				if(BCInfo == null)
				{
					ok = false;
					break;
				}
			}
		}
		if(ok)
		{
			setSelPos(pos);
		}
		else
		{
			selPos = pos;
			reqSelBrowse(pos);
		}
	}
	public void reqSelBrowse(int page){
		if(DogDatabase.Instance() != null){
			WWWForm form = new WWWForm();
			// The value sent as number is the entry id that RefreashPos passes in.
			form.AddField("number", page);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/BeautyContest/locating", form, GetSelBrowse);
		}
	}
	private void GetSelBrowse(bool ok,string text){
		if(ok){
			CmdBase cb = DogProtocol.GetCommand(text) ;
			if(cb.status == 0){
				DogDatabase.Instance().addStage(cb.data["stages"],false);
				// Applies the stored position once the returned stages are merged.
				setSelPos(selPos);
                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
	}
	/// <summary>
	/// Refills all seven stages for middle entry pos without moving them, and sets dogRank so
	/// scrolling continues from there. For pos up to 10002, count = 10003 - pos left stages take
	/// entries from the end. With 20 entries and pos 10001, count is 2: stage 1 gets 10019, stage 0
	/// gets 10018, and stages 2 to 6 get 10000 to 10004.
	/// </summary>
	void setSelPos(int pos){
		dogRank = pos;
		if(pos <= 10002){
			int count = 10003 - pos;
			for(int i = 0;i < count;i++){
				BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(9999 +DogDatabase.Instance().BeautyContestNum - i);
				// A missing entry leaves that stage as it was.
				if(BCInfo != null){
					createNewDog(wutaiList[count - 1 - i],BCInfo);
				}
			}
			for(int i = 0;i < 7-count;i++){
				BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(10000 +i);
				if(BCInfo != null){
					createNewDog(wutaiList[i+count],BCInfo);
				}
			}
		}
		else{
			for(int i = 0;i < 7;i++){
				// Stage i gets pos - 3 + i, wrapped past the end: with 20 entries and pos 10018,
				// stage 5 wants 10020 (index 21), so it gets 10000.
				int rankId = pos - 3 + i;
				if(rankId - 9999 > DogDatabase.Instance().BeautyContestNum){
					BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(rankId - DogDatabase.Instance().BeautyContestNum );
					if(BCInfo != null){
						createNewDog(wutaiList[i],BCInfo);
					}
				}
				else{
					BeautyContestInfo BCInfo = DogDatabase.Instance().getBeautyContestInfo(rankId);
					if(BCInfo != null){
						createNewDog(wutaiList[i],BCInfo);
					}
				}
			}
		}
		Vote.Instance().setSel(wutaiList[3]);
	}
}
