/*
 * A single scene-persistent agent between the game and the native platform: Awake stores it as the
 * shared instance and Start keeps it across scene loads. Native code reports login, session and
 * update results through string methods, the key=value ones parsed by kNdCPStrToDict, and the
 * agent posts login and order requests to the game server. A purchase runs from BuyGoldCoins
 * through the order-id reply, native billing, OnPayResult and the payment confirmation, with the
 * wait indicator on between steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlatformAgent : MonoBehaviour
{
	//callback
	public ProtoCallback loginCallback;
	public bool isLogined = false;
	// begin buy
	private int oderItemId = 0;
	private int oderPrice = 0;
	private int oderOPrice = 0;
	private int oderNum = 0;

	public string logoutInfo;
	public string unserveInfo ;
	public string[] someTips ;
	public static bool bInPlatform = false;

	string userId = string.Empty;
	string sessionId = string.Empty;
	string oderId = string.Empty;
	string exchange = string.Empty;
	string gamebi = string.Empty;
	string orderid = string.Empty;
	string amount = string.Empty;
	string paydesc = string.Empty;

	public static PlatformAgent g_PlatAgent = null;

	void Awake()
	{
		g_PlatAgent = this;
	}

	public static PlatformAgent Instance()
	{
		return g_PlatAgent;
	}

	void Start()
	{
		if(IsLoginOK() == false)
			GetSessionID();
		GetSessionID ();
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{

	}

	//android no up
	public bool CheckUpdate()
	{
		if (bInPlatform) {
			return true;
		}
		return true;
	}

	/// <summary>
	/// Outside the platform this marks the player logged in with a fixed user id; Logout clears the
	/// flag and sets the id to "0".
	/// </summary>
	public void Login()
	{
		if (bInPlatform)
		{
			return;
		}
		userId = "10010";
		isLogined = true;
	}

	public void Logout()
	{
		isLogined = false;
		userId = "0";
	}

	public void OnLogOut()
	{
		Login ();
	}

	public bool IsLoginOK()
	{
		return true;
	}

	public string GetSessionID()
	{
		return sessionId;
	}
	
	public string GetUserID()
	{
		return userId;
	}

	public static void SendEvent(string eventName)
	{

	}
	
	public static void SendEvent(string eventName, string label)
	{
	}

	public static void BeginEvent(string eventName)
	{
	}
	
	public static void EndEvent(string eventName)
	{
		
	}

	//android is no up
	public bool MyServerLogin(ProtoCallback callback)
	{
		if(IsLoginOK()==false)
		{
			Login();
			return false;
		}
		WWWForm form = new WWWForm();
		string uin = GetUserID();
		string sId = GetSessionID();
		sId = sessionId;
		form.AddField("Uin", uin);
		form.AddField("SessionId", sId);
		form.AddField("clientVersion", DogDatabase.Instance().clientVersion);
		WebNetwork.Instance().Request("/Account/login",form, callback);
		UIManager.Instance().setSendWait(true);
		return true;
	}

	public void RequestOderId(int itemId,int num)
	{
		WWWForm form = new WWWForm();
		form.AddField("itemId", itemId);
		form.AddField("num", num);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);  
		WebNetwork.Instance().Request("/Order/getOrderId",form,OnRevOderId);
		UIManager.Instance().setSendWait(true);
	}

	public void RequestBDOderId(int itemId,int num)
	{
		WWWForm form = new WWWForm();
		form.AddField("itemId", itemId);
		form.AddField("num", num);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);  
		WebNetwork.Instance().Request("/Order/getBdOrderId",form,OnRevBDOderId);
		UIManager.Instance().setSendWait(true);

	}

	public string GetOderId()
	{
		return oderId;
	}

	/// <summary>
	/// On success the order id is stored in DogDatabase for OnPayResult and billing starts with the
	/// item id's last five digits padded to three, e.g. 200015 gives "015"; the wait indicator
	/// stays on. Errors clear it and show the response.
	/// </summary>
	public void OnRevOderId(bool ok,string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status == 0)
			{
				oderId = (string)cmd.data["orderId"];
				oderItemId = (int)cmd.data["itemId"];
				oderPrice = (int)cmd.data["price"];
				oderOPrice = (int)cmd.data["oprice"];
				oderNum = (int)cmd.data["num"];
				DogDatabase.Instance().OrderID = oderId;

				CmBillingAndroid.Instance.DoBilling (true, true, (oderItemId % 100000).ToString("d3"), orderid, "MyMsgObj","OnPayResult");
				print("The oderId is ["+oderId +"] item:" + (oderItemId%100000).ToString("d3") + " price:" + oderPrice + " oprice:" + oderOPrice + " num:" + oderNum);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(text,null);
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
	/// Stores the exchange details from the reply as strings; the wait indicator is cleared on
	/// every path.
	/// </summary>
	public void OnRevBDOderId(bool ok,string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				exchange = (string)cmd.data["exchange_ratio"];
				gamebi = (string)cmd.data["gamebi_name"];
				orderid = (string)cmd.data["orderid"];
				amount = (string)cmd.data["amount"];
				paydesc = (string)cmd.data["paydesc"];
			}
			else
			{
				UIManager.Instance().MsgBoxOK(text,null);
			}
		}
		else 
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
		UIManager.Instance().setSendWait(false);
	}
	public bool BuyGoldCoins(int itemId,int num)
	{
		if (!IsLoginOK())
		{
			return false;
		}
		RequestOderId (itemId, num);
		return true;
	}

	/// <summary>
	/// Splits "key=value&amp;key=value" text into a dictionary: each pass takes the pair before the
	/// next '&amp;', and the part after the last '&amp;' is added after the loop. For
	/// "result=1&amp;error=0" the first pass adds result/1, the next finds no '&amp;', and error/0
	/// is added last. A repeated key makes Add throw.
	/// </summary>
	IDictionary<string,string> kNdCPStrToDict(string info)
	{
		IDictionary<string,string> strDict = new Dictionary<string, string>();
		int start = 0;
		int end = 0;
		
		for(int i=0;i<info.Length;i++)
		{
			end = info.IndexOf("&",start);
			if(end > 0)
			{
				int rsEnd = info.IndexOf("=",start);
				string key = info.Substring(start,rsEnd-start);
				string value =  info.Substring(rsEnd+1,end-rsEnd-1);
				strDict.Add(key,value);
				start = end+1;
			}
			else
			{
				break;
			}
		}
		
		end = info.Length;
		int rnEnd = info.IndexOf("=",start);
		string key1 = info.Substring(start,rnEnd-start) ;
		string value1 = info.Substring(rnEnd+1,end-rnEnd-1);
		strDict.Add(key1,value1);
		return strDict;
	}
	
	public void kNdCPLoginNotification(string info)
	{
		IDictionary<string,string> strDict =  kNdCPStrToDict(info);
		// Both keys must be present and numeric, or the lookup or parse throws. A result other
		// than 1 marks the player logged out; -12 goes back to Logon through Loading unless
		// already headed there, -104 is ignored, others show the first tip with the code.
		int resulttemp = int.Parse(strDict["result"]);
		int errortemp = int.Parse(strDict["error"]);
		if(resulttemp != 1)
		{
			switch(errortemp)
			{
			case -12:
				if(bInPlatform == false && DogDatabase.Instance().LoadingScene != "Logon")
				{
					DogDatabase.Instance().Reset();
					DogDatabase.Instance().LoadingScene = "Logon";  
					Application.LoadLevel("Loading");
				}
				break;
			case -104:
				break;
			default:
				UIManager.Instance().MsgBoxOK(someTips[0] + errortemp, null);
				break;
			}
			isLogined = false;
		}
		else
		{
			GetSessionID ();
		}
	}

	private void On91Error()
	{
		Login ();
	}



	public void kNdCPBuyResultNotification(string info)
	{
		print(info);
	}
	
	public void kNdCPLeavePlatformNotification(string info)
	{
		bInPlatform = false;
		if (CamShotScript.Instance() != null) {
			CamShotScript.Instance().button1.SetActiveRecursively(true );
			CamShotScript.Instance().button2.SetActiveRecursively(true );
		}
		// Only in the Empty scene does leaving the platform load anything: the room when logged
		// in, otherwise a reset and the logon scene, both through Loading.
		if (Application.loadedLevelName != "Empty")
		{
			return;
		}
		DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
		if( IsLoginOK() && isLogined == true )
		{
			DogDatabase.Instance().LoadingScene = "Room";
		}
		else
		{
			DogDatabase.Instance().Reset();
			DogDatabase.Instance().LoadingScene = "Logon";
		}
		Application.LoadLevel("Loading");
	}
	
	public void kNdCPSessionInvalidNotification(string info)
	{
		print(">>>>>>>>>>>>>kNdCPSessionInvalidNotification");
		print(info);
	}
	
	public void appVersionUpdateDidFinish(string info)
	{
		print(info);
		IDictionary<string,string> strDict =  kNdCPStrToDict(info);
		int resulttemp = int.Parse(strDict["updateResult"]);
		if(resulttemp == 0)
		{
			Login();
		}
		else
		{
			string strTips = null;
			// updateResult 0 logs in, 1 to 5 show the tip at that index and anything else shows
			// tip 6, so someTips needs at least seven entries.
			if(resulttemp > 0 && resulttemp < 6)
			{
				strTips = someTips[resulttemp];
			}
			else
			{
				strTips = someTips[6];
			}
			UIManager.Instance().MsgBoxOK(strTips,null);
		}
	}
	
	public void searchPayResultInfoDidFinish(string info)
	{
		print(info);
	}

	public void SetSessionID(string info)
	{
		sessionId = info;
	}

	public void SetUserID(string info)
	{
		userId = info;
	}

	public void SetLogin(string info)
	{
		// Only the exact string "true" marks the player logged in.
		if(info == "true")
		{
			isLogined = true;
		}
		else
		{
			isLogined = false;
		}
	}

	public void backLogin(string info)
	{
		DogDatabase.Instance().Reset();
		DogDatabase.Instance().LoadingScene = "Logon";  
		Application.LoadLevel("Loading");
	}


	//login msg object--iOS
	public void OnInitPlatform(string info)  
	{
		print(">>>>>>>platform login!!!!!!!!!!");
		Login ();
	}

	//test -- android -- login
	private void OnLoginResult(string result)
	{
		Debug.Log("LoginResult=" + result);  
	}

	//test -- android -- pay
	private void OnPayResult(string result)
	{
		Debug.Log("PayResult=" + result);
		// The result is split on '|' and a second field of "1" means success, so at least two
		// fields are needed. On success with a stored order id the payment is confirmed to the
		// server and the wait indicator stays on for callback.
		string[] results = result.Split('|'); 
		if ("1" == results[1])
		{ 
			//购买成功
			if (DogDatabase.Instance().OrderID != string.Empty)
			{
				WWWForm form = new WWWForm();
				form.AddField("orderId",DogDatabase.Instance().OrderID);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Order/CmccPaySuccess",form,callback);
			}
			else 
			{//简单的购买失败.. 
				UIManager.Instance().MsgBoxOK("订单号为空",null);
			}
			UIManager.Instance().setSendWait(true);
		}
		else 
		{//简单的购买失败.. 
			UIManager.Instance().setSendWait(false);
		}
	}
	
	public void callback(bool ok,string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);   
			if(cmd.status == 0)
			{
				// A zero status sets the gold from curtGold and refreshes the money display; the
				// wait indicator is cleared on every path.
				DogDatabase.Instance().mainUser.gold = (int)cmd.data["curtGold"];
				MainUIHdl.Instance().setMoney();
				UIManager.Instance().MsgBoxOK("充值成功",null);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(text,null);
			}
		} 
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);  
	}
	
}
