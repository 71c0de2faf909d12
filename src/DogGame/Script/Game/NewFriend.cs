/*
 * Drives the social panel: a tab handler switches between friends, neighbours, stars, search and
 * nearby players. Each switch clears the other lists, then either redraws from the lists cached in
 * DogDatabase or posts a WWWForm request through WebNetwork. Location-based requests first run
 * CoRequestLocation, which reads the device position once, keeps it in longitude and latitude, and
 * then calls the given request method. Each reply handler parses the text with DogProtocol, stores
 * the data in DogDatabase, rebuilds the matching UITableEx rows and clears the wait indicator.
 * ShowType records the active tab, so refresh and the gender check boxes can rebuild the right
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// MonoBehaviour kept as a static singleton; other scripts reach it through Instance, which returns
/// null until Awake has run.
/// </summary>
public class NewFriend : MonoBehaviour
{
	/// <summary>
	/// Values are stored as ints in ShowType and compared through casts; ShowFriend is 0, which is
	/// also ShowType's starting value.
	/// </summary>
	public enum ShowFriendType{
		ShowFriend,
		ShowNeighbor,
		ShowStar,
		ShowSerch,
		ShowNear
	}
	
	/// <summary>
	/// Friend cap per VIP level, indexed by mainUser.vipLevel in SetVIPFrdCount: level 0 gives 50,
	/// level 3 gives 80, and levels 5 to 10 all give 100.
	/// </summary>
	private int[] VIPFrdCount = {50,60,70,80,90,100,100,100,100,100,100};
	/// <summary>
	/// Cap shown after the slash in FriNumLab; it stays 50 until SetVIPFrdCount finds a level
	/// inside the table.
	/// </summary>
	private int myFrdNum = 50;
	public GameObject FriendList;
	public GameObject NeighborList;
	public GameObject StarList;
	public GameObject NearList;
	public GameObject FuJinObj;
	public GameObject SearchObj;
	public GameObject SatrObj;
	public UICheckButton checkMan;
	public UICheckButton checkWoman;
	public UICheckGroup ModeGroup;
	public UICheckGroup MapGroup;
	public UIInput chatInput;
	/// <summary>
	/// Filled by CoRequestLocation and sent as lo and la; -1 in both means location was off, failed
	/// or timed out.
	/// </summary>
	public float longitude;
	public float latitude;
	/// <summary>
	/// Once true, CoRequestLocation skips the location service and reuses longitude and latitude
	/// for the rest of this component's life.
	/// </summary>
	private bool isLocated;
	public GameObject back;
	public GameObject rightObj;                 //左右摇摆跟随的对象
	/// <summary>
	/// Row last clicked in SelectHead; GetLook hands it to NewFriendInfo when the user info reply
	/// arrives.
	/// </summary>
	private GameObject selObj;
	/// <summary>
	/// Active tab as a ShowFriendType value; ReFresh, CheckMan and CheckWoman read it to pick which
	/// list to reload or redraw.
	/// </summary>
	private int ShowType = 0;
	public UILabel FriNumLab;					//总好友数
	public static NewFriend g_NewFriend = null;
	void Awake(){
		g_NewFriend = this;
	}

	void Start(){
		//Android修改
		if(rightObj != null && DogDatabase.Instance() != null){
			// Moves the object left by DogDatabase's widthChange; the check skips this when either
			// object is missing.
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
		}
		// Sets the friend cap early so FriNumLab is right even when the cached friend list is
		// shown without a request.
		SetVIPFrdCount();
	}
	
	void Update(){
	}
	
	public static NewFriend Instance()
	{
		return g_NewFriend;
	}
	
	public void OpenFriend()
	{
		UIManager.Instance().Switch("Panel_newfriend");
		
		if ( SearchObj != null )
		{
			SearchObj.SetActiveRecursively(false);
		}

		//1.9.9 增加打开面板时的显示
        ShowType = (int)ShowFriendType.ShowFriend;          //0
        // Checking the first MapGroup button, both through the group and on the button itself,
        // puts the panel back on its first tab each time it opens; ShowType is reset to match just
        // before.
        MapGroup.Checked(MapGroup.buttonList[0]);
        MapGroup.buttonList[0].SetCheck(true);
    }
    private void InOver()                   //已作废
    {
	}

	/// <summary>
	/// 关闭好友面板
	/// </summary>
	public void CloseFriend()					
	{
		// An empty panel name leaves no panel open. Only the friend, neighbour and star tables are
		// emptied here.
		UIManager.Instance().Switch(string.Empty);

		UITableEx table = FriendList.GetComponentInChildren<UITableEx>();
		table.ClearItem();
		
		UITableEx table2 = NeighborList.GetComponentInChildren<UITableEx>();
		table2.ClearItem();
		
		UITableEx table3 = StarList.GetComponentInChildren<UITableEx>();
		table3.ClearItem();
		
		// Returns the camera focus to the player's dog once the panel is closed.
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
	}

	private void OpenNeighborPage()			//打开邻里面板
	{
		// Selects ModeGroup's second button through the group and also sets it checked directly.
		ModeGroup.Checked(ModeGroup.buttonList[1]);
		ModeGroup.buttonList[1].SetCheck(true);
	}
	
	/// <summary>
	/// Dispatches on the clicked button's GameObject name; a name matching none of the six strings
	/// changes nothing. Each branch empties the tables it does not show and sets ShowType, and most
	/// reset both gender boxes to checked.
	/// </summary>
	private void OnCheckModeMenu(UICheckButton button)			//模式选择
	{
		if ( button.name == "StarButton" )						//某狗明星
		{
			UITableEx table2 = NeighborList.GetComponentInChildren<UITableEx>();
			table2.ClearItem();
			
			UITableEx table = FriendList.GetComponentInChildren<UITableEx>();
			table.ClearItem();

			UITableEx table3 = NearList.GetComponentInChildren<UITableEx>();
			table3.ClearItem();

			if ( SatrObj != null )
				SatrObj.SetActiveRecursively(true);
			
			checkMan.SetCheck(true);
			checkWoman.SetCheck(true);
	
			ShowType = (int)ShowFriendType.ShowStar;			//按钮类型
			// GetStar clears needReqStar after a successful reply, so later visits redraw the
			// cached StarList without a request.
			if(DogDatabase.Instance().needReqStar)              //是否需要重新获取数据	
			{
				ReqStar();										//请求数据
			}
			else
			{
				SetStar();										//设置数据
			}
			
			// The count label is only filled on the friend tab.
			FriNumLab.text = string.Empty;						//总好友数量为空
		}
		if ( button.name == "FriendButton" )					//好友
		{
			UITableEx table4 = NeighborList.GetComponentInChildren<UITableEx>();
			table4.ClearItem();
			
			UITableEx table3 = StarList.GetComponentInChildren<UITableEx>();
			table3.ClearItem();

			UITableEx table5 = NearList.GetComponentInChildren<UITableEx>();
			table5.ClearItem();

			if ( SatrObj != null )
				SatrObj.SetActiveRecursively(false);
			
			checkMan.SetCheck(true);
			checkWoman.SetCheck(true);
	
			ShowType = (int)ShowFriendType.ShowFriend;//0
			// GetFriend clears needReqFriend after success; until then each visit runs the
			// location step and posts /Friend/flist.
			if ( DogDatabase.Instance().needReqFriend )
			{
				StartCoroutine(CoRequestLocation(CoReqFriend));
			}
			else
			{
				SetFriend();
				SetVIPFrdCount();

                // Count over cap, e.g. 37 cached friends at VIP level 2 shows 37/70.
                FriNumLab.text = DogDatabase.Instance().friendList.Count + "/" + myFrdNum;
			}
		}
		// The NeighborList table is left alone here because setSearch draws its result there.
		if ( button.name == "SearchButton" )					//搜索好友 关掉附近
		{
			FuJinObj.SetActiveRecursively(false);
				
			UITableEx table = FriendList.GetComponentInChildren<UITableEx>();
			table.ClearItem();

			UITableEx table2 = StarList.GetComponentInChildren<UITableEx>();
			table2.ClearItem();

			UITableEx table3 = NearList.GetComponentInChildren<UITableEx>();
			table3.ClearItem();
			
			if ( SatrObj != null )
				SatrObj.SetActiveRecursively(false);

			if ( SearchObj != null )
				SearchObj.SetActiveRecursively(true);
					
			checkMan.SetCheck(true);
			checkWoman.SetCheck(true);
				
			ShowType = (int)ShowFriendType.ShowSerch;			//当前显示类型为搜索
			FriNumLab.text = string.Empty;						//总好友数量为空
		}
        // Nearby players are always fetched from the server after the location step; there is no
        // cached path as for stars and friends, and the gender boxes are not reset in this branch.
        if (button.name == "MapButton")							//显示附近人（打开多选）
        {
            FuJinObj.SetActiveRecursively(false);

            UITableEx table = FriendList.GetComponentInChildren<UITableEx>();
            table.ClearItem();

            UITableEx table3 = StarList.GetComponentInChildren<UITableEx>();
            table3.ClearItem();

            UITableEx table2 = NeighborList.GetComponentInChildren<UITableEx>();
            table2.ClearItem();

            ShowType = (int)ShowFriendType.ShowNear;            //4

            if (SatrObj != null)
                SatrObj.SetActiveRecursively(false);

            if (SearchObj != null)
                SearchObj.SetActiveRecursively(false);

            StartCoroutine(CoRequestLocation(CoReqMap));

            FriNumLab.text = string.Empty;						//总好友数量为空
        }
		// Neighbours are requested on every visit. SetNeighbor draws into the FriendList table, so
		// that table is not cleared here.
		if ( button.name == "NeighborButton" )					//邻居 （打开兴趣多选）
		{
			UITableEx table2 = NeighborList.GetComponentInChildren<UITableEx>();
			table2.ClearItem();
			
			UITableEx table3 = StarList.GetComponentInChildren<UITableEx>();
			table3.ClearItem();

			UITableEx table4 = NearList.GetComponentInChildren<UITableEx>();
			table4.ClearItem();
			
			if ( SatrObj != null )
				SatrObj.SetActiveRecursively(false);
			
			checkMan.SetCheck(true);
			checkWoman.SetCheck(true);
			
			ShowType = (int)ShowFriendType.ShowNeighbor;		//类型 邻里

			StartCoroutine(CoRequestLocation(CoReqNeighbor));
			
			FriNumLab.text = string.Empty;						//总好友数量为空
		}
		// Shows FuJinObj, selects the first ModeGroup button and sets ShowType back to the friend
		// tab, but starts no request itself.
		if ( button.name == "fujin" )							//附近（关闭搜索 有多选指向好友显示）
		{
			FuJinObj.SetActiveRecursively(true);
			
			UITableEx table2 = NeighborList.GetComponentInChildren<UITableEx>();
			table2.ClearItem();

			UITableEx table = StarList.GetComponentInChildren<UITableEx>();
			table.ClearItem();

			UITableEx table3 = NearList.GetComponentInChildren<UITableEx>();
			table3.ClearItem();

			if ( SatrObj != null )
				SatrObj.SetActiveRecursively(false);
			if ( SearchObj != null )
				SearchObj.SetActiveRecursively(false);
			
			ModeGroup.Checked(ModeGroup.buttonList[0]);
			ModeGroup.buttonList[0].SetCheck(true);

			checkMan.SetCheck(true);
			checkWoman.SetCheck(true);

			ShowType = (int)ShowFriendType.ShowFriend;
		}
	}

	/// <summary>
	/// 刷新数据 (刷新这个面板的数据用)
	/// </summary>
	private void ReFresh(){
		// ShowSerch has no branch, so refreshing on the search tab does nothing. The friend,
		// neighbour and nearby tabs go through the location step again, which finishes at once
		// when a position is already cached.
		if (ShowType == (int)ShowFriendType.ShowFriend) {
			StartCoroutine(CoRequestLocation(CoReqFriend));
		} else if (ShowType == (int)ShowFriendType.ShowNeighbor) {
			StartCoroutine(CoRequestLocation(CoReqNeighbor));
		} else if (ShowType == (int)ShowFriendType.ShowStar) {
			ReqStar();
		} else if (ShowType == (int)ShowFriendType.ShowNear) {
			StartCoroutine(CoRequestLocation(CoReqMap));
		}
	}
	
	/// <summary>
	/// Coroutine that makes sure a position is known and then calls the given request method. If
	/// location is off on the device, or the service fails or is still initialising after ten
	/// half-second waits, both coordinates become -1 and the request still goes out. Every path
	/// sets isLocated before callback runs, so later calls skip the lookup.
	/// </summary>
	private IEnumerator CoRequestLocation(LocateCallback callback)
	{
		if ( isLocated )
		{
			// When already located, the callback runs in the coroutine's first step, in the same
			// frame as StartCoroutine.
			callback();
		}
		else
		{
			// Shows the wait indicator during the lookup; the reply handler of the request started
			// by callback clears it.
			UIManager.Instance().setSendWait(true);
			
			// get the user location.
			if (!Input.location.isEnabledByUser)
			{
				longitude = -1;
				latitude = -1;
				isLocated = true;
			
				callback();
			}
			else
			{
				Input.location.Start();
				// Each loop waits 0.5 s, so ten tries allow about five seconds.
				int maxWait = 10;
				while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)   
				{
                    print("wait " + maxWait);
					yield return new WaitForSeconds(0.5f);
					maxWait--;
				}
				// maxWait below 1 means the loop ran out while the service was still initialising.
				// If the service comes up during the last wait, maxWait is already 0 and this
				// branch is still taken.
				if ( maxWait < 1 || Input.location.status == LocationServiceStatus.Failed)
				{
					longitude = -1;
					latitude = -1;
					
					// The service is stopped after one reading in both branches, since the
					// position is kept in the fields.
					Input.location.Stop();
					isLocated = true;
				
					callback();
				}
				else
				{
					longitude = Input.location.lastData.longitude;
					latitude = Input.location.lastData.latitude;
					
					Input.location.Stop();
					isLocated = true;
					
					callback();
				}
			}
		}
    }

    private void OnLocateErr()
    {
        UIManager.Instance().setSendWait(false);
    }

    /// <summary>
    /// Sends fixed literal coordinates rather than the located ones; CoReqMap is the variant that
    /// sends longitude and latitude.
    /// </summary>
    private void ReqMap()
    {
        WWWForm form = new WWWForm();
        form.AddField("lo", "116.333888");
        form.AddField("la", "39.965277");
        form.AddField("level", 0);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Friend/map", form, GetMap);

        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// Reply handler for both map requests. An empty players array leaves the NearList table as it
    /// was. A non-empty one is stored with AddNear and then drawn by SetNear.
    /// </summary>
    private void GetMap(bool ok, string text)
    {
        if (ok)
        {
            CmdBase ret = DogProtocol.GetCommand(text);

            if (ret.status == 0)
            {
                JsonData users = ret.data["players"];
                if (users.Count > 0)
                {
                    DogDatabase.Instance().AddNear(users);
                    SetNear();
                }

                DogDatabase.Instance().setTaskOver(ret.data["compMission"]);
                DogDatabase.Instance().setGift(ret.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(ret.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }

        // Reached on every path, so the wait indicator is cleared after an error message too.
        UIManager.Instance().setSendWait(false);
    }
	
	private void CoReqMap()
	{
		WWWForm form = new WWWForm();
			
		form.AddField("lo", longitude.ToString());
		form.AddField("la", latitude.ToString());
        form.AddField("level", 0);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Friend/map", form, GetMap);
	}
	
	/// <summary>
	/// Returns without a request when DogDatabase has no instance; otherwise the session id is the
	/// only field sent.
	/// </summary>
	private void ReqStar()
	{
		if (DogDatabase.Instance() == null)
		{
			return ;
		}
		
		WWWForm form = new WWWForm();
		
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Friend/star", form, GetStar);
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// AddStar receives the whole command rather than one data field. On failure needReqStar stays
	/// set, so the next star tab visit asks again.
	/// </summary>
	private void GetStar(bool ok, string text)
	{
		if ( ok )
		{
			CmdBase ret = DogProtocol.GetCommand(text);
			if ( ret.status == 0 )
			{
				DogDatabase.Instance().AddStar(ret);
				SetStar();
				
				DogDatabase.Instance().needReqStar = false;
                DogDatabase.Instance().setTaskOver(ret.data["compMission"]);
                DogDatabase.Instance().setGift(ret.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(ret.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Same request as CoReqFriend, but with fixed literal coordinates instead of the located ones.
	/// </summary>
	private void ReqFriend()
	{
		if (DogDatabase.Instance() == null)
		{
			return ;
		}

		WWWForm form = new WWWForm();
		form.AddField("lo", "116.333888");
		form.AddField("la", "39.965277");
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Friend/flist", form, GetFriend);
		UIManager.Instance().setSendWait(true);
	}

	private void CoReqFriend()
	{
		WWWForm form = new WWWForm();
		form.AddField("lo", longitude.ToString());
		form.AddField("la", latitude.ToString());
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Friend/flist", form, GetFriend);
		UIManager.Instance().setSendWait(true);
	}

	/// <summary>
	/// On success the list is stored, drawn and marked fresh. SetVIPFrdCount runs before the label
	/// is written, so a VIP level change since Start shows in the cap.
	/// </summary>
	private void GetFriend(bool ok, string text)
	{
		if ( ok )
		{
			CmdBase ret = DogProtocol.GetCommand(text);
			if ( ret.status == 0 )
			{
				DogDatabase.Instance().AddFriend(ret.data["friends"]);
				SetFriend();
				
				DogDatabase.Instance().needReqFriend = false;
				
				SetVIPFrdCount();
                FriNumLab.text = DogDatabase.Instance().friendList.Count + "/" + myFrdNum;
                DogDatabase.Instance().setTaskOver(ret.data["compMission"]);
                DogDatabase.Instance().setGift(ret.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(ret.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Gender code: both boxes checked gives 0, only man checked gives 1, only woman checked gives
	/// 2. If both were unchecked, the second test would win with 2, but CheckMan and CheckWoman
	/// keep at least one box checked.
	/// </summary>
	private void ReqNeighbor()
	{
		if (DogDatabase.Instance() == null)
		{
			return ;
		}

		int gender = 0;
		
		if (!checkWoman.isChecked)
		{
			gender = 1;
		}

		if (!checkMan.isChecked)
		{
			gender = 2;
		}

		WWWForm form = new WWWForm();
		form.AddField("gender", gender);
		form.AddField("lo", "116.333888");
		form.AddField("la", "39.965277");
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Friend/nlist", form, GetNeighbor);
		UIManager.Instance().setSendWait(true);
	}

	/// <summary>
	/// Same gender code as ReqNeighbor, sent with the located coordinates.
	/// </summary>
	private void CoReqNeighbor()
	{
		int gender = 0;
			
		if (!checkWoman.isChecked)
		{
			gender = 1;
		}

		if (!checkMan.isChecked)
		{
			gender = 2;
		}

		WWWForm form = new WWWForm();
		form.AddField("gender", gender);
		form.AddField("lo", longitude.ToString());
		form.AddField("la", latitude.ToString());
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Friend/nlist", form, GetNeighbor);
		UIManager.Instance().setSendWait(true);
	}

	/// <summary>
	/// Unlike the friend and star handlers, no need flag is cleared, so neighbours are never served
	/// from cache by the tab handler.
	/// </summary>
	private void GetNeighbor(bool ok, string text)
	{
		if ( ok )
		{
			CmdBase ret = DogProtocol.GetCommand(text);
			if ( ret.status == 0 )
			{
				DogDatabase.Instance().AddNeighbor(ret.data["users"]);
				SetNeighbor();
                DogDatabase.Instance().setTaskOver(ret.data["compMission"]);
                DogDatabase.Instance().setGift(ret.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(ret.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Rebuilds the FriendList table from DogDatabase.friendList. The table is emptied, and the
	/// grid and drag panel are repositioned both before and after filling, so the scroll view is
	/// reset even when no row passes the filter.
	/// </summary>
	private void SetFriend()						//对好友列表重新添加
	{
		UITableEx table = FriendList.GetComponentInChildren<UITableEx>();
		table.ClearItem();
		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		UIDraggablePanel mDragPanel = FriendList.GetComponentInChildren<UIDraggablePanel>();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();

		// goCount counts only added rows, so rows are named friend0, friend1 and so on with no
		// gaps when players are filtered out.
		int goCount = 0;                    //满足条件的计数
		foreach ( FriendInfo info in DogDatabase.Instance().friendList )
		{
			// Only gender 1 and 2 can be filtered out; any other value passes both tests and is
			// drawn with the woman head and icon.
			if ( info.gender == 1 && !checkMan.isChecked )              //筛选男性
			{
				continue;
			}
			
			if ( info.gender == 2 && !checkWoman.isChecked )            //筛选女性
			{
				continue;
			}
			
			GameObject obj = table.AddItem("friend" + goCount);

			UILabel[] vlabe = obj.GetComponentsInChildren<UILabel>();
			foreach ( UILabel v in vlabe )
			{
				if ( v.name == "Label_name" )
				{
					v.text = info.name;
				}

				if ( v.name == "Label_dis" )
				{
					v.text = info.distance;
				}
				
				// The VIP label is only written when vip is above 0, so rows with vip 0 keep the
				// prefab's text.
				if ( v.name == "LabelUserVip" && info.vip > 0 )
				{
					v.text = "VIP"+ info.vip;
				}
			}
	
			UISprite[] vpic = obj.GetComponentsInChildren<UISprite>();
			foreach ( UISprite v in vpic )
			{
				if ( v.name == "UserHead" )
				{
					if ( info.gender == 1 )
						v.spriteName = "pic_headman";
					else
						v.spriteName = "pic_headwoman";
				}
				// The Waste sprite is only switched on for garb 1; other rows keep the sprite's
				// prefab state.
				if( v.name == "Waste" && info.garb == 1){
					v.enabled = true;
				}
			}
			
			UISlicedSprite[] vpic1 = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach (UISlicedSprite v in vpic1)
			{
				if (v.name == "UserGender")
				{
					if (info.gender == 1)
						v.spriteName = "pic_man";
					else
						v.spriteName = "pic_woman";
				}
			}
			
			SelectHeadScript head = obj.GetComponentInChildren<SelectHeadScript>();
			
			head.info = info;

			// SelectHead later reads info back from this SelectHeadScript, and target points it at
			// this panel object.
			head.target = base.gameObject;
			
			DownloadTexture down = obj.GetComponentInChildren<DownloadTexture>();
			
			// Rows without a head address disable DownloadTexture instead of giving it an empty
			// url.
			if (info.head != string.Empty)
			{
				down.url = info.head;
			}
			else
			{
				down.enabled = false;
			}
			goCount +=1;
		}	
		grid.Reposition();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();
	}
	
	/// <summary>
	/// Draws neighborList into the table under FriendList, the same table SetFriend uses, with the
	/// same gender filter and row layout; rows are named Neighbor0, Neighbor1 and so on.
	/// </summary>
	private void SetNeighbor()                      //设置邻居
	{
		UITableEx table = FriendList.GetComponentInChildren<UITableEx>();
		table.ClearItem();
		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		UIDraggablePanel mDragPanel = FriendList.GetComponentInChildren<UIDraggablePanel>();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();

		int goCount = 0;
		foreach ( FriendInfo info in DogDatabase.Instance().neighborList )
		{
			
			if ( info.gender == 1 && !checkMan.isChecked )
			{
				continue;
			}

			if ( info.gender == 2 && !checkWoman.isChecked )
			{
				continue;
			}
			
			GameObject obj = table.AddItem("Neighbor" + goCount);
			
			UILabel[] vlabe = obj.GetComponentsInChildren<UILabel>();
			foreach ( UILabel v in vlabe )
			{
				if ( v.name == "Label_name" )
				{
					v.text = info.name;
				}

				if ( v.name == "Label_dis" )
				{
					v.text = info.distance;
				}
				
				if ( v.name == "LabelUserVip" && info.vip > 0 )
				{
					v.text = "VIP"+ info.vip;
				}
			}
	
			UISprite[] vpic = obj.GetComponentsInChildren<UISprite>();
			foreach ( UISprite v in vpic )
			{
				if ( v.name == "UserHead" )
				{
					if ( info.gender == 1 )
						v.spriteName = "pic_headman";
					else
						v.spriteName = "pic_headwoman";
				}
			}
			
			UISlicedSprite[] vpic1 = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach (UISlicedSprite v in vpic1)
			{
				if (v.name == "UserGender")
				{
					if (info.gender == 1)
						v.spriteName = "pic_man";
					else
						v.spriteName = "pic_woman";
				}
			}

			SelectHeadScript head = obj.GetComponentInChildren<SelectHeadScript>();
			
			head.info = info;

			head.target = base.gameObject;
			
			DownloadTexture down = obj.GetComponentInChildren<DownloadTexture>();
			
			if (info.head != string.Empty)
			{
				down.url = info.head;
			}
			else
			{
				down.enabled = false;
			}
			goCount +=1;
		}

		grid.Reposition();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();
		
		// UserGuide.SetGuide is called only when the main user's GuideID and GuideStep equal these
		// two values, after the rows exist.
		if ( DogDatabase.Instance().mainUser.GuideID == 50010 && DogDatabase.Instance().mainUser.GuideStep == 4 )
			UserGuide.Instance().SetGuide();
	}
	
	/// <summary>
	/// Stars have no gender filter and each row gets only a name, head sprite and picture; rows are
	/// named Star0, Star1 and so on in StarList order.
	/// </summary>
	private void SetStar()
	{
		UITableEx table = StarList.GetComponentInChildren<UITableEx>();
		table.ClearItem();
		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		UIDraggablePanel mDragPanel = StarList.GetComponentInChildren<UIDraggablePanel>();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();

		int goCount = 0;
		foreach ( FriendInfo info in DogDatabase.Instance().StarList )
		{
			GameObject obj = table.AddItem("Star" + goCount);
			
			UILabel[] vlabe = obj.GetComponentsInChildren<UILabel>();
			foreach ( UILabel v in vlabe )
			{
				if ( v.name == "Label_name" )
				{
					v.text = info.name;
				}
			}
	
			UISprite[] vpic = obj.GetComponentsInChildren<UISprite>();
			foreach ( UISprite v in vpic )
			{
				if ( v.name == "UserHead" )
				{
					if ( info.gender == 1 )
						v.spriteName = "pic_headman";
					else
						v.spriteName = "pic_headwoman";
				}
			}
			
			SelectHeadScript head = obj.GetComponentInChildren<SelectHeadScript>();
			
			head.info = info;

			head.target = base.gameObject;

			DownloadTexture down = obj.GetComponentInChildren<DownloadTexture>();
			
			if (info.head != string.Empty)
			{
				down.url = info.head;
			}
			else
			{
				down.enabled = false;
			}
			
			goCount +=1;
		}

		grid.Reposition();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();
	}

	/// <summary>
	/// Handler for the man box. If this click left both boxes unchecked, the man box is checked
	/// again, so the filter never hides both genders. Otherwise the current tab is redrawn from
	/// cached data without a server request; the star and search tabs are not redrawn.
	/// </summary>
	private void CheckMan()
	{
		if ( !checkMan.isChecked && !checkWoman.isChecked )
		{
			checkMan.SetCheck(true);
		}
		else
		{
            if (ShowType == (int)ShowFriendType.ShowFriend)
			{
				SetFriend();
			}
            else if (ShowType == (int)ShowFriendType.ShowNeighbor)
			{
				SetNeighbor();
			}
            else if (ShowType == (int)ShowFriendType.ShowNear)
            {
                SetNear();
            }
		}
	}
	
	/// <summary>
	/// Mirror of CheckMan for the woman box; re-checks the woman box when both end up unchecked.
	/// </summary>
	private void CheckWoman()
	{
		if ( !checkMan.isChecked && !checkWoman.isChecked )
		{
			checkWoman.SetCheck(true);
		}
		else
		{
            if (ShowType == (int)ShowFriendType.ShowFriend)
			{
				SetFriend();
			}
            else if (ShowType == (int)ShowFriendType.ShowNeighbor)
			{
				SetNeighbor();
			}
            else if (ShowType == (int)ShowFriendType.ShowNear)
            {
                SetNear();
            }
		}
	}

	/// <summary>
	/// Receives a clicked row and keeps it in selObj for GetLook. Clicking the user's own entry
	/// does nothing; any other row requests /User/userInfo for that id.
	/// </summary>
	private void SelectHead(GameObject info)                    //选择好友信息
	{
		selObj = info;

		if (DogDatabase.Instance() != null)
		{
			SelectHeadScript head = selObj.GetComponentInChildren<SelectHeadScript>();
			
			if ( head.info.id == DogDatabase.Instance().mainUser.id )
			{
				// mine, no jump.
				return ;
			}

			WWWForm form = new WWWForm();
			form.AddField("uid", head.info.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/userInfo", form, GetLook);
			UIManager.Instance().setSendWait(true);
		}
	}

	/// <summary>
	/// Requests the same user info by id without touching selObj, so GetLook passes on whichever
	/// row was last selected.
	/// </summary>
	public void reqLook(int id)
	{	
		WWWForm form = new WWWForm();
		form.AddField("uid", id);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/User/userInfo", form, GetLook);
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// AddLook stores the reply before setFriend is handed the selected row and Panel_newfriendinfo
	/// is switched in.
	/// </summary>
	private void GetLook(bool ok, string text)
	{
		if (ok)
		{
			CmdBase ret = DogProtocol.GetCommand(text);
			if (ret.status == 0)
			{
				DogDatabase.Instance().AddLook(ret);
				
				NewFriendInfo.Instance().setFriend(selObj);
				
				UIManager.Instance().Switch("Panel_newfriendinfo");
                DogDatabase.Instance().setTaskOver(ret.data["compMission"]);
                DogDatabase.Instance().setGift(ret.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(ret.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Does nothing on an empty input; the input is only cleared once a successful reply arrives in
	/// GetSearch.
	/// </summary>
	private void SearchUser()			//搜索好友
	{	
		string name = string.Empty;
		name = chatInput.text;
		if ( name != string.Empty)
		{
			WWWForm form = new WWWForm();
			form.AddField("nickname", name);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Friend/search", form, GetSearch);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	private void GetSearch(bool ok, string text)
	{
		if (ok)
		{
			CmdBase ret = DogProtocol.GetCommand(text);
			if (ret.status == 0)
			{
				// A Count of 0 means no match: the message is shown and the result table is
				// emptied; otherwise one user object is read.
				JsonData user = ret.data["user"];
				if ( user.Count == 0 )
				{
					//没有搜索到符合名字的玩家
					UIManager.Instance().setDialogMessage("没有搜索到符合名字的玩家");
					UITableEx table = NeighborList.GetComponentInChildren<UITableEx>();
					table.ClearItem();
				}
				else
				{
					// Builds a FriendInfo from the reply's fields; distance is not set here.
					FriendInfo fi = new FriendInfo();
					fi.id = (int)user["userId"];
					fi.head = (string)user["head"];
					fi.name = (string)user["nickname"];
					fi.gender = (int)user["gender"];
					fi.vip = (int)user["vip"];
					setSearch(fi);
				}
				chatInput.text = string.Empty;
                DogDatabase.Instance().setTaskOver(ret.data["compMission"]);
                DogDatabase.Instance().setGift(ret.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(ret.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Draws the single search result into the NeighborList table as a row named search. Unlike the
	/// list builders, it does not reset the drag panel.
	/// </summary>
	private void setSearch(FriendInfo fi)
	{
		UITableEx table = NeighborList.GetComponentInChildren<UITableEx>();
		table.ClearItem();
		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();

		GameObject obj = table.AddItem("search");
		UILabel[] vlabe = obj.GetComponentsInChildren<UILabel>();
		foreach ( UILabel v in vlabe )
		{
			if ( v.name == "Label_name" )
			{
				v.text = fi.name;
			}

			// Label_dis is only cleared when distance is empty; otherwise the label keeps its
			// prefab text.
			if ( v.name == "Label_dis" && fi.distance == string.Empty)			//大显示都为空
			{
				v.text = string.Empty;
			}
			
			if ( v.name == "LabelUserVip" && fi.vip > 0 )
			{
				v.text = "VIP"+ fi.vip;
			}
		}

		UISprite[] vpic = obj.GetComponentsInChildren<UISprite>();
		foreach ( UISprite v in vpic )
		{
			if ( v.name == "UserHead" )
			{
				if ( fi.gender == 1 )
					v.spriteName = "pic_headman";
				else
					v.spriteName = "pic_headwoman";
			}
		}
		
		UISlicedSprite[] vpic1 = obj.GetComponentsInChildren<UISlicedSprite>();
		foreach (UISlicedSprite v in vpic1)
		{
			if (v.name == "UserGender")
			{
				if (fi.gender == 1)
					v.spriteName = "pic_man";
				else
					v.spriteName = "pic_woman";
			}
		}

		SelectHeadScript head = obj.GetComponentInChildren<SelectHeadScript>();
		
		head.info = fi;
		
		head.target = base.gameObject;
		
		DownloadTexture down = obj.GetComponentInChildren<DownloadTexture>();
		
		if (fi.head != string.Empty)
		{
			down.url = fi.head;
		}
		else
		{
			down.enabled = false;
		}
		
		grid.Reposition();
	}
	
	/// <summary>
	/// Same filtered rebuild as SetFriend, from DogDatabase.nearList into the NearList table, with
	/// rows named Near0, Near1 and so on.
	/// </summary>
	private void SetNear()
	{
		UITableEx table = NearList.GetComponentInChildren<UITableEx>();
		table.ClearItem();
		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		UIDraggablePanel mDragPanel = NearList.GetComponentInChildren<UIDraggablePanel>();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();

		int goCount = 0;
		foreach ( FriendInfo info in DogDatabase.Instance().nearList )
		{
			if ( info.gender == 1 && !checkMan.isChecked )
			{
				continue;
			}

			if ( info.gender == 2 && !checkWoman.isChecked )
			{
				continue;
			}
			
			GameObject obj = table.AddItem("Near" + goCount);
			
			UILabel[] vlabe = obj.GetComponentsInChildren<UILabel>();
			foreach ( UILabel v in vlabe )
			{
				if ( v.name == "Label_name" )
				{
					v.text = info.name;
				}

				if ( v.name == "Label_dis" )
				{
					v.text = info.distance;
				}
				
				if ( v.name == "LabelUserVip" && info.vip > 0 )
				{
					v.text = "VIP"+ info.vip;
				}
			}
	
			UISprite[] vpic = obj.GetComponentsInChildren<UISprite>();
			foreach ( UISprite v in vpic )
			{
				if ( v.name == "UserHead" )
				{
					if ( info.gender == 1 )
						v.spriteName = "pic_headman";
					else
						v.spriteName = "pic_headwoman";
				}
			}
			
			UISlicedSprite[] vpic1 = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach (UISlicedSprite v in vpic1)
			{
				if (v.name == "UserGender")
				{
					if (info.gender == 1)
						v.spriteName = "pic_man";
					else
						v.spriteName = "pic_woman";
				}
			}
			
			SelectHeadScript head = obj.GetComponentInChildren<SelectHeadScript>();
			
			head.info = info;

			head.target = base.gameObject;
			
			DownloadTexture down = obj.GetComponentInChildren<DownloadTexture>();
			
			if (info.head != string.Empty)
			{
				down.url = info.head;
			}
			else
			{
				down.enabled = false;
			}
			goCount +=1;
		}

		grid.Reposition();
		mDragPanel.gameObject.SendMessage("UpdateTransforms");
		mDragPanel.ResetPosition();
	}
	
	/// <summary>
	/// Looks up the cap for mainUser.vipLevel. A negative level, or one of 11 or more, leaves
	/// myFrdNum unchanged, e.g. level 12 keeps whatever value was last set.
	/// </summary>
	void SetVIPFrdCount()
	{
		int vLv = DogDatabase.Instance().mainUser.vipLevel;
		if ((vLv >= 0) && (vLv < VIPFrdCount.Length))
		{
			myFrdNum = VIPFrdCount[vLv];
		}
	}
}
