/*
 * Runs the bonus panel, where gold is spent for silver a limited number of times. OpenFuli blanks
 * the labels and asks the server how many openings remain. GetFuli and GetOpenFuli both store
 * remNum and rewrite the count, price and button texts from the reply. Send checks remNum: above
 * zero it requests an opening, and at zero it closes the panel through RoomUIHdl.
 */
using UnityEngine;
using LitJson;

public class FuliScript : MonoBehaviour
{
	public static FuliScript m_FuliScript;
	public UILabel leftNum;
	public UILabel money;
	public UILabel btn;
	
	/// <summary>
	/// The remaining count last reported by the server. It is 0 until the first reply, so pressing
	/// Send before then closes the panel.
	/// </summary>
	int remNum;
	
	private void Awake()
	{
		m_FuliScript = this;
	}

	public static FuliScript Instance()
	{
		return m_FuliScript;
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	//打开福利界面
	public void OpenFuli()
	{
		leftNum.text = string.Empty;
		money.text = string.Empty;
		// The button text is reset here, before any reply arrives.
		btn.text = "确定";
		
		WWWForm form = new WWWForm();
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		UIManager.Instance().setSendWait(true);
		WebNetwork.Instance().Request("/User/queryBonusNum", form, new ProtoCallback(GetFuli));
	}

	void GetFuli( bool ok, string text )
	{
		if( ok )
		{
			CmdBase rt = DogProtocol.GetCommand( text );
			if( rt.status == 0 )
			{
				int curtNum = (int)rt.data["curtNum"];
				remNum = (int)rt.data["remNum"];
				
				leftNum.text = "今日剩余次数： " + remNum + " 次";
				int nextGold = (int)rt.data["nextGold"];
				int nextMoney = (int)rt.data["nextMoney"];
				// When no openings remain, the count label is blanked and the button text switches
				// to closing.
				if( remNum == 0 )
				{
					btn.text = "关　闭";
					money.text = "今日开启次数已完！";
					leftNum.text = string.Empty;
				}
				else
				{
					btn.text = "开　启";
					// nextGold is the cost and nextMoney the reward of the next opening.
					money.text = "你可以花费 " + nextGold + " 金币 \n 获得 " + nextMoney + " 银币";
				}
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

	//关闭福利界面
	public void CloseFuli()
	{
		UIManager.Instance().Switch( string.Empty );
	}

	//福利开启
	void Send()
	{
		if( remNum > 0 )
		{
			WWWForm form = new WWWForm();
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			UIManager.Instance().setSendWait(true);
			WebNetwork.Instance().Request("/User/openBonus", form, new ProtoCallback(GetOpenFuli));
		}
		else
		{
			RoomUIHdl.Instance().CloseFuli();
		}
	}

	void GetOpenFuli( bool ok, string text )
	{
		if( ok )
		{
			CmdBase rt = DogProtocol.GetCommand( text );
			if( rt.status == 0 )
			{
				int addmoney = (int)rt.data["addMoney"];
				
				UIManager.Instance().setDialogMessage("你获得了" + addmoney + "银币");
				
				// Gold and silver are replaced with the server's totals rather than adjusted
				// locally, then the money display is refreshed.
				DogDatabase.Instance().mainUser.gold = (int)rt.data["curtGold"];
				DogDatabase.Instance().mainUser.money = (int)rt.data["curtMoney"];
				MainUIHdl.Instance().setMoney();
				
				int curtNum = (int)rt.data["curtNum"];
				remNum = (int)rt.data["remNum"];
				
				// The remaining-count label is shown only while openings remain.
				if( remNum > 0 )
				{
					leftNum.text = "今日剩余次数： " + remNum + " 次";
				}
				else
				{
					leftNum.text = string.Empty;
				}
				
				int nextGold = (int)rt.data["nextGold"];
				int nextMoney = (int)rt.data["nextMoney"];
				if( remNum == 0 )
				{
					btn.text = "关闭";
					money.text = "今日开启次数已完！";
				}
				else
				{
					btn.text = "开启";
					money.text = "你可以花费 " + nextGold + " 金币 \n 获得 " + nextMoney + " 银币";
				}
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
}
