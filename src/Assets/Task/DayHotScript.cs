/*
 * Drives the daily activity panel. ReqTask fetches /Active/current, and GetTask fills in the
 * activity count, the bar, the four reward box states and the mission list before opening the
 * panel. Each SelectBox method shows that tier's rewards from the parallel reward arrays. When the
 * box's state is 1, it also posts /Active/takeGift with the tier value 25, 50, 75 or 100. GetGift
 * maps the returned tier back to a box, marks it state 2 and lists the items granted. A claim can
 * only be sent after GetTask has loaded boxState.
 */
using UnityEngine;
	
public class DayHotScript : MonoBehaviour {	
    public GameObject TaskList ;
	public UISprite[] boxSpr;
	public UILabel hotnum ;
	public UILabel DayHot ;
  	public UILabel[] getLab;
  	public UISlicedSprite RateBar ;
  	public UISprite[] getTex;
  	
  	public GameObject backObj ;
  	float	StateStartTime = 0.0f ;
  	
  	public GameObject rightObj ;
  	
  	/// <summary>
  	/// One state per reward box, read from giftStatus; the sprite shown is pic_box plus state+1,
  	/// and only state 1 lets a SelectBox method send a claim.
  	/// </summary>
  	int[] boxState = new int[4];  	
 	
  	
  	int[] getmoneyid = new int[]{90001,90001,90001,80002};  	
  	int[] getmoney = new int[]{300,400,500,1} ;
  	  	
  	/// <summary>
  	/// Index i of getitem1/getitemnum1 and getitem2/getitemnum2 is the reward preview for box i;
  	/// all four arrays must stay aligned and at least four long.
  	/// </summary>
  	int[] getitem1 = new int[]{90001,90002,90001,90002} ;
  	int[] getitemnum1 = new int[]{1000,10,3000,30};

  	int[] getitem2 = new int[]{80001,80001,80001,80001} ;
  	int[] getitemnum2 = new int[]{1,1,1,1} ;
  	
  	
  	public static DayHotScript g_DayHotScript = null ;
 	void Awake() {
		g_DayHotScript = this;
	}
	
	// Use this for initialization
	void Start () {
		if (rightObj != null && DogDatabase.Instance() != null) {
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0f,0f);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public static DayHotScript Instance() {
		return g_DayHotScript ;	
	}
	
	void InOver() {		
	}
	
	public void ReqTask() {
		// Shows the panel backdrop before the reply arrives; clearList hides it again.
		backObj.SetActiveRecursively(true);
		
		WWWForm form = new WWWForm();
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Active/current",form,GetTask)	;			
		UIManager.Instance().setSendWait(true);
	}
	
	void GetTask(bool ok, string text) {
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				int act = (int)cmd.data["curtAct"];
				hotnum.text = act.ToString();
				// Maps activity onto a 520-wide bar using integer math; for example, 60 gives 312,
				// and 150 gives 780, which is clamped to 520.
				int Actwidth = 520*act/100;
				if (Actwidth > 520) Actwidth = 520;
				RateBar.transform.localScale = new Vector3(Actwidth,26,1);
				LitJson.JsonData boxList = (LitJson.JsonData)cmd.data["giftStatus"];
				// Reads exactly four entries, so giftStatus must hold at least four; state 0 shows
				// pic_box1, state 1 pic_box2 and state 2 pic_box3.
				for (int i = 0 ; i < 4 ; i ++) {
					boxState[i] = (int)boxList[i]["status"];
					
					int index = boxState[i] + 1  ;
					boxSpr[i].spriteName = "pic_box"+index ;
				}

				DayHot.text = "" ;
				setTaskList(cmd.data["missions"]) ;
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]); 
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
				
				// Opens only on a status 0 reply, after the boxes and list are filled.
				RoomUIHdl.Instance().OpenDayHot() ;				
			}
            else
            {
				UIManager.Instance().MsgBoxOK(cmd.info);				
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text);
		}
		// Runs on every path, clearing the wait set in ReqTask.
		UIManager.Instance().setSendWait(false);
	}
	
	
	void setTaskList(LitJson.JsonData List) {
		// Resets the scroll, clears old rows and repositions the empty grid before adding rows. It
		// repositions again once all rows exist, so the layout reflects the final count.
		UIDraggablePanel  UIDPanel = TaskList.GetComponentInChildren<UIDraggablePanel>() ;
		UIDPanel.ResetPosition();
		
		UITableEx TabEx = TaskList.GetComponentInChildren<UITableEx>();
		
		TabEx.ClearItem() ;		
		UIGrid uigrid = TabEx.gameObject.GetComponent<UIGrid>() ;
		uigrid.Reposition() ;
		
		for (int i = 0 ; i < List.Count ; i ++ ){
			// Rows are named task0, task1 and so on, in mission order.
			GameObject gameobj = TabEx.AddItem("task" + i);
			UILabel[] UiLab = gameobj.GetComponentsInChildren<UILabel>();
			foreach(UILabel Lab in UiLab) {
				if (Lab.name == "TaskInfo") {
					Lab.text = (string)List[i]["name"] ;					
				}
				
				if (Lab.name == "Taskcount") {					
					string numstr = string.Concat((int)List[i]["curtNum"] , "/",(int)List[i]["maxNum"]) ;
					Lab.text = numstr ;
				}
				if (Lab.name == "Taskaward") {
					// Puts the award in front of the template's existing text; for example, act 10
					// prefixes it with +10.
					Lab.text = string.Concat("+" ,(int)List[i]["act"], Lab.text);	
				}				
			}			
			
			UISlicedSprite[]  userSpr = gameobj.GetComponentsInChildren<UISlicedSprite>() ;
			foreach(UISlicedSprite UIsp in userSpr) {
				if (UIsp.name == "UserPic") {
					int num = (int)List[i]["curtNum"] ;
					int maxnum = (int)List[i]["maxNum"] ;
					// A finished mission, where curtNum equals maxNum, gets the tint; other rows
					// keep the template color.
					if (num == maxnum) {						
						UIsp.color = new Color(0.38f,0.627f,0.6784f);
					} 
				}								
			}		
				
		}
		uigrid.Reposition() ;
		UIDPanel.ResetPosition();	
		        
		UIDPanel.gameObject.SendMessage("UpdateTransforms");       
	}
	
    /// <summary>
    /// Empties the list, hides the backdrop and blanks the reward labels, icons and tier text, so
    /// the next opening starts empty.
    /// </summary>
    public void clearList()
    {
		UITableEx TabEx = TaskList.GetComponentInChildren<UITableEx>();
		TabEx.ClearItem() ;	
		backObj.SetActiveRecursively(false);
		getLab[0].text = "" ;
		getLab[1].text = "" ;
		getLab[2].text = "" ;
		getTex[0].enabled = false ;
		getTex[1].enabled = false ;
		getTex[2].enabled = false ;
		DayHot.text = "" ;
    }	
	
	void moveTip(int index) {
		
	}
	
	float GetRunTime()
	{		
		return( Time.time - StateStartTime ) ;
	}
	void SetRunTime()
	{
		StateStartTime = Time.time ;
	}
	
	/// <summary>
	/// Always shows tier 25's rewards; the claim request goes out only when boxState[0] is 1, and
	/// any other state just previews.
	/// </summary>
	void SelectBox1() {
		DayHot.text = "25"; 
		getLab[1].text = "X" + getitemnum1[0].ToString();
		getLab[2].text = "X" + getitemnum2[0].ToString();	
		getTex[1].enabled = true ;
		getTex[2].enabled = true ;
		getTex[1].spriteName = "item_" + getitem1[0];
		getTex[2].spriteName = "item_" + getitem2[0];

		if (boxState[0] == 1) {
			WWWForm form = new WWWForm();
			// The active value names the tier; GetGift reads it back from the reply to find the
			// box.
			form.AddField("active", 25);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Active/takeGift",form,GetGift)	;				
		}
	}
	
	void SelectBox2() {
		DayHot.text = "50"; 
		getLab[1].text = "X" + getitemnum1[1].ToString();
		getLab[2].text = "X" + getitemnum2[1].ToString();	
		getTex[1].enabled = true ;
		getTex[2].enabled = true ;
		getTex[1].spriteName = "item_" + getitem1[1];
		getTex[2].spriteName = "item_" + getitem2[1];

		if (boxState[1] == 1) {
			WWWForm form = new WWWForm();
			form.AddField("active", 50);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Active/takeGift",form,GetGift)	;				
		}
	}	
	
	void SelectBox3() {
		DayHot.text = "75"; 
		getLab[1].text = "X" + getitemnum1[2].ToString();
		getLab[2].text = "X" + getitemnum2[2].ToString();	
		getTex[1].enabled = true ;
		getTex[2].enabled = true ;
		getTex[1].spriteName = "item_" + getitem1[2];
		getTex[2].spriteName = "item_" + getitem2[2];

		if (boxState[2] == 1) {
			WWWForm form = new WWWForm();
			form.AddField("active", 75);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Active/takeGift",form,GetGift)	;				
		}
	}
	
	void SelectBox4() {
		DayHot.text = "100"; 
		getLab[1].text = "X" + getitemnum1[3].ToString();
		getLab[2].text = "X" + getitemnum2[3].ToString();	
		getTex[1].enabled = true ;
		getTex[2].enabled = true ;
		getTex[1].spriteName = "item_" + getitem1[3];
		getTex[2].spriteName = "item_" + getitem2[3];
 

		if (boxState[3] == 1) {
			WWWForm form = new WWWForm();
			form.AddField("active", 100);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Active/takeGift",form,GetGift)	;				
		}
	}
	
	void GetGift(bool ok , string text) {
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				
				string GiftStr = string.Empty ;
				int index = -1 ; //领取的是第几个阶段的奖励
				
				int active = (int)cmd.data["active"] ;
				// Any other active value leaves index at -1, so no box changes and the message box
				// shows an empty string.
				switch(active) {
					case 25:
						boxSpr[0].spriteName = "pic_box3" ;
						boxState[0] = 2 ;
						index = 0 ;
					break ;
					case 50:
						boxSpr[1].spriteName = "pic_box3" ;
						boxState[1] = 2 ;
						index = 1 ;
						break;						
					case 75:
						boxSpr[2].spriteName = "pic_box3" ;
						boxState[2] = 2 ;
						index = 2 ;
						break;
					case 100:
						boxSpr[3].spriteName = "pic_box3" ;
						boxState[3] = 2 ;	
						index = 3 ;					
						break;
				}
				
				if (index >= 0 && index < 4) {
					GiftStr = "领取成功,获得道具\n" ;
				
					ItemBase ibase = DogDatabase.Instance().getItemBase(getmoneyid[index]) ;
					ibase = DogDatabase.Instance().getItemBase(getitem1[index]) ;
					// An id that getItemBase does not resolve is left out of the message.
					if (ibase != null)
						GiftStr = GiftStr + ibase.name + " x " + getitemnum1[index] + "\n";
					
					ibase = DogDatabase.Instance().getItemBase(getitem2[index]) ;	
					if (ibase != null)
						GiftStr = GiftStr + ibase.name + " x " + getitemnum2[index] + "\n";
				}
				

				
				UIManager.Instance().MsgBoxOK(GiftStr) ;
                DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				// giftNum is decremented but never taken below 0.
				if (DogDatabase.Instance().giftNum > 0) DogDatabase.Instance().giftNum --;
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);

			}
            else
            {
				UIManager.Instance().MsgBoxOK(cmd.info);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text);
		}
	}
}
