/*
 * Feeds a pet's senses, needs and surroundings into named SmartTree variables of the STBinder tree
 * on the same GameObject, so the tree can branch on them. Start caches each variable handle by
 * name, so the setters and sensing calls below only work once Start has run. Update keeps a
 * ground-plane copy of position and facing for the wall and block checks, and times out touch
 * input. Repeated stroking counts sign changes of the touch point and, past a threshold, posts a
 * fondle request whose reply updates DogDatabase, the UI and drop effects.
 */
using UnityEngine;

/// <summary>
/// Holds a value whose perceived copy lags behind the real one: writes go to curData at once, while
/// Data keeps returning the older feelData until Update has gathered more than delayTime seconds.
/// </summary>
public class FeelData<T>
{
	protected T curData;
	protected T feelData;
	public float delayTime;
	protected float saveTime = 0;

	public FeelData()
	{
	}

	/// <summary>
	/// Reads the delayed copy but writes the current value, so a value set here only shows through
	/// Data after a later Update passes delayTime; Real returns it right away.
	/// </summary>
	public T Data {
		get{ return feelData; }
		set{ curData = value; }
	}
	public T Real {
		get{ return curData; }
	}

	/// <summary>
	/// With delayTime 0.5 and frames of 0.2, saveTime goes 0.2, 0.4, 0.6; on the third frame
	/// feelData takes curData and saveTime returns to 0, dropping the 0.1 overshoot.
	/// </summary>
	public void Update(float elapsed)
	{
		saveTime += elapsed;
		if (saveTime > delayTime) {
			feelData = curData;
			saveTime = 0;
		}
	}
}

public class PetFeel : MonoBehaviour 
{
	public float randomRadius;
	public float feelDelay;
	public GameObject focusObject = null;
	public GameObject playObject = null;

	public bool inNight = false;
	public EPetMode petMode;
	public EPetState petStat;
	public EPetState preStat;
	public int feelSpeed;

	public ETouchMode touchMode = ETouchMode.TOUCHMODE_NO;
	/// <summary>
	/// Seconds since the last touch or state change; Update clears touch state each time it passes
	/// 1, and AbortTouch sets 20 so the next frame times out at once.
	/// </summary>
	public float coldTime = 0;
	public bool abortTouch = false;
	private int touchCount = 0;

	public GameObject visionFocus = null;
	public EPetVision visionType;
	public EPetAction visionPetAct;
	private SmartTree.ValData valVisType;
	private SmartTree.ValData valVisPetAct;
	private SmartTree.ValData valSeeWall;
	private SmartTree.ValData valWallLeft;
	private SmartTree.ValData valWallRight;

	public GameObject hearFocus = null;
	public EPetHear hearType;
	private SmartTree.ValData valHearType;

	public bool isSensed;
	private Vector2 savePt = new Vector2 (0, 0);
	public Vector2 sensePoint;
	private SmartTree.ValData valSense;

	public GameObject smellFocus = null;
	public EPetSmell smellType;
	private SmartTree.ValData valSmellType;

	public FeelData<int> tired = new FeelData<int>();
	public FeelData<int> interest = new FeelData<int>();
	private SmartTree.ValData valTired;
	private SmartTree.ValData valTired2;
	private SmartTree.ValData valSleepy;
	private SmartTree.ValData valHungry;
	private SmartTree.ValData valThirsty;
	private SmartTree.ValData valClean;

	private SmartTree.ValData valPose;
	private SmartTree.ValData valAction;

	public Vector2 petPosition = new Vector2 (0, 0);
	public Vector2 petDirection = new Vector2 (0, 0);
	public float seeWall = 1;
	public float wallLeft = 1;
	public float wallRight = 1;
	private SmartTree.ValData valSaveTime;
	public EPetFeed feed;

	protected STBinder bind = null;
	public int petId = 0;


	void Start ()
	{
		tired.delayTime = feelDelay;
		interest.delayTime = feelDelay;
		if (bind == null) {
			bind = this.gameObject.GetComponent<STBinder> ();
		}
		valVisType = bind.tree.valVars.Get ("VisType");
		valVisPetAct = bind.tree.valVars.Get("VisPetAct");
		valSeeWall = bind.tree.valVars.Get ("SeeWall");
		valWallLeft = bind.tree.valVars.Get ("WallLeft");
		valWallRight = bind.tree.valVars.Get ("WallRight");
		valHearType = bind.tree.valVars.Get ("HearType");
		valSense = bind.tree.valVars.Get ("Sense");
		valSmellType = bind.tree.valVars.Get ("SmellType");
		valTired = bind.tree.valVars.Get ("Tired");
		valTired2 = bind.tree.valVars.Get ("Tired2");
		valSleepy = bind.tree.valVars.Get ("Sleepy");
		valHungry = bind.tree.valVars.Get ("Hungry");
		valThirsty = bind.tree.valVars.Get ("Thirsty");
		valClean = bind.tree.valVars.Get ("Clean");
		valPose = bind.tree.valVars.Get("Pose");
		valAction = bind.tree.valVars.Get("PetAct");
		valSaveTime = bind.tree.valVars.Get("SaveTime");

	}

	void Update ()
	{
		float elapsed = Time.deltaTime;

		// World x and z become the 2D x and y, so all wall and block math works on the ground
		// plane with a unit-length facing.
		Vector3 pos = gameObject.transform.position;
		petPosition.x = pos.x;
		petPosition.y = pos.z;
		Vector3 dir = gameObject.transform.forward;
		petDirection.x = dir.x;
		petDirection.y = dir.z;
		petDirection.Normalize ();

		coldTime += elapsed;
		// A touch resets coldTime, so the first quiet second clears touchMode and a second quiet
		// second sets Sense to 0; touch input fades out in two steps.
		if (coldTime > 1) {
			coldTime = 0;
			if (touchMode != ETouchMode.TOUCHMODE_NO) {
				touchMode = ETouchMode.TOUCHMODE_NO;
			} else {
				valSense.IntVal = 0;
			}
		}
	}

	public void SwitchToScreen()
	{
		petStat = EPetState.PETSTAT_SCREEN;
		coldTime = 0;
	}

	/// <summary>
	/// A stroke is a sign change in either coordinate from the previous point, e.g. (0.3, 0.2) then
	/// (-0.1, 0.4) gives 0.3 × -0.1 &lt; 0; a zero coordinate never counts, nor does the first
	/// touch, since savePt starts at zero.
	/// </summary>
	private bool IsTouched(Vector2 curPt)
	{
		return (((curPt.x * savePt.x) < 0) || ((curPt.y * savePt.y) < 0));
	}

	private void ReqTouchMsg(int id)
	{
		WWWForm form = new WWWForm();
		if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			form.AddField("fid", DogDatabase.Instance().visitInfo.id); //talk to who
		}

		form.AddField("petId", id);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
     
		if(DogDatabase.Instance().gameState != GameState.GAMESTATE_VISIT)
		{
			WebNetwork.Instance().Request("/Pet/fondle", form, OnTouchMsg);
		}
		else
		{
			WebNetwork.Instance().Request("/FriendPet/fondle", form, OnTouchMsg);
		}
	}
	private void OnTouchMsg(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				LitJson.JsonData dogData = cmd.data["petStatus"];
				int dogId = (int)dogData["petId"];
				int happy = (int)dogData["happy"];
				// Happiness is checked before it is overwritten below, so the two Exp drops and
				// the heart effect appear only when the pet was under 100 before this stroke.
				if(DogDatabase.Instance().GetDog(dogId).happy < 100)
				{
					for ( int i = 0; i < 2; i++ )
					{
						DropObj();
					}

					GameObject prefabObj = Resources.Load("Prefabs/Particle/DogHeart") as GameObject;
					GameObject heartObj = GameObject.Instantiate(prefabObj) as GameObject;
					heartObj.transform.position = new Vector3(
						gameObject.transform.position.x,
						0.3f,
						gameObject.transform.position.z);
				}

				DogDatabase.Instance().GetDog(dogId).happy = happy;
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);

				if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
				{
					VisitMain.Instance().UpdataDogInfo();
				}
				else
				{
					MainUIHdl.Instance().UpdataDogInfo();
				}

				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info,null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
	}

	private void DropObj()
	{
		GameObject prefabObj = Resources.Load("Prefabs/Drop/Exp") as GameObject;
		GameObject exp = GameObject.Instantiate(prefabObj) as GameObject;
		// The random yaw is offset by the pet's own yaw, so each drop faces a random direction
		// around the pet.
		float angle = Random.Range(0,360.0f);
		angle = angle + gameObject.transform.eulerAngles.y;
		exp.transform.localScale = new Vector3(0.4f,0.4f,0.4f);
		exp.transform.position = gameObject.transform.position;
		exp.transform.localEulerAngles = new Vector3(0.0f, angle, 0.0f);
		exp.transform.Translate(0.0f, 0.0f, 0.0f);
	}

	public void TouchOnMe(ETouchMode mode, Vector2 curPt)
	{
		touchMode = mode;
		// Each sign change adds one to the tree's SaveTime and to touchCount; only UP and DOWN set
		// Sense (1 and 2), other modes leave it unchanged.
		if (IsTouched(curPt)) {
			valSaveTime.FltVal++;
			touchCount ++;
		}
		if (mode == ETouchMode.TOUCHMODE_UP) {
			valSense.IntVal = 1;
		} else if (mode == ETouchMode.TOUCHMODE_DOWN) {
			valSense.IntVal = 2;
		}
		savePt = curPt;
		// touchCount must exceed 10, so the request goes out on the 11th stroke and the count
		// starts over; the guide advances only at guide 1, step 3.
		if (touchCount > 10 && DogDatabase.Instance() != null) {
			touchCount = 0;
			ReqTouchMsg(petId);
			if (DogDatabase.Instance().mainUser.GuideID == 1 &&
				DogDatabase.Instance().mainUser.GuideStep == 3) {
				UserGuide.Instance().SetGuide ();
				UserGuide.Instance().RunGuide ();
			}
		}
		coldTime = 0;
	}
	public void PreStateEnd()
	{
		petStat = preStat;
		coldTime = 0;
	}

	public void AbortTouch()
	{
		coldTime = 20;
		abortTouch = true;
	}

	public void Vision(GameObject obj, EPetVision vision)
	{
		// SeeDog and SeeMan update the focus only when obj is not null and bind.Break() returns
		// true; SeeDog also records the other pet's action. Any other value clears the focus and
		// sets SeeNone, while the tree variable gets the passed value's name.
		switch (vision) {
		case EPetVision.SeeDog:
			if(obj != null)
			{
				PetCtrl petTemp = obj.GetComponent<PetCtrl>();
				if(bind.Break())
				{
					visionFocus = obj;
					visionType = vision;
					valVisType.StrVal = vision.ToString ();
					valVisPetAct.StrVal = petTemp.action.ToString();
				}
			}
			break;
		case EPetVision.SeeMan:
			if (obj != null && bind.Break()) {
				visionFocus = obj;
				visionType = vision;
				valVisType.StrVal = vision.ToString ();
			}
			break;
		default:
			visionFocus = null;
			visionType = EPetVision.SeeNone;
			valVisType.StrVal = vision.ToString ();
			break;
		}
	}

	//call the dog to me
	private void OnHearCall()
	{
		if(DogDatabase.Instance() == null)
		{
			return;
		}
		// The room uses the own-dog check and CallPet, other states the friend-dog check and
		// CallFriendPet; the guide step after this runs whether or not a request was sent.
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
		{
			if(DogDatabase.Instance().checkCallMyDog() == true)
			{
				WWWForm form = new WWWForm();
				form.AddField("operating", "CallPet");
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);  
				WebNetwork.Instance().Request("/User/userAction", form, getSend);  
			}
		}
		else
		{
			if(DogDatabase.Instance().checkCallFriendDog() == true)
			{
				WWWForm formf = new WWWForm();
				formf.AddField("operating", "CallFriendPet");
				formf.AddField("session_id", DogDatabase.Instance().accInfo.session_id);  
				WebNetwork.Instance().Request("/User/userAction", formf, getSend); 
			}

		}
		if(DogDatabase.Instance().mainUser.GuideID == 10050 &&
			DogDatabase.Instance().mainUser.GuideStep >= 2 ) {
			UserGuide.Instance().RunGuide();
		}
	}

	/// <summary>
	/// The hear type is always recorded; a call also makes the pet see the player and sends a call
	/// request, while a feed sets focusObject and switches vision to SeeBowl without touching
	/// visionFocus.
	/// </summary>
	public void Hear(GameObject obj, EPetHear hear)
	{
		hearType = hear;
		valHearType.StrVal = hear.ToString ();
		switch (hear) {
		case EPetHear.HearCall:
			visionType = EPetVision.SeeMan;
			valVisType.StrVal = visionType.ToString ();
			OnHearCall();
			break;
		case EPetHear.HearFeed:
			focusObject = obj;
			visionType = EPetVision.SeeBowl;
			valVisType.StrVal = visionType.ToString ();
			break;
		default:
			break;
		}
	}

	private void getSend(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand (text);
			if (cmd.status == 0)
			{
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
		} 
	}

	public void Sense()
	{

	}

	public void Smell()
	{

	}

	/// <summary>
	/// Squared distance along dir from pos to the line x = radius. With radius 5, pos (1, 0), dir
	/// (0.6, 0.8): len 4, lenx 6.667, leny 5.333, result 44.44, whose root 6.667 is the travel
	/// along a unit dir. Zero dir.x returns 10000 so this side never wins.
	/// </summary>
	public static float DirCrossX(float radius, Vector2 pos, Vector2 dir)
	{
		if (dir.x == 0) {
			return 10000;
		}

		float len = radius - pos.x;
		float lenx = Mathf.Abs(len/dir.x);
		float leny = lenx * dir.y;
		return len * len + leny * leny;
	}
	
	public static float DirCrossY(float radius, Vector2 pos, Vector2 dir)
	{
		if (dir.y == 0) {
			return 10000;
		}
		
		float len = radius - pos.y;
		float leny = Mathf.Abs(len/dir.y);
		float lenx = leny * dir.x;
		return len * len + lenx * lenx;
	}
	
	/// <summary>
	/// Treats the walls as a square of half-size radius around the origin, picks the sides dir
	/// points towards and returns the nearer crossing; for radius 5, pos (1, 0), dir (1, 0) crossX
	/// is 16, crossY 10000, result 4.
	/// </summary>
	public static float GetDirCross(float radius, Vector2 pos, Vector2 dir)
	{
		float rx = radius;
		float ry = radius;
		if (dir.x < 0) {
			rx = -radius;
		}
		if (dir.y < 0) {
			ry = -radius;
		}
		
		float crossX = DirCrossX (rx, pos, dir);
		float crossY = DirCrossY (ry, pos, dir);
		return Mathf.Sqrt (Mathf.Min (crossX, crossY));
	}

	public float CheckWall(float radius)
	{
		// The two perpendiculars of the facing give the side distances, stored as left and right
		// in this order.
		Vector2 dir = new Vector2 (petDirection.y, -petDirection.x);
		Vector2 di2 = new Vector2 (-petDirection.y, petDirection.x);

		seeWall = GetDirCross (radius, petPosition, petDirection);
		wallLeft = GetDirCross (radius, petPosition, dir);
		wallRight = GetDirCross (radius, petPosition, di2);
	
		valSeeWall.FltVal = seeWall;
		valWallLeft.FltVal = wallLeft;
		valWallRight.FltVal = wallRight;

		chkOne = false;
		return seeWall;
	}

	private bool chkOne = false;
	/// <summary>
	/// Lowers the tree's SeeWall for an object close ahead, starting from what CheckWall last
	/// stored, so CheckWall runs first. An out-of-range call, or one exactly at the pet, ends a
	/// batch: after in-range calls it keeps the lower of raw and tree values, otherwise it restores
	/// the raw ones.
	/// </summary>
	public void CheckBlock(Vector2 pos, Vector2 dir, float radius)
	{
		Vector2 objPos = pos - petPosition;
		float len2 = (float)Vector2.SqrMagnitude(objPos);
		if (len2 <=0 || len2 > radius*radius) {
			if (chkOne) {
				valSeeWall.FltVal = Mathf.Min(seeWall, valSeeWall.FltVal);
				valWallLeft.FltVal = Mathf.Min(wallLeft, valWallLeft.FltVal);
				valWallRight.FltVal = Mathf.Min(wallRight, valWallRight.FltVal);
				chkOne = false;
			} else {
				valSeeWall.FltVal = seeWall;
				valWallLeft.FltVal = wallLeft;
				valWallRight.FltVal = wallRight;
			}

			return;
		}
		Vector2 di2 = new Vector2 (petDirection.y, -petDirection.x);

		float dotX = Vector2.Dot (petDirection, objPos);
		float dotY = Vector2.Dot (di2, objPos);
		// cwidth is half the sideways offset from the facing line and lwidth half the forward
		// distance, since the facing is unit length. With radius 4 and an object 2 ahead and 0.6
		// aside, len2 is 4.36, cwidth 0.3 is under 1, and SeeWall drops to at most 1.
		float cwidth = Mathf.Sqrt (len2 - dotX * dotX) * 0.5f;
		float lwidth = Mathf.Sqrt (len2 - dotY * dotY) * 0.5f;

		if (dotX > 0 && cwidth < radius*0.25f) {
			lwidth = Mathf.Min (lwidth, seeWall);
			valSeeWall.FltVal = Mathf.Min(lwidth, valSeeWall.FltVal);
		}
		chkOne = true;
	}

	public void ClearBlock()
	{
		valSeeWall.FltVal = seeWall;
		valWallLeft.FltVal = wallLeft;
		valWallRight.FltVal = wallRight;
	}

	public void SetHungry(int hungry)
	{
		// Hunger below 50 interrupts the tree at once.
		valHungry.IntVal = hungry;
		if (hungry < 50) {
			bind.Break();
		}
	}
	public void SetThirsty(int thirsty)
	{
		valThirsty.IntVal = thirsty;
		// Thirst interrupts only when hunger, as last set through SetHungry, is at least 50, so
		// hunger takes precedence.
		if (valHungry.IntVal >= 50 && thirsty < 50) {
			bind.Break();
		}
	}
	public void SetClean(int clean)
	{
		valClean.IntVal = clean;
	}

	/// <summary>
	/// Rest1, Rest2 and Sleep add the value's integer to a need and cap it at 100; Play1, Play2 and
	/// WakeUp subtract and floor at 0.
	/// </summary>
	public void Rest1(SmartTree.Value val)
	{
		valTired.IntVal = valTired.IntVal + val.valData.IntVal;
		if (valTired.IntVal > 100) {
			valTired.IntVal = 100;
		}
	}
	public void Rest2(SmartTree.Value val)
	{
		valTired2.IntVal = valTired2.IntVal + val.valData.IntVal;
		if (valTired2.IntVal > 100) {
			valTired2.IntVal = 100;
		}
	}
	public void Sleep(SmartTree.Value val)
	{
		valSleepy.IntVal = valSleepy.IntVal + val.valData.IntVal;
		if (valSleepy.IntVal > 100) {
			valSleepy.IntVal = 100;
		}
	}
	public void LeaveRest()
	{
		valTired.IntVal++;
		if (valTired.IntVal > 100) {
			valTired.IntVal = 100;
		}
	}
	public void Play1(SmartTree.Value val)
	{
		valTired.IntVal = valTired.IntVal - val.valData.IntVal;
		if (valTired.IntVal < 0) {
			valTired.IntVal = 0;
		}
	}
	public void Play2(SmartTree.Value val)
	{
		valTired2.IntVal = valTired2.IntVal - val.valData.IntVal;
		if (valTired2.IntVal < 0) {
			valTired2.IntVal = 0;
		}
	}
	public void WakeUp(SmartTree.Value val)
	{
		valSleepy.IntVal = valSleepy.IntVal - val.valData.IntVal;
		if (valSleepy.IntVal < 0) {
			valSleepy.IntVal = 0;
		}
	}
	/// <summary>
	/// Unlike WakeUp, sleepiness is floored at 20 here.
	/// </summary>
	public void PlayWakeUp(SmartTree.Value val)
	{
		valSleepy.IntVal = valSleepy.IntVal - val.valData.IntVal;
		if (valSleepy.IntVal < 20) {
			valSleepy.IntVal = 20;
		}
	}

	/// <summary>
	/// The argument is not read; fixed amounts 9, 6 and 3 are taken from Tired, Tired2 and Sleepy,
	/// each floored at 0.
	/// </summary>
	public void DoAll(SmartTree.Value val)
	{
		valTired.IntVal = valTired.IntVal - 9;
		if (valTired.IntVal < 0) {
			valTired.IntVal = 0;
		}
		valTired2.IntVal = valTired2.IntVal - 6;
		if (valTired2.IntVal < 0) {
			valTired2.IntVal = 0;
		}
		valSleepy.IntVal = valSleepy.IntVal - 3;
		if (valSleepy.IntVal < 0) {
			valSleepy.IntVal = 0;
		}

	}

	public void SetPose(EPoseType pt)
	{
		valPose.StrVal = pt.ToString();
	}

	public void SetAction(EPetAction act)
	{
		valAction.StrVal = act.ToString ();
	}

	public void UpdatePosDir()
	{
		Vector3 pos = gameObject.transform.position;
		petPosition.x = pos.x;
		petPosition.y = pos.z;
		Vector3 dir = gameObject.transform.forward;
		petDirection.x = dir.x;
		petDirection.y = dir.z;
		petDirection.Normalize ();
	}
}
