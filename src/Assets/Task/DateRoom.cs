/*
 * Runs the dating scene between the player's dog and a friend's dog. Start reads the friendship
 * exp and level, gives each head texture its own material, spawns both dogs and draws the bars.
 * Each Action method plays a random paired animation and records its length. Update waits that
 * long, returns both dogs to stand and posts the action to /Mate/petDate. GetDate applies the
 * reply (new exp and level, energy spent, a level-up dialog and a star effect at level 4) and then
 * redraws the bars. StateStartTime is one clock shared by the action timer and the star timer.
 */
using UnityEngine;

public class DateRoom : MonoBehaviour {
	public GameObject myDog;
	public GameObject friendDog;
	
	public UITexture myDogTex;
	public UITexture friendDogTex;
	
	public UILabel myNameLab;
	public UILabel friendNameLab;
	
	public petNoAiCtrl myPetCtrl;
	public petNoAiCtrl friendPetCtrl;

	
	/// <summary>
	/// Set while a paired animation plays; Update uses it to decide when to send the action, and
	/// the Action methods refuse to start another while it is true.
	/// </summary>
	bool	StartAction = false ;
	public 	float 	StateStartTime = 0.0f ;
	
	/// <summary>
	/// Friendship level as named by getFriendly; at 4 every Action method refuses to run.
	/// </summary>
	public int	fLevel = 0 ;
	public int	fExp = 0 ;
	public UILabel friendlyLab ;
	public SprMove AddFriendlySpr ;
	public UILabel AddFriendlyLabel ;	
	
	/// <summary>
	/// Filled by setPetInfo and read by setFriendly and the Action methods, so setPetInfo must run
	/// first.
	/// </summary>
	DogInfo	myInfo = null ;
	DogInfo	friendInfo = null ;
	
	public UISlicedSprite SliFriendly;
	public UISlicedSprite SliHeart;
	public UISlicedSprite SliEnergy;
	
 	public GameObject rightObj;
	public GameObject leftObj;
	public GameObject spEffect;
	
	//狗狗摆放位置
	Vector3 myDogPos = new Vector3(-0.25f,0.07f,0) ;
	/// <summary>
	/// Rotations of +90 and -90 degrees about Y turn the two dogs, placed 0.5 apart on X, in
	/// opposite directions.
	/// </summary>
	Vector3 myDogRota = new Vector3(0,90,0) ;
	
	Vector3 friendDogPos = new Vector3(0.25f,0.07f,0) ;
	Vector3 friendDogRota = new Vector3(0,-90,0) ;
	
	
	public static DateRoom g_DateRoom = null;
	void Awake() {
		g_DateRoom = this;
	}
	
	/// <summary>
	/// Action code sent as did: 3, 4 or 5 depending on which Action method ran; it is reset to -1
	/// after a successful reply.
	/// </summary>
	int		ActionType = -1 ;	
	string[]    act1 = new string[]{"sayHi","standFlutter"} ;				//约会动作组1   打招呼，傻站着
	/// <summary>
	/// Each duration pairs with the animation at the same index, so one random index selects both;
	/// each name array and its time array must stay the same length.
	/// </summary>
	float[]		actTime1 = new float[]{2.32f,2.4f	}	;					//约会动作组1时间
	
	string[]	act2 = new string[]{"tiaowuqinmi"} ;						//跳舞动作
	float[]		actTime2 = new float[]{2.0f} ;								//跳舞动作时间
	
	string[] act3 = new string[]{"yongbaoqinmi","jiaochaqinmi"};			//恋人约会   hug yonghuan
	float[]	actTime3 = new float[]{3.0f,3.0f};								//恋人约会时间
	
	/// <summary>
	/// Length in seconds of the animation now playing; for example, 2.4 when act1 picks
	/// standFlutter. Update compares the elapsed time against it.
	/// </summary>
	float	playTime = 0.0f ;
	
	void Start () {
		if (rightObj != null && DogDatabase.Instance() != null) {
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0f,0f);
		}
		if (leftObj != null && DogDatabase.Instance() != null) {
			leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0f,0f);
		}
		
		fExp 	= DogDatabase.Instance().DateExp ;
		fLevel 	= DogDatabase.Instance().DateLevel ;
		
		// Instantiating a copy gives each texture its own material, so SetTexture in setPetInfo
		// changes only that widget and not the shared material.
		Material mat1 = (Material)Object.Instantiate(myDogTex.material);
		myDogTex.material = mat1;

		Material mat2 = (Material)Object.Instantiate(friendDogTex.material);
		friendDogTex.material = mat2;
		
		// setPetInfo must come before setFriendly, which reads myInfo.energy and energyMax.
		setPetInfo();	
		setFriendly() ;
	}
	
	// Update is called once per frame
	void Update () {	
		// Once the animation time has passed, StartAction is cleared in the same step that sends
		// the action, so each action is posted only once.
		if (StartAction == true && GetRunTime() > playTime) {
			myPetCtrl.PlayAni("stand");
			friendPetCtrl.PlayAni("stand");			
			
			StartAction = false ;
			sendAction() ;
		}
		
		
		// At level 4, GetDate has already placed the first star and set playNum to 1. This adds
		// StarPos[1] and StarPos[2] at 0.7 s intervals and stops once playNum reaches 3.
		if (bShow == true ) {
			if (playNum <= 2 && GetRunTime2() > 0.7f) {
				GameObject preStar= Resources.Load("Prefabs/UIPre/Star") as GameObject;
			    GameObject star = (GameObject)GameObject.Instantiate(preStar);	
			     
				star.transform.parent = spEffect.transform;
				star.transform.localPosition = StarPos[playNum];
				star.transform.localScale = new Vector3(1f,1f,1f);           
				
				UISpriteAnimation UI = star.GetComponent<UISpriteAnimation>();
				UI.enabled = true;
				
				playNum ++ ;
				SetRunTime2();
			}
		}
	}
	
	public static DateRoom Instance() {
		return g_DateRoom;
	}
	
	int	 playNum = 0 ;
	bool bShow = false ;
	Vector3[] StarPos = new Vector3[3]{new Vector3(0f,84f,0f),new Vector3(-4,84f,0f),new Vector3(4,84f,0f)} ;
	
	void setPetInfo() {
		// Both dogs are fetched from DogDatabase by the date pet ids it holds; the same ids are
		// posted again in sendAction.
		myInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().myDatePetID)  ;
		friendInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().friendDatePetID) ;
		
		
		
		// The path is built from veins; for example, veins 3 loads Texture/MainHead/mainhead_3.
		Texture dogHead = Resources.Load("Texture/MainHead/mainhead_" +myInfo.veins  , typeof(Texture2D)) as Texture;
		myDogTex.material.SetTexture("_MainTex", dogHead);
						
		Texture dogHead2 = Resources.Load("Texture/MainHead/mainhead_" + friendInfo.veins, typeof(Texture2D)) as Texture;
		friendDogTex.material.SetTexture("_MainTex", dogHead2);
		
		myNameLab.text = myInfo.name ;
		friendNameLab.text = friendInfo.name ;
		
		
		myDog = DogMgr.CreateNoAIDog(myInfo,0) ;			
		myPetCtrl = myDog.GetComponent<petNoAiCtrl>() ;
		// Asks each controller for PingPong wrapping, so a clip runs forward and then back instead
		// of stopping at its end.
		myPetCtrl.SetAniMode(WrapMode.PingPong);
		myDog.transform.position = myDogPos ;
		myDog.transform.localEulerAngles = myDogRota ;		
		
		friendDog = DogMgr.CreateNoAIDog(friendInfo,0) ;	
		friendPetCtrl = friendDog.GetComponent<petNoAiCtrl>() ;
		friendPetCtrl.SetAniMode(WrapMode.PingPong);
		friendDog.transform.position = friendDogPos ;	
		friendDog.transform.localEulerAngles = friendDogRota ;
		
	}
	
	/// <summary>
	/// Sets Visit as the scene to load and registers EnterLoading as the fade callback before
	/// starting the fade-out.
	/// </summary>
	void GoHome() {
		//狗房
		DogDatabase.Instance().LoadingScene = "Visit";				
		ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
		ClipAlphaCtrl.Instance().FadeOut();		
	}
	
	
	void Action1() {
		if (StartAction == false){
			
			// Only an energy of exactly 0 blocks the action; the amount actually spent comes from
			// the server reply in GetDate.
			if (myInfo.energy == 0) {
				UIManager.Instance().MsgBoxOK("行动力不足", null) ;
				return ;	
			}
			
			if (fLevel == 4) {
				UIManager.Instance().MsgBoxOK("你们的关系已达到满级，可以去结婚了哦！", null) ;
				return ;	
			}
			// Random.Range with int bounds excludes the upper bound, so rand1 is always a valid
			// index into both arrays.
			int rand1= UnityEngine.Random.Range(0,act1.Length) ;
			string actStr = act1[rand1] ;			
			playTime = actTime1[rand1] ;
			myPetCtrl.PlayAni(actStr);
			friendPetCtrl.PlayAni(actStr);						
			
			StartAction = true ;
			SetRunTime();
			
			ActionType = 3 ;
		}
	}
	
	void Action2() {
		if (StartAction == false){
			
			if (myInfo.energy == 0) {
				UIManager.Instance().MsgBoxOK("行动力不足", null) ;
				return ;	
			}
			
			if (fLevel == 4) {
				UIManager.Instance().MsgBoxOK("你们的关系已达到满级，可以去结婚了哦！", null) ;
				return ;	
			}
			
			int rand1 = UnityEngine.Random.Range(0,act2.Length) ;
			string actStr = act2[rand1] ;
			playTime = actTime2[rand1] ;
			
			myPetCtrl.PlayAni(actStr);
			friendPetCtrl.PlayAni(actStr);						
			
			StartAction = true ;
			SetRunTime();
			
			ActionType = 4 ;
		}
	}
	
	
	void Action3() {
		if (StartAction == false){
			
			if (myInfo.energy == 0) {
				UIManager.Instance().MsgBoxOK("行动力不足", null) ;
				return ;	
			}
			
			if (fLevel == 4) {
				UIManager.Instance().MsgBoxOK("狗狗的关系已达到满级，可以去结婚了哦！", null) ;
				return ;	
			}
			
			int rand1 = UnityEngine.Random.Range(0,act3.Length) ;
			string actStr = act3[rand1] ;
			playTime = actTime3[rand1] ;
			
			myPetCtrl.PlayAni(actStr);
			friendPetCtrl.PlayAni(actStr);								
			
			StartAction = true ;
			SetRunTime();	
			
			ActionType = 5 ;
		}
	}
	
		
	float	GetRunTime()
	{
		return( Time.time - StateStartTime ) ;
	}
	
	void	SetRunTime()
	{
		StateStartTime = Time.time ;
	}
	
	
	/// <summary>
	/// Posts both pet ids, the visited friend's id, the action code and the session. The
	/// setSendWait(true) here is undone at the end of GetDate on every path.
	/// </summary>
	void sendAction() {
		WWWForm form = new WWWForm();
		form.AddField("pid", DogDatabase.Instance().myDatePetID) ;
		form.AddField("fpid", DogDatabase.Instance().friendDatePetID);
		form.AddField("fid", DogDatabase.Instance().visitInfo.id) ;
		form.AddField("did", ActionType) ;
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id) ;
		WebNetwork.Instance().Request("/Mate/petDate",form,GetDate)	;
		UIManager.Instance().setSendWait(true) ;
	}
	
	void GetDate(bool ok, string text)
    {
		if (ok)
        {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status==0)
            {
				// curtExp and curtLv replace local state outright; addExp is only shown in the
				// floating label.
				fExp = (int)cmd.data["curtExp"] ;
				int Level = (int)cmd.data["curtLv"] ;
				
				// The dialog appears only when the level changes. Reaching 4 also spawns the first
				// star and sets bShow, so Update adds the other two.
				if (fLevel != Level) {
					UIManager.Instance().setDialogMessage(string.Concat("恭喜你们发展成",getFriendly(Level)));
					if (Level == 4 ) {
						GameObject preStar= Resources.Load("Prefabs/UIPre/Star") as GameObject;
			    	    GameObject star = (GameObject)GameObject.Instantiate(preStar);

						star.transform.parent = spEffect.transform;
						star.transform.localPosition = new Vector3(0f,84f,0f);
				   	    star.transform.localScale = new Vector3(1f,1f,1f);           
				
				        UISpriteAnimation UI = star.GetComponent<UISpriteAnimation>();
				        UI.enabled = true;
				
				        playNum ++ ;
				        bShow = true ;				                
				        SetRunTime2();				
					}
				}
				
				fLevel = Level ;
				
				int EnergyConsume = (int)cmd.data["decEn"] ;
				// Subtracting decEn locally updates the energy bar and the zero-energy check
				// without another request.
				myInfo.energy -= EnergyConsume ;
				
		    	int friendlyAdd = (int)cmd.data["addExp"] ;
				
				ActionType = -1 ;
				
				setFriendly() ;
				
				AddFriendlyLabel.text = string.Concat("友好关系 + " , friendlyAdd,"\n","行动力 -",EnergyConsume) ;
				
				AddFriendlySpr.startMove();
				
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
            else
            {
				UIManager.Instance().MsgBoxOK(cmd.info);				
			}
		}
        else
        {
			UIManager.Instance().MsgBoxOK(text);
		}
		// Runs on success, server error and transport failure alike.
		UIManager.Instance().setSendWait(false) ;
	}
	
	
	void setFriendly() {
		// Integer math where 2000 exp fills the full 363 width; for example, fExp 1000 gives
		// 363000/2000 = 181, and the heart moves to x = -220+181 = -39.
		int wid = fExp * 363 /2000;
		SliFriendly.transform.localScale = new Vector3(wid,54,1);
		friendlyLab.text = getFriendly(fLevel) ;
		
		SliHeart.transform.localPosition = new Vector3(-220+wid,282,0) ;
		
		// The division happens in int before the value becomes a float; for example, energy 45 of
		// 100 gives 2700/100 = 27. Larger results are clamped to 60, and energyMax must be
		// nonzero.
		float ehide = myInfo.energy * 60 / myInfo.energyMax ;
		if (ehide > 60) ehide = 60 ;
		SliEnergy.transform.localScale = new Vector3(ehide,22,1) ;
	}
	
	/// <summary>
	/// Levels outside 0 to 4 fall back to the level 0 label; the bracketed hex codes are NGUI color
	/// tags closed by [-].
	/// </summary>
	string getFriendly(int level) {
		if (level == 0) return "[E0E0E0]陌生关系[-]" ;
		if (level == 1) return "[FFFFFF]普通关系[-]" ;
		if (level == 2) return "[FED7F0]亲密关系[-]" ;
		if (level == 3) return "[FFACE1]恋人关系[-]" ;
		if (level == 4) return "[FF72CC]爱人关系[-]" ;
		
		return "[E0E0E0]陌生关系[-]" ;		
	}
	
	void pressDog1() {
		
	}
	
	void pressDog2() {
	}
	
	/// <summary>
	/// Reads and writes the same StateStartTime as GetRunTime, so each new star also resets the
	/// action clock.
	/// </summary>
	float	GetRunTime2()
	{
		return( Time.time - StateStartTime ) ;
	}
	
	void	SetRunTime2()
	{
		StateStartTime = Time.time ;
	}	
}
