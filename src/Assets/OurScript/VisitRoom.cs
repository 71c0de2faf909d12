/*
 * Runs the scene for visiting another user's room. Start mutes the background music according to
 * the user's settings and scatters the visited user's garb prefabs. Update drives a two-part menu
 * animation through menuState and moveState, which OnPressMainMenu starts. The Open and Close
 * handlers hide or restore the menu panels, turn the mask collider on or off, reset the camera and
 * set the dog layer. AddFriend and ReqVisit post to the server, and their callbacks update
 * DogDatabase; a successful visit reply fades out into the loading of the "Visit" scene.
 */
using UnityEngine;

public class VisitRoom : MonoBehaviour
{
	public BoxCollider maskPanel;
	
	public GameObject MainGroup;
	public GameObject MainGroup1;	
	public GameObject MenuPanel;
	public GameObject MenuRightPanel;
	public GameObject WorldMsgPanel;
	/// <summary>
	/// menuState is 0 when the menu is closed and 2 when it is open; moveState is 0 when idle, 1
	/// while opening and 2 while closing.
	/// </summary>
	public int menuState;
	public int moveState;
	public UIImageButton MainBtn;
	/// <summary>
	/// Distance the groups overshoot past the origin before springing back.
	/// </summary>
	public float maxDist = 100.0f;
	/// <summary>
	/// Starting speed of the spring-back; OnPressMainMenu copies it into backmove each time the
	/// menu opens.
	/// </summary>
	public float backSpeed = 1000f;
	/// <summary>
	/// Amount taken off backmove on every spring-back frame, so that phase slows down frame by
	/// frame.
	/// </summary>
	public float cutSpeed = 100f;
	
	public AudioSource BackMusic;
	
	float MenuMoveSpeed = 1500.0f;
	/// <summary>
	/// Current spring-back speed, which Update decays.
	/// </summary>
	float backmove = 1000.0f;
	
	/// <summary>
	/// Opening sub-phase: 0 while overshooting, then nonzero while springing back.
	/// </summary>
	int moveIn;
	
	/// <summary>
	/// Set in Awake, so Instance returns null before any Awake has run, and the most recent Awake
	/// wins.
	/// </summary>
	public static VisitRoom g_VisitRoom = null;
			
	void Start()
	{
		// Music stays on only if the user's setting is nonzero and the global flag is true.
		if (DogDatabase.Instance().mainUser.bg_music == 0 || !DogDatabase.Instance().bg_music)
		{
			BackMusic.enabled = false;
		}
		
		setGrob();
		this.maskPanel.enabled = false;
	}
	
	void Update ()
	{
	
		if (moveState == 1)
		{
			if (moveIn == 0)
			{
				// Opening starts from x = -500 (set by OnPressMainMenu), so at 1500 units/s the
				// 600 units to maxDist 100 take about 0.4 s.
				if ( MainGroup.transform.localPosition.x < 0+maxDist)
				{
					Vector3 temp = MainGroup.transform.localPosition;
					temp.x += Time.deltaTime*MenuMoveSpeed;
					MainGroup.transform.localPosition = temp;
				}
				
				if ( MainGroup1.transform.localPosition.y < 0+maxDist)
				{
					Vector3 temp = MainGroup1.transform.localPosition;
					temp.y += Time.deltaTime*MenuMoveSpeed;
					MainGroup1.transform.localPosition = temp;
				}
				
				
				// Both groups must reach the overshoot before the spring-back starts; a group that
				// is already there stays put while the other catches up.
				if(MainGroup.transform.localPosition.x >= 0+maxDist &&
				   MainGroup1.transform.localPosition.y >= 0+maxDist)
				{
					moveIn++;	
				}
					
			}else
			{
				if ( MainGroup.transform.localPosition.x >= 0)
				{
					Vector3 temp = MainGroup.transform.localPosition;
					temp.x -= Time.deltaTime*backmove;
					MainGroup.transform.localPosition = temp;
				}
				
				if ( MainGroup1.transform.localPosition.y >= 0)
				{
					Vector3 temp = MainGroup1.transform.localPosition;
					temp.y -= Time.deltaTime*backmove;
					MainGroup1.transform.localPosition = temp;
				}
				
				// With backSpeed 1000 and cutSpeed 100, backmove reaches 0 after 10 frames. At a
				// steady 60 fps those frames cover about 5500/60 ≈ 92 units, less than the 100
				// overshoot, so the decay check usually ends this phase.
				backmove -= cutSpeed;
			
				if ((MainGroup.transform.localPosition.x <= 0 &&
			     MainGroup1.transform.localPosition.y <= 0)||
				backmove <= 0)
				{
					// Snaps both groups exactly to the origin. Both take MainGroup's z.
					Vector3 temp = new Vector3(0,0,0);
					temp.z = MainGroup.transform.localPosition.z;
					MainGroup.transform.localPosition = temp;
					MainGroup1.transform.localPosition = temp;
					
					menuState = 2;
					moveState = 0;
				}
			}
		}
		
		if (moveState == 2)
		{
			// Closing slides both groups toward -500 at the menu speed.
			if ( MainGroup.transform.localPosition.x > -500 )
			{
				Vector3 temp = MainGroup.transform.localPosition;
				temp.x -= Time.deltaTime*MenuMoveSpeed;
				MainGroup.transform.localPosition = temp;
			}
			
			if ( MainGroup1.transform.localPosition.y > -500 )
			{
				Vector3 temp = MainGroup1.transform.localPosition;
				temp.y -= Time.deltaTime*MenuMoveSpeed;
				MainGroup1.transform.localPosition = temp;
			}
			
			// MainGroup's x starts at 0 in this phase, so the first test already holds and the
			// phase ends once MainGroup1's y reaches -500.
			if (MainGroup.transform.localPosition.x <= 500 &&
			    MainGroup1.transform.localPosition.y <= -500)
			{
				// Parks both groups at 2000,2000, away from the visible area, and brings back the
				// world message panel that opening had moved aside.
				Vector3 temp = new Vector3(2000,2000,0);
				temp.z = MainGroup.transform.localPosition.z;
				MainGroup.transform.localPosition = temp;
				MainGroup1.transform.localPosition = temp;
				
				menuState = 0;
				moveState = 0;
				
				WorldMsgPanel.transform.localPosition = new Vector3(0,0,0);
			}
			
			// menuState is cleared on every frame of this phase. A press meanwhile finds menuState
			// 0 with moveState 2, so neither branch of OnPressMainMenu runs until the groups are
			// parked.
			menuState = 0;
		}
	}
	
	
	void Awake()
	{
		g_VisitRoom = this; 
	}
	
	public static VisitRoom Instance()
	{
		return g_VisitRoom;
	}
	
		
	void OnPressMainMenu()
	{
		// Opens only when the menu is fully closed and idle. The groups are placed at their -500
		// start offsets, and the world message panel is moved off to 1000,1000.
		if (menuState==0 && moveState == 0)
		{
			Vector3 Mgpos1 = new Vector3(-500,0,0);
			Mgpos1.z = MainGroup.transform.localPosition.z;
			MainGroup.transform.localPosition = Mgpos1;
			
			Vector3 Mgpos = new Vector3(0,-500,0);
			Mgpos.z = MainGroup1.transform.localPosition.z;
			MainGroup1.transform.localPosition = Mgpos;
			
			moveState = 1;
			moveIn = 0;
			
			backmove = backSpeed;
			
			// The main button turns -45 degrees on open and +45 on close, so each full cycle
			// restores it.
			MainBtn.transform.Rotate(0,0,-45);
			
			WorldMsgPanel.transform.localPosition = new Vector3(1000,1000,0);
		}
		
		if (menuState == 2  && moveState == 0)
		{
			moveState = 2;
			UIManager.Instance().Switch("");
			 
			MainBtn.transform.Rotate(0,0,45);
		}
	}
	
	void OpenFriend()
	{
		NewFriend.Instance().OpenFriend();
		VisitMain.Instance().clearSel();
		// The dog layer is 10 while a sub-window is open and goes back to 0 when the matching
		// Close handler runs.
		DogMgr.Instance().setDogLayer(10);
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);	
		// The mask collider is enabled while a sub-window is open and disabled by each Close
		// handler.
		this.maskPanel.enabled = true;
	} 
	
	public void CloseFriend()
	{
		
		CamCtrl.Instance().ResetCamPositionZ();
		NewFriend.Instance().CloseFriend();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataDogInfo();
		VisitMain.Instance().UpdataMessage();
		DogMgr.Instance().setDogLayer(0);
		this.maskPanel.enabled = false;
	}
	
	void OpenPack()
	{
		CamCtrl.Instance().ResetCamPositionY();
		VisitPack.Instance().OpenPack();
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		this.maskPanel.enabled = true;
		CamCtrl.Instance().ResetCamPositionY();
	}
	
	public void closePack()
	{
		
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		VisitPack.Instance().ClosePack();
		VisitMain.Instance().closeMoney();
		this.maskPanel.enabled = false;
	}
	
	void OpenUserInfo()
	{	
		CamCtrl.Instance().ResetCamPositionY();
		VisitUserInfo.Instance().OpenUserInfo();
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);	
		WorldMsgPanel.transform.localPosition = new Vector3(1000,1000,0);
		this.maskPanel.enabled = true;
	}
	
	void CloseUserInfo()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		VisitUserInfo.Instance().CloseUserInfo();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		
		
		// The panel is restored only when the menu is closed and idle, because an open menu keeps
		// it moved aside.
		if (menuState == 0 &&
			moveState == 0)
		{
			WorldMsgPanel.transform.localPosition = new Vector3(0,0,0);
		}
		
		this.maskPanel.enabled = false;
	}
	
	void OpenSysInfo()
	{
	
		
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_sysinfo");
		SysInfoScript.Instance().OpenWindow();
		
		// Takes the draggable panel from whatever UIManager now reports as the current panel, just
		// after sliding in the sysinfo panel, and resets its scroll position.
		UIDraggablePanel tempDrag = UIManager.Instance().GetCurPanel().GetComponentInChildren<UIDraggablePanel>();
        tempDrag.ResetPosition();
		
		VisitMain.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);	
		this.maskPanel.enabled = true;
	}
	
	void CloseSysInfo()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		
		
		UIManager.Instance().Switch("");
		
		DogMgr.Instance().setDogLayer(0);
		VisitMain.Instance().UpdataDogInfo();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		this.maskPanel.enabled = false;
	}
	
	 void setGrob()
	{
   
   // Five garb slots. A value of -1 or below means an empty slot; any other value n loads
   // "Prefabs/Garb/Garbn", for example slot value 3 gives "Prefabs/Garb/Garb3".
   for( int i=0;i<5;i++)
   {
		if (DogDatabase.Instance().visitInfo.garbs[i] > -1)
	    {
		GameObject GarbRes = Resources.Load("Prefabs/Garb/Garb"+DogDatabase.Instance().visitInfo.garbs[i]) as GameObject;
		
		// A slot whose prefab is not found is skipped.
		if(GarbRes!=null)
		{
			GameObject Garb = Instantiate(GarbRes) as GameObject;
		    SelGrab sel=Garb.GetComponent<SelGrab>();
		    sel.GrabType=DogDatabase.Instance().visitInfo.garbs[i];
		    // The spawned garb carries its slot value as GrabType and is flagged as not the
		    // player's own.
		    sel.bMine=false;
		    
			// Each garb lands at a random point in a 5 by 5 square around the origin, 0.06 above
			// the ground.
			float px = Random.Range(-2.5f, 2.5f);
			float pz = Random.Range(-2.5f, 2.5f);
		
		
		Garb.transform.position = new Vector3(px, 0.06f, pz);
		}
	  }
	}
   
    }


    void GoHome()
    {
        // At this guide step, leaving is replaced by advancing the guide. Otherwise the scene
        // changes to "Room".
        if (DogDatabase.Instance().mainUser.GuideID == (int)GuildEnum.BeFriend && DogDatabase.Instance().mainUser.GuideStep == (int)GuildEnumStep.HANGE_IN_THIRD_VISIT)
        {
            UserGuide.Instance().SetGuide();
            UserGuide.Instance().RunGuide();
        }
        else
        {
            DogDatabase.Instance().LoadingScene = "Room";
            // The callback is set before FadeOut so that EnterLoading runs when the fade finishes.
            ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
            ClipAlphaCtrl.Instance().FadeOut();
        }
    }
	
	void OpenShop()
	{	
		CamCtrl.Instance().ResetCamPositionY();
		NewShopScript.Instance().OpenShop();
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);	
		this.maskPanel.enabled = true;
	}
	
	void closeShop()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		NewShopScript.Instance().CloseShop();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		VisitMain.Instance().closeMoney();
		this.maskPanel.enabled = false;
	}
	
	
	void closeFurShop()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		this.maskPanel.enabled = false;
	}
	
	void closeShipin()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		this.maskPanel.enabled = false;
	}
	
	void OpenTalk()
	{
		UIManager.Instance().Switch("Panel_newChat");
		NewChat.Instance().OpenChat(DogDatabase.Instance().visitInfo.id, DogDatabase.Instance().visitInfo.name, 1);
		
		// The chat's position tween, if it has one, is re-enabled and reset so the panel animates
		// in again.
		TweenPosition tweenPos = NewChat.Instance().gameObject.GetComponent<TweenPosition>() as TweenPosition;
		if(tweenPos != null)
		{
			tweenPos.enabled = true;
			tweenPos.Reset();
		}
		NewChat.Instance().textList.Clear(); 
		NewChat.Instance().backObj.SetActiveRecursively(true);	
	}
	
	
	void OpenDate()
	{
		SelDate.Instance().ReqPetFriendly();
		VisitMain.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);	
		this.maskPanel.enabled = true;
	}
	
	void closeDate()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		DogMgr.Instance().setDogLayer(0);
		VisitMain.Instance().UpdataDogInfo();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		VisitMain.Instance().UpdataMessage();
		this.maskPanel.enabled = false;
	}

    void AddFriend()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm form = new WWWForm();
            form.AddField( "friendId",  DogDatabase.Instance().visitInfo.id);
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id );
            // The wait indicator stays on until GetAddFriend clears it, which happens on every
            // path of that callback.
            WebNetwork.Instance().Request("/Friend/add", form, new ProtoCallback(GetAddFriend));
            UIManager.Instance().setSendWait(true);
        }
    }

    void GetAddFriend(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == (int)ErrorCode.SUCCESS)
            {
                // On success the visited user is marked with friend level 1. Dismissing the
                // message calls ReqVisit, which reloads the visit with the new friendship.
                DogDatabase.Instance().visitInfo.flevel = 1;
                DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				UIManager.Instance().MsgBoxOK(cmd.info, new OnBtnMsg(this.ReqVisit));
                DogDatabase.Instance().needReqFriend = true;
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        UIManager.Instance().setSendWait(false);
    }
	
	public void ReqVisit()
	{
		if( DogDatabase.Instance()!=null)
        {
            WWWForm form = new WWWForm();
            form.AddField( "fid",  DogDatabase.Instance().visitInfo.id );
            form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id);
            // Sends the visited user's id as "fid"; GetVisit handles the reply.
            WebNetwork.Instance().Request("/Friend/visit", form, new ProtoCallback(GetVisit));
            UIManager.Instance().setSendWait(true);
        }

		
	}
	
	void GetVisit(bool ok,string text)
	{
		if(ok)
        {
            CmdBase cmd=DogProtocol.GetCommand(text);
            if(cmd.status==(int)ErrorCode.SUCCESS)
            {
                // The reply is stored as the visit data, and the game state becomes visit before
                // the fade starts. The "Visit" scene is then reloaded through the loading scene.
                DogDatabase.Instance().AddVisit(cmd);
                DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
                DogDatabase.Instance().gameState=GameState.GAMESTATE_VISIT;
                DogDatabase.Instance().LoadingScene="Visit";
			    ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
			    ClipAlphaCtrl.Instance().FadeOut();
			    UIManager.Instance().setSendWait(false);
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
	            DogDatabase.Instance().setGift(cmd.data["activeGift"]);
            }
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info, null);
				UIManager.Instance().setSendWait(false);
			}	
		}    
	    else
		{
			// A transport failure shows the raw response text and clears the wait indicator, as
			// the server-error branch does.
			UIManager.Instance().MsgBoxOK(text, null);
			UIManager.Instance().setSendWait(false);
		}
	}
}
