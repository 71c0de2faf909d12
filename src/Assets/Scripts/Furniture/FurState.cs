/*
 * Draws furniture status markers over the 3D room for 20 slots. It also shows a countdown popup
 * with a speed-up price and sends the speed-up request. Every frame SetState projects each active
 * marker from its furniture's world position through WorldCamera into GuiCamera space. UpdateState
 * runs every 30 seconds, and directly from FurniCtrl after a harvest, to choose the ready,
 * set-time or repair marker for each slot from the FurnitureData timers. FurniCtrl opens the popup
 * through setShowTime, the popup closes itself after 5 seconds, and AddSpeed with GetAddSpeed ends
 * a timer early and starts the harvest.
 */
using UnityEngine;

public class FurState : MonoBehaviour {

	public Camera WorldCamera;
	public Camera GuiCamera;
	public UILabel TimeLab;
	public UILabel GoldLab;
	public float StateStartTime;
	public float StateShowTime;
	/// <summary>
	/// These arrays are indexed by slot 0 to 19 in step with FurnitureData's slotList, so each
	/// needs at least 20 entries: stateObj holds the ready marker, setObj the set-time prompt and
	/// repairObj the repair prompt.
	/// </summary>
	public GameObject[] stateObj;
	public GameObject[] setObj;
	public GameObject[] repairObj;
	public GameObject TimeObj;
	public bool bShowTime;

	Vector3 TimeScale = new Vector3(0, 0, 1);
	Vector3 TimePos = new Vector3(0, 0, 0);
	public int slotPos = -1;
	/// <summary>
	/// Holds the slot captured when a speed-up is sent, so the response still reaches that slot
	/// even if the popup has timed out and reset slotPos to -1 in the meantime.
	/// </summary>
	int speedSlotPos = -1;
	/// <summary>
	/// One scale per slot, shared by that slot's three markers; z stays 1 and SetState rewrites x
	/// and y each frame.
	/// </summary>
	Vector3[] StateScale = {
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1),
		new Vector3(0, 0, 1)
	};

    public static FurState g_FurState = null;

	/// <summary>
	/// Awake runs before Start in Unity, so other components reach this object through Instance
	/// from their Start onward; before that, Instance returns null.
	/// </summary>
	void Awake () {
		g_FurState = this;
	}
	// Use this for initialization
	void Start () 
	{
		SetRunTime();
		TimeObj.transform.position = new Vector3(3000, 3000, 0);
		TimeObj.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Marker positions follow the camera every frame, but marker visibility is recomputed only
		// once every 30 seconds.
		SetState();
		if(GetRunTime() > 30.0f)
		{
			UpdateState();
			SetRunTime();
		}
		// Closes the popup 5 seconds after setShowTime and clears slotPos, so AddSpeed ignores any
		// later click.
		if(bShowTime && GetShowTime() > 5.0f)
		{
			bShowTime = false;
			slotPos = -1;
	        TimeObj.transform.position = new Vector3(3000, 3000, 0);
			TimeObj.SetActiveRecursively(false);
		}
	}

	public static FurState Instance()
	{
		return g_FurState;
	}

	float GetRunTime()
	{
		return Time.time - StateStartTime;
	}
	                     
	void SetRunTime()
	{
		StateStartTime = Time.time;
	}

	float GetShowTime()
	{
		return Time.time - StateShowTime;
	}

	void SetShowTime()
	{
		StateShowTime = Time.time;
	}
	
    /// <summary>
    /// Returns early until DogDatabase exists. For an occupied slot whose repair time is due in the
    /// owner's room, only the repair prompt is shown. Otherwise the ready marker appears once a
    /// running timer is due, and a slot with no timer shows the set-time prompt. Set and repair
    /// prompts change only in GAMESTATE_ROOM, so while visiting they keep their last state.
    /// </summary>
    public void UpdateState()
    {
	if(DogDatabase.Instance() == null)
	{
	    return;
	}
        for (int i = 0; i < 20; i++)
		{
			if(FurnitureData.Instance().slotList[i].sId > 0)
			{
				// A RepairTime of -1 or 0 means no repair is scheduled; a due repair takes
				// priority over the output timer.
				if(FurnitureData.Instance().slotList[i].RepairTime > 0 && FurnitureData.Instance().slotList[i].RepairTime <= RunMgr.Instance().GetSyncTime()
				&& DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
				{
					stateObj[i].SetActiveRecursively(false);
					setObj[i].SetActiveRecursively(false);
					repairObj[i].SetActive(true);
				}
				else
				{
					// Example: with remTime 500 and sync time 480 the marker stays hidden; from
					// sync time 500 onward it shows.
					if(FurnitureData.Instance().slotList[i].remTime > 0)
					{
						if(FurnitureData.Instance().slotList[i].remTime <= RunMgr.Instance().GetSyncTime())
						{
							stateObj[i].SetActiveRecursively(true);
						}
						else
						{
							stateObj[i].SetActiveRecursively(false);
						}
						
						if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
						{
							setObj[i].SetActiveRecursively(false);
						}
					}
					else
					{
						if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
						{
							setObj[i].SetActiveRecursively(true);
							UISprite icon = setObj[i].GetComponentInChildren<UISprite>();
							icon.spriteName = "pic_settime";
							repairObj[i].SetActive(false);
						}

						stateObj[i].SetActiveRecursively(false);
					}
					// This runs after both timer branches, so in the room the repair prompt is
					// hidden whenever the repair branch was not taken.
					if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
					{
						repairObj[i].SetActive(false);
					}
				}
			}
			else
			{
				stateObj[i].SetActiveRecursively(false);
				if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
				{
					repairObj[i].SetActive(false);
					setObj[i].SetActiveRecursively(false);
				}
			}
		}   
    }

	/// <summary>
	/// Places each active marker one unit above its furniture by mapping that point to the viewport
	/// with WorldCamera and back to world space with GuiCamera. Scale is 3 divided by depth, capped
	/// at 1: at depth 6 the marker is drawn at half size, and nearer than 3 at full size. A
	/// negative depth means the point is behind the camera, so the marker is pushed past
	/// GuiCamera's far clip plane and is not drawn.
	/// </summary>
	void SetState()
	{
		if(DogDatabase.Instance() == null)
		{
			return;
		}
		for (int i = 0; i < 20; i++)
		{
			if(stateObj[i].active)
			{	
				// A slot with no instantiated furniture skips the rest of its loop pass, including
				// its set and repair markers.
				if(FurnitureData.Instance().slotList[i].furniObj == null)
				{
					continue;
				}
				
				Vector3 v = FurnitureData.Instance().slotList[i].furniObj.transform.position;
				v.y++;
				Vector3 viewpos = WorldCamera.WorldToViewportPoint(v);
				if(viewpos.z>=0)
				{
					float scale = 3/viewpos.z;
					if(scale>1) scale = 1;
					StateScale[i].x = scale; StateScale[i].y = scale;
					stateObj[i].transform.localScale = StateScale[i];
					viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
					viewpos.z = 0.1f;
					stateObj[i].transform.position = viewpos;
				}
				else
				{
					viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
					viewpos.z = GuiCamera.farClipPlane + 10;
					stateObj[i].transform.position =  viewpos;
				}
			}

			if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
			{
				if(setObj[i].active)
				{	
					if(FurnitureData.Instance().slotList[i].furniObj == null)
					{
						continue;
					}
					
					Vector3 v = FurnitureData.Instance().slotList[i].furniObj.transform.position;
					v.y++;
					Vector3 viewpos = WorldCamera.WorldToViewportPoint(v);
					if(viewpos.z>=0)
					{
						float scale = 3/viewpos.z;
						if(scale>1) scale = 1;
						StateScale[i].x = scale; StateScale[i].y = scale;
						setObj[i].transform.localScale = StateScale[i];
						viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
						viewpos.z = 0.1f;
						setObj[i].transform.position = viewpos;
					}
					else
					{
						viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
						viewpos.z = GuiCamera.farClipPlane + 10;
						setObj[i].transform.position =  viewpos;
					}
				}

				if(repairObj[i].active)
				{	
					if(FurnitureData.Instance().slotList[i].furniObj == null)
					{
						continue;
					}
					
					Vector3 v = FurnitureData.Instance().slotList[i].furniObj.transform.position;
					v.y++;
					Vector3 viewpos = WorldCamera.WorldToViewportPoint(v);
					if(viewpos.z>=0)
					{
						float scale = 3/viewpos.z;
						if(scale>1) scale = 1;
						StateScale[i].x = scale; StateScale[i].y = scale;
						repairObj[i].transform.localScale = StateScale[i];
						viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
						viewpos.z = 0.1f;
						repairObj[i].transform.position = viewpos;
					}
					else
					{
						viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
						viewpos.z = GuiCamera.farClipPlane + 10;
						repairObj[i].transform.position =  viewpos;
					}
				}
			}
		}

		// The popup is anchored to the position given to setShowTime, not to a slot's furniture
		// object.
		if(bShowTime)
		{		
			Vector3 v = TimePos;
			v.y++;
			Vector3 viewpos = WorldCamera.WorldToViewportPoint(v);
			if(viewpos.z>=0)
			{
				float scale = 3/viewpos.z;
				if(scale>1) scale = 1;
				TimeScale.x = scale; TimeScale.y = scale;
				TimeObj.transform.localScale = TimeScale;
				viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
				viewpos.z = 0.04f;
				TimeObj.transform.position = viewpos;
			}
			else
			{
				viewpos = GuiCamera.ViewportToWorldPoint(viewpos);
				viewpos.z = GuiCamera.farClipPlane + 10;
				TimeObj.transform.position =  viewpos;
			}
		}
	}

	/// <summary>
	/// Prices the speed-up from the remaining time in the main user's furns entry as remaining/3000
	/// + 1, with a minimum of 1. Example: 7000 remaining gives 3, and an elapsed timer gives 1.
	/// Each call restarts the popup's 5-second lifetime.
	/// </summary>
	public void setShowTime(int slotPosition, Vector3 pos, string time)
	{
		TimeObj.SetActiveRecursively(true);

		slotPos = slotPosition;
		TimePos = pos;
		TimeLab.text = time;
		SetShowTime();
		bShowTime = true;

		furnsInfo data = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPos];
		int gold = 1;				
		gold = (data.remTime - RunMgr.Instance().GetSyncTime()) / 3000 + 1;
		if(gold < 1)
		{
			gold = 1;
		}
		GoldLab.text = "x"+gold+"加速";
	}

	/// <summary>
	/// Does nothing when no popup is open or the slot is empty. The wait indicator shown here is
	/// cleared by GetAddSpeed on every outcome.
	/// </summary>
	void AddSpeed()
	{
		if(slotPos < 0 || FurnitureData.Instance().slotList[slotPos].sId <= 0)
		{
			return;
		}

		speedSlotPos = slotPos;
		WWWForm form = new WWWForm();
		form.AddField("itemSid", FurnitureData.Instance().slotList[slotPos].sId);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Home/speedUpOut", form, GetAddSpeed);	
		UIManager.Instance().setSendWait(true);			
	}

	/// <summary>
	/// On success, stores the server's gold and sets the slot's timer to the current sync time in
	/// FurnitureData, the FurniCtrl and the furns entry, so all three treat the output as ready. It
	/// then hides the popup and starts the harvest through SendFurOut. A failed request or a
	/// nonzero status shows a message instead.
	/// </summary>
	void GetAddSpeed(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status == 0)
			{
				DogDatabase.Instance().mainUser.gold = (int)cmd.data["currentGold"];

				FurnitureData.Instance().slotList[speedSlotPos].remTime =  RunMgr.Instance().GetSyncTime();
				FurniCtrl furniCtrl = FurnitureData.Instance().slotList[speedSlotPos].furniObj.GetComponentInChildren<FurniCtrl>();
				if(furniCtrl != null)
				{
					furniCtrl.remTime =  RunMgr.Instance().GetSyncTime();
				}

				furnsInfo info = (furnsInfo)DogDatabase.Instance().mainUser.furns[speedSlotPos];
				info.remTime = RunMgr.Instance().GetSyncTime();
				              
				bShowTime = false;
				TimeObj.transform.position = new Vector3(3000, 3000, 0);

				if(furniCtrl != null)
				{
					furniCtrl.SendFurOut();
				}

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

}
