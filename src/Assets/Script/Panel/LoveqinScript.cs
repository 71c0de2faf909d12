/*
 * Shows a paged list of other players' pets, filtered by sex, fetched from "/BlindDate/listPet"
 * and drawn as table rows. OpenLoveqin shows the background and particle effect, then forces a
 * request for sex 1. reqNv, reqNan and refreshAll each clear the shared lovepingList, post sex,
 * page and session, and send the reply to GetLoveqin, which stores it and rebuilds the rows
 * through SetLoveqinList. SelectHead highlights a row and records visitId. Visit uses visitId to
 * fetch that user's info and open the friend-info panel.
 */
using UnityEngine;

public class LoveqinScript : MonoBehaviour {
	
	/// <summary>
	/// Always 1 after a sex switch; refreshAll cycles it through 1 to 10.
	/// </summary>
	private int page = 1;
	private int sex = 1;//1男，2女
	/// <summary>
	/// Assigned in Awake, so Instance() returns null until an instance has awoken.
	/// </summary>
	public static LoveqinScript m_LoveqinScript;
	public UISlicedSprite sexBack;
	public GameObject List;
	public GameObject back;
	public GameObject lovePartical;
	public UISprite nanSpri;
	public UISprite nvSpri;
	
	/// <summary>
	/// Row whose ItemSel sprites are lit; it is reset to null on open and close.
	/// </summary>
	private GameObject SelObj;
	void Awake()
	{
		m_LoveqinScript = this;
	}
	
	Vector3 oriPos;
	// Use this for initialization
	void Start () {
		if (back != null) {
			oriPos = back.transform.position;
			back.SetActive(false);
		}
		if (lovePartical != null) {
			lovePartical.SetActive(false);
		}

	}
	public static LoveqinScript Instance()
	{
		return m_LoveqinScript;
	}
	// Update is called once per frame
	void Update () {
	
	}
	private void reqNv()
	{
		// Acts only when sex is currently 1, so a repeated press sends no duplicate request.
		if (sex == 1) {
			sex = 2;page = 1;
			DogDatabase.Instance().lovepingList.Clear();
			WWWForm form = new WWWForm();
			form.AddField("sex", sex);
			form.AddField("page", page);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			// GetLoveqin turns the wait indicator off on every path.
			UIManager.Instance().setSendWait(true);
			WebNetwork.Instance().Request("/BlindDate/listPet", form, GetLoveqin);
			sexBack.spriteName = "pic_loveqin_back5";
			// The higher depth draws the active tab above the other one.
			nanSpri.depth = 1;
			nvSpri.depth = 3;
		}
	}
	/// <summary>
	/// When ok is false, text holds the error; a nonzero status shows cmd.info instead.
	/// </summary>
	private void GetLoveqin(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				DogDatabase.Instance().AddLoveqin(cmd);
				SetLoveqinList();

			} else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	private void reqNan()
	{
		if (sex == 2) {
			sex = 1;page = 1;
			DogDatabase.Instance().lovepingList.Clear();
			WWWForm form = new WWWForm();
			form.AddField("sex", sex);
			form.AddField("page", page);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/BlindDate/listPet", form, GetLoveqin);
			sexBack.spriteName = "pic_loveqin_back6";
			
			UIManager.Instance().setSendWait(true);
			nanSpri.depth = 3;
			nvSpri.depth = 1;
		}
	}
	private void refreshAll()
	{
		// Example: page 10 becomes 11 and wraps to 1.
		page++;
		if (page > 10) {
			page = 1;
		}
		// Emptied before the request, so only the reply added by AddLoveqin is listed.
		DogDatabase.Instance().lovepingList.Clear();
		WWWForm form = new WWWForm();
		form.AddField("sex", sex);
		form.AddField("page", page);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/BlindDate/listPet", form, GetLoveqin);
		UIManager.Instance().setSendWait(true);
	}
	/// <summary>
	/// obj is a child of the row, so its parent is treated as the row; the previous row is unlit
	/// first, so only one row stays highlighted.
	/// </summary>
	private void SelectHead(GameObject obj)
	{
		if (SelObj != null) {
			UISprite[] Sprites = SelObj.GetComponentsInChildren<UISprite>();
			foreach (UISprite Spri in Sprites) {
				if (Spri.name == "ItemSel") {
					Spri.enabled = false;
				}
			}
		}
		
		SelObj = obj.transform.parent.gameObject;
		UISprite[] Sprites1 = SelObj.GetComponentsInChildren<UISprite>();
		foreach (UISprite Spri1 in Sprites1) {
			if (Spri1.name == "ItemSel") {
				Spri1.enabled = true;
			}
		}
		if (DogDatabase.Instance() != null) {
			SelectHeadScript sdfs = SelObj.GetComponentInChildren<SelectHeadScript>();
			// Picking your own pet sets visitId to 0, which Visit treats as nothing to visit.
			if (sdfs.userLoveqinInfo.id == DogDatabase.Instance().mainUser.id) {
				visitId = 0;
			} else {
				visitId = sdfs.userLoveqinInfo.id;
			}
		}			
	}
	
	private int visitId;
	private void Visit()
	{
		// visitId also starts at 0, so nothing is sent until another player's row is chosen.
		if (visitId == 0) {
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("uid", visitId);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/User/userInfo", form, GetLook);
		UIManager.Instance().setSendWait(true);
	}

	private void GetLook(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				DogDatabase.Instance().AddLook(cmd);
				NewFriendInfo.Instance().setLoveqinFriend(null);
				UIManager.Instance().Switch("Panel_newfriendinfo");
				// Reads the mission and gift fields of the same reply after AddLook has stored it.
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	public void OpenLoveqin()
	{
		if (back != null) {
			back.SetActive(true);
			back.transform.localPosition = oriPos;
			TweenPosition etc = back.GetComponent<TweenPosition>();
			if (etc != null) {
				etc.enabled = true;
				// Reset restarts the slide-in tween each time the panel opens.
				etc.Reset();
			}
			if (lovePartical != null) {
				lovePartical.SetActive(true);
			}
		}
		SelObj = null;
		// Setting sex to 2 lets reqNan's guard pass, so each opening loads page 1 for sex 1.
		sex = 2;
		reqNan();
	}
	public void CloseLoveqin()
	{
		if (back != null) {
			back.SetActive(false);
		}
		if (lovePartical != null) {
			lovePartical.SetActive(false);
		}
		SelObj = null;
		UIManager.Instance().Switch(string.Empty);
		DogDatabase.Instance().lovepingList.Clear();
	}
	private void SetLoveqinList()
	{
		// Old rows are cleared and the scroll view reset before filling; the same steps at the end
		// lay out the new rows.
		UITableEx tableTab = List.GetComponentInChildren<UITableEx>();
		tableTab.ClearItem();
		UIGrid tabGrid = tableTab.gameObject.GetComponent<UIGrid>();
		tabGrid.Reposition();
		UIDraggablePanel panel = List.GetComponentInChildren<UIDraggablePanel>();
		panel.gameObject.SendMessage("UpdateTransforms");
		panel.ResetPosition();
		int userCnt = DogDatabase.Instance().lovepingList.Count;
		for (int i=0;i<userCnt;i++) {
			GameObject obj = tableTab.AddItem(i.ToString());
			UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
			LoveqinInfo hostUser = (LoveqinInfo)DogDatabase.Instance().lovepingList[i];
			foreach (UILabel lab in labels) {
				if (lab.name == "lb_pname") {
					lab.text = hostUser.pname;
				}
				if (lab.name == "lb_xuetong") {
					// Values from 10000 up mark a mixed line, with the generation in the
					// remainder. Example: 10003 gives "混3代", while 5 gives "纯5代".
					if (hostUser.xuetong >= 10000) {
						lab.text = "混" + (int)(hostUser.xuetong % 10000)+"代";
					} else {
						lab.text = "纯" + (int)hostUser.xuetong + "代";
					}
				}
				if (lab.name == "lb_player") {
					lab.text = hostUser.name;
				}
			}
			UITexture[] texts = obj.GetComponentsInChildren<UITexture>();
			foreach (UITexture text in texts) {
				if (text.name == "headTex1") {
					// The head image is picked by veins; the material is cloned per row so each
					// row can hold its own texture.
					string str = "Texture/MainHead/mainhead_" + hostUser.veins;
					Texture2D tex2 =(Texture2D)Resources.Load(str); 
					Material instanceMaterial = UnityEngine.Object.Instantiate(text.material) as Material;
					instanceMaterial.SetTexture("_MainTex", tex2);
					text.material = instanceMaterial;
				}
			}
			UISprite[] Sprites = obj.GetComponentsInChildren<UISprite>();
			foreach (UISprite Spri in Sprites) {
				if (Spri.name == "ItemSel") {
					Spri.enabled = false;
				}
			}
			// Saves this row's data and this panel as target, so SelectHead can read
			// userLoveqinInfo later.
			SelectHeadScript sele = obj.GetComponentInChildren<SelectHeadScript>();
			sele.userLoveqinInfo = hostUser;
			sele.target = gameObject;
		}
		tabGrid.Reposition();
		panel.gameObject.SendMessage("UpdateTransforms");
		panel.ResetPosition();
	}
}
