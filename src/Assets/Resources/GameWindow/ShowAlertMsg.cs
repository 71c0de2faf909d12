/*
 * Shows server alert messages one at a time in a single panel and reports the player's answer back
 * to the server. checkMsg fetches the list when the user's message counter exceeds the cached
 * list; otherwise it shows the head of DogDatabase.AlertMsgList. showMsg splits tab-separated
 * extra data off the text according to message type, picks OK or Yes/No buttons, and moves the
 * panel on screen. Answering posts an operation code for the head message. The reply removes that
 * message, decrements the counter, and then changes scene, opens the furniture pack or shows the
 * next message.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;


public class ShowAlertMsg : MonoBehaviour 
{
	public UILabel MsgLab;
	public GameObject NoBtn;
	public GameObject YesBtn;
	public GameObject OKBtn;
	public UITexture myDogHead;
	public UITexture frdDogHead;
	public UILabel rewardCoin;
	public GameObject rewardGroup;
	public UISprite rewardSpr;
	
	/// <summary>
	/// Child named CupGroup under rewardGroup, found in Start and shown only for rank 1.
	/// </summary>
	private Transform rewardCup;
	private AlertMsg nowShow;
	/// <summary>
	/// Flags set when a message is answered and read by the reply callback to pick a follow-up: the
	/// pregnant scene, the baby room, or opening the pack after a rank 1 reward.
	/// </summary>
	private bool startPregnant;
	private bool enterBabyRoom;
	private bool bNumOne;
	private int myId;
	private int frdId;
	
	public static ShowAlertMsg g_ShowAlertMsg;
	
	void Awake()
	{
		g_ShowAlertMsg = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		if (myDogHead != null && frdDogHead != null)
		{
			// Each head gets its own copy of the material, so setting one head's texture does not
			// change the other or any other user of the shared material.
			Material mat = Instantiate(myDogHead.material) as Material;
			myDogHead.material = mat;
			Material mat2 = Instantiate(frdDogHead.material) as Material;
			frdDogHead.material = mat2;		
		}
		if (rewardCoin != null || rewardGroup != null)
		{
			rewardGroup.SetActive(false);
			rewardCup = rewardGroup.transform.FindChild("CupGroup");
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public static ShowAlertMsg Instance()
	{
		return g_ShowAlertMsg;
	}
	
	public void checkMsg()
	{
		// AlertMsgNum is the count the server reports. When it is larger than the cached list, the
		// whole list is fetched again; otherwise the cached head is shown without a request.
		if (DogDatabase.Instance().mainUser.AlertMsgNum > DogDatabase.Instance().AlertMsgList.Count) 
		{
			ReqAlertMsg();
		}
		else
		{
			showMsg();
		}
	}
	
	private void ReqAlertMsg()
	{
		WWWForm form = new WWWForm();
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/AlertMsg/query", form, new ProtoCallback(GetAlertMsg));
		UIManager.Instance().setSendWait(true);		
	}
	
	private void GetAlertMsg(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				// The cached list is replaced rather than merged, with messages kept in reply
				// order.
				DogDatabase.Instance().AlertMsgList.Clear();
				var msgData = cmd.data["msgs"];
				
				if (msgData.Count > 0)
				{
					for (int i=0 ; i<msgData.Count ; i++)
					{
						AlertMsg alertMsg = new AlertMsg();
						alertMsg.id = (int)msgData[i]["msid"];
						alertMsg.type = (int)msgData[i]["type"];
						alertMsg.info = (string)msgData[i]["msg"];
						DogDatabase.Instance().AlertMsgList.Add(alertMsg);
					}
				}
				// Called even when the reply holds no messages; showMsg then does nothing.
				showMsg();
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);

		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void showMsg()
	{
		// With an empty list the panel stays where it is.
		if (DogDatabase.Instance().AlertMsgList.Count > 0) 
		{
			nowShow = (AlertMsg)(DogDatabase.Instance().AlertMsgList[0]);
			if (nowShow.type == 4)
			{
				char[] sp = "\t".ToCharArray();
				string[] strs = nowShow.info.Split(sp);
				if (strs.Length >= 2)
				{
					// Overwrites the stored text so the extra fields no longer show, which also
					// means a later parse of the same message finds only one part.
					nowShow.info = strs[0];
					int dogId = int.Parse(strs[1]);
					if (dogId > 0)
					{
						DogInfo dgdg = DogDatabase.Instance().GetDog(dogId);
						if (dgdg != null && dgdg.bornTime == 0)
						{
							dgdg.bornTime = RunMgr.Instance().GetSyncTime() + 259200; // time + 72小时，用于显示孵蛋倒数
							DogNeed.Instance().checkDogNeed();
						}
					}
				}
			}
			if (nowShow.type == 1)
			{
				if (myDogHead != null && frdDogHead != null) 
				{
					myDogHead.transform.parent.gameObject.SetActive(true);
					char[] sp = "\t".ToCharArray();
					string[] strs = nowShow.info.Split(sp);
					// Type 1 text holds the message, the own head id and the friend head id, split
					// by tabs. With fewer than three parts, the ids from the previous message are
					// reused for the textures.
					if (strs.Length >= 3)
					{
						nowShow.info = strs[0];
						myId = int.Parse(strs[1]);
						frdId = int.Parse(strs[2]);			
					}
					Texture head = Resources.Load("Texture/MainHead/mainhead_"+myId) as Texture;
					Texture head2 = Resources.Load("Texture/MainHead/mainhead_"+frdId) as Texture;
					myDogHead.material.SetTexture("_MainTex", head);
					frdDogHead.material.SetTexture("_MainTex", head2);
				}
			}
			else
			{
				if (myDogHead != null && frdDogHead != null)
				{
					myDogHead.transform.parent.gameObject.SetActive(false);
				}
			}

			if (nowShow.type == 6)
			{
				char[] sp = "\t".ToCharArray();
				string[] strs = nowShow.info.Split(sp);
				if (strs.Length >= 2)
				{
					nowShow.info = strs[0];
					// Type 6 carries a rank: rank 0 hides the reward row, and any other rank shows
					// the coin amount from GetRewardCoin.
					int rank = int.Parse(strs[1]);
					if (rank != 0)
					{
						rewardGroup.SetActive(true);
						rewardCoin.text = "x " + GetRewardCoin(rank);
                        if (rank == 1)
                        {
                            if (rewardCup != null)
                            {
                                rewardCup.gameObject.SetActive(true);
                            }
                            // Rank 1 shows the cup and centres the coin row; other ranks hide the
                            // cup and shift the row left.
                            rewardCoin.transform.parent.localPosition = Vector3.zero;
                            // Makes the next successful answer open the furniture pack instead of
                            // showing the next message.
                            bNumOne = true;
                        }
                        else
                        {
                            if (rewardCup != null)
                            {
                                rewardCup.gameObject.SetActive(false);
                            }
                            rewardCoin.transform.parent.localPosition = new Vector3(-98.7203f, 0, 0);
                        }
					}
					else
					{
						rewardGroup.SetActive(false);
					}
				}
				
			}
			else
			{
				rewardGroup.SetActive(false);
			}
			
			MsgLab.text = nowShow.info;
			
			// Cleared for each shown message so an earlier answer's flag does not carry over.
			startPregnant = false;
			// Types 0, 4, 5 and 6 show only OK; every other type asks yes or no.
			if (nowShow.type == 0 || nowShow.type == 4 || nowShow.type == 6 || nowShow.type == 5) 
			{
				YesBtn.SetActiveRecursively(false);
				NoBtn.SetActiveRecursively(false);
 				OKBtn.SetActiveRecursively(true);
			}
			else
			{
				YesBtn.SetActiveRecursively(true);
				NoBtn.SetActiveRecursively(true);
				OKBtn.SetActiveRecursively(false);
			}	
			
			// This position shows the panel; the hide position used elsewhere is (-1000, 2000,
			// -40).
			gameObject.transform.localPosition = new Vector3(0, 0, -40);
		}
	}
	
	private void sendOK()
	{
		WWWForm form = new WWWForm();
		form.AddField("msid", nowShow.id);
		
		// Operation 0 acknowledges the message.
		form.AddField("opera", 0);		
		
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/AlertMsg/operation", form, new ProtoCallback(GetSendAlertMsg));
		UIManager.Instance().setSendWait(true);	
	}
	
	private void sendYes()
	{
		WWWForm form = new WWWForm();
		form.AddField("msid", nowShow.id);
		// Yes maps type 1 to 1, type 2 to 3, type 3 to 5 (also flagging the pregnant scene) and
		// type 5 to 0 (also flagging the baby room); other types send no opera field.
		if (nowShow.type == 1) 
		{
			form.AddField("opera", 1);
		}
		else if (nowShow.type == 2)
		{
			form.AddField("opera", 3);
		}
		else if (nowShow.type == 3)
		{
			form.AddField("opera", 5);
			startPregnant = true;
		}
		else if (nowShow.type == 5)
		{
			form.AddField("opera", 0);
			enterBabyRoom = true;
		}
		
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/AlertMsg/operation", form, new ProtoCallback(GetSendAlertMsg));
		UIManager.Instance().setSendWait(true);	
	}
	
	private void sendNo()
	{
		WWWForm form = new WWWForm();
		form.AddField("msid", nowShow.id);
		// No maps type 1 to 2, type 2 to 4, and types 3 and 5 to 0.
		if (nowShow.type == 1) 
		{
			form.AddField("opera", 2);
		}
		else if (nowShow.type == 2)
		{
			form.AddField("opera", 4);
		}
		else if (nowShow.type == 3 || nowShow.type == 5)
		{
			form.AddField("opera", 0);
		}		
		
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/AlertMsg/operation", form, new ProtoCallback(GetSendAlertMsg));
		UIManager.Instance().setSendWait(true);	
	}
	
	private void GetSendAlertMsg(bool ok, string text)
	{
		if (ok) {
			
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
				if (cmd.info != string.Empty)
				{
					UIManager.Instance().MsgBoxOK(cmd.info, null);
				}
                // The answered message is the list head, so removing index 0 and decrementing the
                // counter keeps checkMsg's comparison in step.
                DogDatabase.Instance().AlertMsgList.Remove(DogDatabase.Instance().AlertMsgList[0]);
                DogDatabase.Instance().mainUser.AlertMsgNum--;
								
								
				gameObject.transform.localPosition = new Vector3(-1000, 2000, -40);
				nowShow = null;
				
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);	
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			
				// Only one follow-up runs: the pregnancy scene load, the baby room request,
				// opening the pack for a rank 1 reward, or else the next message.
				if (startPregnant)
				{
					DogDatabase.Instance().todayNum = (int)cmd.data["todayNum"];
					DogDatabase.Instance().roomID = (string)cmd.data["roomId"];
					DogDatabase.Instance().LoadingScene = "Pregnant";
					ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
					ClipAlphaCtrl.Instance().FadeOut();	
				}
				else if (enterBabyRoom)
				{
					SendBabyRoom();
				}
                else if(bNumOne)
                {
                    RoomUIHdl.Instance().OnPressMainMenu();
                    RoomUIHdl.Instance().OpenPack();
                    NewPackScript.Instance().OpenJiaJuForBeauty();
                    bNumOne = false;
                }
				else
				{
					showMsg();
				}
			}
			else
			{
                // A non-zero status still drops the message and moves on, while a failed request
                // keeps it as the head.
                UIManager.Instance().MsgBoxOK(cmd.info, null);
                DogDatabase.Instance().AlertMsgList.Remove(DogDatabase.Instance().AlertMsgList[0]);
                DogDatabase.Instance().mainUser.AlertMsgNum--;


                gameObject.transform.localPosition = new Vector3(-1000, 2000, -40);
                nowShow = null;
                showMsg();
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);

		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Hides the panel without telling the server, so showMsg puts the same head message up again
	/// straight away.
	/// </summary>
	private void CloseAlertMsg()
	{
		gameObject.transform.localPosition = new Vector3(-1000, 2000, -40);
		nowShow = null;
		showMsg();		
	}
	
	private void SendBabyRoom()
	{
		WWWForm form = new WWWForm();
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Mate/babyRoom", form, new ProtoCallback(GetBabyRoom));
		UIManager.Instance().setSendWait(true);		
	}
	
	private void GetBabyRoom(bool ok, string text)
	{
		if (ok) {
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0) {
                // Baby data is stored before the scene fade starts.
                DogDatabase.Instance().addBaby(cmd.data["babies"]);
				
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);	
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
				GoToBabyRoom();
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);

		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void GoToBabyRoom()
	{						
		DogDatabase.Instance().LoadingScene = "BabyRoom";
		// LoadingScene is set before the fade starts, and EnterLoading is registered to run from
		// the fade.
		ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
		ClipAlphaCtrl.Instance().FadeOut();	
	}
	
	private int GetRewardCoin(int rank)
	{
		// Ranks 1 to 10 use the gold sprite and 11 to 20 the silver one; other ranks keep the
		// current sprite. Amounts: rank 1 gives 500, 2 gives 200, 3 gives 100, 4 to 10 give 50, 11
		// to 20 give 8000, and anything else 0.
		if (rank > 0 && rank <= 10)
		{
			rewardSpr.spriteName = "pic_gold";
		}
		else if (rank >= 11 && rank <= 20)
		{
			rewardSpr.spriteName = "pic_silver";
		}
		
		if (rank == 1)
		{
			return 500;
		}
		else if (rank == 2)
		{
			return 200;
		}
		else if( rank == 3)
		{
			return 100;
		}
		else if (rank >= 4 && rank <= 10)
		{
			return 50;
		}
		else if (rank >= 11 && rank <= 20)
		{
			return 8000;
		}
		else return 0;
	}
}
