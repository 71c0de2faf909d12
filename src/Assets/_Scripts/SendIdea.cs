/*
 * Sends player feedback text. sendMessage filters it with checkForbid, echoes it into the text
 * list and posts it to /UserSug/send. GetMessage appends the server's hint on success.
 */
using UnityEngine;

public class SendIdea : MonoBehaviour {
	
	public static SendIdea g_SendIdea = null;
	
	public UIInput chatInput;
	
	public UITextList textList;
	
	void Awake()
	{
		g_SendIdea = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	static public SendIdea Instance(){
		return g_SendIdea;
	}
	
	private void sendMessage()
	{
		string c = string.Empty;
		c = chatInput.text;
		c = DogDatabase.Instance().checkForbid(c);
		// If the text is empty after filtering, nothing is sent and the input is left as it was.
		if(c!=string.Empty)
		{
			chatInput.text = string.Empty;
			
			// The echoed line is the user name followed by the text wrapped in NGUI colour markup.
			string name = DogDatabase.Instance().mainUser.name+(":[801818]" + c+"[-]");
			
			textList.Add(name);
			WWWForm form = new WWWForm();
			form.AddField("sugs", c);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/UserSug/send", form, new ProtoCallback(GetMessage));
			UIManager.Instance().setSendWait(true);
		}
	}
	
	private void GetMessage(bool ok, string text)
	{
		if(ok)
		{	
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				string hint = (string)cmd.data["hint"];
				textList.Add(hint);
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
}
