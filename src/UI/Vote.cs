/*
 * Drives the beauty-contest screen. It tracks the stage the player selects in the world, shows
 * that entrant's details over it, and sends vote, home-visit and champion-history requests through
 * WebNetwork. setSel fills the info panel from the StageInfo on the chosen object, and Update
 * keeps signObj pinned to that object by projecting between WorldCamera and GuiCamera. Vote
 * counts, gold and the champion list live on DogDatabase, so each response handler writes there
 * first and then refreshes the labels. Each request turns on UIManager's send-wait state, and its
 * handler turns it off.
 */
using UnityEngine;
using LitJson;

public class Vote : MonoBehaviour {
	public Camera WorldCamera;
	public Camera GuiCamera;
	
	public GameObject signObj;
	public GameObject leftObj;
	public GameObject rightObj;
	
	public GameObject selObj;
		
	public UILabel VoteLab;
	public UILabel UserName;
	public UILabel PetCharm;
	public UILabel PetSlogan;
	public UISprite HeadGender;
	public UISprite sex;
	public UITexture headTex;
	public UITexture petTex;
	public UIInput selInput;
	
	/// <summary>
	/// Contest entry of the current selection, set by setSel; vote and visit requests read its
	/// stage and user data.
	/// </summary>
	public BeautyContestInfo bci;
	
	/// <summary>
	/// Local position of champPanel captured in Start and restored by CloseHistory after the tween
	/// has moved the panel.
	/// </summary>
	private Vector3 oldPostion;
	private TweenPosition tp;
	
	public GameObject champPanel;
	
	public UILabel goldNum;
	
	public static Vote g_Vote = null;
	void Awake()
	{
		g_Vote = this;
	}
	
	// Use this for initialization
	void Start () {
		// Offsets the two side panels by the same widthChange in opposite directions, e.g. 80 puts
		// left at x 80 and right at x -80.
		if (leftObj != null && DogDatabase.Instance() != null)
		{
			leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange,0,0);
		}
		
		if (rightObj != null && DogDatabase.Instance() != null)
		{
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange,0,0);
		}
		
		// close
		if (DogDatabase.Instance().BeautyContestState != 1)
		{
			signObj.SetActive(false);
			leftObj.SetActive(false);
		}
		
		// Copies each material so later SetTexture calls change only this widget and not every
		// user of the shared material. The head stays hidden until GetHead receives an image.
		headTex.material = Instantiate(headTex.material) as Material;
		headTex.enabled = false;
		petTex.material = Instantiate(petTex.material) as Material;
		
		VoteLab.text = "选票 " + DogDatabase.Instance().BeautyContestVotes + "/3";
		
		if (champPanel != null)
		{
			tp = champPanel.GetComponent<TweenPosition>();
			oldPostion = champPanel.transform.localPosition;
		}
		
		goldNum.text = ""+DogDatabase.Instance().mainUser.gold;
	}
	
	// Update is called once per frame
	void Update () {
		if (signObj.activeSelf)
			setPos();
	}

	public static Vote Instance()
	{
		return g_Vote;
	}
	
	void BackRoom()
	{
		DogDatabase.Instance().LoadingScene = "Room";
		ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
		ClipAlphaCtrl.Instance().FadeOut();
	}
	
	void setPos()
	{
		if(selObj != null)
		{
			Vector3 pos = selObj.transform.position;
 			pos.x += 0.2f;
			pos.y += 0.3f;
			
			Vector3 p = WorldCamera.WorldToViewportPoint(pos);
       		// Viewport z is the distance in front of WorldCamera; a negative value means the
       		// object is behind it, so the marker goes to the GUI camera's far clip plane instead
       		// of z 0.
       		if(p.z >= 0)
        	{
            	p = GuiCamera.ViewportToWorldPoint(p);
				p.z = 0;
            	signObj.transform.position = p;
        	} else {
            	p = GuiCamera.ViewportToWorldPoint(p);
            	p.z = GuiCamera.farClipPlane;
    			signObj.transform.position = p;
        	}
		}
	}
	
	/// <summary>
	/// Null clears the selection but leaves the labels alone. An entry with userID 0 or less also
	/// leaves the previous entrant's text showing.
	/// </summary>
	public void setSel(GameObject obj)
	{
		selObj = obj;
		if (selObj != null)
		{
			StageInfo si = selObj.GetComponent<StageInfo>();
			bci = si.bci;
			if (bci == null)
				return;
			
			if (bci.userID > 0)
			{
				UserName.text = bci.userName;
				PetCharm.text = "魅力:  " + bci.charm;
				PetSlogan.text = bci.slogan;
				if (bci.userSex == 1)
				{
					HeadGender.spriteName = "pic_headman";
					sex.spriteName = "pic_man";
				}
				else
				{
					HeadGender.spriteName = "pic_headwoman";
					sex.spriteName = "pic_woman";
				}
				
				// The head image comes from a full URL, so RequestHead skips site_url; GetHead
				// fills it in when it arrives.
				if (bci.userHead != string.Empty)
					WebNetwork.Instance().RequestHead(bci.userHead,GetHead);
				else
					headTex.enabled = false;

				// Pet art is chosen by the veins number, e.g. veins 3 loads
				// Texture/MainHead/mainhead_3 from Resources.
				Texture tex = Resources.Load("Texture/MainHead/mainhead_"+bci.veins, typeof(Texture2D)) as Texture;
				petTex.material.SetTexture("_MainTex",tex);
			}
		}
	}
	
	void GetHead(bool ok, Texture tex)
	{
		if (ok)
		{
			headTex.enabled = true;
			headTex.material.SetTexture("_MainTex",tex);
		}
	}
	
	/// <summary>
	/// With free votes left the vote is sent at once. At zero the player is asked to pay 10 gold,
	/// and sendVoteAgain sends the same request if they accept.
	/// </summary>
	void sendSignUp()
	{
		//check
		
		if (DogDatabase.Instance().BeautyContestVotes > 0)
		{
			//build request
			WWWForm form = new WWWForm();
			form.AddField("rsid", bci.stageId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/BeautyContest/vote", form, GetVote);
			UIManager.Instance().setSendWait(true);
		}
		else
		{
			UIManager.Instance().MsgBoxYesNo("今天投票次数（3次）已经用完。是否花 [f9e911]10[-] 个金币继续投票？",sendVoteAgain);
		}
	}
	
	void GetVote(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				// currentGold is read on every success but applied only when no free vote
				// remained, since that vote was the paid one; e.g. with 0 free votes and
				// currentGold 45, gold becomes 45 and the count stays 0.
				int gold = (int)cb.data["currentGold"];
				if (DogDatabase.Instance().BeautyContestVotes > 0)
					DogDatabase.Instance().BeautyContestVotes--;
				else
				{
					DogDatabase.Instance().mainUser.gold = gold;
					goldNum.text = ""+gold;
				}
				VoteLab.text = "选票 " + DogDatabase.Instance().BeautyContestVotes + "/3";
				// Raises the local tally so the stage label can refresh without another query.
				bci.votes++;
				
				StageInfo si = selObj.GetComponent<StageInfo>();
				if (si != null)
					si.RefreshNumOnly();

				UIManager.Instance().setDialogMessage("投票成功");
			}
			else
				UIManager.Instance().MsgBoxOK(cb.info,null);	
		}
		else
			UIManager.Instance().MsgBoxOK(text,null);
		
		UIManager.Instance().setSendWait(false);
	}
	
	void sendVoteAgain(bool yes)
	{
		if (yes)
		{
			//build request
			WWWForm form = new WWWForm();
			form.AddField("rsid", bci.stageId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/BeautyContest/vote", form, GetVote);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	void sendVisit()
	{
		// The player's own stage is detected by comparing user names, not IDs; an empty stage
		// (userID 0) does nothing.
		if (bci != null && bci.userID > 0 && bci.userName != DogDatabase.Instance().mainUser.name)
		{
			//build request
			WWWForm form = new WWWForm();
			form.AddField("fid", bci.userID);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Friend/visit", form, GetVisit);
			UIManager.Instance().setSendWait(true);
		}
		else if (bci != null && bci.userID > 0 && bci.userName == DogDatabase.Instance().mainUser.name)
		{
			UIManager.Instance().MsgBoxOK("不可以访问自己家哦！",null);
		}
	}

	void GetVisit(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				// On success the visit data is stored, the game switches to visit state, and a
				// fade-out triggers EnterLoading for the Visit scene.
				DogDatabase.Instance().AddVisit(cb);
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				DogDatabase.Instance().gameState = GameState.GAMESTATE_VISIT;
				DogDatabase.Instance().LoadingScene = "Visit";
				ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
				ClipAlphaCtrl.Instance().FadeOut();
				
				UIManager.Instance().setSendWait(false);
				
				DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
				DogDatabase.Instance().setGift(cb.data["activeGift"]);
			}	
			else
			{
				UIManager.Instance().MsgBoxOK(cb.info,null);
				UIManager.Instance().setSendWait(false);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
			UIManager.Instance().setSendWait(false);
		}
	}
	
	/// <summary>
	/// Jumps the stage view to the number typed in selInput. The box is cleared first, so
	/// unparsable or out-of-range input just disappears.
	/// </summary>
	void SelPos()
	{
		int n = 0;
		string inNum = selInput.text;
		selInput.text = string.Empty;
		if (!int.TryParse(inNum,out n)) 
			return;

		// Accepts 1 to BeautyContestNum, then adds 9999 to get the stage ID, e.g. entry 5 becomes
		// 10004; XMRankScript subtracts the same offset for display.
		if (n < 1 || n > DogDatabase.Instance().BeautyContestNum)
			return;
		
		n += 9999;
		XuanMei.Instance().RefreashPos(n);
			ClipAlphaCtrl.Instance().SetCallback(ClipAlphaCtrl.Instance().FadeIn);
		ClipAlphaCtrl.Instance().FadeOut();
		
	}
	
	// history
	#region 发送冠军名单请求
	public void reqHistory()
	{
		if ( DogDatabase.Instance() != null)
		{
			//build request
			WWWForm form = new WWWForm();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/BeautyContest/history", form, GetHistory);
			UIManager.Instance().setSendWait(true);
		}
	}
	#endregion
	
	#region 发送冠军名单请求后的回应
	/// <summary>
	/// Appends each champion to championList. OpenHistoryRank requests only while that list is
	/// empty, so later openings reuse it. An empty champs array leaves the panel untouched.
	/// </summary>
	private void GetHistory(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if (cb.status == 0)
			{
				JsonData data = cb.data["champs"];
				
				if ( data.Count >= 1)
				{
					for (int i=0, length=data.Count; i<length; i++)
					{
						DogRank c_DogRank = new DogRank();
						c_DogRank.num = (int)data[i]["bn"];
						c_DogRank.uName = (string)data[i]["un"];
						c_DogRank.pName = (string)data[i]["pn"];
						
						DogDatabase.Instance().championList.Add(c_DogRank);
					}
					
					SetChampionList();
				}
				
			}
			else
				UIManager.Instance().MsgBoxOK(cb.info,null);
		}
		else
			UIManager.Instance().MsgBoxOK(text,null);

		UIManager.Instance().setSendWait(false);
	}
	#endregion
	
	#region 设置冠军名单
	/// <summary>
	/// Rebuilds the table from scratch. It restarts the slide-in tween and clears the rows, then
	/// adds one row per cached champion. The grid and scroll panel are repositioned again once the
	/// rows exist.
	/// </summary>
	private void SetChampionList()
	{
		tp.enabled = true;
		tp.Reset();
		
		UITableEx historytablex = champPanel.GetComponentInChildren<UITableEx>();
		historytablex.ClearItem();
		
		UIGrid historyrid = historytablex.gameObject.GetComponent<UIGrid>();
		historyrid.Reposition();
		
		UIDraggablePanel historypanel = champPanel.GetComponentInChildren<UIDraggablePanel>();
		historypanel.gameObject.SendMessage("UpdateTransforms");
		historypanel.ResetPosition();
		
		int n = DogDatabase.Instance().championList.Count;
		for (int i = 0; i < n; i++)
		{
				GameObject obj = historytablex.AddItem(i.ToString());
				UILabel[] lab = obj.GetComponentsInChildren<UILabel>();
				DogRank c_DogRank = (DogRank)DogDatabase.Instance().championList[i];
				foreach (UILabel l in lab)
				{
					if (l.name == "Num")
					{
						l.text = "第 " + c_DogRank.num+" 届";
					}
					if (l.name == "Name")
					{
						l.text = c_DogRank.uName;
					}
					if (l.name == "petName")
					{
						l.text = c_DogRank.pName;
					}
				}
				
				UISprite[] bg = obj.GetComponentsInChildren<UISprite>();
				foreach (UISprite l in bg)
				{
					if (l.name == "UserPic")
					{
						// Odd rows (1, 3, 5...) hide their background so that rows alternate.
						if (i % 2 == 1)
							l.gameObject.SetActive(false);
					}
				}
		}
			
		historyrid.Reposition();
		historypanel.gameObject.SendMessage("UpdateTransforms");
		historypanel.ResetPosition();
}
	#endregion
	
		
	#region 打开冠军名单申请按钮
	public void OpenHistoryRank ()
	{
		if (DogDatabase.Instance().championList.Count <= 0)
		{
			reqHistory();
		}
		else
		{
			SetChampionList();
		}
	}
	#endregion
	
	#region 关闭冠军名单
	/// <summary>
	/// Snaps the panel back to its Start position and empties the table; championList stays filled,
	/// so reopening skips the request.
	/// </summary>
	public void CloseHistory ()
	{
		champPanel.transform.localPosition = oldPostion;

		UITableEx historytablex = champPanel.GetComponentInChildren<UITableEx>();
		historytablex.ClearItem();
		
		UIGrid historyrid = historytablex.gameObject.GetComponent<UIGrid>();
		historyrid.Reposition();
		
		UIDraggablePanel historypanel = champPanel.GetComponentInChildren<UIDraggablePanel>();
		historypanel.gameObject.SendMessage("UpdateTransforms");
		historypanel.ResetPosition();
	}
	#endregion
	
	
}
