/*
 * Runs the dog-wash scene as a state machine driven by washState: in the apply phase, held touches
 * over screen regions spawn foam bubbles on the dog, and in the rinse phase they remove them.
 * Start builds the dog model through CreateDog, which also anchors the bubble slots to the dog's
 * joints, so CreateDog must run after the slot arrays are filled. Update routes each held touch
 * through isInRect to the four press methods, then advances the state once every region is foamed
 * or cleared. On finishing a phase, sendWash reports the phase to the server. Its callback sets
 * bBack, and Update later calls BackRoom to fade out to the room or visit scene.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// Needs its inspector references (cameras, sounds, effect objects, selMove, stateSpr, maskPanel)
/// assigned, since Start and Update use them without null checks.
/// </summary>
public class DogWashScript : MonoBehaviour {

	/// <summary>
	/// Transform path from the model root to the head bone; CreateDog looks it up to set the
	/// PetCtrl head.
	/// </summary>
	private const string headJointName 			= "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head";
	private const string neckJointName			= "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck";
	
	public GameObject	MainCam;
	public Camera		WorldCam;
	public Camera		UICam;

	public GameObject	washDog;
	
	/// <summary>
	/// Set only inside CreateDog; Update plays animations on it every frame while a touch is held.
	/// </summary>
	private PetCtrl		myPetCtrl;
	
	public int 		washCount;
	/// <summary>
	/// Holds a WashState value; it only moves forward by increments, and after WashOver it is
	/// bumped once more to a value outside the enum so the server report is not sent again.
	/// </summary>
	public int		washState;
	/// <summary>
	/// Phase number sent to the server: 0 at start, 1 after foaming finishes, 2 after rinsing
	/// finishes.
	/// </summary>
	private int		sendState;
	/// <summary>
	/// Enabled while a request is pending or after a success; disabled again when a request fails.
	/// </summary>
	public BoxCollider	maskPanel;
	public float		RinseTime;
	public UISprite	stateSpr;
	
	/// <summary>
	/// Reset by SetRunTime when rinsing ends and when a server reply succeeds; GetRunTime measures
	/// seconds since then for the 2 s send delay and the 4 s return delay.
	/// </summary>
	public float		StateStartTime;
	
	/// <summary>
	/// Per-region time accumulated while the touch stays in that region; each press method acts
	/// once the value passes 0.4 s and then resets it to zero.
	/// </summary>
	public float		bodyPressTime	= 0;
	public float		headPressTime	= 0;
	public float		forePressTime	= 0;
	public float		hindPressTime	= 0;
	
	public GameObject	showGuide;
	public GameObject	showGuide1;

	public AudioSource  BackMusic;
	public AudioSource  Wash1;
	public AudioSource  Wash2;
	public AudioSource  Wash3;
	
	private float		touchMove	= 0;
	/// <summary>
	/// Set by a successful server reply; Update then waits 4 s after that reply before leaving the
	/// scene.
	/// </summary>
	private bool		bBack		= false;
	public GameObject backButton;

	/// <summary>
	/// Become true when a region's foam is full: all its slots have bubbles and its tint has
	/// reached maxFloat. All four are needed to end the apply phase.
	/// </summary>
	private bool		bBodyAdd	= false;
	private bool		bHeadAdd	= false;
	private bool		bForeAdd	= false;
	private bool		bHindAdd	= false;
	
	public MoveObj		selMove;
	public GameObject water;
	public GameObject starBody;
	public GameObject starFore;
	public GameObject starHind;
	public GameObject applyObj;
	public GameObject rinseObj;
	public GameObject overWater;
	
	/// <summary>
	/// Static, so the agent prefab loaded by the first CreateDog call is reused by later calls and
	/// later scene instances.
	/// </summary>
	private static GameObject agentRes;
	
	/// <summary>
	/// Each add list holds the bubble slots not yet used in that region, and the matching plain
	/// list holds the spawned bubble GameObjects. Foaming moves entries from the first to the
	/// second, and rinsing destroys entries from the second.
	/// </summary>
	private ArrayList addBodyList = new ArrayList();
	private ArrayList bodyList = new ArrayList();
	private ArrayList addHeadList = new ArrayList();
	private ArrayList headList = new ArrayList();
	private ArrayList addForeList = new ArrayList();
	private ArrayList foreList = new ArrayList();
	private ArrayList addHindList = new ArrayList();
	private ArrayList hindList = new ArrayList();
	
	/// <summary>
	/// Filled by CreateDog from bodyJointName: 0 spine, 1 head, 2 right calf, 3 right upper arm;
	/// bubbles are parented to these so they follow the animation.
	/// </summary>
	public Transform[] bodyTr 	= new Transform[4];
	/// <summary>
	/// Bubble slot counts per region are 12, 4, 3 and 3. The tint loops in the press methods index
	/// the spawned lists with these same counts.
	/// </summary>
	private PaopaoInfo[] bodyPaoPao 	= new PaopaoInfo[12];
	private PaopaoInfo[] headPaoPao 	= new PaopaoInfo[4];
	private PaopaoInfo[] forePaoPao 	= new PaopaoInfo[3];
	private PaopaoInfo[] hindPaoPao 	= new PaopaoInfo[3];
	private Vector2		touchPos	= new Vector2(0,0);
	/// <summary>
	/// Grey level applied to a region's bubbles after all its slots are used. It starts at 0.3 and
	/// rises by 0.1 per 0.4 s step until it reaches maxFloat, which takes about three steps.
	/// </summary>
	private float		bodyColor	= 0.3f;
	private float		headColor	= 0.3f;
	private float		foreColor	= 0.3f;
	private float		hindColor	= 0.3f;
	/// <summary>
	/// maxFloat caps the bubble grey level, and maxAlpha is the alpha used with it in every tint.
	/// </summary>
	private float		maxFloat	= 0.6f;
	private float		maxAlpha	= 0.4f;
	
	/// <summary>
	/// Touch regions as (left, bottom, width, height) in the centred UI space computed by isInRect.
	/// For example, headRect covers x 50..200 and y -30..120.
	/// </summary>
	private Vector4		bodyRect	= new Vector4(-250.0f, -100.0f, 400.0f, 250.0f);
	private Vector4		headRect	= new Vector4(50.0f, -30.0f, 150.0f, 150.0f);
	private Vector4		foreRect	= new Vector4(0.0f, -220.0f, 120.0f, 170.0f);
	private Vector4		hindRect	= new Vector4(-260.0f, -220.0f, 160.0f, 150.0f);
	
	/// <summary>
	/// Four joint paths read in this order into bodyTr; the bubble slots are bound by these
	/// indices.
	/// </summary>
	private string[] bodyJointName = new string[] {
 			"Bip001/Bip001 Pelvis/Bip001 Spine",
			"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head",
			"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 R Thigh/Bip001 R Calf",
			"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm"
	};
	
	public static string dogAgentPath = "Prefabs/dogAgent";
	public static string dogBodyPath = "Prefabs/Body/body_";
	public static string dogSkinPath = "Texture/Skin/skin_";	
	/// <summary>
	/// Fills the bubble slots before CreateDog runs, because CreateDog writes anchor positions into
	/// those slot objects.
	/// </summary>
	void Start () {
		for(int i = 0; i < 12; i++) {
			bodyPaoPao[i]=new PaopaoInfo();
			addBodyList.Add(bodyPaoPao[i]);
		}
		for(int i = 0; i < 4; i++) {
			headPaoPao[i]=new PaopaoInfo();
			addHeadList.Add(headPaoPao[i]);
		}
		for(int i = 0; i < 3; i++) {
			forePaoPao[i]=new PaopaoInfo();
			addForeList.Add(forePaoPao[i]);
			
			hindPaoPao[i]=new PaopaoInfo();
			addHindList.Add(hindPaoPao[i]);
		}

		// Only the apply prompt is visible at first; the water, star, rinse and finish objects are
		// switched on by later phases.
		water.SetActive(false);
		starBody.SetActive(false);
		starFore.SetActive(false);
		starHind.SetActive(false);
		overWater.SetActive(false);
		applyObj.SetActive(true);
		rinseObj.SetActive(false);
		
		applyObj.animation.wrapMode = WrapMode.Loop;
		
		// Without a DogDatabase instance, only the fallback dog is built and no music, guide or
		// server settings are read.
		if(DogDatabase.Instance() != null) {
			if(DogDatabase.Instance().mainUser.bg_music == 0 || DogDatabase.Instance().bg_music == false) {
				BackMusic.enabled = false;
			}
			if(DogDatabase.Instance().bWashMine) {
				// Picks the player's own dog or the visited friend's dog by bWashMine. Only
				// appearance fields are copied into a fresh DogInfo, so the model's petId keeps
				// the default id.
				DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[DogDatabase.Instance().washDog]);
				if(info != null) {
					DogInfo newInfo = new DogInfo();
					newInfo.race_id = info.race_id;
					newInfo.veins = info.veins;
					newInfo.BodyVeinsId = info.BodyVeinsId;
					newInfo.ForeVeinsId = info.ForeVeinsId;
					newInfo.HindVeinsId = info.HindVeinsId;
					newInfo.ChangeColor = info.ChangeColor;
					washDog = CreateDog(newInfo);
					washDog.transform.Rotate(0, 90, 0);
				}
			}else {
				DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[DogDatabase.Instance().washDog];
				if(info != null) {
					DogInfo newInfo = new DogInfo();
					newInfo.race_id = info.race_id;
					newInfo.veins = info.veins;
					newInfo.BodyVeinsId = info.BodyVeinsId;
					newInfo.ForeVeinsId = info.ForeVeinsId;
					newInfo.HindVeinsId = info.HindVeinsId;
					newInfo.ChangeColor = info.ChangeColor;
					washDog = CreateDog(newInfo);
					washDog.transform.Rotate(0, 90, 0);
				}
			}
				
			// Shows the first guide hint only when the player's guide id and step equal 10040 and
			// 1.
			if(DogDatabase.Instance().mainUser.GuideID == 10040 && DogDatabase.Instance().mainUser.GuideStep == 1) {
				showGuide.SetActiveRecursively(true);
			}
		}else {
			// Fallback dog with race 1 and veins 1, used when no DogDatabase instance exists.
			DogInfo newInfo = new DogInfo();
			newInfo.race_id = 1;
			newInfo.veins = 1;
			washDog = CreateDog(newInfo);
			washDog.transform.Rotate(0, 90, 0);
		}

		// selMove is placed at z -0.1; Update restores that depth whenever the apply phase sees a
		// different z.
		maskPanel.enabled = false;
		selMove.gameObject.transform.position = new Vector3(0, 0.3f, -0.1f);
	}
	
	
	/// <summary>
	/// Runs the rinse phase, then the timed report and the return, then the apply phase. A phase
	/// change made in one block is only acted on by the next frame's checks.
	/// </summary>
	void Update () 
	{
		if(washState == (int)WashState.WashRinse)	{
			if(Input.GetMouseButton(0))	{
				// Water, the rinse sound and the head-up animation run only while the button is
				// held; releasing turns them off and returns the dog to standing.
				water.SetActive(true);

				if(!Wash2.isPlaying) {
					Wash2.Play();
				}

				myPetCtrl.PlayModelAnim("standScreenHeadUp", 0.5f);

		 		if(isInRect(Input.mousePosition, bodyRect))	{
		 			pressBody();
		 		}
		 		if(isInRect(Input.mousePosition, headRect))	{
		 			pressHead();
		 		}
		 		if(isInRect(Input.mousePosition, foreRect))	{
		 			pressFore();
		 		}
		 		if(isInRect(Input.mousePosition, hindRect))	{
		 			pressHind();
		 		}
		 		
		 		// Rinsing ends only while the button is held and all four bubble lists are empty.
		 		// The timer reset here starts the 2 s wait before sendWash.
		 		if(bodyList.Count == 0 && headList.Count == 0 && foreList.Count == 0 && hindList.Count == 0) {
		 			washState ++;
		 			sendState ++;
		 			SetRunTime();
					Wash3.Play();
					Wash2.Stop();

		 			myPetCtrl.PlayAni("shakeWater");
					backButton.SetActiveRecursively(false);			
					water.SetActive(false);
					rinseObj.SetActive(false);
					overWater.SetActive(true);
					starHind.SetActive(true);
					starBody.SetActive(true);
					starFore.SetActive(true);
		 		}
			}
			else {
				water.SetActive(false);
				Wash2.Stop();
				myPetCtrl.PlayAni("stand");
			}
		}
		// The report fires once, 2 s after rinsing ends, and the state increment keeps it from
		// repeating.
		if(GetRunTime() > 2.0f && washState == (int)WashState.WashOver)	{
		 	sendWash(sendState);
			washState ++;
		}
		
		// Leaves the scene 4 s after a successful server reply, since the reply resets the timer
		// before setting bBack.
		if(bBack && GetRunTime() > 4.0f)	{
			BackRoom();
			bBack = false;
		}
		
		// Apply phase: each frame the button is held, every region under the touch gets a press
		// call. The phase ends when all four regions report full foam.
		if(washState == (int)WashState.WashApply)	{
			if(Input.GetMouseButton(0))	{
				if(selMove.gameObject.transform.position.z != -0.1f) {
					Vector3 pos = selMove.gameObject.transform.position;
					pos.z = -0.1f;
					selMove.gameObject.transform.position = pos;
				}
				if(!applyObj.activeSelf) {
					applyObj.SetActive(true);
				}

				if(!Wash1.isPlaying) {
					Wash1.Play();
				}

				myPetCtrl.PlayModelAnim("standScreenHeadDown", 0.5f);

		 		if(isInRect(Input.mousePosition, bodyRect))	{
		 			pressBody();
		 		}
		 		if(isInRect(Input.mousePosition, headRect))	{
		 			pressHead();
		 		}
		 		if(isInRect(Input.mousePosition, foreRect))	{
		 			pressFore();
		 		}
		 		if(isInRect(Input.mousePosition, hindRect))	{
		 			pressHind();
		 		}
		 		
		 		// Moving to WashApplyOver sends nothing to the server; sendState only becomes 1
		 		// here, and rinsing begins only when startRinse is called.
		 		if(bBodyAdd && bHeadAdd && bForeAdd && bHindAdd) {
		 			washState ++;
		 			sendState ++;
		 			showGuide.SetActiveRecursively(false);
					if(DogDatabase.Instance() != null && DogDatabase.Instance().mainUser.GuideID == 10040 && DogDatabase.Instance().mainUser.GuideStep == 1) {
						showGuide1.SetActiveRecursively(true);
					}

		 			stateSpr.spriteName = "pic_wash";
		 			TweenScale tws = stateSpr.GetComponent<TweenScale>();
		 			tws.enabled = true;
		 			
					myPetCtrl.PlayAni("stand");

					applyObj.SetActive(false);
		 		}
			}
			else {
				Wash1.Stop();
				myPetCtrl.PlayAni("stand");
			}
		}
	}
	
	/// <summary>
	/// Resets local position, rotation and scale so a later Translate starts from the parent's
	/// origin.
	/// </summary>
	public static void InitTrans(GameObject go) {
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	
	private float GetRunTime()	{
		return Time.time - StateStartTime;
	}
	
	private void SetRunTime()	{
		StateStartTime = Time.time;
	}
	
	//agent
	public GameObject CreateDog(DogInfo info) {
		// Returns null only if the agent prefab cannot be loaded; the body and YingZi prefab loads
		// are used unchecked.
		if(agentRes == null) {
			agentRes = Resources.Load(dogAgentPath) as GameObject;
			if(agentRes == null) {
				return null;
			}
		}
		
		GameObject agentObj = Instantiate(agentRes) as GameObject;
		PetCtrl agentModel = agentObj.GetComponent<PetCtrl>();
		agentModel.petId = info.id;
		
		//body
		GameObject bodyRes = Resources.Load(dogBodyPath + info.race_id) as GameObject;
		
		// The race id picks the body prefab, such as body_1 for race_id 1.
		GameObject bodyObj = Instantiate(bodyRes) as GameObject;
		bodyObj.transform.parent = agentObj.transform;
		DogWashScript.InitTrans(bodyObj);

		Transform headTran = bodyObj.transform.Find(headJointName);

		GameObject yingziRes = Resources.Load("Prefabs/YingZi") as GameObject;
		GameObject yingziObj = Instantiate(yingziRes) as GameObject;
		yingziObj.transform.parent = bodyObj.transform;

		// Joint lookups happen before the bubble anchors are set, because each slot stores one of
		// these transforms.
		for(int i = 0; i < 4; i++) {
			bodyTr[i] = bodyObj.transform.Find(bodyJointName[i]);
		}		
		
		// Offsets in the bubble's translation space, written into the same slot objects Start put
		// in the add lists. Calling CreateDog again overwrites them.
		bodyPaoPao[0].TrmPos = new Vector2(-0.16f, 0.27f);
		bodyPaoPao[0].bindTrm = bodyTr[0];
		
		bodyPaoPao[1].TrmPos = new Vector2(-0.11f, 0.24f);
		bodyPaoPao[1].bindTrm = bodyTr[0];
		bodyPaoPao[2].TrmPos = new Vector2(-0.09f, 0.21f);
		bodyPaoPao[2].bindTrm = bodyTr[0];
		bodyPaoPao[3].TrmPos = new Vector2(-0.04f, 0.29f);
		bodyPaoPao[3].bindTrm = bodyTr[0];
		bodyPaoPao[4].TrmPos = new Vector2(-0.08f, 0.25f);
		bodyPaoPao[4].bindTrm = bodyTr[0];
		bodyPaoPao[5].TrmPos = new Vector2(-0.09f, 0.29f);
		bodyPaoPao[5].bindTrm = bodyTr[0];
		bodyPaoPao[6].TrmPos = new Vector2(-0.05f, 0.2f);
		bodyPaoPao[6].bindTrm = bodyTr[0];
		bodyPaoPao[7].TrmPos = new Vector2(-0.02f, 0.24f);
		bodyPaoPao[7].bindTrm = bodyTr[0];
		bodyPaoPao[8].TrmPos = new Vector2(-0.01f, 0.2f);
		bodyPaoPao[8].bindTrm = bodyTr[0];
		bodyPaoPao[9].TrmPos = new Vector2(0.01f, 0.26f);
		bodyPaoPao[9].bindTrm = bodyTr[0];
		bodyPaoPao[10].TrmPos = new Vector2(0.015f, 0.28f);
		bodyPaoPao[10].bindTrm = bodyTr[0];
		bodyPaoPao[11].TrmPos = new Vector2(0.04f, 0.22f);
		bodyPaoPao[11].bindTrm = bodyTr[0];
		
		headPaoPao[0].TrmPos = new Vector2(0.12f, 0.34f);
		headPaoPao[0].bindTrm = bodyTr[1];
		headPaoPao[1].TrmPos = new Vector2(0.08f, 0.28f);
		headPaoPao[1].bindTrm = bodyTr[1];
		headPaoPao[2].TrmPos = new Vector2(0.15f, 0.28f);
		headPaoPao[2].bindTrm = bodyTr[1];
		headPaoPao[3].TrmPos = new Vector2(0.13f, 0.23f);
		headPaoPao[3].bindTrm = bodyTr[1];
		
		hindPaoPao[0].TrmPos = new Vector2(-0.157f, 0.188f);
		hindPaoPao[0].bindTrm = bodyTr[2];
		hindPaoPao[1].TrmPos = new Vector2(-0.158f, 0.141f);
		hindPaoPao[1].bindTrm = bodyTr[2];
		hindPaoPao[2].TrmPos = new Vector2(-0.189f, 0.1f);
		hindPaoPao[2].bindTrm = bodyTr[2];
		
		forePaoPao[0].TrmPos = new Vector2(0.057f, 0.19f);
		forePaoPao[0].bindTrm = bodyTr[3];
		forePaoPao[1].TrmPos = new Vector2(0.026f, 0.145f);
		forePaoPao[1].bindTrm = bodyTr[3];
		forePaoPao[2].TrmPos = new Vector2(0.052f, 0.09f);
		forePaoPao[2].bindTrm = bodyTr[3];

		//skin
		SkinnedMeshRenderer bodyRender = bodyObj.GetComponentInChildren<SkinnedMeshRenderer>();
		// Texture comes from DogMgr.CreateTex, and the light colour is set only when ChangeColor
		// differs from white.
		Texture t = DogMgr.CreateTex(info);
		bodyRender.material.SetTexture("_MainTex", t);
		if(info.ChangeColor != Color.white) {
			bodyRender.material.SetColor("_MyLightColor", info.ChangeColor);
		}
		
		agentModel.petModel = bodyObj;
		agentModel.petHead = headTran.gameObject;

		agentModel.trackItem = null;
		
		// CreateDog stores the new PetCtrl here, so the most recently created dog is the one
		// Update animates.
		myPetCtrl = agentModel;

		agentModel.petCloth = null;
		agentModel.petShoes = null;

		//stand animation
		STBinder binder = agentObj.GetComponent<STBinder>();
		// Disables the STBinder on the agent, then loops the stand animation.
		binder.enabled = false;
		
		myPetCtrl.SetAniMode(WrapMode.Loop);
		myPetCtrl.PlayAni("stand");
		
		return agentObj;
	}
	
	
	/// <summary>
	/// Reports the current phase number to the server, like the automatic report in Update.
	/// </summary>
	private void BackToMain()	{
		sendWash(sendState);
	}
	
	/// <summary>
	/// Does nothing unless foaming has finished. It resets rinse counters, swaps the hint sprite to
	/// its pre-wash look with a fixed scale, and moves selMove back to its starting depth.
	/// </summary>
	private void startRinse()	{
		if(washState == (int)WashState.WashApplyOver)	{	// 进入清洗
	 		washState ++;
		 	washCount = 0;
	 		RinseTime = 0;
	 		if(DogDatabase.Instance() != null && DogDatabase.Instance().mainUser.GuideID == 10040 && DogDatabase.Instance().mainUser.GuideStep == 1) {
				showGuide.SetActiveRecursively(true);
				showGuide1.SetActiveRecursively(false);
			}
			
			stateSpr.spriteName = "pic_wash_pre";
			TweenScale tws = stateSpr.GetComponent<TweenScale>();
			tws.enabled = false;
			// Disabling the TweenScale first keeps this fixed scale from being changed by the
			// tween.
			stateSpr.transform.localScale = new Vector3(110,110,1);
			
			Wash1.Stop();
			
			rinseObj.SetActive(true);
		 	selMove.gameObject.transform.position = new Vector3(0, 0.3f, -0.1f);
	 	}
	}
	/// <summary>
	/// Posts the phase to the pet endpoint for the player's own dog, or to the friend endpoint with
	/// the friend id. The mask is enabled until the callback decides, and nothing is sent without a
	/// DogDatabase instance or dog info.
	/// </summary>
	private void sendWash(int state) {
		if(DogDatabase.Instance() != null) {
			if(DogDatabase.Instance().bWashMine) {
				DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[DogDatabase.Instance().washDog]);
				if(info != null) {
					WWWForm wwwForm = new WWWForm();
					wwwForm.AddField("petId", info.id);
					wwwForm.AddField("itemSid", DogDatabase.Instance().washItemID);
					wwwForm.AddField("phase", state);
					wwwForm.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
					// GetWash handles the reply; only this branch also hides the guide.
					WebNetwork.Instance().Request("/Pet/bathe", wwwForm, new ProtoCallback(GetWash));
					
					showGuide.SetActiveRecursively(false);
					maskPanel.enabled = true;
				}
			}else {
				DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[DogDatabase.Instance().washDog];
				if(info != null) {
					WWWForm wwwForm = new WWWForm();
					wwwForm.AddField("fid", DogDatabase.Instance().visitInfo.id);
					wwwForm.AddField("petId", info.id);
					wwwForm.AddField("itemSid", DogDatabase.Instance().washItemID);
					wwwForm.AddField("phase", state);
					wwwForm.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
					WebNetwork.Instance().Request("/FriendPet/bathe", wwwForm, new ProtoCallback(GetFriendWash));
					
					maskPanel.enabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// On status 0, updates the visited dog's happy and clean values, shows the clean gain, and
	/// schedules the return. Any failure shows a message box whose button calls BackRoom.
	/// </summary>
	private void GetFriendWash(bool ok, string text) {
		if(ok)
		{
			CmdBase baseCmd = DogProtocol.GetCommand(text);
			if(baseCmd.status == 0)	{
				int changes = 0;

				JsonData petStatusJson = baseCmd.data["petStatus"];
				int petId = (int)petStatusJson["petId"];
				// Searches every visited dog by id; if none matches, changes stays 0.
				foreach(DogInfo info in DogDatabase.Instance().visitInfo.dogs) {
					if(info.id == petId) {
						// The gain is the new clean value minus the stored one: stored 40 and
						// server 55 give 15.
						changes = (int)petStatusJson["clean"] - info.clean;
						info.happy = (int)petStatusJson["happy"];
						info.clean = (int)petStatusJson["clean"];
					}
				}
				
				DogDatabase.Instance().setUserLevel(baseCmd.data["userLv"]);
				UIManager.Instance().setDialogMessage("清洁 + " + changes);
				// bBack together with SetRunTime makes Update call BackRoom 4 s later.
				bBack = true;
				SetRunTime();
				maskPanel.enabled = true;
				DogDatabase.Instance().setTaskOver(baseCmd.data["compMission"]);
				DogDatabase.Instance().setGift(baseCmd.data["activeGift"]);
			}else {
				UIManager.Instance().MsgBoxOK(baseCmd.info, new OnBtnMsg(BackRoom));
				maskPanel.enabled = false;
			}
		
		}else {
			UIManager.Instance().MsgBoxOK(text, new OnBtnMsg(BackRoom));
			maskPanel.enabled = false;
		}
	}
	
	/// <summary>
	/// Same flow as GetFriendWash, but the dog is found through GetDog on the player's own dogs.
	/// </summary>
	private void GetWash(bool ok, string text) {
		if(ok) {
			CmdBase baseCmd = DogProtocol.GetCommand(text);
			if(baseCmd.status == 0)	{
				int changes = 0;

				JsonData petStatusJson = baseCmd.data["petStatus"];
				int petId = (int)petStatusJson["petId"];
				// If no dog matches the id, the stats are not updated and the dialog shows a gain
				// of 0.
				DogInfo dogInfo = DogDatabase.Instance().GetDog(petId);
				if(dogInfo != null) {
					changes = (int)petStatusJson["clean"] - dogInfo.clean;
					dogInfo.happy = (int)petStatusJson["happy"];
					dogInfo.clean = (int)petStatusJson["clean"];
				}
				
				DogDatabase.Instance().setUserLevel(baseCmd.data["userLv"]);
				UIManager.Instance().setDialogMessage("清洁 + " + changes);
				bBack = true;
				SetRunTime();
				maskPanel.enabled = true;
				DogDatabase.Instance().setTaskOver(baseCmd.data["compMission"]);
				DogDatabase.Instance().setGift(baseCmd.data["activeGift"]);
			}else {
				UIManager.Instance().MsgBoxOK(baseCmd.info, new OnBtnMsg(BackRoom));
				maskPanel.enabled = false;
			}
		
		}else {
			UIManager.Instance().MsgBoxOK(text, new OnBtnMsg(BackRoom));
			maskPanel.enabled = false;
		}
	}
	
	/// <summary>
	/// Picks the scene to load by bWashMine and starts a fade whose callback is EnterLoading; it
	/// assumes a DogDatabase instance exists.
	/// </summary>
	private void BackRoom()	{
		if(DogDatabase.Instance().bWashMine) {
			DogDatabase.Instance().LoadingScene = "Room";
			ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
			ClipAlphaCtrl.Instance().FadeOut();
			if(DogDatabase.Instance().mainUser.GuideID == 10040 && DogDatabase.Instance().mainUser.GuideStep == 1) {
				// Clears the guide id when the wash was done during guide 10040 step 1.
				DogDatabase.Instance().mainUser.GuideID = 0;
			}
		}else {
			DogDatabase.Instance().LoadingScene = "Visit";
			ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
			ClipAlphaCtrl.Instance().FadeOut();
		}
	}
	
	/// <summary>
	/// Spawns an Exp prefab at the dog's position at 0.4 scale, yawed by the dog's yaw plus a
	/// random 0–180 degrees.
	/// </summary>
	private void DropObj() {
		GameObject objRes = Resources.Load("Prefabs/Drop/Exp") as GameObject;
		GameObject objObj = Instantiate(objRes) as GameObject; 
		
		float rotY = Random.Range(0, 180.0f);
		rotY += washDog.gameObject.transform.eulerAngles.y;
		objObj.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		objObj.transform.position = washDog.gameObject.transform.position;
		objObj.transform.localEulerAngles = new Vector3(0, rotY, 0);
		objObj.transform.Translate(0.0f, 0.0f, 0.0f);
		
	}
	
	/// <summary>
	/// Maps a screen pixel position into a centred UI space, then tests it against a (left, bottom,
	/// width, height) rectangle with inclusive edges.
	/// </summary>
	bool isInRect(Vector3 pos, Vector4 checkPos) {
		Vector3 cz;
		
		if(DogDatabase.Instance() != null) {
			// Scales by a 640-pixel reference height and adds widthChange. With a 1280-pixel UI
			// camera, scale is 2, so pixel (960, 640) maps to (widthChange, 0).
			float scale = UICam.pixelRect.height / 640.0f;
			cz = new Vector3(pos.x / scale + DogDatabase.Instance().widthChange - 480, pos.y / scale - 320, -10.0f);
		}else {
			cz = new Vector3(pos.x - 480, pos.y - 320, -10.0f);
		}

		// Both axes must fall inside the rectangle, including its edges.
		if(cz.x >= checkPos.x && cz.x <= checkPos.x + checkPos.z) {
			if(cz.y >= checkPos.y && cz.y <= checkPos.y + checkPos.w) {
				return true;
			}
		}
	
		return false;
	}

	/// <summary>
	/// In the apply phase, every 0.4 s of held touch adds one bubble to a random free slot. Once
	/// the slots run out, each step raises the grey tint of all bubbles instead. In the rinse
	/// phase, every 0.4 s removes one random bubble.
	/// </summary>
	void pressBody() {
		if(washState == (int)WashState.WashApply)	{
			if(!bBodyAdd) {
				bodyPressTime += Time.deltaTime;
	
				// The time accumulates across frames and resets after each action, so a region
				// gets at most one action per 0.4 s of touching it.
				if(bodyPressTime > 0.4f)	{
			 		if(addBodyList.Count > 0)	{
						GameObject paoRes = Resources.Load("Prefabs/PaoPao") as GameObject;
						GameObject paoObj = Instantiate(paoRes) as GameObject;
						paoObj.animation["big"].speed = 0.5f;
			 			paoObj.animation.Play("big");
			 			paoObj.animation.PlayQueued("normal", QueueMode.CompleteOthers);
			 			
			 			InitTrans(paoObj);
			 			// Random free slot; removing it afterwards means each of the 12 slots gets
			 			// exactly one bubble.
			 			int index = Random.Range(0, addBodyList.Count);
			 			PaopaoInfo info = addBodyList[index] as PaopaoInfo;
			 			// Jitter is uneven, from -0.02 to +0.03 around the slot offset, and is
			 			// applied before parenting, so the offset is taken from the world origin
			 			// set by InitTrans.
			 			float curRangeX = Random.Range(info.TrmPos.x-0.02f, info.TrmPos.x+0.03f);
			 			float curRangeY = Random.Range(info.TrmPos.y-0.02f, info.TrmPos.y+0.03f);
			 			
			 			paoObj.transform.Translate(curRangeX, curRangeY, -0.1f);
						paoObj.transform.Rotate(0, -90, 0);
						paoObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			 			
			 			// Parenting to the joint makes the bubble follow the animated body.
			 			paoObj.transform.parent = info.bindTrm;
			 			addBodyList.Remove(info);
			 			bodyList.Add(paoObj);
			 			
			 			// An Exp drop appears after every second body bubble, which is six drops
			 			// over the 12 slots.
			 			if(bodyList.Count % 2 == 0) {
			 				DropObj();
			 			}
			 		}else {
			 			// bc stays true when the tint is already at maxFloat; otherwise it is true
			 			// only if this step has just reached the cap.
			 			bool bc = true;
			 			if(bodyColor < maxFloat) {
			 				bodyColor += 0.1f;

			 				if(bodyColor < maxFloat) {
			 					bc = false;
			 				}
			 				
			 				// Indexes all 12 bubbles, which exist here because the slot list is
			 				// empty only after 12 spawns.
			 				for(int j = 0; j < 12; j++) {
				 				GameObject obj = bodyList[j] as GameObject;
				 				SkinnedMeshRenderer smr = obj.GetComponentInChildren<SkinnedMeshRenderer>();
				 				smr.renderer.material.SetColor("_TintColor", new Color(bodyColor, bodyColor, bodyColor, maxAlpha));
		 						smr.renderer.material.SetColor("_Color", new Color(bodyColor, bodyColor, bodyColor, maxAlpha));			 				
				 			}
			 			}
			 			bBodyAdd = bc;		 			
			 		}
					bodyPressTime = 0;
				}
			}	
		}else if(washState == (int)WashState.WashRinse) {
			// With no body bubbles left, the body star is shown instead.
			if(bodyList.Count > 0) {
				bodyPressTime += Time.deltaTime;
				
				if(bodyPressTime > 0.4f)	{
					// Destroys a random bubble and removes it from the list; the emptiness of this
					// list is what Update checks to end rinsing.
					int index = Random.Range(0, bodyList.Count);
					GameObject paoObj = bodyList[index] as GameObject;
					Destroy(paoObj);
					bodyList.Remove(paoObj);
					
					bodyPressTime = 0;
				}
			}else {
				// Shown during rinsing once the body is clear; Update also shows it when rinsing
				// ends.
				starBody.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Same flow as pressBody, using 4 slots. It has tighter ±0.01 jitter and no Exp drops. The
	/// rinse branch shows no star when the head is clear.
	/// </summary>
	void pressHead() {
		if(washState == (int)WashState.WashApply)	{
			if(!bHeadAdd) {
				headPressTime += Time.deltaTime;
	
				if(headPressTime > 0.4f)	{
			 		if(addHeadList.Count > 0)	{
						GameObject paoRes = Resources.Load("Prefabs/PaoPao") as GameObject;
						GameObject paoObj = Instantiate(paoRes) as GameObject;
						paoObj.animation["big"].speed = 0.5f;
			 			paoObj.animation.Play("big");
			 			paoObj.animation.PlayQueued("normal", QueueMode.CompleteOthers);
			 			
			 			InitTrans(paoObj);
			 			int index = Random.Range(0, addHeadList.Count);
			 			PaopaoInfo info = addHeadList[index] as PaopaoInfo;
			 			// Jitter is symmetric and smaller than in the other regions, so head
			 			// bubbles stay close to their anchors.
			 			float curRangeX = Random.Range(info.TrmPos.x-0.01f, info.TrmPos.x+0.01f);
			 			float curRangeY = Random.Range(info.TrmPos.y-0.01f, info.TrmPos.y+0.01f);
			 			
			 			paoObj.transform.Translate(curRangeX, curRangeY, -0.1f);
						paoObj.transform.Rotate(0, -90, 0);
						paoObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			 			paoObj.transform.parent = info.bindTrm;
			 			addHeadList.Remove(info);
			 			headList.Add(paoObj);
			 		}else {
			 			bool bc = true;
			 			if(headColor < maxFloat) {
			 				headColor += 0.1f;
			 				
			 				if(headColor < maxFloat) {
			 					bc = false;
			 				}
			 				
			 				for(int j = 0; j < 4; j++) {
				 				GameObject obj = headList[j] as GameObject;
				 				SkinnedMeshRenderer smr = obj.GetComponentInChildren<SkinnedMeshRenderer>();
				 				smr.renderer.material.SetColor("_TintColor", new Color(headColor, headColor, headColor, maxAlpha));
		 						smr.renderer.material.SetColor("_Color", new Color(headColor, headColor, headColor, maxAlpha));			 				
				 			}
			 			}
			 			bHeadAdd = bc;	
			 		}
					headPressTime = 0;
				}
			}	
		}else if(washState == (int)WashState.WashRinse) {
			if(headList.Count > 0)	{
				headPressTime += Time.deltaTime;
				
				if(headPressTime > 0.4f)	{
					int index = Random.Range(0, headList.Count);
					GameObject paoObj = headList[index] as GameObject;
					Destroy(paoObj);
					headList.Remove(paoObj);
					
					headPressTime = 0;
				}
			}
		}
	}

	/// <summary>
	/// Same flow as pressBody, using the 3 front-leg slots bound to the upper-arm joint, with no
	/// Exp drops; the fore star appears when rinsing clears them.
	/// </summary>
	void pressFore() {
		if(washState == (int)WashState.WashApply)	{
			if(!bForeAdd) {
				forePressTime += Time.deltaTime;
	
				if(forePressTime > 0.4f)	{
			 		if(addForeList.Count > 0)	{
						GameObject paoRes = Resources.Load("Prefabs/PaoPao") as GameObject;
						GameObject paoObj = Instantiate(paoRes) as GameObject;
						paoObj.animation["big"].speed = 0.5f;
			 			paoObj.animation.Play("big");
			 			paoObj.animation.PlayQueued("normal", QueueMode.CompleteOthers);
			 			InitTrans(paoObj);
			 			int index = Random.Range(0, addForeList.Count);
			 			PaopaoInfo info = addForeList[index] as PaopaoInfo;
			 			float curRangeX = Random.Range(info.TrmPos.x-0.02f, info.TrmPos.x+0.03f);
			 			float curRangeY = Random.Range(info.TrmPos.y-0.02f, info.TrmPos.y+0.03f);
			 			
			 			paoObj.transform.Translate(curRangeX, curRangeY, -0.1f);
						paoObj.transform.Rotate(0, -90, 0);
						paoObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			 			
			 			paoObj.transform.parent = info.bindTrm;
			 			addForeList.Remove(info);
			 			foreList.Add(paoObj);
			 		}else {
			 			bool bc = true;
			 			if(foreColor < maxFloat) {
			 				foreColor += 0.1f;
			 				
			 				if(foreColor < maxFloat) {
			 					bc = false;
			 				}
			 				
			 				for(int j = 0; j < 3; j++) {
				 				GameObject obj = foreList[j] as GameObject;
				 				SkinnedMeshRenderer smr = obj.GetComponentInChildren<SkinnedMeshRenderer>();
				 				smr.renderer.material.SetColor("_TintColor", new Color(foreColor, foreColor, foreColor, maxAlpha));
		 						smr.renderer.material.SetColor("_Color", new Color(foreColor, foreColor, foreColor, maxAlpha));
				 			}
			 			}
			 			bForeAdd = bc;		 			
			 		}
					forePressTime = 0;
				}
			}	
		}else if(washState == (int)WashState.WashRinse) {
			if(foreList.Count > 0)	{
				forePressTime += Time.deltaTime;
				
				if(forePressTime > 0.4f)	{
					int index = Random.Range(0, foreList.Count);
					GameObject paoObj = foreList[index] as GameObject;
					Destroy(paoObj);
					foreList.Remove(paoObj);
					
					forePressTime = 0;
				}
			}else {
				starFore.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Same flow as pressFore, using the 3 hind-leg slots bound to the calf joint; the hind star
	/// appears when rinsing clears them.
	/// </summary>
	void pressHind() {
		if(washState == (int)WashState.WashApply)	{
			if(!bHindAdd) {
				hindPressTime += Time.deltaTime;
	
				if(hindPressTime > 0.4f)	{
			 		if(addHindList.Count > 0)	{
						GameObject paoRes = Resources.Load("Prefabs/PaoPao") as GameObject;
						GameObject paoObj = Instantiate(paoRes) as GameObject;
						paoObj.animation["big"].speed = 0.5f;
			 			paoObj.animation.Play("big");
			 			paoObj.animation.PlayQueued("normal", QueueMode.CompleteOthers);
			 			
			 			InitTrans(paoObj);
			 			int index = Random.Range(0, addHindList.Count);
			 			PaopaoInfo info = addHindList[index] as PaopaoInfo;
			 			float curRangeX = Random.Range(info.TrmPos.x-0.02f, info.TrmPos.x+0.03f);
			 			float curRangeY = Random.Range(info.TrmPos.y-0.02f, info.TrmPos.y+0.03f);
			 			
			 			paoObj.transform.Translate(curRangeX, curRangeY, -0.1f);
						paoObj.transform.Rotate(0, -90, 0);
						paoObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			 			
			 			paoObj.transform.parent = info.bindTrm;
			 			addHindList.Remove(info);
			 			hindList.Add(paoObj);
			 		}else {
			 			bool bc = true;
			 			if(hindColor < maxFloat) {
			 				hindColor += 0.1f;
			 				
			 				if(hindColor < maxFloat) {
			 					bc = false;
			 				}
			 				
			 				for(int j = 0; j < 3; j++) {
				 				GameObject obj = hindList[j] as GameObject;
				 				SkinnedMeshRenderer smr = obj.GetComponentInChildren<SkinnedMeshRenderer>();
				 				smr.renderer.material.SetColor("_TintColor", new Color(hindColor, hindColor, hindColor, maxAlpha));
		 						smr.renderer.material.SetColor("_Color", new Color(hindColor, hindColor, hindColor, maxAlpha));			 				
				 			}
			 			}
			 			bHindAdd = bc;		 			
			 		}
					hindPressTime = 0;
				}
			}	
		}else if(washState == (int)WashState.WashRinse) {
			if(hindList.Count > 0)	{
				hindPressTime += Time.deltaTime;
				
				if(hindPressTime > 0.4f)	{
					int index = Random.Range(0, hindList.Count);
					GameObject paoObj = hindList[index] as GameObject;
					Destroy(paoObj);
					hindList.Remove(paoObj);
					
					hindPressTime = 0;
				}
			}else {
				starHind.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Order matters, since Update and startRinse move between phases with ++.
	/// </summary>
	enum WashState
	{
		WashApply=0,
		WashApplyOver,
		WashRinse,
		WashOver,
	}

}
