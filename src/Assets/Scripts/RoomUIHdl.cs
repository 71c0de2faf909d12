/*
 * Runs the room scene's UI. It opens and closes each sub-panel from button handlers, slides the
 * two-part main menu in and out, and sends a few web requests whose callbacks write their results
 * into DogDatabase. Awake publishes this component through the static g_RoomUIHdl and sets the
 * game state to room. Start then shows at most one startup popup or runs the guide check at once,
 * and spawns garbs. Most Open* panel handlers hide MenuPanel and MenuRightPanel and enable
 * maskPanel, and their Close counterparts undo both, so the two are expected to run in pairs. Menu
 * motion is a per-frame state machine in Update driven by moveState, while menuState records
 * whether the menu is closed (0) or open (2).
 */
using UnityEngine;
using System;
using LitJson;

public class RoomUIHdl : MonoBehaviour
{
	/// <summary>
	/// Collider that is enabled while a sub-panel is open and disabled when the panel closes. Start
	/// turns it off.
	/// </summary>
	public BoxCollider maskPanel;
	public GameObject MainGroup;
	public GameObject MainGroup1;
	public GameObject MainButton;
	public GameObject MenuPanel;
	public GameObject MenuRightPanel;
	public GameObject WorldMsgPanel;
	
	/// <summary>
	/// Room object currently in the scene. changeRoom destroys it and replaces it with a new
	/// instance of the requested prefab.
	/// </summary>
	public GameObject myRoom;
	/// <summary>
	/// How far past zero the opening animation carries the groups before easing back to zero. This
	/// is local x for MainGroup and local y for MainGroup1.
	/// </summary>
	public float maxDist = 100;
	/// <summary>
	/// Starting speed of the return leg of the opening animation. It is copied into backmove each
	/// time the menu starts to open.
	/// </summary>
	public float backSpeed = 1000;
	/// <summary>
	/// Amount taken off backmove on every frame of the return leg, without scaling by frame time.
	/// With the defaults of 1000 and 100, backmove reaches 0 after ten frames, and that ends the
	/// return leg even if the groups have not yet reached zero.
	/// </summary>
	public float cutSpeed = 100; 
	public GameObject loginRewards;
	public GameObject vipRewards;
	public GameObject updateObj;
	public GameObject showShopObj;

    public GameObject sendIdea;
    /// <summary>
    /// Speed in units per second for the outward leg of opening and for the whole closing slide.
    /// </summary>
    private float MenuMoveSpeed = 1500;
	/// <summary>
	/// Current speed of the return leg. It falls by cutSpeed each frame.
	/// </summary>
	private float backmove = 1000;
	/// <summary>
	/// Holds 0 while the menu is closed and 2 once the opening animation has settled.
	/// OnPressMainMenu, OpenMain and CloseMain check it before acting.
	/// </summary>
	public int menuState = 0; // 关闭
	/// <summary>
	/// Animation phase: 0 is idle, 1 is opening and 2 is closing. Update runs the matching branch
	/// and sets the phase back to 0 when it finishes.
	/// </summary>
	public int moveState = 0; //进入
	
	public UIImageButton MainBtn;
	public UILabel VipLab;
	public UILabel VipEnergyLab;
	public UILabel VipMoneyLab;
	public UILabel VipExpLab;
	/// <summary>
	/// setVipRewards uses only the first four entries here, while it uses five entries of VipLevel.
	/// </summary>
	public UISprite[] VipAutoSpr;
    public UILabel[] dayLab;
    public UISprite[] dayTex;
    public UISlicedSprite VipBar;
	public UISlicedSprite[] VipLevel;
	public UITextList UpdateTextList;
	/// <summary>
	/// Markers for the five-day login reward strip, indexed by logintime-1.
	/// </summary>
	public GameObject[] dayOk;
	public UISlicedSprite[] dayNo;
	public GameObject[] dayStar;
	/// <summary>
	/// Sprite animation on the star spawned when a login reward is claimed. Update destroys the
	/// star once this component is no longer enabled.
	/// </summary>
	UISpriteAnimation StarAni;
	public GameObject VipPanel;
    /// <summary>
    /// Assigned in Awake so that other scripts can reach this component through Instance().
    /// </summary>
    public static RoomUIHdl g_RoomUIHdl = null;
    /// <summary>
    /// Opening sub-phase: 0 while sliding outward to maxDist, 1 while easing back to zero.
    /// </summary>
    private int moveIn = 0;
    public GameObject dogLv20;
    /// <summary>
    /// Friend recommendation button. Start shows it only when DogDatabase.bPushFrd is set, and
    /// CloseFriendPush hides it.
    /// </summary>
    public GameObject pushBtn;

    /// <summary>
    /// Set when a startup popup (the reward draw or the shop showcase) is shown instead of running
    /// the guide check. CloseChouJiang or CloseShowShop then runs the guide and alert check that
    /// Start skipped, and clears the flag so the check runs once.
    /// </summary>
    private bool bReqMsg = false;


    /// <summary>
    /// Registers the singleton during Awake. Unity runs every Awake before any Start, so other
    /// scripts' Start can already use Instance(). If the database exists, it also forces the shared
    /// game state to room.
    /// </summary>
    void Awake()
	{
		g_RoomUIHdl = this;

		if(DogDatabase.Instance() != null && DogDatabase.Instance().gameState != GameState.GAMESTATE_ROOM)
			DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
	}
    /// <summary>
    /// Shows at most one startup popup, in this order of priority: update notes, then the reward
    /// draw when rewards remain, then the shop showcase. Only when none of these applies does it
    /// check alerts and start the task guide straight away. If there is no database instance, only
    /// the mask, level-20 panel and push button setup run.
    /// </summary>
    void Start()
	{
		if(DogDatabase.Instance() != null)
		{
			if(DogDatabase.Instance().bShowUpdate)
			{
				updateObj.SetActiveRecursively(true);	
				// This branch does not set bReqMsg, because CloseUpdate moves on to the next popup
				// itself.
				this.UpdateTextList.Add(DogDatabase.Instance().sUpdateInfo);
			}
			else if(DogDatabase.Instance().remRewardNum > 0)
			{
				this.OpenChouJiang();
				this.bReqMsg = true;
			}
			else if(DogDatabase.Instance().bShowShop)
			{
				showShopObj.SetActive(true);
				// Clearing bShowShop stops the showcase from appearing again on a later Start or
				// when the reward draw closes.
				DogDatabase.Instance().bShowShop = false;
				bReqMsg = true;
			}
			else 
			{
				ShowAlertMsg.Instance().checkMsg();
				// askGuide returns true when it has just asked about a server guide. Only when it
				// did not ask, and a new task exists, is the task guide started with GuideID 10000
				// and step 1.
				if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
					DogDatabase.Instance().mainUser.GuideID = 10000;
					DogDatabase.Instance().mainUser.GuideStep = 1;
					UserGuide.Instance().SetGuide();
				}
			}
			// Garbs are spawned whichever popup branch was taken.
			this.setGrob();
            MainUIHdl.Instance().UpdataChat();
			// The notice is shown once and then cleared, so a later Start does not show it again.
			if(DogDatabase.Instance().sysNotice != string.Empty)
			{
				SysMsg.Instance().SysMsgIn(DogDatabase.Instance().sysNotice);
				DogDatabase.Instance().sysNotice = string.Empty;
			}
		}else
		{
		}
		
		// This runs after the branch above. On the reward-draw path it therefore overrides the
		// true value that OpenChouJiang set.
		maskPanel.enabled = false;
		
		if(dogLv20 != null)
		{
			dogLv20.SetActive(false);	
		}

        if (DogDatabase.Instance() != null && DogDatabase.Instance().bPushFrd)
        {
            if (pushBtn != null)
            {
                pushBtn.SetActive(true);
            }
        }
        else
        {
            if (pushBtn != null)
            {
                pushBtn.SetActive(false);
            }
        }


    }
	
    /// <summary>
    /// Advances the menu animation by one frame. Opening (moveState 1) slides MainGroup right and
    /// MainGroup1 up at MenuMoveSpeed until both pass maxDist, then moves them back at the falling
    /// backmove speed. It then snaps both to zero and sets menuState to 2. Closing (moveState 2)
    /// slides both toward -500. Once its end test passes, it parks them at 2000,2000 and restores
    /// the main button and the world message panel.
    /// </summary>
    void Update()
	{
		// Removes the claimed-reward star once its animation component is disabled. The reference
		// is then dropped so this runs only once.
		if(StarAni != null)
		{
			if(!StarAni.enabled)
			{
				GameObject.Destroy(StarAni.gameObject);
				StarAni = null;
			}	
		}
		
		if(moveState == 1)
		{
			//打开菜单
			
			if(moveIn == 0)
			{
				// Example: at 60 fps with MenuMoveSpeed 1500, each frame adds 25 units. Starting
				// from -500, MainGroup takes about 24 frames to reach the default maxDist of 100.
				if(MainGroup.transform.localPosition.x < 0 + this.maxDist)
				{
					Vector3 x1 = MainGroup.transform.localPosition;
					x1.x += ( Time.deltaTime * MenuMoveSpeed);
					MainGroup.transform.localPosition = x1;
				}
				
				if(MainGroup1.transform.localPosition.y < 0 + this.maxDist)
				{
					Vector3 x2 = MainGroup1.transform.localPosition;
					x2.y += ( Time.deltaTime * MenuMoveSpeed);
					MainGroup1.transform.localPosition = x2;
				}
				
				// Both groups must pass maxDist before the return leg starts. The group that
				// arrives first stops moving and waits.
				if(MainGroup.transform.localPosition.x >= 0 + this.maxDist && MainGroup1.transform.localPosition.y >= 0 + this.maxDist)
					moveIn ++;
			}
			else{
				// Steps continue while a coordinate is at or above zero, so the last step can land
				// below zero. The snap further down corrects that.
				if(MainGroup.transform.localPosition.x >= 0)
				{
					Vector3 x1 = MainGroup.transform.localPosition;
					x1.x -= ( Time.deltaTime * backmove);
					MainGroup.transform.localPosition = x1;
				}
				
				if(MainGroup1.transform.localPosition.y >= 0)
				{
					Vector3 x2 = MainGroup1.transform.localPosition;
					x2.y -= ( Time.deltaTime * backmove);
					MainGroup1.transform.localPosition = x2;
				}
				
				// The speed falls per frame rather than per second. So with a positive cutSpeed,
				// the return leg lasts at most backSpeed / cutSpeed frames (10 with the defaults),
				// whatever the frame rate.
				backmove -= cutSpeed;
				
				if ((MainGroup.transform.localPosition.x <= 0 && MainGroup1.transform.localPosition.y <= 0) || (backmove <= 0))
				{
					// Snaps both groups exactly to zero, giving both MainGroup's z, and marks the
					// menu as open.
					Vector3 x0 = Vector3.zero;
					x0.z = MainGroup.transform.localPosition.z;
					MainGroup.transform.localPosition = x0;
					MainGroup1.transform.localPosition = x0;
					
					menuState = 2;
					moveState = 0;
				}
			}
		}
	
		//关闭菜单
		if(moveState == 2)
		{
			if(MainGroup.transform.localPosition.x > -500)
			{
				Vector3 x1 = MainGroup.transform.localPosition;
				x1.x -= ( Time.deltaTime * MenuMoveSpeed);
				MainGroup.transform.localPosition = x1;
			}
			
			if(MainGroup1.transform.localPosition.y > -500)
			{
				Vector3 x2 = MainGroup1.transform.localPosition;
				x2.y -= ( Time.deltaTime * MenuMoveSpeed);
				MainGroup1.transform.localPosition = x2;
			}
			
			if (MainGroup.transform.localPosition.x <= 500 && MainGroup1.transform.localPosition.y <= -500)
			{
				// Both groups are parked at 2000,2000, the same position this class uses to hide
				// WorldMsgPanel. The z value is copied from MainGroup.
				Vector3 x0 = new Vector3(2000, 2000, 0);
				x0.z = MainGroup.transform.localPosition.z;
				MainGroup.transform.localPosition = x0;
				MainGroup1.transform.localPosition = x0;

				menuState = 0;
				moveState = 0;
                
				// Reverses the hiding that the opening step did to the main button and the world
				// message panel.
				MainButton.SetActiveRecursively(true);
                MainUIHdl.Instance().UpdataChat();
				WorldMsgPanel.transform.localPosition = Vector3.zero;
			}
			
			// This runs on every closing frame, so menuState reads closed as soon as closing
			// begins.
			menuState = 0;
		}
	}
	
	/// <summary>
	/// Returns the component registered in Awake. It is null before any Awake has run.
	/// </summary>
	public static RoomUIHdl Instance()
    {
        return g_RoomUIHdl;
    }
	
	// 菜单按下
	public void  OnPressMainMenu ()
	{
		if(menuState == 0 && moveState == 0)
		{
			Vector3 x = new Vector3(-500, 0, 0);
			x.z = MainGroup.transform.localPosition.z;
			MainGroup.transform.localPosition = x;
			
			Vector3 y = new Vector3(0, -500, 0);
			y.z = MainGroup1.transform.localPosition.z;
			MainGroup1.transform.localPosition = y;
			moveState = 1;
			moveIn = 0;
			
			// Resets the return-leg speed, because the previous opening left it at zero or below.
			backmove = backSpeed;
			
			MainBtn.transform.Rotate (0, 0, -45);
			
			MainButton.SetActiveRecursively(false);
			
			// Moving WorldMsgPanel to 2000,2000 is how this class hides it. The close paths move
			// it back to zero.
			WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		}
		if(menuState == 2 && moveState == 0)
		{
			moveState = 2;
			UIManager.Instance().Switch("");
			MainBtn.transform.Rotate (0, 0, 45);
		}
	}
	
	/// <summary>
	/// Runs the same opening sequence as the first branch of OnPressMainMenu, for callers that
	/// should only ever open the menu.
	/// </summary>
	public void OpenMain()
	{
		// 打开菜单面板 直接调用
		if(menuState == 0 && moveState == 0)
		{
			Vector3 x = new Vector3(-500, 0, 0);
			x.z = MainGroup.transform.localPosition.z;
			MainGroup.transform.localPosition = x;
			
			Vector3 y = new Vector3(0, -500, 0);
			y.z = MainGroup1.transform.localPosition.z;
			MainGroup1.transform.localPosition = y;
			moveState = 1;
			moveIn = 0;
			
			backmove = backSpeed;
			
			MainBtn.transform.Rotate (0, 0, -45);
			
			MainButton.SetActiveRecursively(false);
			
			WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		}
	}
	
	/// <summary>
	/// Runs the same closing sequence as the second branch of OnPressMainMenu. It does nothing
	/// unless the menu is fully open and idle.
	/// </summary>
	public void CloseMain()
	{
		// 关闭菜单面板
		if(menuState == 2 && moveState == 0)
		{
			moveState = 2;
			UIManager.Instance().Switch("");

			MainBtn.transform.Rotate (0, 0, 45);
		}
	}
	
	//<<比赛
	void StartMatch()
	{
		if(DogDatabase.Instance() != null)
		{
			if(DogDatabase.Instance().reqMatch)
			{
				reqMatchInfo();
			}
			else
			{
				DogDatabase.Instance().LoadingScene = "SelMatch";
                ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
                ClipAlphaCtrl.Instance().FadeOut();
			}			
		}
	}
	
	void CloseMatch()
	{
		UIManager.Instance().Switch("");
		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Posts the session id to /Game/getSche and shows the send-wait indicator. GetMatchInfo clears
	/// the indicator whatever the outcome.
	/// </summary>
	public void reqMatchInfo()
	{
		if(DogDatabase.Instance() == null)
			return;
		
		WWWForm form = new WWWForm();
   		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
    	WebNetwork.Instance().Request("/Game/getSche", form, new ProtoCallback(GetMatchInfo));
    	UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// Parses the match tree in three levels: worlds, each holding cups, each holding stages. Every
	/// entry is registered in DogDatabase under a composite key. On status 0 it clears reqMatch, so
	/// later StartMatch calls skip the request, and fades to SelMatch. A failed request or a
	/// non-zero status shows the transport or server text in a message box instead.
	/// </summary>
	void GetMatchInfo(bool ok, string text)
	{
		if(ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if(cb.status == 0)
            {
				JsonData wordls = cb.data["worlds"];//这个地方是个数组
				for(int i=0;i<wordls.Count;i++)
                {
					//世界列表
					MatchWorldInfo worldls = new MatchWorldInfo();
                    worldls.id 		= (int)wordls[i]["id"];
					worldls.lockState = (int)wordls[i]["sts"];
                    worldls.name 		= (string)wordls[i]["n"];
					
					JsonData cups = wordls[i]["gts"];
					// Each world is registered before its cups are parsed.
					DogDatabase.Instance().addMatchWorld(worldls.id, worldls);
					for(int j=0;j<cups.Count;j++)
                	{
						//奖杯列表
						MatchCupInfo cup = new MatchCupInfo();
						cup.id = (int)cups[j]["id"];
						cup.lockState = (int)cups[j]["sts"];
						cup.name = (string)cups[j]["n"];
						cup.score = (int)cups[j]["p"];
						cup.totalScore = (int)cups[j]["tp"];
						// The cup key is world id * 100 + cup id. For example, world 3 cup 5 gives
						// 305. Keys stay distinct only while cup ids remain below 100.
						DogDatabase.Instance().addMatchCup(worldls.id*100+cup.id, cup);
						
						JsonData stages = cups[j]["subs"];//这个地方是个数组
	 					for(int k=0;k<stages.Count;k++)
                    	{
							MatchStageInfo stage = new MatchStageInfo();
							stage.id = (int)stages[k]["id"];
							stage.lockState = (int)stages[k]["s"];
							stage.exp = (int)stages[k]["e"];
							JsonData items = stages[k]["i"];
							// At most three item ids are copied, so stage.item must hold at least
							// three entries. Any further items in the response are dropped.
							for(int l=0;l<items.Count && l<3;l++)
								stage.item[l] = (int)items[l];
							
							// The stage key is world*10000 + cup*100 + stage. For example, world
							// 3, cup 5, stage 7 gives 30507. Cup and stage ids must stay below 100
							// for keys to remain distinct.
							DogDatabase.Instance().addMatchStage(worldls.id*10000+cup.id*100+stage.id, stage);
						}
					}
					
				}
				// Cleared only on success, so a failed fetch is tried again by the next
				// StartMatch.
				DogDatabase.Instance().reqMatch = false;

                DogDatabase.Instance().LoadingScene = "SelMatch";
                ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
                ClipAlphaCtrl.Instance().FadeOut();
				
				// Task completion and gift data come in the same response and are applied after
				// the fade has started.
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
		UIManager.Instance().setSendWait(false);
	}
	//>>
	
	//<<用户个人数据
	void OpenUserInfo()
	{
		CamCtrl.Instance().ResetCamPositionY();
		NewUserInfo.Instance().OpenUserInfo();
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		MainButton.SetActiveRecursively(false);
    	WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);

		maskPanel.enabled = true;
	}
	
	void CloseUserInfo()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		NewUserInfo.Instance().CloseUserInfo();

		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		// The main button and world message panel come back only when the menu is closed and not
		// animating. If the menu is open, they stay hidden as the opening left them.
		if(menuState == 0 && moveState == 0){
			MainButton.SetActiveRecursively(true);
			MainUIHdl.Instance().UpdataChat();
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		}
		
		MainUIHdl.Instance().UpdataMessage();
		
		MainUIHdl.Instance().closeMoney();

		maskPanel.enabled = false;
	}
	//>>
	
	//<<置换
	void OpenExchange()
	{
		ExchangeScript.Instance().OpenExchange();
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;
	}
	
	void closeExchange()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		ExchangeScript.Instance().CloseExchange();

		maskPanel.enabled = false;
	}
	//>>
	
	//<<设置时间
	public void OpenSetFurTime(int slotPosition)
	{
		SetFurTime.Instance().OpenSetFurTime(slotPosition);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;
	}
	
	public void closeSetFurTime()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		SetFurTime.Instance().CloseSetFurTime();

		maskPanel.enabled = false;
	}
	//>>
	
	//<<装修
	public void OpenSetFurRepair(int slotPosition)
	{
		SetFurRepair.Instance().OpenSetFurRepair(slotPosition);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;
	}
	
	public void closeSetFurRepair()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		SetFurRepair.Instance().CloseSetFurRepair();

		maskPanel.enabled = false;
	}
	//>>
	
	//<<道具框
	public void OpenPack()
	{
		NewPackScript.Instance().OpenPack();
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;
		CamCtrl.Instance().ResetCamPositionY();
	}
	
	public void closePack ()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		NewPackScript.Instance().ClosePack();

		MainUIHdl.Instance().closeMoney();

		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Restores the shared room UI and closes the money display. It closes no panel script of its
	/// own.
	/// </summary>
	public void closeCloth()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		MainUIHdl.Instance().closeMoney();
		maskPanel.enabled = false;
	}
	
	public void closeFur()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		MainUIHdl.Instance().closeMoney();
		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Unlike the other close handlers, this refocuses the camera on the dog manager's object
	/// instead of resetting the camera position. It also switches the UI manager to an empty panel
	/// name.
	/// </summary>
	public void closeMake()
	{
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		UIManager.Instance().Switch("");
		MakeScript.Instance().closeBack();
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		MainUIHdl.Instance().closeMoney();
		maskPanel.enabled = false;
	}
	
	//>>
	
	//<<商店
	void OpenShop()
	{
		CamCtrl.Instance().ResetCamPositionY();
		NewShopScript.Instance().OpenShop();
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
        
		maskPanel.enabled = true;
		CamCtrl.Instance().ResetCamPositionY();
	}
	
	/// <summary>
	/// Hides the showcase, starts opening the main menu if it is closed, then opens the shop at its
	/// showcase page. OnPressMainMenu also needs moveState 0, so during a closing animation the
	/// menu is not reopened.
	/// </summary>
	void OpenShopInShow()
	{
		showShopObj.SetActive(false);
		
		if(menuState == 0)
		{
			OnPressMainMenu();
		}
		this.OpenShop();
		NewShopScript.Instance().OpenShiPingForShow();
	}
	
	void closeShop ()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		NewShopScript.Instance().CloseShop();

		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		MainUIHdl.Instance().closeMoney();

		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Only hides the menus and raises the mask. No shop script is opened here.
	/// </summary>
	void OpenFurShop()
	{

		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;

	}
	
	void closeFurShop ()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Also hides the main button and the world message panel. closeMoneyShop shows them again
	/// without checking the menu state.
	/// </summary>
	void OpenMoneyShop()
	{
		Pay.Instance().OpenPay();
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		MainButton.SetActiveRecursively(false);
    	WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);

		maskPanel.enabled = true;
	}
	
	void closeMoneyShop ()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		Pay.Instance().ClosePay();

		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);

		MainUIHdl.Instance().UpdataChat();
		MainUIHdl.Instance().UpdataMessage();
		MainButton.SetActiveRecursively(true);
		MainUIHdl.Instance().UpdataChat();
    	WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);

		MainUIHdl.Instance().closeMoney();
		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Only hides the menus and raises the mask, like OpenFurShop.
	/// </summary>
	void OpenShipin()
	{
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;

	}
	
	void closeShipin ()
	{
		CamCtrl.Instance().ResetCamPositionZ();

		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();

		maskPanel.enabled = false;
	}
	//>>
	
	
	//<<用户交互界面
	void OpenFriend()
	{
		
		NewFriend.Instance().OpenFriend();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;

	}
	
	/// <summary>
	/// Also hides NewFriendInfo's back object, so this still works after the user has navigated
	/// into friend info.
	/// </summary>
	public void CloseFriend()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		
		NewFriend.Instance().CloseFriend();
		
		NewFriendInfo.Instance().backObj.SetActiveRecursively(false);
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataDogInfo();
		MainUIHdl.Instance().UpdataMessage();
		
		DogMgr.Instance().setDogLayer(0);
		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Pulls the camera back to z = -maxScale before switching to the friend info panel.
	/// </summary>
	public void OpenFriendInfo()
	{
		Vector3 vCam = CamCtrl.Instance().mainCamera.transform.localPosition;
		vCam.z = -CamCtrl.Instance().maxScale;
		CamCtrl.Instance().mainCamera.transform.localPosition = vCam;
		UIManager.Instance().Switch("Panel_newfriendinfo");
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Returns from friend info to the room. Unlike CloseFriend, it does not reset the camera and
	/// it always puts the world message panel back at zero.
	/// </summary>
	public void returnMsg()
	{
		NewFriendInfo.Instance().backObj.SetActiveRecursively(false);
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataDogInfo();
		MainUIHdl.Instance().UpdataMessage();
		
		
		DogMgr.Instance().setDogLayer(0);
		
		maskPanel.enabled = false;

		
		WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
	}
	//>>
	
	//<<系统设置
	void OpenEdit()
	{
		UIManager.Instance().Switch("Panel_edit");
		UIDraggablePanel dp = UIManager.Instance().GetCurPanel().GetComponentInChildren<UIDraggablePanel>();
        dp.ResetPosition();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		EditScript.Instance().OpenSet();
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	void CloseEdit()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		EditScript.Instance().backObj.SetActiveRecursively(false);
		
		maskPanel.enabled = false;
		
		// The world message panel is put back only if the main button is active.
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
	}
	//>>
	
	//<<世界强者
	void OpenLeadBoard()
	{
		UIManager.Instance().Switch("Panel_leadBoard");
		
		LeaderBoard.Instance().reqLeadBoard();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Switches the UI manager to an empty panel name, then runs the same teardown as
	/// CloseLeadBoard.
	/// </summary>
	public void returnLeadBoard()
	{
		UIManager.Instance().Switch("");
		CloseLeadBoard();
	}
	
	void CloseLeadBoard()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		LeaderBoard.Instance().CloseLeadBoard();
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<热门好友
	public void OpenDayHot()
	{
		UIManager.Instance().Switch("Panel_dayhot");
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Clears the hot list and always puts the world message panel back at zero, whether or not the
	/// main button is showing.
	/// </summary>
	void CloseDayHot()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		DayHotScript.Instance().clearList();
		
		WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		maskPanel.enabled = false;
	}
	//>>
	
	//<<任务界面
	void OpenTask()
	{
		TaskInfo.Instance().OpenTask();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Calls both CloseTask and closeTask on TaskInfo, in that order, with the room UI restored in
	/// between.
	/// </summary>
	void CloseTask()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		TaskInfo.Instance().CloseTask();
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		maskPanel.enabled = false;
        TaskInfo.Instance().closeTask();
	}
	//>>

	//<<活动界面
	void OpenActive()
	{
		UIManager.Instance().Switch("Panel_Activity");
		
		ActiveScript.Instance().OpenActive();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	void CloseActive()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		ActiveScript.Instance().CloseActive();
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<吉祥物
	void OpenHelphand()
	{
		UIManager.Instance().Switch("Panel_Helphand");
		
		HelphandScript.Instance().OpenHelphand();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	void CloseHelphand()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		HelphandScript.Instance().CloseHelphand();
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<新手抽奖
	void OpenChouJiang()
	{
		UIManager.Instance().Switch("Panel_choujiang");
		
		ChouJiangScript.Instance().OpenChouJiang();
		

		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// After restoring the room UI, it moves on to the shop showcase if one is pending. In that
	/// case bReqMsg stays set, so CloseShowShop will run the deferred guide and alert check.
	/// Otherwise, if bReqMsg is set, the check runs here.
	/// </summary>
	void CloseChouJiang()
	{
		ChouJiangScript.Instance().CloseChouJiang();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
		if(DogDatabase.Instance().bShowShop){
			
			showShopObj.SetActive(true);
            DogDatabase.Instance().bShowShop = false;
			return;
		}
		if(bReqMsg)
		{
			bReqMsg = false;
			if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
				DogDatabase.Instance().mainUser.GuideID = 10000;
				DogDatabase.Instance().mainUser.GuideStep = 1;
				UserGuide.Instance().SetGuide();
			}
			ShowAlertMsg.Instance().checkMsg();
		}
	}
	
	/// <summary>
	/// Ends the startup popup chain and runs the deferred guide and alert check once.
	/// </summary>
	void CloseShowShop()
	{
		showShopObj.SetActive(false);
		if(bReqMsg)
		{
			bReqMsg = false;
			if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
				DogDatabase.Instance().mainUser.GuideID = 10000;
				DogDatabase.Instance().mainUser.GuideStep = 1;
				UserGuide.Instance().SetGuide();
			}
			ShowAlertMsg.Instance().checkMsg();
		}
	}
	//<<福利
	void OpenFuli()
	{
		UIManager.Instance().Switch("Panel_fuli");
		
		FuliScript.Instance().OpenFuli();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	public void CloseFuli()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		FuliScript.Instance().CloseFuli();
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<好友推荐
	public void OpenFriendPush()
	{
		UIManager.Instance().Switch("Panel_friendPush");
		
		FriendPushScript.Instance().OpenFriendPush();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Leaves the push button visible, unlike CloseFriendPush, which hides it.
	/// </summary>
	public void returnFriendPush()
	{
		UIManager.Instance().Switch("");
		CamCtrl.Instance().ResetCamPositionZ();
		FriendPushScript.Instance().CloseFriendPush();
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	
	public void CloseFriendPush()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		FriendPushScript.Instance().CloseFriendPush();

        if (pushBtn != null)
        {
            pushBtn.SetActive(false);
        }
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
				
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<相亲
	void OpenLoveqin()
	{
		bool bNull = true;
		for(int i = 0; i < 3; i++)
		{
			DogInfo info = null;
			if(DogDatabase.Instance().mainUser.dogs[i] > 0)
			{
				info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
				if(info != null && info.level >= 20)
				{
					bNull = false;
				}
			}
		}
		if(bNull)
		{
			UIManager.Instance().MsgBoxOK("你还没有大于20级的狗狗，不能进行相亲", null);
			return;	
		}
		UIManager.Instance().Switch("Panel_Loveqin");
		
		
		LoveqinScript.Instance().OpenLoveqin();
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		WorldMsgPanel.transform.localPosition = new Vector3(2000, 2000, 0);
		
		maskPanel.enabled = true;
	}
	
	public void returnLoveqin()
	{
		UIManager.Instance().Switch("");
		CloseLoveqin();
	}
	
	void CloseLoveqin()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		LoveqinScript.Instance().CloseLoveqin();
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		if(MainButton.activeSelf)
			WorldMsgPanel.transform.localPosition = new Vector3(0, 0, 0);
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<系统界面
	void OpenSysInfo()
	{
		UIManager.Instance().Switch("Panel_sysinfo");
		
		SysInfoScript.Instance().OpenWindow();
		UIDraggablePanel dp = UIManager.Instance().GetCurPanel().GetComponentInChildren<UIDraggablePanel>();
        dp.ResetPosition();
        MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);

		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);

		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Starts opening the main menu if it is closed, as OpenShopInShow does, then opens the system
	/// info panel.
	/// </summary>
	void OpenSysInfoForTip()
	{
		if(menuState == 0)
		{
			OnPressMainMenu();
		}
		this.OpenSysInfo();
	}
	
	void CloseSysInfo()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		SysInfoScript.Instance().clearList();
		MainUIHdl.Instance().UpdataMessage();
    
		maskPanel.enabled = false;
	}

	/// <summary>
	/// Loads Prefabs/Room/Room_&lt;roomID&gt; from Resources, so roomID 3 loads Room_3. If the
	/// prefab is missing, the current room stays. The old room is destroyed before the new one is
	/// created at the prefab's own transform with no parent.
	/// </summary>
	public void changeRoom(int roomID)
	{   
		GameObject newRoom = Resources.Load("Prefabs/Room/Room_" + roomID) as GameObject;        
		if (newRoom)
		{
			Destroy (this.myRoom);

			this.myRoom = Instantiate(newRoom) as GameObject;
		}
	}
	//>>
	
	//<<客栈
	void OpenHotel()
	{
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_hotelmenu");
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		OpenHotelScript.Instance().OpenHotel();
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Calls OpenHotelScript.closeHotel last, after the room UI has been restored.
	/// </summary>
	public void closeHotel()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		
		MainUIHdl.Instance().UpdataMessage();
                MainUIHdl.Instance().closeMoney();
		
		maskPanel.enabled = false;
		
		OpenHotelScript.Instance().closeHotel();
	}
	
	//>>
	
	//<<选美大赛
	void OpenBeautyContest()
	{
		CamCtrl.Instance().ResetCamPositionY();
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_BeautyContest");
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		BeautyContest.Instance().OpenWindow();
		
		CamCtrl.Instance().ResetCamPositionY();
		
		maskPanel.enabled = true;
	}
	
	/// <summary>
	/// Calls BeautyContest.CloseWindow last, after the room UI and money display have been handled.
	/// </summary>
	public void closeBeautyContest()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		UIManager.Instance().Switch("");
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		
		MainUIHdl.Instance().UpdataMessage();
                MainUIHdl.Instance().closeMoney();
		
		maskPanel.enabled = false;
		
		BeautyContest.Instance().CloseWindow();
	}
	//>>
	
	//<<发送想法
	void OpenSendIdea()
	{
		sendIdea.SetActiveRecursively(true);
		TweenPosition tp = sendIdea.GetComponent<TweenPosition>();
		if (tp != null)
		{
			tp.enabled = true;
			tp.Reset();
		}	
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		MenuPanel.SetActiveRecursively(false);
		MenuRightPanel.SetActive(false);
		
		maskPanel.enabled = true;
	}
	
	public void closeSendIdea()
	{
		CamCtrl.Instance().ResetCamPositionZ();
		sendIdea.SetActiveRecursively(false);
		
		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
		MenuPanel.SetActiveRecursively(true);
		MenuRightPanel.SetActive(true);
		MainUIHdl.Instance().UpdataMessage();
		
		maskPanel.enabled = false;
	}
	//>>
	
	//<<vip
	void sendVipRewards()
	{
		if(DogDatabase.Instance() != null)
		{
			WWWForm form = new WWWForm();
   			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
   			WebNetwork.Instance().Request("/User/getVipLoginRewards", form, new ProtoCallback(GetVipRewards));
    		UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// On status 0, adds the money field to the user's money, sets vipRewards to 1 and updates the
	/// user level. The send-wait indicator is cleared whatever the outcome.
	/// </summary>
	void GetVipRewards(bool ok, string text)
	{
		if(ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if(cb.status == 0)
            {
				DogDatabase.Instance().mainUser.money += (int)cb.data["money"];
            	DogDatabase.Instance().vipRewards = 1;
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				UIManager.Instance().setDialogMessage("领取成功");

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
		UIManager.Instance().setSendWait(false);
	}
	
	void sendLoginRewards()
	{
		if(DogDatabase.Instance() != null)
		{
			WWWForm form = new WWWForm();
   			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
   			WebNetwork.Instance().Request("/User/getLoginRewards", form, new ProtoCallback(GetLoginRewards));
    		UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// logintime counts days from 1, so day n marks slot n-1. For example, logintime 3 shows
	/// dayOk[2] and spawns a star under dayStar[2]. Values outside 1 to 5 skip the marker but still
	/// apply the money and clear the flag.
	/// </summary>
	void GetLoginRewards(bool ok, string text)
	{
		if(ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if(cb.status == 0)
            {
				DogDatabase.Instance().mainUser.money += (int)cb.data["money"];
            	DogDatabase.Instance().bloginRewards = false;
				if(DogDatabase.Instance().logintime -1 >= 0 && DogDatabase.Instance().logintime-1 < 5)
				{
					dayOk[DogDatabase.Instance().logintime-1].SetActiveRecursively(true);
					if(StarAni != null)
					{
						GameObject.Destroy(StarAni.gameObject);
						StarAni = null;
					}
					// Any previous star is destroyed first, so only one is ever animating. Update
					// removes this star once its animation component is disabled.
					GameObject loadStar = Resources.Load("Prefabs/UIPre/Star") as GameObject;
					GameObject Star = (GameObject)GameObject.Instantiate(loadStar);	
					Star.transform.parent = dayStar[DogDatabase.Instance().logintime-1].transform;
					Star.transform.localPosition = Vector3.zero;
					Star.transform.localScale = new Vector3(1,1,1);
					StarAni = Star.GetComponent<UISpriteAnimation>();
					StarAni.enabled = true;
				}
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				UIManager.Instance().setDialogMessage("领取成功");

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
		UIManager.Instance().setSendWait(false);
	}
	//>>
	
	void CloseUpdate()
	{
		updateObj.SetActiveRecursively(false);
		
		DogDatabase.Instance().bShowUpdate = false;
		if(DogDatabase.Instance().remRewardNum > 0)
		{
			this.OpenChouJiang();
			this.bReqMsg = true;
		}else if(DogDatabase.Instance().bShowShop){
			showShopObj.SetActive(true);
			DogDatabase.Instance().bShowShop = false;
			bReqMsg = true;
		}else {
			if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
				DogDatabase.Instance().mainUser.GuideID = 10000;
				DogDatabase.Instance().mainUser.GuideStep = 1;
				UserGuide.Instance().SetGuide();
			}
			ShowAlertMsg.Instance().checkMsg();
		}
	}
	
	/// <summary>
	/// Removes any star still showing before hiding the strip, then runs the guide and alert check.
	/// </summary>
	void CloseLoginRewards()
	{
		if(StarAni != null)
		{
			GameObject.Destroy(StarAni.gameObject);
			StarAni = null;
		}
		loginRewards.SetActiveRecursively(false);
		if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
			DogDatabase.Instance().mainUser.GuideID = 10000;
			DogDatabase.Instance().mainUser.GuideStep = 1;
			UserGuide.Instance().SetGuide();
		}
		ShowAlertMsg.Instance().checkMsg();
	}
	
	void CloseVipRewards()
	{
		vipRewards.SetActiveRecursively(false);
		if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
			DogDatabase.Instance().mainUser.GuideID = 10000;
			DogDatabase.Instance().mainUser.GuideStep = 1;
			UserGuide.Instance().SetGuide();
		}
		ShowAlertMsg.Instance().checkMsg();
	}
	
	// a user with one of the server's guides (below the missions' 10000) is asked whether to follow it
	bool askGuide()
	{
		// GuideID 1 to 9999 triggers the question. 0, negative values, and 10000 or above return
		// false without asking.
		if(DogDatabase.Instance().mainUser.GuideID <= 0 || DogDatabase.Instance().mainUser.GuideID >= 10000)
			return false;
		// The answer arrives later in guideAgree. askGuide returns true at once so callers do not
		// also start the task guide.
		UIManager.Instance().MsgBoxYesNo("是否开始新手引导？", guideAgree);
		return true;
	}
	
	/// <summary>
	/// Yes starts the guide as it is set. No asks the server to skip the guide, and GetSkipGuide
	/// then applies what the server returns.
	/// </summary>
	void guideAgree(bool yes)
	{
		if(yes)
			UserGuide.Instance().SetGuide();
		else
		{
			if(DogDatabase.Instance() != null)
			{
				WWWForm form = new WWWForm();
   				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
   				WebNetwork.Instance().Request("/User/skipGuide", form, new ProtoCallback(GetSkipGuide));
    			UIManager.Instance().setSendWait(true);
			}
		}
	}
	
	void GetSkipGuide(bool ok, string text)
	{
		if(ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if(cb.status == 0)
            {
				// Money and gold are replaced with the server's current values, not added to. The
				// guide id is replaced too.
				DogDatabase.Instance().mainUser.money = (int)cb.data["currentMoney"];
            	DogDatabase.Instance().mainUser.gold = (int)cb.data["currentGold"];
				DogDatabase.Instance().mainUser.GuideID = (int)cb.data["currentGuide"];
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				UIManager.Instance().MsgBoxOK("已跳过新手引导，祝您游戏愉快", null);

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
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Spawns one object for each non-negative entry in mainUser.garbs, loading
	/// Prefabs/Garb/Garb&lt;type&gt; (type 2 loads Garb2). Each is placed at a random x and z in
	/// [-2.5, 2.5] at height 0.06. Negative entries and missing prefabs are skipped. The prefab
	/// must carry SelGrab, or setting GrabType throws.
	/// </summary>
	void setGrob()
	{
		for(int i = 0; i < DogDatabase.Instance().mainUser.garbs.Count; i++)
		{
			int type = (int)DogDatabase.Instance().mainUser.garbs[i];
			if(type > -1)
			{
				GameObject garb = Resources.Load("Prefabs/Garb/Garb"+type) as GameObject;
				if (garb)
				{
					GameObject mGarb = Instantiate(garb) as GameObject;
					SelGrab mScript = mGarb.GetComponent<SelGrab>();
					mScript.GrabType = type;
					
					float x = UnityEngine.Random.Range(-2.5f, 2.5f);
					float z = UnityEngine.Random.Range(-2.5f, 2.5f);
					mGarb.transform.position = new Vector3(x, 0.06f, z);
				}
			}
		}
	}
	//>>
	
	void setLoginRewards()
	{
		loginRewards.SetActiveRecursively(true);
		for(int i = 0; i < 5; i++)
		{
			char[] spl = "*".ToCharArray();
			string[] datastr = DogDatabase.Instance().loginStr[i].Split(spl);
			dayLab[i].text = "x"+datastr[1];
			if(DogDatabase.Instance().logintime-1 > i)
				dayOk[i].SetActiveRecursively(true);
			else if(DogDatabase.Instance().logintime-1 == i)
				dayOk[i].SetActiveRecursively(false);
			else {
				dayOk[i].SetActiveRecursively(false);
				dayNo[i].enabled = true;
			}
				
			dayTex[i].enabled = true;
			dayTex[i].spriteName = "item_"+datastr[0];
		}
	}
	
	/// <summary>
	/// For VIP levels above 0, fills the panel. Energy is level+1, money is (level+1)*2500,
	/// experience is level*5 percent, and the bar width is 94*(level-1), capped at 376. For
	/// example, level 3 gives 4, 10000, 15% and a width of 188. Users with no VIP level get the
	/// guide check instead.
	/// </summary>
	void setVipRewards()
	{
		if(DogDatabase.Instance().mainUser.vipLevel > 0){
			vipRewards.SetActiveRecursively(true);
			VipLab.text = "您是 狗狗快跑 的VIP "+DogDatabase.Instance().mainUser.vipLevel+"会员，每天可以获得以下特权";
			for(int i = 0; i < 5; i++)
			{
				if(DogDatabase.Instance().mainUser.vipLevel > i)
				{
					if(i<4)
						VipAutoSpr[i].enabled = true;
					VipLevel[i].enabled = true;
				}
			}
			
			VipEnergyLab.text = (DogDatabase.Instance().mainUser.vipLevel+1)+"枚";
			VipMoneyLab.text = ((DogDatabase.Instance().mainUser.vipLevel+1)*2500).ToString();
			VipExpLab.text = (DogDatabase.Instance().mainUser.vipLevel*5)+"%";
			float sleen = 94 * (DogDatabase.Instance().mainUser.vipLevel-1);
			if(sleen > 376)
				sleen = 376;
			VipBar.transform.localScale = new Vector3(sleen, 22, 1);
		}else{
			if(!askGuide() && DogDatabase.Instance().checkHaveNewTask()){
				DogDatabase.Instance().mainUser.GuideID = 10000;
				DogDatabase.Instance().mainUser.GuideStep = 1;
				UserGuide.Instance().SetGuide();
			}
		}
	}

	/// <summary>
	/// Fetches the first pending chat. GetChat opens the chat panel with it.
	/// </summary>
	void OpenTalk()
	{
		if(DogDatabase.Instance() != null)
		{
			WWWForm form = new WWWForm();
   			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
   			WebNetwork.Instance().Request("/Chat/findFirst", form, new ProtoCallback(GetChat));
    		UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// On status 0, opens the chat panel for the returned friend and reloads its text list from
	/// chatMsgs in response order. It then lowers the unread chat count by one and refreshes the
	/// chat badge if the main UI exists.
	/// </summary>
	void GetChat(bool ok, string text)
	{
		if(ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if(cb.status == 0)
            {
				int fid		= (int)cb.data["fid"];
                string fname= (string)cb.data["nickname"];
				
				UIManager.Instance().Switch("Panel_newChat");
				NewChat.Instance().OpenChat(fid, fname, 1);
				
				TweenPosition tweenP = NewChat.Instance().gameObject.GetComponent<TweenPosition>();
			    if (tweenP != null)
			    {
			        tweenP.enabled = true;
			         tweenP.Reset();
			    }	
				NewChat.Instance().textList.Clear();
				NewChat.Instance().backObj.SetActiveRecursively(true);
				JsonData chats = cb.data["chatMsgs"];
				for(int i = 0; i < chats.Count; i++)
				{
					string chat = (string)chats[i]["msg"];
					NewChat.Instance().addChat(chat);
				}
				DogDatabase.Instance().mainUser.newChatMsgs-=1;
				if(MainUIHdl.Instance() != null)
					MainUIHdl.Instance().UpdataChat();

				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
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
		UIManager.Instance().setSendWait(false);
	}


	/// <summary>
	/// Hides the level-20 panel. Here dogLv20 must be assigned, whereas Start tolerates a null
	/// value.
	/// </summary>
	void CloseLV20()
	{
		dogLv20.SetActive(false);
	}
}
