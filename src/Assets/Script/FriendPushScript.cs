/*
 * Shows a server-supplied list of recommended players and lets the player open one's details or
 * add them as a friend. OpenFriendPush clears the table and friendList, then requests
 * recommendations. GetFrdrecommend parses the reply into friendList through AddFrdrecommend, and
 * setFriendPush builds one table row per entry. Each row's SelectHeadScript receives its
 * FriendInfo and this object as its target. SelectHead requests that user's details, and GetLook
 * passes the selected row to NewFriendInfo before switching panels. Every request turns the wait
 * indicator on, and its callback turns it off.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class FriendPushScript : MonoBehaviour
{
	public static FriendPushScript m_FriendPushScript;
	public GameObject List;
	public GameObject back;
	/// <summary>
	/// The row chosen in SelectHead, kept so that GetLook can pass it on.
	/// </summary>
	GameObject selObj;
	/// <summary>
	/// FriendInfo entries from the last recommendation reply. It is cleared before each request so
	/// that replies do not pile up.
	/// </summary>
	ArrayList friendList = new ArrayList();
	
	private void Awake()
	{
		m_FriendPushScript = this;
	}

	public static FriendPushScript Instance()
	{
		return m_FriendPushScript;
	}

	// Use this for initialization
	void Start ()
	{
		if( back != null )
		{
			back.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	//打开推荐好友界面
	public void OpenFriendPush()
	{
		if( back != null )
		{
			back.SetActive(true);
		}
		
		// The old rows are cleared and the grid and scroll position reset before the request, so
		// the previous list is not shown while waiting.
		UITableEx tex = List.GetComponentInChildren<UITableEx>();
		tex.ClearItem();
		UIGrid grid = tex.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		
		UIDraggablePanel drag = List.GetComponentInChildren<UIDraggablePanel>();
		drag.gameObject.SendMessage( "UpdateTransforms" );
		drag.ResetPosition();
		
		// Without a DogDatabase no request is sent, and the panel stays empty.
		if( DogDatabase.Instance() != null )
		{
			friendList.Clear();
			
			WWWForm form = new WWWForm();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Friend/recommend", form, new ProtoCallback(GetFrdrecommend));
			UIManager.Instance().setSendWait(true);
		}
	}

	void GetFrdrecommend( bool ok, string text )
	{
		if( ok )
		{
			CmdBase rt = DogProtocol.GetCommand( text );
			if( rt.status == 0 )
			{
				AddFrdrecommend(rt);
				setFriendPush();
			}
			else
			{
				UIManager.Instance().MsgBoxOK( rt.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );
		}
		UIManager.Instance().setSendWait(false);
	}

	//关闭推荐好友
	public void CloseFriendPush()
	{
		if( back != null )
		{
			back.SetActive(false);
		}
		
		// Empties the list the same way opening does, so the next open starts blank.
		UITableEx tex = List.GetComponentInChildren<UITableEx>();
		tex.ClearItem();
		UIGrid grid = tex.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		
		UIDraggablePanel drag = List.GetComponentInChildren<UIDraggablePanel>();
		drag.gameObject.SendMessage( "UpdateTransforms" );
		drag.ResetPosition();
	}

	//获取推荐好友
	public void getFriendPush()
	{
		
	}

	//刷新好友推荐的列表
	void setFriendPush()
	{
		UITableEx tex = List.GetComponentInChildren<UITableEx>();
		tex.ClearItem();
		UIGrid grid = tex.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		
		UIDraggablePanel drag = List.GetComponentInChildren<UIDraggablePanel>();
		drag.gameObject.SendMessage( "UpdateTransforms" );
		drag.ResetPosition();
		
		// Rows are named by the running index sn, so each row gets a distinct name.
		if( friendList.Count > 0 )
		{
			int sn = 0;
			foreach ( FriendInfo info in friendList )
			{
				GameObject add = tex.AddItem(sn.ToString());
				 
				UILabel[] labs = add.GetComponentsInChildren<UILabel>();
				foreach ( UILabel lab in labs )
				{
					if( lab.name == "Label_name" )
					{
						lab.text = info.name;
					}
				}
				
				UISprite[] sprites = add.GetComponentsInChildren<UISprite>();
				foreach ( UISprite sprite in sprites)
				{
					if( sprite.name == "UserGender" )
					{
						// Gender 1 picks the male sprites; any other value picks the female ones.
						if( info.gender == 1 )
						{
							sprite.spriteName = "pic_man";
						}
						else
						{
							sprite.spriteName = "pic_woman";
						}
					}
					
					if( sprite.name == "UserHead" )
					{
						if( info.gender == 1 )
						{
							sprite.spriteName = "pic_headman";
						}
						else
						{
							sprite.spriteName = "pic_headwoman";
						}
					}
				}
				
				sn++;
				
				SelectHeadScript shs = add.GetComponentInChildren<SelectHeadScript>();
				shs.info = info;
				shs.target = this.gameObject;
				
				DownloadTexture dt = add.GetComponentInChildren<DownloadTexture>();
				// An empty head URL disables the downloader, and the row keeps the gender-based
				// head sprite.
				if( info.head != string.Empty )
				{
					dt.url = info.head;
				}
				else
				{
					dt.enabled = false;
				}
			}
		}
		
		// After the rows are added, the grid is laid out again and the scroll view moved back to
		// its start.
		grid.Reposition();
		
		drag.gameObject.SendMessage( "UpdateTransforms" );
		drag.ResetPosition();
	}

	//加为好友
	void AddFriend( FriendInfo info )
	{
		// An flevel above zero counts as already being friends. A message is shown and no request
		// is sent.
		if( info.flevel > 0 )
		{
			UIManager.Instance().MsgBoxOK("你们已经是好友了！", null);
			return;
		}
		
		if( DogDatabase.Instance() != null )
		{
			WWWForm form = new WWWForm();
			form.AddField("friendId", info.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Friend/add", form, new ProtoCallback(GetAddFriend));
			UIManager.Instance().setSendWait(true);
		}
	}

	void GetAddFriend( bool ok, string text )
	{
		if( ok )
		{
			CmdBase rt = DogProtocol.GetCommand( text );
			if( rt.status == 0 )
			{
				// Applies the userLv value from a successful add, sets needReqFriend, and applies
				// the mission and gift data from the reply.
				DogDatabase.Instance().setUserLevel(rt.data["userLv"]);
				
				DogDatabase.Instance().needReqFriend = true;
				UIManager.Instance().MsgBoxOK("好友添加成功！", null);

				DogDatabase.Instance().setTaskOver(rt.data["compMission"]);
				DogDatabase.Instance().setGift(rt.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK( rt.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );
		}
		UIManager.Instance().setSendWait(false);
	}

	//选择某个好友推荐
	void SelectHead( GameObject info )
	{
		selObj = info;
		
		if( DogDatabase.Instance() != null )
		{
			SelectHeadScript shs = selObj.GetComponentInChildren<SelectHeadScript>();
			
			// Picking your own entry does nothing.
			if( shs.info.id == DogDatabase.Instance().mainUser.id )
			{
				return;
			}
			
			WWWForm form = new WWWForm();
			form.AddField("uid", shs.info.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/userInfo", form, new ProtoCallback(GetLook));
			UIManager.Instance().setSendWait(true);
		}
	}
	
	void GetLook( bool ok, string text )
	{
		if( ok )
		{
			CmdBase rt = DogProtocol.GetCommand( text );
			if( rt.status == 0 )
			{
				DogDatabase.Instance().AddLook(rt);
				
				// Uses the row stored by SelectHead. Another pick made before this reply arrives
				// replaces it.
				NewFriendInfo.Instance().setPushFriend(selObj);
				UIManager.Instance().Switch("Panel_newfriendinfo");
				DogDatabase.Instance().setTaskOver(rt.data["compMission"]);
				DogDatabase.Instance().setGift(rt.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK( rt.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );
		}
		UIManager.Instance().setSendWait(false);
	}

	//加载请求的数据
	void AddFrdrecommend( CmdBase rt )
	{
		// Each user's uid, uname, gender and head are read into a new FriendInfo and appended in
		// server order. An empty users array leaves friendList empty.
		JsonData recommend = rt.data["users"];
		if( recommend.Count > 0 )
		{
			for( int i=0; i<recommend.Count; ++i )
			{
				FriendInfo info = new FriendInfo();
				info.id = (int)recommend[i]["uid"];
				info.name = (string)recommend[i]["uname"];
				info.gender = (int)recommend[i]["gender"];
				info.head = (string)recommend[i]["head"];
				friendList.Add(info);
			}
		}
	}
}
