/*
 * A ranking-list row. OnClick forwards the row to the target's handler. ReqVisit asks to visit the
 * row's user, and GetVisit stores the visit and fades into the Visit scene.
 */
using UnityEngine;

public class SelectRankVisit : MonoBehaviour {
	public DogRank info = new DogRank();
	public GameObject target;
	public string function;
	public GameObject btnGroup;
	public Transform parent;

	// Use this for initialization
	void Start () {
		btnGroup.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnClick()
	{
		if(this.enabled && target!=null)
		{
			target.SendMessage(function, this.gameObject);
		}
	}
	
	public void ReqVisit()
	{
		// The player's own row is detected by comparing user names, and rows with uID 0 or below
		// do nothing.
		if(info!=null && info.uID>0 && info.uName!=DogDatabase.Instance().mainUser.name)
		{
			WWWForm form = new WWWForm();
			form.AddField("fid", info.uID);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Friend/visit", form, new ProtoCallback(GetVisit));
			UIManager.Instance().setSendWait(true);
		}
		else if(info!=null && info.uID>0 && info.uName==DogDatabase.Instance().mainUser.name)
		{
			UIManager.Instance().MsgBoxOK("不可以访问自己家哦！", null);
		}
	}
	
	/// <summary>
	/// On success it records the visit, switches the game state and registers EnterLoading before
	/// starting the fade.
	/// </summary>
	private void GetVisit(bool ok, string text)
	{
		if(ok)
		{	
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				DogDatabase.Instance().AddVisit(cmd);
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				DogDatabase.Instance().gameState = GameState.GAMESTATE_VISIT;
				DogDatabase.Instance().LoadingScene = "Visit";
				ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
				ClipAlphaCtrl.Instance().FadeOut();	
				UIManager.Instance().setSendWait(false);
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info, null);
				UIManager.Instance().setSendWait(false);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
			UIManager.Instance().setSendWait(false);
		}
	}
	
	private void SelPos()
	{
		// sID is taken as 9999 plus a position. For example, sID 10002 gives 3, which is used only
		// if it lies between 1 and BeautyContestNum; the value is then restored to 10002 for
		// RefreashPos.
		int num = info.sID-9999;
		if(num<1 || num>DogDatabase.Instance().BeautyContestNum)
		{
			return;
		}
		num+=9999;
		XuanMei.Instance().RefreashPos(num);
		// Fades out with FadeIn as the callback, and moves the parent panel to x 2000.
		ClipAlphaCtrl.Instance().SetCallback(ClipAlphaCtrl.Instance().FadeIn);
		ClipAlphaCtrl.Instance().FadeOut();
		Vector3 vec = new Vector3(2000,0,-20);
		parent.localPosition = vec;
	}
}
