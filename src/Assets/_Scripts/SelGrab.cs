/*
 * A clickable litter object in the player's own home or in a visited friend's home. OnRaySel sends
 * a sweep request to one of three endpoints, chosen by bGuide and bMine. A successful reply sets
 * bClear and plays the "clear" animation once. Update then waits for the animation to stop, shows
 * any item received and destroys the object.
 */
using UnityEngine;

public class SelGrab : MonoBehaviour {
	/// <summary>
	/// Litter id sent as gid and matched against the garbs lists.
	/// </summary>
	public int GrabType = -1;
	public bool bMine = true;
	
	public bool bClear = false;
	private int id;
	private int num;
	/// <summary>
	/// bGetItem, id and num are set by the sweep callbacks when the reply includes an item, and
	/// Update reads them.
	/// </summary>
	private bool bGetItem = false;
	public bool bGuide = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The object remains until a sweep succeeds and its clear animation has finished playing.
		if(bClear && !this.animation.isPlaying)
		{
			if(bGetItem)
			{
				ItemBase item = DogDatabase.Instance().getItemBase(id);
				if(item!=null)
					UIManager.Instance().setDialogMessage("获取 "+item.name+" "+num);
			}
			Destroy(this.gameObject);
		}	
	}
	
	private void OnRaySel()
	{
		// Once a sweep has succeeded, further clicks are ignored.
		if(bClear) return;
		if(bGuide)
		{
			WWWForm form = new WWWForm();
			form.AddField("operating", "GuideGarb");
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/userAction", form, new ProtoCallback(getSend));
			UIManager.Instance().setSendWait(true);
		}
		else
		{
			if(bMine)
			{
				WWWForm form = new WWWForm();
				form.AddField("gid", GrabType);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Home/sweep", form, new ProtoCallback(GetClear));
				UIManager.Instance().setSendWait(true);
			}
			else
			{
				WWWForm form = new WWWForm();
				form.AddField("gid", GrabType);
				form.AddField("fid", DogDatabase.Instance().visitInfo.id);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Friend/sweep", form, new ProtoCallback(GetFriendClear));
				UIManager.Instance().setSendWait(true);
			}
		}
	}
	
	/// <summary>
	/// Handles the guide sweep. On failure no message is shown and the object stays.
	/// </summary>
	private void getSend(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				this.gameObject.animation.wrapMode = WrapMode.Once;
				this.gameObject.animation.Play("clear");
				bClear = true;
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void GetClear(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				// Removes the first of the first five garbs entries that equals GrabType.
				// ArrayList.Remove drops the first element equal to that value.
				for(int i=0; i<5; i++)
				{
					int garb = (int)DogDatabase.Instance().mainUser.garbs[i];
					if(garb==GrabType)
					{
						DogDatabase.Instance().mainUser.garbs.Remove(DogDatabase.Instance().mainUser.garbs[i]);
						break;
					}
				}
				DogDatabase.Instance().mainUser.money = (int)cmd.data["currentMoney"];
				LitJson.JsonData datas = cmd.data["getItems"];
				if(datas.Count>0)
				{
					// getItems is read as a single object holding id and num, not as a list.
					id = (int)datas["id"];
					num = (int)datas["num"];
					bGetItem = true;
				}
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				bClear = true;
				UIManager.Instance().setSendWait(false);
				this.gameObject.animation.wrapMode = WrapMode.Once;
				this.gameObject.animation.Play("clear");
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
	
	private void GetFriendClear(bool ok, string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				// In the friend's list the swept slot is set to -1 instead of being removed, so
				// the other entries keep their indexes.
				for(int i=0; i<5; i++)
				{
					if(DogDatabase.Instance().visitInfo.garbs[i]==GrabType)
					{
						DogDatabase.Instance().visitInfo.garbs[i] = -1;
						break;
					}
				}
				
				DogDatabase.Instance().mainUser.money = (int)cmd.data["currentMoney"];
				LitJson.JsonData datas = cmd.data["getItems"];
				if(datas.Count>0)
				{
					id = (int)datas["id"];
					num = (int)datas["num"];
					bGetItem = true;
				}
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				// Sweeping a friend's home also updates the friend level from flv.
				DogDatabase.Instance().setFriendLevel(cmd.data["flv"]);
				bClear = true;
				UIManager.Instance().setSendWait(false);
				this.gameObject.animation.wrapMode = WrapMode.Once;
				this.gameObject.animation.Play("clear");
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
}
