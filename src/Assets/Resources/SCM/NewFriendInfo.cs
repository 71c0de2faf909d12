/*
 * Shows another player's profile card, filled from DogDatabase.Instance().lookUser, which the
 * caller must set before calling one of the five set*Friend methods. Each of those methods fills
 * the labels, experience bars, gender sprites and head texture the same way, and stores a backType
 * code that later tells returnFriend and CloseFriend which screen to go back to. AddFriend,
 * ReqVisit and openPK post the session id to the web service and turn on the send-wait state.
 * Their callbacks parse the reply with DogProtocol, update the shared DogDatabase state and turn
 * the wait off again. Awake stores the component in a static field so other screens can reach it
 * through Instance().
 */
using UnityEngine;
using System.Security.Cryptography;

public class NewFriendInfo : MonoBehaviour {
	public UILabel UserName;
	public UILabel lv;
	public UILabel dis;
	public UILabel friendlv;
	public UILabel exp;
	public UILabel friendexp;
	/// <summary>
	/// Width is driven through localScale.x; the set methods give it 155 for a full level and a
	/// height of 22.
	/// </summary>
	public UISlicedSprite expBar;
	public UISlicedSprite friendexpBar;
	public UISprite sex;
	public UITexture headTex;
	/// <summary>
	/// One button both adds and removes a friend, and this sprite shows which: pic_frilabdel when
	/// the shown user is a friend (flevel &gt; 0), pic_frilabadd when not.
	/// </summary>
	public UISprite addFriendLab;	
	public GameObject chat;
	public GameObject backObj;
	public UISprite SprGender;
	public GameObject rightObj;
	/// <summary>
	/// Active only while the shown user is a friend; Start hides it until a set method or
	/// GetAddFriend turns it on.
	/// </summary>
	public GameObject frdPk;
	/// <summary>
	/// Takes a value from 0 to 4, one per set method: 0 newfriend, 1 message, 2 leaderboard, 3
	/// Loveqin, 4 friend push. Any other value makes returnFriend and CloseFriend skip the screen
	/// switch.
	/// </summary>
	private int backType;
	
	/// <summary>
	/// Holds whichever instance ran Awake last, and stays null until one has.
	/// </summary>
	public static NewFriendInfo g_NewFriendInfo = null;
	void Awake() {
		g_NewFriendInfo = this;
	}

	// Use this for initialization
	void Start () {

		if (rightObj != null && DogDatabase.Instance() != null) {
			// Moves rightObj left by widthChange when the database exists; without it, the panel
			// keeps its scene position.
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
		}
		if (frdPk != null) {
			frdPk.SetActive(false);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static NewFriendInfo Instance() {
		return g_NewFriendInfo;
	}
	
	/// <summary>
	/// Used for backType 0. Obj is the list entry that was tapped; its child UITexture's material
	/// is reused as the head image, so no download is needed.
	/// </summary>
	public void setFriend(GameObject Obj) {
		if (backObj != null) {
			backObj.SetActiveRecursively(true);
		}
		UserName.text = DogDatabase.Instance().lookUser.name;
		lv.text = DogDatabase.Instance().lookUser.level.ToString();
		dis.text = "( " + DogDatabase.Instance().lookUser.distance + " )";
		friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
		// Multiplying before dividing keeps integer precision: exp 30 of lvupExp 120 gives
		// 155*30/120 = 4650/120 = 38, since the .75 is truncated.
		int ww = 155 * DogDatabase.Instance().lookUser.exp / DogDatabase.Instance().lookUser.lvupExp;
		expBar.transform.localScale = new Vector3(ww, 22, 1);
		exp.text = DogDatabase.Instance().lookUser.exp + "/" + DogDatabase.Instance().lookUser.lvupExp;
		if (DogDatabase.Instance().lookUser.flevel > 0) {
			// The friend bar is capped at 155: fexp 250 of flvupExp 200 gives 193, which is
			// clamped to 155.
			ww = 155 * DogDatabase.Instance().lookUser.fexp / DogDatabase.Instance().lookUser.flvupExp;
			if (ww > 155) {
				ww = 155;
			}
			friendexpBar.transform.localScale = new Vector3(ww, 22, 1);

			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabdel";
			}
			// Chat stays available whether or not the user is a friend; only frdPk and the
			// add/delete sprite change.
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(true);
			}
			friendexp.text = DogDatabase.Instance().lookUser.fexp + "/" + DogDatabase.Instance().lookUser.flvupExp;
		} else {
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabadd";
			}
			// Non-friends get an empty friend bar and a 0/0 label, whatever fexp holds.
			friendexpBar.transform.localScale = new Vector3(0, 22, 1);
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(false);
			}
			friendexp.text = "0/0";
		}
		// Gender 1 picks the male sprites; every other value, including 0, picks the female ones.
		if (DogDatabase.Instance().lookUser.gender == 1) {
			sex.spriteName = "pic_man";
			SprGender.spriteName = "pic_headman";
		} else {
			sex.spriteName = "pic_woman";
			SprGender.spriteName = "pic_headwoman";
		}
		
		if (Obj != null) {
			// The material reference is shared with the list entry, not copied, so both show the
			// same texture.
			UITexture headText = Obj.GetComponentInChildren<UITexture>();
			if (headText != null && headText.material != null) {
				headTex.enabled = true;
				headTex.material = headText.material;			
			} else {
				// With no texture to borrow, the head is hidden rather than left showing the
				// previous user's picture.
				headTex.material = null;
				headTex.enabled = false;
			}
		} else {
			headTex.material = null;
			headTex.enabled = false;
		}
		backType = 0;
	}
	/// <summary>
	/// Same filling as setFriend; backType 1 sends returnFriend and CloseFriend back through
	/// RoomUIHdl.returnMsg.
	/// </summary>
	public void setMsgFriend(GameObject Obj) {
		if (backObj != null) {
			backObj.SetActiveRecursively(true);
		}
		UserName.text = DogDatabase.Instance().lookUser.name;
		lv.text = DogDatabase.Instance().lookUser.level.ToString();
		dis.text = "( " + DogDatabase.Instance().lookUser.distance + " )";
		friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
		int ww = 155 * DogDatabase.Instance().lookUser.exp / DogDatabase.Instance().lookUser.lvupExp;
		expBar.transform.localScale = new Vector3(ww, 22, 1);
		exp.text = DogDatabase.Instance().lookUser.exp + "/" + DogDatabase.Instance().lookUser.lvupExp;
		if (DogDatabase.Instance().lookUser.flevel > 0) {
			ww = 155 * DogDatabase.Instance().lookUser.fexp / DogDatabase.Instance().lookUser.flvupExp;
			if (ww > 155) {
				ww = 155;
			}
			friendexpBar.transform.localScale = new Vector3(ww, 22, 1);
			
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabdel";
			}
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(true);
			}
			friendexp.text = DogDatabase.Instance().lookUser.fexp + "/" + DogDatabase.Instance().lookUser.flvupExp;
		} else {
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabadd";
			}
			friendexpBar.transform.localScale = new Vector3(0, 22, 1);
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(false);
			}
			friendexp.text = "0/0";
		}
		if (DogDatabase.Instance().lookUser.gender == 1) {
			sex.spriteName = "pic_man";
			SprGender.spriteName = "pic_headman";
		} else {
			sex.spriteName = "pic_woman";
			SprGender.spriteName = "pic_headwoman";
		}
		
		if (Obj != null) {
			UITexture headText = Obj.GetComponentInChildren<UITexture>();
			if (headText != null && headText.material != null) {
				headTex.enabled = true;
				headTex.material = headText.material;			
			} else {
				headTex.material = null;
				headTex.enabled = false;
			}
		} else {
			headTex.material = null;
			headTex.enabled = false;
		}
		backType = 1;
	}
	/// <summary>
	/// Same as setFriend, except that when Obj is null the head is downloaded. Until GetHead
	/// arrives the head stays hidden, and backType 2 returns to the leaderboard.
	/// </summary>
	public void setLeadBoardFriend(GameObject Obj) {
		if (backObj != null) {
			backObj.SetActiveRecursively(true);
		}
		UserName.text = DogDatabase.Instance().lookUser.name;
		lv.text = DogDatabase.Instance().lookUser.level.ToString();
		dis.text = "( " + DogDatabase.Instance().lookUser.distance + " )";
		friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
		int ww = 155 * DogDatabase.Instance().lookUser.exp / DogDatabase.Instance().lookUser.lvupExp;
		expBar.transform.localScale = new Vector3(ww, 22, 1);
		exp.text = DogDatabase.Instance().lookUser.exp + "/" + DogDatabase.Instance().lookUser.lvupExp;
		if (DogDatabase.Instance().lookUser.flevel > 0) {
			ww = 155 * DogDatabase.Instance().lookUser.fexp / DogDatabase.Instance().lookUser.flvupExp;
			if (ww > 155) {
				ww = 155;
			}
			friendexpBar.transform.localScale = new Vector3(ww, 22, 1);
			
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabdel";
			}
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(true);
			}
			friendexp.text = DogDatabase.Instance().lookUser.fexp + "/" + DogDatabase.Instance().lookUser.flvupExp;
		} else {
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabadd";
			}
			friendexpBar.transform.localScale = new Vector3(0,  22, 1);
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(false);
			}
			friendexp.text = "0/0";
		}
		if (DogDatabase.Instance().lookUser.gender == 1) {
			sex.spriteName = "pic_man";
			SprGender.spriteName = "pic_headman";
		} else {
			sex.spriteName = "pic_woman";
			SprGender.spriteName = "pic_headwoman";
		}
		
		if (Obj != null) {
			UITexture headText = Obj.GetComponentInChildren<UITexture>();
			if (headText != null && headText.material != null) {
				headTex.enabled = true;
				headTex.material = headText.material;			
			} else {
				headTex.material = null;
				headTex.enabled = false;
			}
		} else {
			headTex.material = null;
			headTex.enabled = false;
			// An empty head path means no request is sent, and the head stays hidden.
			if (DogDatabase.Instance().lookUser.head != string.Empty) {			
				// The "?reload" suffix is added to the stored path before it is sent to
				// RequestHead.
				WebNetwork.Instance().RequestHead(DogDatabase.Instance().lookUser.head + "?reload", new ImageCallback(GetHead));
			}
		}
		backType = 2;
	}
	/// <summary>
	/// Same flow as setLeadBoardFriend, including the head download when Obj is null, with backType
	/// 3.
	/// </summary>
	public void setLoveqinFriend(GameObject Obj) {
		if (backObj != null) {
			backObj.SetActiveRecursively(true);
		}
		UserName.text = DogDatabase.Instance().lookUser.name;
		lv.text = DogDatabase.Instance().lookUser.level.ToString();
		dis.text = "( " + DogDatabase.Instance().lookUser.distance + " )";
		friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
		int ww = 155 * DogDatabase.Instance().lookUser.exp / DogDatabase.Instance().lookUser.lvupExp;
		expBar.transform.localScale = new Vector3(ww, 22, 1);
		exp.text = DogDatabase.Instance().lookUser.exp + "/" + DogDatabase.Instance().lookUser.lvupExp;
		if (DogDatabase.Instance().lookUser.flevel > 0) {
			ww = 155 * DogDatabase.Instance().lookUser.fexp / DogDatabase.Instance().lookUser.flvupExp;
			if (ww > 155) {
				ww = 155;
			}
			friendexpBar.transform.localScale = new Vector3(ww, 22, 1);
			
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabdel";
			}
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(true);
			}
			friendexp.text = DogDatabase.Instance().lookUser.fexp + "/" + DogDatabase.Instance().lookUser.flvupExp;
		} else {
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabadd";
			}
			friendexpBar.transform.localScale = new Vector3(0,  22, 1);
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(false);
			}
			friendexp.text = "0/0";
		}
		if (DogDatabase.Instance().lookUser.gender == 1) {
			sex.spriteName = "pic_man";
			SprGender.spriteName = "pic_headman";
		} else {
			sex.spriteName = "pic_woman";
			SprGender.spriteName = "pic_headwoman";
		}
		
		if (Obj != null) {
			UITexture headText = Obj.GetComponentInChildren<UITexture>();
			if (headText != null && headText.material != null) {
				headTex.enabled = true;
				headTex.material = headText.material;			
			} else {
				headTex.material = null;
				headTex.enabled = false;
			}
		} else {
			headTex.material = null;
			headTex.enabled = false;
			if (DogDatabase.Instance().lookUser.head != string.Empty) {
				WebNetwork.Instance().RequestHead(DogDatabase.Instance().lookUser.head + "?reload", new ImageCallback(GetHead));
			}
		}
		backType = 3;
	}
	/// <summary>
	/// Same as setFriend, with no download fallback, and backType 4.
	/// </summary>
	public void setPushFriend(GameObject Obj) {
		if (backObj != null) {
			backObj.SetActiveRecursively(true);
		}
		UserName.text = DogDatabase.Instance().lookUser.name;
		lv.text = DogDatabase.Instance().lookUser.level.ToString();
		dis.text = "( " + DogDatabase.Instance().lookUser.distance + " )";
		friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
		int ww = 155 * DogDatabase.Instance().lookUser.exp / DogDatabase.Instance().lookUser.lvupExp;
		expBar.transform.localScale = new Vector3(ww, 22, 1);
		exp.text = DogDatabase.Instance().lookUser.exp + "/" + DogDatabase.Instance().lookUser.lvupExp;
		if (DogDatabase.Instance().lookUser.flevel > 0) {
			ww = 155 * DogDatabase.Instance().lookUser.fexp / DogDatabase.Instance().lookUser.flvupExp;
			if (ww > 155) {
				ww = 155;
			}
			friendexpBar.transform.localScale = new Vector3(ww, 22, 1);
			
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabdel";
			}
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(true);
			}
			friendexp.text = DogDatabase.Instance().lookUser.fexp + "/" + DogDatabase.Instance().lookUser.flvupExp;
		} else {
			if (addFriendLab != null) {
				addFriendLab.spriteName = "pic_frilabadd";
			}
			friendexpBar.transform.localScale = new Vector3(0, 22, 1);
			chat.SetActiveRecursively(true);
			if (frdPk != null) {
				frdPk.SetActive(false);
			}
			friendexp.text = "0/0";
		}
		if (DogDatabase.Instance().lookUser.gender == 1) {
			sex.spriteName = "pic_man";
			SprGender.spriteName = "pic_headman";
		} else {
			sex.spriteName = "pic_woman";
			SprGender.spriteName = "pic_headwoman";
		}
		
		if (Obj != null) {
			UITexture headText = Obj.GetComponentInChildren<UITexture>();
			if (headText != null && headText.material != null) {
				headTex.enabled = true;
				headTex.material = headText.material;			
			} else {
				headTex.material = null;
				headTex.enabled = false;
			}
		} else {
			headTex.material = null;
			headTex.enabled = false;
		}
		backType = 4;
	}
	/// <summary>
	/// Callback for RequestHead. On failure nothing changes, so the head stays hidden as the set
	/// method left it.
	/// </summary>
	private void GetHead(bool ok, Texture tex) {
		if (ok) {
			headTex.enabled = true;
			// The set methods clear the material before they request a download, so a new one is
			// built here with an unlit transparent shader.
			if (headTex.material == null) {
				Shader shader = Shader.Find("Unlit/Transparent Colored");
				Material mat = new Material(shader);
				headTex.material = mat;
			}
			// The texture goes into whatever material headTex holds when the reply arrives.
			headTex.material.SetTexture("_MainTex", tex);
		}
	}
	/// <summary>
	/// Goes back to the screen recorded in backType. Type 1 clears the UIManager panel and hands
	/// control to RoomUIHdl.returnMsg instead of naming a panel. backObj is hidden afterwards in
	/// every case.
	/// </summary>
	private void returnFriend() {
		if (backType == 0) {
			UIManager.Instance().Switch("Panel_newfriend");
		} else if (backType == 1) {
			UIManager.Instance().Switch(string.Empty);					
			RoomUIHdl.Instance().returnMsg();
		} else if (backType == 2) {
			UIManager.Instance().Switch("Panel_leadBoard");
		} else if (backType == 3) {
			UIManager.Instance().Switch("Panel_Loveqin");
		} else if (backType == 4) {
			UIManager.Instance().Switch("Panel_friendPush");
		}
		if (backObj != null) {
			backObj.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Leaves the card by calling the RoomUIHdl return method that matches backType. Type 1 also
	/// closes the WorldMsg input. Unlike returnFriend, it leaves backObj as it is.
	/// </summary>
	private void CloseFriend() {
		if (backType == 0) {
			RoomUIHdl.Instance().CloseFriend();
		} else if (backType == 1) {
			UIManager.Instance().Switch(string.Empty);					
			RoomUIHdl.Instance().returnMsg();
			WorldMsg.Instance().closeInput();
		} else if (backType == 2) {
			RoomUIHdl.Instance().returnLeadBoard();
		}else if (backType == 3) {
			RoomUIHdl.Instance().returnLoveqin();
		}else if (backType == 4) {
			RoomUIHdl.Instance().returnFriendPush();
		}
	}
	
	/// <summary>
	/// Does nothing if DogDatabase is missing. The current flevel decides the action: a friend is
	/// deleted and anyone else is added. Both requests send friendId and session_id, and the
	/// send-wait set here is cleared by GetAddFriend or GetDelFriend.
	/// </summary>
	void AddFriend() {
		if (DogDatabase.Instance() != null) {
			if (DogDatabase.Instance().lookUser.flevel > 0) {
				WWWForm form = new WWWForm();
				form.AddField("friendId", DogDatabase.Instance().lookUser.id);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Friend/delete", form, new ProtoCallback(GetDelFriend));
				UIManager.Instance().setSendWait(true);
			} else {
				WWWForm form = new WWWForm();
				form.AddField("friendId", DogDatabase.Instance().lookUser.id);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Friend/add", form, new ProtoCallback(GetAddFriend));
				UIManager.Instance().setSendWait(true);
			}
		}
	}
	/// <summary>
	/// When ok is false, text holds the error and is shown as it is. Status 0 means success, and
	/// the reply's data must then hold userLv, compMission and activeGift.
	/// </summary>
	private void GetAddFriend(bool ok, string text) {
		if (ok) {
			CmdBase data = DogProtocol.GetCommand(text);
			if (data.status == 0) {
				if (addFriendLab != null) {
					addFriendLab.spriteName = "pic_frilabdel";
				}
				// Sets the local friend level to 1 so the card and a later AddFriend call treat
				// the user as a friend without asking the server again.
				DogDatabase.Instance().lookUser.flevel = 1;
				friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
				chat.SetActiveRecursively(true);
				if (frdPk != null) {
					frdPk.SetActive(true);
				}
				DogDatabase.Instance().setUserLevel(data.data["userLv"]);
				// While the user guide is at ID 8, step 7, the guide advances instead of a message
				// box showing, on success and on failure alike.
				if (DogDatabase.Instance().mainUser.GuideID == 8 && DogDatabase.Instance().mainUser.GuideStep == 7) {
					UserGuide.Instance().SetGuide();
				} else {
					UIManager.Instance().MsgBoxOK(data.info, null);
				}
				// Set after each successful add or delete, so later code reading needReqFriend
				// sees that the friend data changed.
				DogDatabase.Instance().needReqFriend = true;
				DogDatabase.Instance().setTaskOver(data.data["compMission"]);
				DogDatabase.Instance().setGift(data.data["activeGift"]);
			} else {
				if (DogDatabase.Instance().mainUser.GuideID == 8 && DogDatabase.Instance().mainUser.GuideStep == 7) {
					UserGuide.Instance().SetGuide();
				} else {
					UIManager.Instance().MsgBoxOK(data.info, null);
				}
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		// Runs on every path, so the wait state set in AddFriend is always cleared.
		UIManager.Instance().setSendWait(false);
	}
	/// <summary>
	/// The reverse of GetAddFriend: on status 0 it sets flevel to 0, empties the friend bar, hides
	/// frdPk and shows a fixed success message. Any other status shows the server's info text
	/// instead.
	/// </summary>
	private void GetDelFriend(bool ok, string text) {
		if (ok) {
			CmdBase data = DogProtocol.GetCommand(text);
			if (data.status == 0) {
				if (addFriendLab != null) {
					addFriendLab.spriteName = "pic_frilabadd";
				}
				DogDatabase.Instance().lookUser.flevel = 0;
				friendlv.text = DogDatabase.Instance().lookUser.flevel.ToString();
				friendexpBar.transform.localScale = new Vector3(0, 24, 1);
				chat.SetActiveRecursively(true);
				if (frdPk != null) {
					frdPk.SetActive(false);
				}
				DogDatabase.Instance().setUserLevel(data.data["userLv"]);
				UIManager.Instance().MsgBoxOK("删除成功", null);
				DogDatabase.Instance().needReqFriend = true;
				DogDatabase.Instance().setTaskOver(data.data["compMission"]);
				DogDatabase.Instance().setGift(data.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(data.info, null);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	/// <summary>
	/// Opens the chat panel with the shown user's id and name. Enabling the TweenPosition and
	/// calling Reset replays its slide from the start, and textList is cleared so messages from an
	/// earlier conversation do not show.
	/// </summary>
	private void openChat() {
		UIManager.Instance().Switch("Panel_newChat");		
		NewChat.Instance().OpenChat(DogDatabase.Instance().lookUser.id, DogDatabase.Instance().lookUser.name, 0);
		TweenPosition tween = NewChat.Instance().gameObject.GetComponent<TweenPosition>();
		if (tween != null) {
			tween.enabled = true;
			tween.Reset();
		}
		NewChat.Instance().textList.Clear();
		NewChat.Instance().backObj.SetActiveRecursively(true);
	}
	/// <summary>
	/// Does nothing if the database is missing. If the game is already visiting this same user, it
	/// shows a fixed message and sends nothing. Otherwise it posts fid and session_id to
	/// /Friend/visit.
	/// </summary>
	public void ReqVisit() {
		if (DogDatabase.Instance() != null) {
			if (DogDatabase.Instance().visitInfo != null && DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT && DogDatabase.Instance().visitInfo.id == DogDatabase.Instance().lookUser.id) {
				UIManager.Instance().MsgBoxOK("你已经在这个好友家了", null);
				return;
			}
			WWWForm form = new WWWForm();
			form.AddField("fid", DogDatabase.Instance().lookUser.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Friend/visit", form, new ProtoCallback(GetVisit));
			UIManager.Instance().setSendWait(true);
		}
	}
	/// <summary>
	/// On success the visit data is stored, the state is set to GAMESTATE_VISIT and LoadingScene to
	/// "Visit". A fade-out then starts with EnterLoading as its callback, so loading begins only
	/// once the fade ends. The send-wait is cleared separately on each of the three paths.
	/// </summary>
	private void GetVisit(bool ok, string text) {
		if (ok) {
			CmdBase data = DogProtocol.GetCommand(text);
			if (data.status == 0) {
				DogDatabase.Instance().AddVisit(data);
				DogDatabase.Instance().setUserLevel(data.data["userLv"]);
				DogDatabase.Instance().gameState = GameState.GAMESTATE_VISIT;
				DogDatabase.Instance().LoadingScene = "Visit";
				ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
				ClipAlphaCtrl.Instance().FadeOut();
				UIManager.Instance().setSendWait(false);
				DogDatabase.Instance().setTaskOver(data.data["compMission"]);
				DogDatabase.Instance().setGift(data.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(data.info, null);
				UIManager.Instance().setSendWait(false);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
			UIManager.Instance().setSendWait(false);
		}
	}
	
	/// <summary>
	/// Asks for the shown user's pets; GetFrdQuery handles the reply.
	/// </summary>
	public void openPK() {
		if (DogDatabase.Instance() != null) {
			WWWForm form = new WWWForm();
			form.AddField("fid", DogDatabase.Instance().lookUser.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/FriendPet/query", form, new ProtoCallback(GetFrdQuery));
			UIManager.Instance().setSendWait(true);
		}		
	}
	/// <summary>
	/// AddFrdPetList runs before FriendPK.setPet so the PK panel reads the new pet list, and only
	/// then does the panel switch to Panel_PK.
	/// </summary>
	private void GetFrdQuery(bool ok, string text) {
		if (ok) {
			CmdBase data = DogProtocol.GetCommand(text);
			if (data.status == 0) {
				DogDatabase.Instance().AddFrdPetList(data);
				FriendPK.Instance().setPet();
				UIManager.Instance().Switch("Panel_PK");
				UIManager.Instance().setSendWait(false);
				DogDatabase.Instance().setTaskOver(data.data["compMission"]);
				DogDatabase.Instance().setGift(data.data["activeGift"]);
			} else {
				UIManager.Instance().MsgBoxOK(data.info, null);
				UIManager.Instance().setSendWait(false);
			}
		} else {
			UIManager.Instance().MsgBoxOK(text, null);
			UIManager.Instance().setSendWait(false);
		}
	}
}
