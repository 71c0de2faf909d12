/*
 * Shows two message lists in one scrolling table: msgList, from the /SysMsg/listMsgs request, and
 * showMsg, from /Message/listMsgs. OpenWindow sends both requests. Each reply handler refills its
 * dictionary, keyed by message id, and passes compMission and activeGift on to DogDatabase.
 * OnCheckMenu draws msgList for the msg1 button and showMsg for msg2. SendYes and SendNo post the
 * player's answer to a message, and their reply handlers redraw or re-request the list. Each
 * request that is sent turns the UIManager send-wait on, and each handler turns it off whatever
 * the outcome.
 */
using UnityEngine;
using System.Collections.Generic;


public class SysInfoScript : MonoBehaviour {
	
	
	/// <summary>
	/// Set in Awake, so Instance returns null until this component has awoken, and the last
	/// instance to wake replaces any earlier one.
	/// </summary>
	public static SysInfoScript g_SysInfoScript = null;
		
	public GameObject InfoList;
	public GameObject backObj;
	public GameObject rightObj;
	
	/// <summary>
	/// System messages keyed by their mid. GetSysInfo fills it, and GetAdd removes answered
	/// entries.
	/// </summary>
	public Dictionary<int,messageInfo> msgList = new Dictionary<int,messageInfo>();
	
	/// <summary>
	/// Plain messages keyed by mid. They carry no type and are drawn without buttons.
	/// </summary>
	private Dictionary<int,messageInfo> showMsg = new Dictionary<int,messageInfo>();

	public UICheckGroup menuUcg;
	
	void Awake()
	{
		g_SysInfoScript = this;
	}
	// Use this for initialization
	void Start () {
		if( rightObj != null && DogDatabase.Instance() != null )
		{
			// Shifts the right-hand panel left by the database's widthChange.
			rightObj.transform.localPosition = new Vector3(0f - DogDatabase.Instance().widthChange,0f,0f);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static	SysInfoScript	Instance(){
		return g_SysInfoScript;
	}

	private void InOver()
	{
	}
	
	public void OpenWindow()
	{
		reqSysInfo();
		reqMessageInfo();
	}
	
	public void reqSysInfo()
	{
		if( DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		
			WebNetwork.Instance().Request("/SysMsg/listMsgs",form,GetSysInfo);
			UIManager.Instance().setSendWait(true);
		}
			// backObj is shown even when no request was sent because DogDatabase has no instance.
			if( backObj != null )
		{
			backObj.SetActiveRecursively(true);
		}
	}
	
	private void GetSysInfo( bool ok ,  string text)
	{
		if( ok  )
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			// Status 0 means success. Any other status shows the server's info text in a message
			// box.
			if(  cb.status == 0 )
			{
				// The list is replaced, not merged. Dictionary.Add throws if the reply repeats a
				// mid.
				msgList.Clear();
				//找到数据列表
				LitJson.JsonData messages = cb.data["messages"];
				for( int i = 0 ; i < messages.Count ; i++ )
				{
					messageInfo sysInfo = new messageInfo();
					sysInfo.id = (int)messages[i]["mid"];
					sysInfo.type = (int)messages[i]["type"];
					sysInfo.message = (string)messages[i]["msg"];
					sysInfo.time = (string)messages[i]["time"];
					sysInfo.targetHead = (string)messages[i]["targetHead"];
					sysInfo.targetId = (int)messages[i]["targetId"];
					msgList.Add(sysInfo.id,sysInfo);
				}
				
				// Marks the first menu button as checked once the new data is in place.
				menuUcg.Checked(menuUcg.buttonList[0]);
				menuUcg.buttonList[0].SetCheck(true);
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info,null);
			}
		}
		else
		{
			// On a transport failure, text holds the error and is shown as is.
			UIManager.Instance().MsgBoxOK(text,null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void setSysList()
	{
		// Rebuilds the table by clearing rows and resetting the grid and scroll panel both before
		// and after adding one row per msgList entry. Rows are named by a running index: 0, 1, 2
		// and so on.
		UITableEx tb = InfoList.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		
		UIGrid gd = tb.gameObject.GetComponent<UIGrid>();
		gd.Reposition();
		
		UIDraggablePanel dp = InfoList.GetComponentInChildren<UIDraggablePanel>();
		dp.gameObject.SendMessage("UpdateTransforms");
		dp.ResetPosition();
		int i = 0;
		foreach(KeyValuePair<int,messageInfo> kvp in msgList){
			//判断类型显示内容
			GameObject go = tb.AddItem(i.ToString());
			UILabel[]	labs = go.GetComponentsInChildren<UILabel>();
			foreach( UILabel ula in labs )
			{
				if( ula.name == "Info" )
				{
					ula.text = kvp.Value.message;
					// Types 2 and 3 each append a status suffix to the text. Types 0 and 3 get a
					// 260-wide label.
					if(kvp.Value.type == 2)
					{
						ula.text += "(未接收)";
					}
					if(kvp.Value.type == 3)
					{
						ula.text += "(已接收)";
					}
					if( kvp.Value.type == 0 || kvp.Value.type == 3 )
					{
						ula.lineWidth = 260;
					}
				}
			}
			
			UIImageButton[]	buts = go.GetComponentsInChildren<UIImageButton>();
			foreach( UIImageButton uib in buts )
			{
				// Types 0 and 3 hide every button. Type 1 wires each button's SendSysScript to
				// this entry and this object. Type 2 wires only YesButton and hides the rest. Any
				// other type leaves the buttons untouched.
				if( kvp.Value.type == 0 || kvp.Value.type == 3)
				{
					//框架消息
					NGUITools.SetActive(uib.gameObject,false);
				}
				//添加关系判断
				else if( kvp.Value.type == 1 )
				{
					SendSysScript ss = uib.GetComponent<SendSysScript>();
					ss.msgInfo = kvp.Value;
					ss.target = this.gameObject;
				}
				else if( kvp.Value.type == 2 )
				{
					//物品
					if( uib.name == "YesButton" )
					{
						SendSysScript ss = uib.GetComponent<SendSysScript>();
						ss.msgInfo = kvp.Value;
						ss.target = this.gameObject;
					}
					else
					{
						NGUITools.SetActive(uib.gameObject,false);
					}
				}

			}
			
			i++;
		}
		
		gd.Reposition();
		dp.gameObject.SendMessage("UpdateTransforms");
		dp.ResetPosition();
	}
	
	/// <summary>
	/// Type 1 accepts through /SysMsg/confirmAdd with operate 0. Type 2 claims the gift through
	/// /Gift/receive. Any other type, or a missing DogDatabase, sends nothing.
	/// </summary>
	private void SendYes( messageInfo sysInfo )
	{
		if( sysInfo.type == 1 && DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("mid",sysInfo.id);
			form.AddField("operate",0);
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/SysMsg/confirmAdd",form,GetAdd);
			UIManager.Instance().setSendWait(true);
		}
		if( sysInfo.type == 2 && DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("mid",sysInfo.id);
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Gift/receive",form,GetGiftReceive);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// Declines a type 1 message with operate 1. Other types send nothing.
	/// </summary>
	private void SendNo( messageInfo sysInfo )
	{
		if( sysInfo.type == 1 && DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("mid",sysInfo.id);
			form.AddField("operate",1);
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/SysMsg/confirmAdd",form,GetAdd);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	private void GetAdd( bool ok ,  string text)
	{
		if( ok  )
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if(  cb.status == 0 )
			{
				// Drops the answered message using the mid the server echoes, then redraws the
				// msgList view. A mid that is not in the list is ignored.
				int mid = (int)cb.data["mid"];
				if( msgList.ContainsKey(mid) )
				{
					msgList.Remove(mid);
				}
				setSysList();
				UIManager.Instance().MsgBoxOK(cb.info,null);
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info,null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void GetGiftReceive( bool ok ,  string text)
	{
		if( ok  )
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if(  cb.status == 0 )
			{
				int proID = (int)cb.data["itemId"];
				int proNum = (int)cb.data["itemNum"];
				
				// Shows the item id and count received, then re-requests the whole system list so
				// msgList is reloaded from the server.
				UIManager.Instance().MsgBoxItem("获得道具",proID,proNum);
				reqSysInfo();
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info,null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Empties the table and hides backObj. Both dictionaries keep their contents.
	/// </summary>
	public void clearList()
	{
		UITableEx tb = InfoList.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		
		if( backObj != null )
		{
			backObj.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Button names other than msg1 and msg2 do nothing.
	/// </summary>
	private void OnCheckMenu( UICheckButton button )
	{
		if( button.name == "msg1" )
		{	
			setSysList();
		}
		else if( button.name == "msg2" )
		{
			setNewSysList();
		}
	}
	
	private void setNewSysList()
	{
		UITableEx tb = InfoList.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		
		UIGrid gd = tb.gameObject.GetComponent<UIGrid>();
		gd.Reposition();
		
		UIDraggablePanel dp = InfoList.GetComponentInChildren<UIDraggablePanel>();
		dp.gameObject.SendMessage("UpdateTransforms");
		dp.ResetPosition();
		int i = 0;
		// Same rebuild as setSysList but for showMsg. Every row gets a 260-wide label, and all of
		// its buttons are hidden.
		foreach(KeyValuePair<int,messageInfo> kvp in showMsg){
			GameObject go = tb.AddItem(i.ToString());
			UILabel[]	labs = go.GetComponentsInChildren<UILabel>();
			foreach( UILabel ula in labs )
			{
				if( ula.name == "Info" )
				{
					ula.text = kvp.Value.message;
					ula.lineWidth = 260;
				}
			}
			
			UIImageButton[]	buts = go.GetComponentsInChildren<UIImageButton>();
			foreach( UIImageButton uib in buts )
			{
				NGUITools.SetActive(uib.gameObject,false);
			}
			
			i++;
		}
		
		gd.Reposition();
		dp.gameObject.SendMessage("UpdateTransforms");
		dp.ResetPosition();
	}
	
	public void reqMessageInfo()
	{
		if( DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		
			WebNetwork.Instance().Request("/Message/listMsgs",form,GetMessageInfo);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	private void GetMessageInfo( bool ok ,  string text)
	{
		if( ok  )
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if(  cb.status == 0 )
			{
				// Only mid, msg and time are read here. The type, targetHead and targetId fields
				// are not set.
				showMsg.Clear();
				//找到数据列表
				LitJson.JsonData messages = cb.data["msgs"];
				for( int i = 0 ; i < messages.Count ; i++ )
				{
					messageInfo sysInfo = new messageInfo();
					sysInfo.id = (int)messages[i]["mid"];
					sysInfo.message = (string)messages[i]["msg"];
					sysInfo.time = (string)messages[i]["time"];
					showMsg.Add(sysInfo.id,sysInfo);
				}
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info,null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
		UIManager.Instance().setSendWait(false);
	}
}
