/*
 * Shows the current beauty-contest ranking in a sliding panel. ReqDogRank queries the server,
 * GetDogRank replaces DogDatabase.rankList with the returned players, and setRankList rebuilds the
 * table rows from that list in order. Each row carries a SelectRankVisit filled with the entrant's
 * IDs and name. SelRankItem opens the button panel of one row at a time.
 */
using UnityEngine;
using LitJson;

public class XMRankScript : MonoBehaviour {
	public GameObject rankList;
	
	public Vector3 oldPosition;
	
	private TweenPosition ani;
	private GameObject SelObj = null;
	
	public static XMRankScript m_XMRankScript = null;
	void Awake()
	{
		m_XMRankScript = this;
		// World position captured on wake, later written back as localPosition by CloseRank.
		oldPosition = this.transform.position;
	}
	
	// Use this for initialization
	void Start () {
		ani = GetComponent<TweenPosition>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static XMRankScript Instance()
	{
		return m_XMRankScript;
	}
	
	/// <summary>
	/// Activates the panel and restarts the slide-in tween before filling the table, so it appears
	/// even when the list is empty.
	/// </summary>
	void setRankList()
	{
		gameObject.SetActive(true);
		ani.enabled = true;
		ani.Reset();
		
		UITableEx tablex = rankList.GetComponentInChildren<UITableEx>();
		tablex.ClearItem();
		
		UIGrid rid = tablex.gameObject.GetComponent<UIGrid>();
		rid.Reposition();
		
		UIDraggablePanel panel = rankList.GetComponentInChildren<UIDraggablePanel>();
		panel.gameObject.SendMessage("UpdateTransforms");
		panel.ResetPosition();
		
		if (DogDatabase.Instance() == null)
			return;
		
		int n = DogDatabase.Instance().rankList.Count;
		int i = 0;
		int num = 0;
		for ( ; i < n; i++)
		{
			GameObject obj = tablex.AddItem(i.ToString());
			UILabel[] lab = obj.GetComponentsInChildren<UILabel>();
			DogRank c_DogRank = (DogRank)DogDatabase.Instance().rankList[i];
			num++;
			foreach (UILabel l in lab)
			{
				if (l.name == "ID")
				{
					// Stage IDs carry a 9999 offset, so sID 10004 shows as 5; num is the rank in
					// list order, starting at 1.
					l.text = (c_DogRank.sID-9999).ToString();
				}
				if (l.name == "Name")
				{
					l.text = c_DogRank.uName;
				}
				if (l.name == "VoteNum")
				{
					l.text = c_DogRank.vs.ToString();
				}
				if (l.name == "Num")
				{
					l.text = " " + num;
				}
			}
			
			UISprite[] bg = obj.GetComponentsInChildren<UISprite>();
			foreach (UISprite l in bg)
			{
				if (l.name == "UserPic")
				{
					// Odd rows hide their background so that rows alternate.
					if (i % 2 == 1)
						l.gameObject.SetActive(false);
				}
			}
			
			SelectRankVisit msg = obj.GetComponent<SelectRankVisit>();
			msg.info.uID = c_DogRank.uID;
			msg.info.sID = c_DogRank.sID;
			msg.info.uName = c_DogRank.uName;
			msg.parent = this.transform;
			msg.target = this.gameObject;
		}	
		
		rid.Reposition();
		panel.gameObject.SendMessage("UpdateTransforms");
		panel.ResetPosition();
	}

	public void ReqDogRank()
	{
		if (DogDatabase.Instance() != null)
		{
			//build request
			WWWForm form = new WWWForm();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/BeautyContest/currentRank", form, GetDogRank);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	void GetDogRank(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				DogDatabase.Instance().rankList.Clear();
				JsonData data = cb.data["players"];

				for (int i=0, length=data.Count; i<length; i++)
				{
					DogRank c_DogRank = new DogRank();
					c_DogRank.sID = (int)data[i]["sid"];
					c_DogRank.uID = (int)data[i]["uid"];
					c_DogRank.uName = (string)data[i]["un"];
					c_DogRank.pName = (string)data[i]["pn"];
					c_DogRank.vs = (int)data[i]["vs"];
					
					DogDatabase.Instance().rankList.Add(c_DogRank);
				}
				setRankList();
				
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
	
	void CloseRank()
	{
		transform.localPosition = oldPosition;
		// After the saved position is written back, the panel moves to (0, -640) at its original
		// depth, and then the table is emptied.
		transform.position = new Vector3(0,-640,oldPosition.z);
		
		UITableEx tablex = rankList.GetComponentInChildren<UITableEx>();
		tablex.ClearItem();
		
		UIGrid rid = tablex.gameObject.GetComponent<UIGrid>();
		rid.Reposition();
		
		UIDraggablePanel panel = rankList.GetComponentInChildren<UIDraggablePanel>();
		panel.gameObject.SendMessage("UpdateTransforms");
		panel.ResetPosition();
	}
	
	public void SelRankItem ( GameObject obj )
	{
		// Row buttons stay closed while the contest state is 2. Otherwise the previously opened
		// row's BtnPanel is hidden before the new one is shown, keeping one open at a time.
		if( DogDatabase.Instance().BeautyContestState != 2 ) {
			if(SelObj != null)
			{
				Transform t = SelObj.transform.FindChild("BtnPanel");
				t.gameObject.SetActive(false);
			}
			
			SelObj = obj;
			
			Transform t1 = SelObj.transform.FindChild("BtnPanel");
			t1.gameObject.SetActive(true);
		}
	}
}
