/*
 * Shows the player's task list and completes tasks, keeping DogDatabase.TaskInfoList in step with
 * the server. OpenTask shows the panel and sends /Mission/query. GetTask then replaces
 * TaskInfoList, and setTaskList draws one row per task that has a TaskBase entry. FinishTask sends
 * /Mission/complete for a row's SelTask. GetFinishTask removes the finished task, merges the
 * returned missions, may start guide arrows through checkGuide, and plays a star animation on the
 * row. Update waits for that animation component to stop, then destroys it and redraws the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskInfo : MonoBehaviour {

	public static TaskInfo g_TaskInfo = null;
	
	public GameObject TaskList;
	
	/// <summary>
	/// Arrow objects placed over furniture for guide task 10180. checkFurGuide destroys them.
	/// </summary>
	private List<object>          FurGuideList = new List<object>();
	
	/// <summary>
	/// The task whose completion request is in flight. GetFinishTask reads it.
	/// </summary>
	private TaskBaseInfo sendTbi = null;
	/// <summary>
	/// The star animation on the completed row. Update polls it each frame.
	/// </summary>
	private UISpriteAnimation StarAni = null;
	/// <summary>
	/// The row being completed. While it is set, FinishTask ignores further calls.
	/// </summary>
	public GameObject SelObj = null;

	//新手引导出现箭头的id
	int[] guideID = new int[12]{10010,10030,10050,10090,10130,10220,10670,50010,50050,50260,10020,10040};
	//当前id完成后，显示箭头的id为10070、10180
	
	public GameObject backObj = null;
	
	void Awake()
	{
		g_TaskInfo = this;
	}
	// Use this for initialization
	void Start () {
		backObj.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update () {
		// Once StarAni is disabled, the star object is destroyed and the list redrawn, so the
		// completed row stays in place while the animation runs.
		if( StarAni != null && !StarAni.enabled )
		{
			Object.Destroy(  StarAni.gameObject );
			StarAni = null;
			setTaskList();
		}
	}
	
	public static	TaskInfo	Instance(){
		return g_TaskInfo;
	}
	
	public void OpenTask()
	{
		UIManager.Instance().Switch("Panel_Task");
		backObj.SetActiveRecursively(true);
		// Starts the frame below the screen at y -640. Enabling and resetting its TweenPosition
		// restarts the tween from there.
		gameObject.transform.localPosition = new Vector3(0f,-640f,-15f);
		ReqTask();
		TweenPosition frameTween = gameObject.GetComponent<TweenPosition>();
		if( frameTween != null )
		{
			frameTween.enabled = true;
			frameTween.Reset();
		}
	}
	
	/// <summary>
	/// Hides backObj and empties the table. Unlike closeTask, it leaves the guide state alone.
	/// </summary>
	public void CloseTask()
	{
		backObj.SetActiveRecursively(false);
		UITableEx tb = TaskList.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		
		UIGrid gd = tb.gameObject.GetComponent<UIGrid>();
		gd.Reposition();		
	}

	private void ReqTask()
	{
		if( DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		
			WebNetwork.Instance().Request("/Mission/query",form,GetTask);
			UIManager.Instance().setSendWait(true);
		}
	}	
	
	public void closeTask()
	{
		// Guide IDs above 10000, except 50260 and 10040, restart the guide at step 1 before
		// UserGuide.SetGuide runs. The step is 2 instead when GuideID is 10050 and SelPet is 1.
		if( DogDatabase.Instance().mainUser.GuideID > 10000  && DogDatabase.Instance().mainUser.GuideID != 50260 
		    && DogDatabase.Instance().mainUser.GuideID != 10040)
		{
			DogDatabase.Instance().mainUser.GuideStep = 1;
			if( DogDatabase.Instance().mainUser.GuideID == 10050 && MainUIHdl.Instance().SelPet == 1 )
			{
				//因为第二只宠物已经领取理财、小区活动任务了
				DogDatabase.Instance().mainUser.GuideStep = 2;
			}
			
			UserGuide.Instance().SetGuide();
		}
		UITableEx tb = TaskList.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		
		UIGrid gd = tb.gameObject.GetComponent<UIGrid>();
		gd.Reposition();	
	}

	private void GetTask( bool ok ,  string text)
	{
		if( ok  )
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if(  cb.status == 0 )
			{
				// The list is replaced. A reply with no missions leaves it empty and draws an
				// empty table.
				DogDatabase.Instance().TaskInfoList.Clear();
				LitJson.JsonData fruList = cb.data["missions"];
				if( fruList.Count > 0 )
				{
					for( int i = 0 ; i < fruList.Count ; i++ )
					{
						TaskBaseInfo tbi = new TaskBaseInfo();
						tbi.taskid = (int)fruList[i]["mid"];
						tbi.status = (int)fruList[i]["status"];
						tbi.param = (int)fruList[i]["param"];
						
						DogDatabase.Instance().TaskInfoList.Add(tbi);
					}
				}
				
				setTaskList();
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

	
	private void setTaskList()
	{
		UITableEx tb = TaskList.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		
		UIGrid gd = tb.gameObject.GetComponent<UIGrid>();
		gd.Reposition();
		int i = 0;
		foreach( TaskBaseInfo tbi in DogDatabase.Instance().TaskInfoList)
		{
			//判断类型显示内容
			TaskBase base1 = DogDatabase.Instance().getTaskBase(tbi.taskid);
			// Tasks with no TaskBase entry get no row.
			if( base1 == null )
				continue;
			GameObject go = tb.AddItem("task"+base1.taskid);
			UILabel[]	labs = go.GetComponentsInChildren<UILabel>();
			UISlicedSprite[]	sliSpts = go.GetComponentsInChildren<UISlicedSprite>();
			UIImageButton[]	buts = go.GetComponentsInChildren<UIImageButton>();
			foreach( UILabel ula in labs )
			{
				if( ula.name == "Info" )
				{
					ula.text = base1.content;
					// With a target count, progress is appended. For example, param 3 and cnum 5
					// add "   3/5".
					if( base1.cnum > 0 )
					{
						ula.text += "   "+tbi.param+"/"+base1.cnum;
					}
				}
				else if( ula.name == "rewards" )
				{
					ula.text = "奖励:    "+base1.rewards;
				}

			}
			
			// Status 1 hides the progress sprite and label, and status 0 hides YesButton, so only
			// finished tasks show the claim button.
			foreach( UISlicedSprite ula in sliSpts )
			{
				if( ula.name == "TypeLabel" )
				{
					// The sprite name is built from the type. For example, type 2 gives
					// pic_tasklab2.
					ula.spriteName = "pic_tasklab"+base1.type;
				}
				else if( ula.name == "RunSli" )
				{
					if( tbi.status == 1 )//完成
					{
						ula.enabled  = false;	
					}
				}
				else if( ula.name == "RunLabel" )
				{
					if( tbi.status == 1 )//完成
					{
						ula.enabled  = false;	
					}
				}
			}
			
			foreach( UIImageButton ib in buts )
			{
				if( ib.name == "YesButton" )
				{
					if( tbi.status == 0 )//未完成
					{
						ib.gameObject.SetActiveRecursively(false);
					}
				}
			}
			
			// Each row's SelTask carries its task and this object as its target.
			SelTask st = go.GetComponent<SelTask>();
			st.tbi = tbi;
			st.target = this.gameObject;
			i++;
		}
		
		gd.Reposition();
		UIDraggablePanel dp = TaskList.GetComponentInChildren<UIDraggablePanel>();
		dp.gameObject.SendMessage("UpdateTransforms");
		dp.ResetPosition();
	}
	
	/// <summary>
	/// Only one completion runs at a time: a set SelObj makes this return at once.
	/// </summary>
	private void FinishTask( GameObject tbiBoj )
	{
		if( SelObj != null )
		{
			return;
		}
		SelObj = tbiBoj;
		SelTask st = tbiBoj.GetComponent<SelTask>();
		sendTbi = st.tbi;
		
		
		WWWForm form = new WWWForm();
		form.AddField("mid",sendTbi.taskid);
		form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		
		WebNetwork.Instance().Request("/Mission/complete",form,GetFinishTask);
		UIManager.Instance().setSendWait(true);
	}
	
	private void GetFinishTask( bool ok ,  string text)
	{
		if( ok  )
		{
			CmdBase cb = DogProtocol.GetCommand(text);
			if(  cb.status == 0 )
			{
				// Finishing the task the guide points to clears GuideID.
				if( DogDatabase.Instance().mainUser.GuideID == sendTbi.taskid )
				{
					DogDatabase.Instance().mainUser.GuideID = 0;
				}
				DogDatabase.Instance().mainUser.money = (int)cb.data["currentMoney"];
				// Removes the same reference taken from the row's SelTask, so the matching
				// TaskInfoList entry is removed.
				DogDatabase.Instance().TaskInfoList.Remove( sendTbi );
				sendTbi = null;
				
				LitJson.JsonData fruList = cb.data["missionList"];
				if( fruList.Count > 0 )
				{
					for( int i = 0 ; i < fruList.Count ; i++ )
					{
						int tbiId = (int)fruList[i]["mid"];
						// Missions already held are updated in place. New ones are added and
						// passed to checkGuide.
						TaskBaseInfo tbi = getTask(tbiId);
						if( tbi == null )
						{
							tbi = new TaskBaseInfo();
							tbi.taskid = tbiId;
							tbi.status = (int)fruList[i]["status"];
							tbi.param = (int)fruList[i]["param"];
							DogDatabase.Instance().TaskInfoList.Add(tbi);
							//查找新手引导
							checkGuide(tbi.taskid);
						}
						else
						{
							tbi.status = (int)fruList[i]["status"];
							tbi.param = (int)fruList[i]["param"];
						}
						
						
					}
				}
				
				DogDatabase.Instance().setUserLevel(cb.data["userLv"]);
				//播放星星
				if( SelObj != null )
				{
					GameObject obj = Resources.Load("Prefabs/UIPre/Star") as GameObject;
					GameObject go = (GameObject)Object.Instantiate(obj);
					go.transform.parent = SelObj.transform;
					go.transform.localPosition = new Vector3(0f,0f,-10f);
					go.transform.localScale = new Vector3(1f,1f,1f);
					StarAni = go.GetComponent<UISpriteAnimation>();
					StarAni.enabled = true;
				}
				else
				{
					setTaskList();
				}
				// taskOverNum is lowered by one only when it is above zero. setTaskOver then
				// receives the server's compMission.
				if( DogDatabase.Instance().taskOverNum > 0 )
				{
					DogDatabase.Instance().taskOverNum--;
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
	
	private void checkGuide(int checkid)
	{
		//新手引导放置家具
		if( checkid == 10180 )
		{
			// Checks the first 20 furniture slots, so slotList needs at least 20 entries. Each
			// occupied slot gets a looping arrow 1 unit above its furniture, kept in FurGuideList.
			for( int i = 0  ; i < 20 ; i++ )
			{
				if( FurnitureData.Instance().slotList[i].furniObj == null )
					continue;
				
				GameObject obj = Resources.Load("Prefabs/jiantou") as GameObject;				
				GameObject go = (GameObject)Object.Instantiate(obj);
				Vector3 pos = FurnitureData.Instance().slotList[i].furniObj.transform.position;
				pos.y+=1f;
				go.transform.position = pos;
				go.animation.wrapMode = WrapMode.Loop;
				
				FurGuideList.Add(go);
			}		
		}
		else if( checkid == 10070 )
		{
			// Spawns Garb1 near the origin with a looping arrow child 0.3 units up. Its SelGrab,
			// when present, is flagged as a guide object.
			GameObject obj = Resources.Load("Prefabs/Garb/Garb1") as GameObject;
			GameObject go = (GameObject)Object.Instantiate(obj);
			
			GameObject arrow = Resources.Load("Prefabs/jiantou") as GameObject;
			GameObject ag = (GameObject)Object.Instantiate(arrow);
			
			SelGrab sg = go.GetComponent<SelGrab>();
			if( sg != null )
			{
				sg.bGuide = true;
			}
			
			ag.transform.parent = go.transform;
			go.transform.position = new Vector3(0f,0.02f,0f);
			ag.transform.position = new Vector3(0f,0.3f,0f);
			ag.animation.wrapMode = WrapMode.Loop;
		}
		else
		{
			// Any other id becomes the GuideID only if it appears in guideID. Otherwise nothing
			// changes.
			foreach( int gid in guideID )
			{
				if( gid == checkid )
				{
					DogDatabase.Instance().mainUser.GuideID = checkid;
					break;
				}
			}			
		}
	}
	
	/// <summary>
	/// Destroys every arrow from the 10180 guide and empties the list. Does nothing when none
	/// exist.
	/// </summary>
	public void checkFurGuide()
	{
		if( FurGuideList.Count > 0 )
		{
			//清除创建的箭头
			foreach( object slotObj in FurGuideList)
			{
				GameObject obj = slotObj as GameObject;
				Object.Destroy( obj);
			}
			FurGuideList.Clear();
		}
	}
	
	
	
	/// <summary>
	/// Linear search of TaskInfoList that returns the first task with the given id, or null.
	/// </summary>
	public TaskBaseInfo getTask( int id )
	{
		foreach( TaskBaseInfo tbi in DogDatabase.Instance().TaskInfoList)
		{
			if( id == tbi.taskid )
			{
				return tbi;
			}
		}
		return null;
	}
}
