/*
 * Drives a furniture panel for one room slot that offers to repair an expired item or sell it
 * back. OpenSetFurRepair must run first: it stores the slot index and caches the item's catalog
 * record and the user's furniture record, and the repair and sell paths read these later. Repair
 * and sell each post a form with the session id and show a wait state. On a zero status, each
 * copies the server's values into the user record, the slot list and the scene object so all three
 * agree.
 */
using UnityEngine;
using LitJson;

public class SetFurRepair : MonoBehaviour {
	public GameObject backObj;
	public UILabel LabName;
	public UISlicedSprite SprItem;
	public UISlicedSprite SprItem2;
	public GameObject sellPage;
	public UILabel sellPriceLab;
	public UILabel sellNameLab;
	
	private furnsInfo rePairItem;
	private ItemBaseInfo rpInfo;
	private ItemBase baseInfo;
	private int slotPos;
	/// <summary>
	/// Set in Awake, so Instance() returns null until this component has awoken, and a later
	/// instance replaces the reference.
	/// </summary>
	public static SetFurRepair m_SetFurRepair;
	void Awake()
	{
		m_SetFurRepair=this;
	}
	
	public static SetFurRepair Instance()
	{
		return m_SetFurRepair;	
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void OpenSetFurRepair( int slotPosition )
	{
		UIManager.Instance().Switch("Panel_SetFurRepair");
		backObj.SetActiveRecursively(true);
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);

		slotPos = slotPosition;
		// The slot list and mainUser.furns are indexed by the same slot position; the item id
		// picks the catalog entry and the sprite name "item_" plus the id.
		int id = FurnitureData.Instance().slotList[slotPos].furniId;
		baseInfo = DogDatabase.Instance().getItemBase(id);
		rePairItem=(furnsInfo)DogDatabase.Instance().mainUser.furns[slotPos];
		// When there is no catalog entry, the name label and both sprites keep whatever they
		// showed before.
		if(baseInfo != null)
		{
			LabName.text = baseInfo.name;
			
			SprItem.spriteName = "item_"+id;
			SprItem2.spriteName = "item_"+id;
		}
		
	}
	
	public void CloseSetFurRepair()
	{
		UIManager.Instance().Switch("");
		backObj.SetActiveRecursively(false);
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);

		DogMgr.Instance().setDogLayer(0);
		MainUIHdl.Instance().UpdataDogInfo();
		
	}
	
	public void OpenRepair()
	{
		string str = "";
		// Items with a gold cost are repaired for their gold value; otherwise the prompt quotes
		// the silver price field.
		if (baseInfo.gold > 0)
		{
			str = "这件家具已经过期,是否花费" + baseInfo.gold + "个金币修理?";
		}
		else
		{
			str = "这件家具已经过期,是否花费" + baseInfo.price + "个银币修理?";
		}		
		// sendRepair receives the player's answer; a no sends nothing.
		UIManager.Instance().MsgBoxYesNo(str, sendRepair);
	}
	
	private void sendRepair(bool yes)
	{
		if (yes) {
			WWWForm form = new WWWForm();
			// Uses the furniture record cached when the panel opened, so the panel must have been
			// opened for this same slot.
			form.AddField("itemSid", rePairItem.sid);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/repairItem", form, new ProtoCallback(GetRepair));
			// Every branch of GetRepair clears this wait state at its end, whether the request,
			// the status check or neither fails.
			UIManager.Instance().setSendWait(true);		
		}		
	}
	
	
	private void GetRepair(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				int sid = (int)cmd.data["itemSid"];
				DogDatabase.Instance().mainUser.money = (int)cmd.data["money"];
				DogDatabase.Instance().mainUser.gold = (int)cmd.data["gold"];
				MainUIHdl.Instance().setMoney();
				int validity = (int)cmd.data["validity"];
				furnsInfo item = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPos];
				// The new validity goes to the user record, the slot entry and the FurniCtrl on
				// the placed object before FurState redraws, so all three agree.
				item.RepairTime = validity;
				FurnitureData.Instance().slotList[slotPos].RepairTime =  validity;
				FurniCtrl fcfc = FurnitureData.Instance().slotList[slotPos].furniObj.GetComponentInChildren<FurniCtrl>();
				fcfc.RepairTime = validity;
				FurState.Instance().UpdateState();
				backObj.SetActive(false);
				RoomUIHdl.Instance().closeSetFurRepair();	
				UIManager.Instance().setDialogMessage("恭喜成功修复了家具！");				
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
	
	public void OpenFurSell()
	{
		sellPage.SetActive(true);
		// Integer division: a price of 250 shows 25, and any price under 10 shows 0.
		int getMoney = baseInfo.price / 10;
		sellPriceLab.text = getMoney.ToString();
		sellNameLab.text = baseInfo.name;
		
	}
	
	public void CloseFurSell()
	{
		sellPage.SetActive(false);
	}
	
	public void SellObj()
	{
		if (DogDatabase.Instance() != null) {
			WWWForm form = new WWWForm();
			// Sells by the slot's server id, one unit per request.
			form.AddField("itemSid", FurnitureData.Instance().slotList[slotPos].sId);
			form.AddField("num", 1);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Shop/sell", form, new ProtoCallback(GetSell));
			UIManager.Instance().setSendWait(true);	
		}		
	}
	
	private void GetSell(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				DogDatabase.Instance().mainUser.money = (int)cmd.data["totalMoney"];
				MainUIHdl.Instance().setMoney();
				int num = (int)cmd.data["currentNum"];
				int money = (int)cmd.data["getMoney"];

				RoomUIHdl.Instance().closeSetFurRepair();
				// ClearFurni handles the first slot. Items wider than one slot also occupy the
				// following slots, so for width 3 at slot 4 the loop frees slots 5 and 6.
				FurnitureData.Instance().slotList[slotPos].ClearFurni();
				ItemBase item = DogDatabase.Instance().getItemBase(baseInfo.id);
				if (item != null) {
					if (item.width >= 2) {
						for (int i = 1; i < item.width; ++i)
							FurnitureData.Instance().slotList[slotPos+i].used = false;
					}
				}
				// The user record is reset to an empty state: ids and remaining time go to 0 and
				// RepairTime to -1.
				furnsInfo myItem = (furnsInfo)DogDatabase.Instance().mainUser.furns[slotPos];
				myItem.itemId = 0;
				myItem.sid = 0;
				myItem.remTime = 0;
				myItem.RepairTime = -1;
				FurState.Instance().UpdateState();
				CloseFurSell();
				
				// Level, completed missions and gifts come from the same reply and are applied
				// after the success message.
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);	
				UIManager.Instance().setDialogMessage("成功出售家具获得" + money + "个银币");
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
