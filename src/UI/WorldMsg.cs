/*
 * Runs the world chat: a ticker that scrolls one message at a time across the screen, and a panel
 * listing the board with a send box. Opening the panel queries the server. GetReqMessage replaces
 * DogDatabase.worldMsgList, and showMsgList rebuilds the table from it; the ticker reads the same
 * list by index. A successful send re-queries the board, and tapping an entry in the room state
 * loads that user's profile.
 */
using UnityEngine;
using LitJson;

public class WorldMsg : MonoBehaviour {
	public GameObject ShowListPanel;
	
	public GameObject InputPanel;
	public GameObject InputBack;
	public GameObject MsgList;
	
	public UIInput chatInput;
	public UILabel showMsgLab;
	public UILabel NumLab;
	
	/// <summary>
	/// Ticker position, moved left by Update and wrapped back to x 250.
	/// </summary>
	private Vector3 LabPos = new Vector3(250.0f,18.0f,-3.0f);
	/// <summary>
	/// Index into worldMsgList of the message currently in the ticker.
	/// </summary>
	private int showId = 0;
	/// <summary>
	/// Set once the current message has scrolled off, so the next one is picked only once per pass.
	/// </summary>
	private bool bChange = false;
	
	private GameObject openWmi = null;
	
	public static WorldMsg g_WorldMsg = null;
	void Awake()
	{
		g_WorldMsg = this;
	}
	
	// Use this for initialization
	void Start () {
		if (DogDatabase.Instance() != null)
			showMsg();
	}
	
	// Update is called once per frame
	void Update () {
		// At 100 units per second the label takes 13.5 s to go from 250 to -1100, where the next
		// message loads. It takes 1 s more to reach -1200 and wrap to 250, and passing above 200
		// clears bChange again.
		if (!bChange)
		{
			if (showMsgLab.transform.localPosition.x < -1100)
			{
				bChange = true;
				showId++;
				showMsg();
			}
		}
		if (bChange)
		{
			if (showMsgLab.transform.localPosition.x > 200)
			{
				bChange = false;
			}
		}
			
		LabPos.x -= Time.deltaTime*100;
		showMsgLab.transform.localPosition = LabPos;
		if (LabPos.x < -1200)
			LabPos.x = 250;
	}
	
	public static WorldMsg Instance()
	{
		return g_WorldMsg;
	}
	
	void showMsg()
	{
		if (DogDatabase.Instance() == null) return;
		// Past the end of the list the ticker restarts at index 0; an empty list leaves the label
		// text unchanged.
		if (DogDatabase.Instance().worldMsgList.Count > showId)
		{
			WorldMsgInfo wmi = (WorldMsgInfo)DogDatabase.Instance().worldMsgList[showId];
			showMsgLab.text = wmi.name + ":" + wmi.words;
		}
		else if (DogDatabase.Instance().worldMsgList.Count > 0)
		{
			showId = 0;
			WorldMsgInfo wmi = (WorldMsgInfo)DogDatabase.Instance().worldMsgList[showId];
			showMsgLab.text = wmi.name + ":" + wmi.words;
		}
	}
	
	void OpenInput()
	{
		// Places the panel at y -640 before the tween runs so it slides in from the same spot each
		// time.
		Vector3 pos =  new Vector3(0.0f,-640.0f,-15.0f);
		InputPanel.transform.position = pos;
		InputBack.SetActiveRecursively(true);
		
		TweenPosition tp = InputPanel.GetComponent<TweenPosition>();
		if (tp != null)
		{
			tp.enabled = true;
			tp.Reset();
		}
		ReqMsg();
	}
	
	void ReqMsg()
	{
		WWWForm form = new WWWForm();
		// Only page 1 of the board is requested.
		form.AddField("page",1);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/WorldMsgBoard/query",form, GetReqMessage);

		UIManager.Instance().setSendWait(true);
	}
	
	void GetReqMessage(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				// The list is replaced, not merged, so showId may now point at another message or
				// past the end, which showMsg handles by wrapping.
				DogDatabase.Instance().worldMsgList.Clear();
				JsonData data = cb.data["infos"];
				if ( data.Count > 0)
				{
					for (int i=0, length=data.Count; i<length; i++)
					{
						WorldMsgInfo wmi = new WorldMsgInfo();
						wmi.id = (int)data[i]["id"];
						wmi.name = (string)data[i]["name"];
						wmi.wid = (int)data[i]["wid"];
						wmi.words = (string)data[i]["words"];
						wmi.time = (string)data[i]["time"];
						wmi.head = (string)data[i]["head"];
						wmi.gender = (int)data[i]["gender"];
						wmi.vip = (int)data[i]["vip"];
						DogDatabase.Instance().worldMsgList.Add(wmi);
					}
				}
				// spnum is the count shown as 小喇叭; a successful send lowers it locally by one.
				DogDatabase.Instance().spnum = (int)cb.data["spnum"];
				NumLab.text = "小喇叭 x " +DogDatabase.Instance().spnum;
				showMsgList();
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}	
			else
				UIManager.Instance().MsgBoxOK(cb.info,null);
		}
		else
			UIManager.Instance().MsgBoxOK(text,null);	
		
		UIManager.Instance().setSendWait(false);	
	}
	
	public void closeInput()
	{
		clearMsgList();
		
		InputBack.SetActiveRecursively(false);
	}
	
	void showMsgList()
	{
		UITableEx tablex = MsgList.GetComponentInChildren<UITableEx>();
		tablex.ClearItem();
		
		UIGrid rid = tablex.gameObject.GetComponent<UIGrid>();
		rid.Reposition();
		
		int id = 0; 
		foreach (WorldMsgInfo wmi in DogDatabase.Instance().worldMsgList)
		{
			GameObject obj = tablex.AddItem(id.ToString());
			UISlicedSprite[] back = obj.GetComponentsInChildren<UISlicedSprite>();
			UILabel[] lab = obj.GetComponentsInChildren<UILabel>();
			UISprite[] sex = obj.GetComponentsInChildren<UISprite>();
			
			foreach (UISlicedSprite l in back)
			{
				if (l.name == "UserPic")
				{
					// Odd rows (1, 3...) hide their background sprite so that rows alternate.
					if (id % 2 == 1)
						l.enabled = false;
				}
			}
			
			foreach (UILabel l in lab)
			{
				if (l.name == "MsgInfo")
				{
					// VIP senders get NGUI colour tags around name and text, e.g. vip 2 shows
					// "★VIP2★" after the name.
					if (wmi.vip == 0)
					{
						l.text = wmi.name + ": " + wmi.words;
					}
					else
					{
						l.text = "[F2FF4C]"+wmi.name+" ★VIP"+wmi.vip+"★:[-] [F9FFA4]"+wmi.words+"[-]";
					}
				}
				if (l.name == "TimeInfo")
				{
					l.text = wmi.time;
				}
			}
			
			DownloadTexture dt = obj.GetComponentInChildren<DownloadTexture>();
			// Rows without a head URL disable the downloader and keep only the gender sprite.
			if (wmi.head != string.Empty)
				dt.url = wmi.head;
			else
				dt.enabled = false;
			
			foreach (UISprite l in sex)
			{
				if (l.name == "UserHead")
				{
					if (wmi.gender == 1)
						l.spriteName = "pic_headman";
					else
						l.spriteName = "pic_headwoman";
				}
			}
			
			// Each row keeps its message and a link back to this object, so a tap can call
			// OpenInfo with the row.
			SelMsgInfo msi = obj.GetComponent<SelMsgInfo>();
			msi.target = this.gameObject;
			msi.wmi = wmi;
			
			id++;
		}
			
		rid.Reposition();
		UIDraggablePanel panel = MsgList.GetComponentInChildren<UIDraggablePanel>();
		// Scrolls the list to its far end after the rebuild.
		panel.SetDragAmount(1.0f,1.0f,false);
		panel.gameObject.SendMessage("UpdateTransforms");
	}
	
	void clearMsgList()
	{
		UITableEx tablex = MsgList.GetComponentInChildren<UITableEx>();
		tablex.ClearItem();
		
		UIGrid rid = tablex.gameObject.GetComponent<UIGrid>();
		rid.Reposition();
	}
	
	void sendMessage()
	{
		string msgWords = string.Empty;
		msgWords = chatInput.text;
		
		// check msgWords
		if (msgWords.Length > 30)
		{
			UIManager.Instance().MsgBoxOK("信息过长，请控制在30个字以内",null);
			return;
		}
		else
			msgWords = DogDatabase.Instance().checkForbid(msgWords);
		
		if (msgWords != string.Empty)
		{
			chatInput.text = string.Empty;
			
			WWWForm form = new WWWForm();
			form.AddField("words",msgWords);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/WorldMsgBoard/send",form, GetMessage);

			UIManager.Instance().setSendWait(true);
		}
	}

	void GetMessage(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				DogDatabase.Instance().spnum--;
				NumLab.text = "小喇叭 x " +DogDatabase.Instance().spnum;

				UIManager.Instance().setDialogMessage("发送成功");
				ReqMsg();
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}	
			else
				UIManager.Instance().MsgBoxOK(cb.info,null);
		}
		else
			UIManager.Instance().MsgBoxOK(text,null);	
		
		UIManager.Instance().setSendWait(false);	
	}
	
	public void OpenInfo(GameObject obj)
	{
		// Profiles open only from the room state and not when the entry's id equals the player's.
		// openWmi holds the tapped row until GetLook passes it to NewFriendInfo.
		if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
		{
			SelMsgInfo mi = obj.GetComponent<SelMsgInfo>();
			if (mi.wmi.id != DogDatabase.Instance().mainUser.id)
			{
				//sendRequest
				openWmi = obj;
				WWWForm form = new WWWForm();
				form.AddField("uid",mi.wmi.id);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/User/userInfo", form, GetLook);
				UIManager.Instance().setSendWait(true);
			}
		}
	}
	
	void GetLook(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				DogDatabase.Instance().AddLook(cb);
				NewFriendInfo.Instance().setMsgFriend(openWmi);
				RoomUIHdl.Instance().OpenFriendInfo();
				openWmi = null;
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}	
			else
				UIManager.Instance().MsgBoxOK(cb.info,null);
		}
		else
			UIManager.Instance().MsgBoxOK(text,null);
		
		UIManager.Instance().setSendWait(false);
	}
}
