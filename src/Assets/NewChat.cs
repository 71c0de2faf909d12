/*
 * Runs one private chat with a single contact identified by talkId. OpenChat sets the contact and
 * the header. While talkId is above 0, Update polls the server every 30 seconds, and sendMessage
 * posts the player's filtered text. Replies to both add incoming lines under the contact's name.
 * backFriend sets talkId to 0, which stops polling, and clears the list.
 */
using UnityEngine;
using LitJson;

public class NewChat : MonoBehaviour
{
	public UIInput chatInput;
	public UITextList textList;
	public UILabel HeadLab;
	public GameObject backObj;
	
	private int talkId;
	private string talkName = string.Empty;
	private int openType;
	
	private float StateStartTime = 0;
		
	public static NewChat g_NewChat = null;	
	void Awake()
	{ 
		g_NewChat = this;
	}
	
	void Start() 
	{
	
	}
	
	void Update()
	{
		// StateStartTime starts at 0, so the first poll fires once the game clock passes 30
		// seconds; each poll then restarts the 30-second wait.
		if ( talkId > 0 && GetRunTime() > 30 )
		{
			ReqMessage();
			SetRunTime();
		}
	}

	public static NewChat Instance()
	{
		return g_NewChat;
	}
	
	
	private float GetRunTime()
	{
		return Time.time-StateStartTime;
	}
	
	private void SetRunTime()
	{
		StateStartTime = Time.time;
	}
	
	/// <summary>
	/// Only stores the contact and sets the header; the list is not cleared here, and the first
	/// fetch waits for the next poll.
	/// </summary>
	public void OpenChat( int id, string name, int open )
	{
		talkId = id;
		talkName = name;
		openType = open;
		HeadLab.text = "与 "+name+" 聊天中";
	}
	
	void backFriend()
	{
		// openType 0 returns to the friend info panel and any other value to no panel. Both clear
		// the list and set talkId to 0 so Update stops polling.
		if ( openType == 0 )
		{
			
			UIManager.Instance().Switch("Panel_newfriendinfo");
			textList.Clear();
			talkId = 0;
			backObj.SetActiveRecursively(false);
		}
		else
		{
			UIManager.Instance().Switch(string.Empty);
			textList.Clear();
			talkId = 0;
			backObj.SetActiveRecursively(false);
		}
	}
	
	public void addChat(string chat)
	{
		string str = talkName+":"+chat;
		textList.Add(str);
	}

	void sendMessage()
	{
		string chatMsg = string.Empty;
		chatMsg = chatInput.text;
		
		// The text goes through the database's forbidden-word check; if the result is empty,
		// nothing is sent and the input keeps its text.
		chatMsg = DogDatabase.Instance().checkForbid(chatMsg);
		if ( chatMsg != string.Empty )
		{
			chatInput.text = string.Empty;
			// The player's own line is added locally before the request, so it shows even if
			// sending fails.
			string str = DogDatabase.Instance().mainUser.name+":"+chatMsg;
			textList.Add(str);
			
			WWWForm form = new WWWForm();
			
			form.AddField("fid", talkId );
			form.AddField("msg", chatMsg );
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id );
			WebNetwork.Instance().Request( "/Chat/send", form, GetMessage);
			UIManager.Instance().setSendWait(true);
		}
	}
	
	void GetMessage( bool ok, string text )
	{
		if ( ok )
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if ( cmd.status == 0 )
			{
				// Messages in the reply are added as from the contact; replies to sends and to
				// polls are handled the same way.
				JsonData chats = cmd.data["chatMsgs"];
				for( int i=0; i< chats.Count; i++ )
				{
					string chat = (string)chats[i]["msg"];
					string str = talkName+":"+chat;
					textList.Add(str);
				}
				
				DogDatabase.Instance().setTaskOver( cmd.data["compMission"] );
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );	
		}
		UIManager.Instance().setSendWait(false);
	}
	
	//请求消息
	void ReqMessage()
	{
		if (DogDatabase.Instance() != null)
		{
			WWWForm form = new WWWForm();
			form.AddField("fid", talkId);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id );
			WebNetwork.Instance().Request( "/Chat/select", form, GetReqMessage);
			// Each poll shows the wait indicator, and GetReqMessage hides it on every path.
			UIManager.Instance().setSendWait(true);
		}
	}
	
	void GetReqMessage( bool ok, string text )
	{
		if ( ok )
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if ( cmd.status == 0 )
			{
				JsonData chats = cmd.data["chatMsgs"];
				for( int i=0; i< chats.Count; i++ )
				{
					string chat = (string)chats[i]["msg"];
					string str = talkName+":"+chat;
					textList.Add(str);
				}
				
				DogDatabase.Instance().setTaskOver( cmd.data["compMission"] );
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );	
		}
		UIManager.Instance().setSendWait(false);
	}
}
