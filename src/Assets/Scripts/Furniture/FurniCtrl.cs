/*
 * Handles selection of a placed furniture piece and collects its timed output. OnRaySel picks an
 * action from the edit mode, repair time and output timer: open the menu, open the repair or
 * set-time dialog, show the countdown through FurState, or harvest. A harvest plays an animation
 * and scatters drop prefabs whose counts come from the furns entry, then posts the request; the
 * callbacks apply the server's results and reset the timer in FurnitureData, this component and
 * the furns entry.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("Dog Game/Furniture Controller")]
[ExecuteInEditMode]
public class FurniCtrl : MonoBehaviour
{
    public int perfabId;
    public int slotPosition;
    public FurniIntactType intactType;

    public Vector3 activePos;
    /// <summary>
    /// A value of -1, or any value not above 0, means no output timer is running; the slot's
    /// SetupFurni copies it in when the object is created.
    /// </summary>
    public int remTime = -1;
	public int RepairTime = -1;
	/// <summary>
	/// Set once a harvest request is sent and cleared in its callback whatever the outcome, so
	/// repeated selections cannot send a second request while one is pending.
	/// </summary>
	bool bSend;

    void Start() {  


    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Outside FET_NONE and FET_SEL, selection does nothing. Setting a timer, showing the countdown
    /// and repairing happen only in the owner's room, while a ready timer is harvested at home and
    /// stolen when visiting.
    /// </summary>
    void OnRaySel()
    {
        if(FurnitureData.Instance().editType == FurniEditType.FET_SEL)
        {
            FurnitureData.Instance().OpenFurniMenu(slotPosition);
        }

		if(FurnitureData.Instance().editType == FurniEditType.FET_NONE)
		{
			if(RepairTime > 0 && RunMgr.Instance().GetSyncTime() >= RepairTime
			  && DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
			{
				if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
				{
					RoomUIHdl.Instance().OpenSetFurRepair(slotPosition);
				}
			}
			else if(remTime > 0)
			{
				if(RunMgr.Instance().GetSyncTime() >= remTime)
				{
					if(!bSend)
					{
						if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
						{
							getMyFur();
						}
						else
						{
							getFriendFur();
						}
					}
				}
				else
				{
					if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
					{
						// Formats remaining time as hours and two-digit minutes; example: 3725
						// gives 3725/3600 = 1 and (125)/60 = 2, so "1:02".
						int time = remTime - RunMgr.Instance().GetSyncTime();			
						string timetext = (time/3600)+":"+((time%3600)/60).ToString("d2");
						FurState.Instance().setShowTime(slotPosition,transform.position, timetext);
					}
				}
			}
			else 
			{
				if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
				{
					RoomUIHdl.Instance().OpenSetFurTime(slotPosition);
				}
			}
		}
    }

	/// <summary>
	/// Drop counts are visual only: money/5 coins and exp/2 exp drops, each at least 1, plus
	/// exactly petExp pet drops. Example: money 23 gives 4 coins and money 3 gives 1; petExp 0
	/// gives none. GetFurOut applies the real amounts returned by the server.
	/// </summary>
	void getMyFur()
	{
		transform.animation.Play("FurMoveAnimation");
		
		furnsInfo info = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPosition];

		int total = info.money / 5;
		if(total < 1)
		{
			total = 1;
		}

		for(int i = 0; i < total; i ++)
		{
			DropObj("Prefabs/Drop/Money");
		}

		total = info.exp / 2;
		if(total < 1)
		{
			total = 1;
		}

		for(int i = 0; i < total; i ++)
		{
			DropObj("Prefabs/Drop/Exp");
		}

		total = info.petExp;
		for(int i = 0; i < total; i ++)
		{
			DropObj("Prefabs/Drop/PetExp");
		}

		WWWForm form = new WWWForm();
		form.AddField("itemSid", FurnitureData.Instance().slotList[slotPosition].sId);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Home/getOutput", form, GetFurOut);		

		bSend = true;
	}	

	/// <summary>
	/// A visitor can steal only with flevel of at least 1. Coins shown are money/50 with a minimum
	/// of 1, so 120 gives 2.
	/// </summary>
	void getFriendFur()
	{
		if(DogDatabase.Instance().visitInfo.flevel < 1)
		{
			UIManager.Instance().setDialogMessage("和对方成为好友才可以翻出银币哦！");
			return;
		}

		transform.animation.Play("FurMoveAnimation");
		
		furnsInfo info = (furnsInfo)DogDatabase.Instance().visitInfo.furns[slotPosition];
		
		int total = info.money / 50;
		if(total < 1)
		{
			total = 1;
		}
		
		for(int i = 0; i < total; i ++)
		{
			DropObj("Prefabs/Drop/Money");
		}
		
		WWWForm form = new WWWForm();
		form.AddField("furnId", FurnitureData.Instance().slotList[slotPosition].sId);
		form.AddField("fid", DogDatabase.Instance().visitInfo.id);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Friend/stealingOutput", form, GetStealFurOut);		
		
		bSend = true;
	}

	/// <summary>
	/// Scatters one prefab from the Resources path at a random yaw within 45 degrees of the
	/// furniture's facing, 0.3 to 1.2 units out.
	/// </summary>
	void DropObj(string name)
	{
		GameObject Drop = Resources.Load(name) as GameObject;
		GameObject dropobj =  (GameObject)GameObject.Instantiate(Drop);
		float angle = UnityEngine.Random.Range(-45f, 45f);
		angle += this.gameObject.transform.eulerAngles.y;
		dropobj.transform.position = this.gameObject.transform.position;
		dropobj.transform.localEulerAngles = new Vector3(0, angle, 0);
		float dist = UnityEngine.Random.Range(0.3f, 1.2f);
		dropobj.transform.Translate(0, 0, dist);

	}

	/// <summary>
	/// Harvests without checking remTime or bSend and is called from FurState after a speed-up. The
	/// animation plays in any state, but drops and the request happen only in the room.
	/// </summary>
	public void SendFurOut()
	{
		transform.animation.Play("FurMoveAnimation");
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
		{
			furnsInfo info = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPosition];

			int total = info.money / 5;
			if(total < 1)
			{
				total = 1;
			}
			
			for(int i = 0; i < total; i ++)
			{
				DropObj("Prefabs/Drop/Money");
			}
			
			total = info.exp / 2;
			if(total < 1)
			{
				total = 1;
			}
			
			for(int i = 0; i < total; i ++)
			{
				DropObj("Prefabs/Drop/Exp");
			}
			
			total = info.petExp;
			for(int i = 0; i < total; i ++)
			{
				DropObj("Prefabs/Drop/PetExp");
			}
			
			WWWForm form = new WWWForm();
			form.AddField("itemSid", FurnitureData.Instance().slotList[slotPosition].sId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Home/getOutput", form, GetFurOut);		
			
			bSend = true;
		}
	}

	/// <summary>
	/// Success clears the timer and stored output, adds outputMoney, and copies each returned pet's
	/// stats onto a known dog, skipping any id that GetDog does not find.
	/// </summary>
	void GetFurOut(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status == 0)
			{
				FurnitureData.Instance().slotList[slotPosition].remTime = -1;
				remTime = -1;
				furnsInfo info = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPosition];
				info.remTime = -1;
				info.money = 0;
				info.exp = 0;
				info.petExp= 0;

				int money = (int)cmd.data["outputMoney"];
				DogDatabase.Instance().mainUser.money += money;

				LitJson.JsonData dogs = cmd.data["pets"];
				for(int i = 0; i < dogs.Count; i ++)
				{
					int petId = (int)dogs[i]["petId"];
					DogInfo curDog = DogDatabase.Instance().GetDog(petId);
					if(curDog != null)
					{
						int lv = (int)dogs[i]["level"];
						// The level-20 banner appears only when the level changes to 20 in this
						// response.
						if(curDog.level != lv && lv == 20)
						{
							RoomUIHdl.Instance().dogLv20.SetActive(true);
						}
						curDog.level = (int)dogs[i]["level"];
						curDog.exp = (int)dogs[i]["exp"];
						curDog.lvupExp = (int)dogs[i]["lvupExp"];
						curDog.strength = (int)dogs[i]["strength"];
						curDog.speed = (int)dogs[i]["speed"];
						curDog.charm = (int)dogs[i]["charm"];
					}
				}
				
				MainUIHdl.Instance().setDogLevel();

				// Refreshes the markers at once instead of waiting for FurState's 30-second cycle.
				FurState.Instance().UpdateState();
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);

				UIManager.Instance().setDialogMessage("收获了"+money+"银币");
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
		bSend = false;
	}

	/// <summary>
	/// Stolen money is added to the player's own user, while the visited user's furns entry is
	/// cleared.
	/// </summary>
	void GetStealFurOut(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status == 0)
			{
				int money = (int)cmd.data["money"];
				DogDatabase.Instance().mainUser.money += money;

				FurnitureData.Instance().slotList[slotPosition].remTime = -1;
				remTime = -1;
				furnsInfo info = (furnsInfo)DogDatabase.Instance().visitInfo.furns[slotPosition];
				info.remTime = -1;
				info.money = 0;
				info.exp = 0;
				info.petExp= 0;
				FurState.Instance().UpdateState();

				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				
				UIManager.Instance().setDialogMessage("在"+DogDatabase.Instance().visitInfo.name+"的家具中找到了"+money+"银币！");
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
		bSend = false;
	}
}
