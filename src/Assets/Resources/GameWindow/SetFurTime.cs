/*
 * Offers six production durations for one furniture slot and sends the chosen one to the server.
 * The three arrays are parallel: row i shows sTime[i] and a price from nMoney[i], and sends
 * nSetTime[i] minutes. OpenSetFurTime stores the slot and whether the item costs gold before it
 * builds the list, and SetTime later reads that slot. On success the callback turns the minutes
 * into an absolute finish time and writes it to the slot, the scene object and the user's
 * furniture record.
 */
using UnityEngine;
using LitJson;

public class SetFurTime : MonoBehaviour 
{
    string[] sTime = {"10分钟", "30分钟", "1小时", "2小时", "4小时", "8小时"};
	int[] nMoney = {3, 10, 20, 40, 80, 160};
	/// <summary>
	/// Minutes per row. Gold-cost items show double the nMoney price, so 2 hours costs 40, or 80 in
	/// gold.
	/// </summary>
	int[] nSetTime = {10, 30, 60, 120, 240, 480};
	public GameObject TimeList;
	
	private int slotPos;
	/// <summary>
	/// Keeps the chosen index between SetTime and its reply callback, which needs it to compute the
	/// finish time.
	/// </summary>
	private int setType;
	
	private bool bGold;
	
	public static SetFurTime g_SetFurTime;
	public UILabel LabName;
	public UISlicedSprite SprItem;
	
	public GameObject backObj;
	
	void Awake()
	{
			g_SetFurTime = this;
	}
	
	void Start () 
	{
		backObj.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	public static SetFurTime Instance()
	{
		return g_SetFurTime;	
	}

	void setTimeList()
	{
		UITableEx table = TimeList.GetComponentInChildren<UITableEx>();
		// Old rows are removed and the grid repositioned before rebuilding. Once all six rows
		// exist, the grid is repositioned again and the draggable panel reset so the list starts
		// at its top.
		table.ClearItem();	

		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		
		for (int i = 0; i < 6; i++)
		{
			GameObject page = table.AddItem(i.ToString());
			UILabel[] labs = page.GetComponentsInChildren<UILabel>();
			foreach(UILabel lab in labs)
			{
				if (lab.name == "Lab_Time")
				{
					lab.text = sTime[i];
				}
				else if (lab.name == "Lab_Money")
				{
					if (!bGold)
					{
						// Appends the price to the label's existing text instead of replacing it.
						lab.text += nMoney[i].ToString();
					}
					else
					{
						lab.text += (nMoney[i] * 2).ToString();
					}
				}
			}
			FurTime btnScript = page.GetComponent<FurTime>();
			// Each row's FurTime keeps its row index, the same index SetTime uses into the arrays,
			// and points back at this object.
			btnScript.TimeType = i;
			btnScript.target = gameObject;
		}
		
		grid.Reposition();
		UIDraggablePanel dragPanel = TimeList.GetComponentInChildren<UIDraggablePanel>();
			dragPanel.gameObject.SendMessage("UpdateTransforms");
		dragPanel.ResetPosition();
	}
	
	public void OpenSetFurTime( int slotPosition )
	{
		UIManager.Instance().Switch("Panel_SetFurTime");
		backObj.SetActiveRecursively(true);
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);

		slotPos = slotPosition;
		int id = FurnitureData.Instance().slotList[slotPos].furniId;
		ItemBase baseInfo = DogDatabase.Instance().getItemBase(id);
		if(baseInfo != null)
		{
			LabName.text = baseInfo.name;
			
			SprItem.spriteName = "item_"+id;

			if (baseInfo.gold > 0)
			{
				bGold = true;
			}
			else
			{
				bGold = false;
			}

		}
		
		setTimeList();
		TaskInfo.Instance().checkFurGuide();
	}
	
	public void CloseSetFurTime()
	{
		UIManager.Instance().Switch("");
		backObj.SetActiveRecursively(false);
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);

		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
	}

	
	void SetTime(int timeType)
	{
		// Only a placed item (server id above 0) with no production running (remTime 0 or less)
		// gets a request; otherwise the call does nothing.
		if (FurnitureData.Instance().slotList[slotPos].sId <= 0 ||
			FurnitureData.Instance().slotList[slotPos].remTime > 0)
		{
			return;
		}
		
		setType = timeType;
		WWWForm form = new WWWForm();
		form.AddField("itemSid", FurnitureData.Instance().slotList[slotPos].sId);
		form.AddField("mins", nSetTime[setType]);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Home/setOutputTime", form, new ProtoCallback(GetSetFurTime));
		UIManager.Instance().setSendWait(true);	
	}
	
	private void GetSetFurTime(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				// remTime is an absolute time in seconds: choosing 30 minutes at sync time T
				// stores T + 1800.
				int time = RunMgr.Instance().GetSyncTime() + nSetTime[setType] * 60;
				FurnitureData.Instance().slotList[slotPos].remTime = time;
				FurniCtrl fur = FurnitureData.Instance().slotList[slotPos].furniObj.GetComponentInChildren<FurniCtrl>();
				if (fur != null)
				{
					fur.remTime = time;
				}
				
				furnsInfo item = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPos];
				item.remTime = time;
				// The server returns the expected outputs, which are stored on the user record.
				item.money = (int)cmd.data["outputMoney"];
				item.exp = (int)cmd.data["outputExp"];
				item.petExp = (int)cmd.data["outputPetExp"];
				
				RoomUIHdl.Instance().closeSetFurTime();
				FurState.Instance().UpdateState();
     			int lastTime = time - RunMgr.Instance().GetSyncTime();

				// Formats hours and two-digit minutes: 5430 seconds left gives 1:30, and 7200
				// gives 2:00.
				string t = (lastTime/3600) + ":" + ((lastTime%3600)/60).ToString("d2");
				FurState.Instance().setShowTime(slotPos, FurnitureData.Instance().slotList[slotPos].furniObj.transform.position, t);
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);	
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);

		}
		UIManager.Instance().setSendWait(false);		
	}
}
