/*
 * Drives the login scene's UI: the intro, logon, register, nickname and pet-creation panels, plus
 * the help, about and settings overlays. Button handlers read the current panel's inputs and post
 * WWWForm requests through WebNetwork, and each request has a matching callback that parses the
 * reply with DogProtocol and fills DogDatabase. Login can follow two chains: the stored account
 * with its login key, or guest creation followed by login. A successful login then leads to the
 * nickname panel, the pet-creation panels or the Room scene, depending on what the reply already
 * contains. maskPanel and UIManager's send-wait flag are turned on when a request starts and
 * cleared by its callback or by dismissing the error box.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using LitJson;
using System.Security.Cryptography;

public class LogonUIHdl : MonoBehaviour
{
	/// <summary>
	/// Enabled while a login, register or create request is outstanding. It is disabled again by a
	/// successful callback or by OnLoginError when an error box is dismissed.
	/// </summary>
	public BoxCollider maskPanel;
	
	/// <summary>
	/// Index into dogTypes of the pet type being previewed. It starts at -1 so the first
	/// OnSelPetType(0) is not skipped as a repeat.
	/// </summary>
	private int selPetIndex = -1;
	/// <summary>
	/// Veins value copied from the selected DogType in OnSelPetType and later sent by setPet.
	/// </summary>
	private int selPetVeins;
	
	public DogType selPetTypeInfo;
	public GameObject ShowDog;
	
	public UITexture [] DogTex;
	public GameObject Back;
	public GameObject SelPet;
	
	public UILabel myGold;
	public UITexture CreateDogTex;
	
	public AudioSource BackAudio;
	public AudioClip createClip;
	
	public Camera UICam;
	public UITexture BackTex;
	
	/// <summary>
	/// Accumulated UV offset for the scrolling background. It only ever grows.
	/// </summary>
	private Vector2 temp = new Vector2(0,0);
	
	public GameObject TestObj;
	public GameObject[] buttonList;
	/// <summary>
	/// Index of the one button in buttonList that is currently active. addBtn and redBtn keep it in
	/// the range 0..5.
	/// </summary>
	private int btnNum = 0;
	public GameObject HelpObj;
	public GameObject AboutObj;
	public GameObject EditObj;
	public UICheckButton cbBg_music;
	public UISprite SprBg_music;
	
	
	/// <summary>
	/// Registers the billing plugin's login listener before any scene UI runs. If background music
	/// is off in DogDatabase, only BackAudio is disabled here; the global listener volume is left
	/// as it is.
	/// </summary>
	void Awake()
	{
		Debug.Log("InitApp");
		CmBillingAndroid.Instance.InitializeApp();
		CmBillingAndroid.Instance.SetExternalArguments("Login");
		CmBillingAndroid.Instance.SetLoginListener("MyMsgObj","OnLoginResult");
		
		if( !DogDatabase.Instance().bg_music )
		{
			BackAudio.enabled = false;
		}
	}
	
	void Start()
	{		
		UIManager.Instance().Switch("Panel_intro");
				
		maskPanel.enabled = false;
		
		TestObj.SetActiveRecursively( false );
		
        // widthChange is 480 minus 320 times the long side over the short side, so orientation
        // does not matter. At 960x640 (3:2) it is 480 - 480 = 0. At 800x480 it is 480 - 533.3,
        // about -53.3, so the value goes negative as the screen gets wider than 3:2.
        if (UICam != null && DogDatabase.Instance() != null)
        {
            if (UICam.pixelRect.width > UICam.pixelRect.height)
            {
                DogDatabase.Instance().widthChange = 480f - 320f * UICam.pixelRect.width / UICam.pixelRect.height;
            }
            else
            {
                DogDatabase.Instance().widthChange = 480f - 320f * UICam.pixelRect.height / UICam.pixelRect.width;
            }
        }
		
        // Clones the material so that the offset set in Update changes only this texture, not
        // every user of the shared material asset.
        Material newMat = UnityEngine.Object.Instantiate(BackTex.material) as Material;
        BackTex.material = newMat;
	}
	
	void Update()
	{
		// Scrolls the background horizontally by 0.03 UV units per second of frame time.
		temp.x += Time.deltaTime * 0.03f;
		BackTex.material.SetTextureOffset("_MainTex",temp);
	}
	void OnClickIntroLogon()
	{
		UIManager.Instance().Switch("Panel_logon");
	}	
	
	/// <summary>
	/// Logs in automatically. PlayerPrefs.GetString returns an empty string when the key is
	/// missing, so on a first run the guest branch is taken. Otherwise the saved account and
	/// loginKey are posted to /Account/login.
	/// </summary>
	void OnClickAutoLogon()
	{				
		AccountInfo acc = DogDatabase.Instance().accInfo;
		acc.account = PlayerPrefs.GetString("account");
		if (acc.account != string.Empty )
		{
			acc.loginKey = PlayerPrefs.GetString("loginKey");
			
			WWWForm form = new WWWForm();
			form.AddField("account",acc.account);
			form.AddField("loginKey",acc.loginKey);
            form.AddField("clientVersion", DogDatabase.Instance().clientVersion);
			WebNetwork.Instance().Request("/Account/login",form,new ProtoCallback(OnWebLogin));
		}
		else // 自动匿名登陆
		{
			// Requests a fresh guest account. OnWebGetQuest saves it and then chains into the same
			// /Account/login request, so both paths end in OnWebLogin.
			WebNetwork.Instance().Request("/Account/getGuest",new ProtoCallback(OnWebGetQuest)); 			
			
			maskPanel.enabled = true;
		}
		UIManager.Instance().setSendWait( true );
	}
	
	/// <summary>
	/// Deletes the stored credentials, so the next OnClickAutoLogon takes the guest path.
	/// </summary>
	void OnLogonOut() 
	{		
		PlayerPrefs.DeleteKey("account");
		PlayerPrefs.DeleteKey("loginKey");
	}	
	
	/// <summary>
	/// Handles the guest-account reply. On status 0 it stores and persists the account and key,
	/// then immediately posts a login with them. Any failure shows the reply text and clears the
	/// send-wait flag.
	/// </summary>
	void OnWebGetQuest(bool ok,string text)
	{		
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				AccountInfo acc = DogDatabase.Instance().accInfo;
				acc.account = (string)cmd.data["account"];
				acc.loginKey = (string)cmd.data["loginKey"];
				// Persisted before the login request, so the guest account survives even if the
				// login that follows fails.
				PlayerPrefs.SetString("account",acc.account);
				PlayerPrefs.SetString("loginKey",acc.loginKey);
                PlayerPrefs.Save();
				
				WWWForm form = new WWWForm();
				form.AddField("account",acc.account);
				form.AddField("loginKey",acc.loginKey);
                form.AddField("clientVersion", DogDatabase.Instance().clientVersion);
				WebNetwork.Instance().Request("/Account/login",form,new ProtoCallback(OnWebLogin));
				UIManager.Instance().setSendWait( true );
			}
			else
			{
				UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
				UIManager.Instance().setSendWait( false );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
			UIManager.Instance().setSendWait( false );
		}
	}
	
	void OnBtnBackIntro()
	{
		UIManager.Instance().Switch("Panel_intro");
	}
	
	void OnLogonBtnRegist()
	{
		UIManager.Instance().Switch("Panel_regist");
	}
	
	void OnBtnBackLogon()
	{
		UIManager.Instance().Switch("Panel_logon");
	}
	
	/// <summary>
	/// Manual login: collects the account and password from the inputs named InputAcc and InputPwd
	/// on the current panel. Only a hash of the password is posted.
	/// </summary>
	void OnBtnSendLogon()
	{
		GameObject curPanel = UIManager.Instance().GetCurPanel();
		if ( curPanel != null)
		{
            // 处理账号登录
			string account = string.Empty;
			string password = string.Empty;			
            UIInput[] inputList = curPanel.GetComponentsInChildren<UIInput>();
			foreach (UIInput input in inputList)
			{
				if (input.name == "InputAcc")
				{
					account = input.text;
				}
				else if (input.name == "InputPwd")
				{
					// The password becomes the MD5 of its bytes, written as 32 lowercase hex
					// characters (two per hash byte).
					MD5 md5 = new MD5CryptoServiceProvider();                      
                	byte[] pFileBytes = System.Text.Encoding.Default.GetBytes(input.text);                  
                	byte[] hash = md5.ComputeHash(pFileBytes);                      
                	foreach (byte bytehash in hash) 
					{
                    	password += bytehash.ToString("x2");                      
                	}
				}
			}
			
			WWWForm form = new WWWForm();
			form.AddField("account",account);
			form.AddField("password",password);
            form.AddField("clientVersion", DogDatabase.Instance().clientVersion);
			WebNetwork.Instance().Request("/Account/login",form,new ProtoCallback(OnWebLogin));
			maskPanel.enabled = true;
		}
	}
	
	/// <summary>
	/// Shared dismiss handler for every error or info box in this class. It only releases
	/// maskPanel.
	/// </summary>
	void OnLoginError()
	{
		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Central login handler. It stores the session and account data, then branches. With no user
	/// it goes to nickname creation. With a user but no pets it goes to the Create scene. Otherwise
	/// it loads pets, rewards and messages and enters the Room scene. A non-empty versionHint
	/// inserts a yes/no box before each of the three destinations.
	/// </summary>
	void OnWebLogin(bool ok, string text) 
	{
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				AccountInfo acc = DogDatabase.Instance().accInfo;
				acc.session_id = (string)cmd.data["session_id"];
                // The server time is handed to RunMgr before anything else that may depend on
                // synced time.
                acc.serverTime = (int)cmd.data["serverTime"];
                RunMgr.Instance().SetSyncTime(acc.serverTime);
					acc.account = (string)cmd.data["account"];
					acc.loginKey = (string)cmd.data["loginKey"];
					acc.userId = (int)cmd.data["userId"];
					acc.nickname = (string)cmd.data["nickname"];
					acc.gender = (int)cmd.data["gender"];
                    string strVersionHint = (string)cmd.data["versionHint"];
					
					// The stored credentials are rewritten only when the returned account differs
					// from the saved one.
					string oldAccount = PlayerPrefs.GetString("account");
					if (oldAccount != acc.account)
					{
						PlayerPrefs.SetString("account",acc.account);
						PlayerPrefs.SetString("loginKey",acc.loginKey);
                        PlayerPrefs.Save();
					}
					
					// Set to CREATE first. It is raised to ROOM only on the path that enters the
					// room.
					DogDatabase.Instance().gameState = GameState.GAMESTATE_CREATE;
					
					JsonData userlist = cmd.data["user"];
					if (userlist.Count == 0)
					{
                        if (strVersionHint != string.Empty)
                        {
                            // SetUser continues to the nickname panel only when the box returns
                            // false.
                            UIManager.Instance().MsgBoxYesNo(strVersionHint, new OnYesnoMsg(SetUser));
                        }
                        else
                        {
                            UIManager.Instance().Switch("Panel_SetUser");
                        }
					}
					else
					{   
						// If AddUser returns null, the handler stops here with its own error box
						// and clears the send-wait flag, because the return skips the final
						// setSendWait.
						UserInfo user = DogDatabase.Instance().AddUser(acc.userId,acc.nickname,userlist);
						if (user == null )
						{
							UIManager.Instance().MsgBoxOK( "创建角色失败", new OnBtnMsg(OnLoginError) ); 
							UIManager.Instance().setSendWait( false );
							return;
						}
                        // Copies the server's settings flags onto mainUser, which AddUser has just
                        // set up.
                        JsonData config = cmd.data["sysConfig"];
                        DogDatabase.Instance().mainUser.hour_24 = (int)config["hour_24"];
                        DogDatabase.Instance().mainUser.bg_music = (int)config["bg_music"];
                        DogDatabase.Instance().mainUser.auto_save = (int)config["auto_save"];
                        DogDatabase.Instance().mainUser.push_notify = (int)config["push_notify"];
                        DogDatabase.Instance().mainUser.add_friend_valid = (int)config["add_friend_valid"];
						 
						JsonData dogCount = cmd.data["pets"];
						if (dogCount.Count == 0)
						{							
                            if (strVersionHint != string.Empty)
                            {
                                UIManager.Instance().MsgBoxYesNo(strVersionHint, new OnYesnoMsg(SetDog));
                            }
                            else
                            {
							    DogDatabase.Instance().LoadingScene = "Create";
							    Application.LoadLevel("Loading");
                            }
						}
						else
						{							
							// Loads at most the first three pets from the reply. A null from
							// AddDog aborts the rest of the login.
							for (int i= 0; i < dogCount.Count && i < 3; ++i)
							{
								JsonData dogList = dogCount[i];
								DogInfo dog = DogDatabase.Instance().AddDog(user.id , dogList);
								if (dog == null )
								{
									UIManager.Instance().MsgBoxOK( "创建宠物失败", new OnBtnMsg(OnLoginError) );
									UIManager.Instance().setSendWait( false );
									return;
								}
							}
							
                            DogDatabase.Instance().bloginRewards = false;
                            DogDatabase.Instance().vipRewards = (int)cmd.data["vipRewards"];
							
							JsonData drawRewards = cmd.data["drawRewards"];
							DogDatabase.Instance().AddChouJiangList(drawRewards);
							
                            // Reads the free count and the total count from the same drawRewards
                            // object that was just passed to AddChouJiangList.
                            DogDatabase.Instance().remRewardNum = (int)(drawRewards["free"]);
                            DogDatabase.Instance().rewardCount = (int)(drawRewards["count"]);
							
							// Board entries are appended to worldMsgList, which is not cleared
							// here.
							JsonData worldMsgBoard = cmd.data["worldMsgBoard"];
							if ( worldMsgBoard.Count > 0 )
							{
								for(int i=0; i<worldMsgBoard.Count; ++i)
								{
									WorldMsgInfo info = new WorldMsgInfo();
									info.id 	= (int)worldMsgBoard[i]["id"];
									info.name 	= (string)worldMsgBoard[i]["name"];	
									info.wid 	= (int)worldMsgBoard[i]["wid"];
									info.words 	= (string)worldMsgBoard[i]["words"];
									info.time 	= (string)worldMsgBoard[i]["time"];
									DogDatabase.Instance().worldMsgList.Add(info);
								}
							}
						
							JsonData sysMsgList = cmd.data["worldSysMsgs"];
							if ( sysMsgList.Count > 0 )
							{
								for(int i=0; i<sysMsgList.Count; ++i)
								{
									WorldMsgInfo info = new WorldMsgInfo();
									// System messages put their wid into the id field and their
									// text into words. The other fields are left at their
									// defaults.
									info.id = (int)sysMsgList[i]["wid"];
									info.words = (string)sysMsgList[i]["msg"];
									DogDatabase.Instance().srvMsgList.Add(info);
								}
							}
							
							DogDatabase.Instance().sUpdateInfo  = (string)cmd.data["sysAnnouncement"];
							
                            if (strVersionHint != string.Empty)
                            {
                                UIManager.Instance().MsgBoxYesNo(strVersionHint, new OnYesnoMsg(InRoom));
                            }
                            else
                            {
							    DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
							    DogDatabase.Instance().LoadingScene = "Room";
							    Application.LoadLevel("Loading");
                            }
						}
					}
				// Reached on every status-0 path that does not return early, including the
				// branches that load another level.
				maskPanel.enabled = false;
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, new OnBtnMsg(OnLoginError) ); 
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
		}
		// Runs on every path except the early returns above.
		UIManager.Instance().setSendWait( false );
	}
    
    /// <summary>
    /// Yes/no callbacks for the version hint. Each one proceeds to its destination only when the
    /// answer is false.
    /// </summary>
    void SetUser(bool yes)
    {
        if ( !yes )
        {
            UIManager.Instance().Switch("Panel_SetUser");
		}
    }   
	
    void SetDog(bool yes)
    {
        if ( !yes )
        {
            DogDatabase.Instance().LoadingScene = "Create";
			Application.LoadLevel("Loading");
		}
    }
    
    void InRoom(bool yes)
    {
        if ( !yes )
        {
            DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
			DogDatabase.Instance().LoadingScene = "Room";
			Application.LoadLevel("Loading");
		}
    }
    
	/// <summary>
	/// Reads InputRegName, InputRegPwd and InputConPwd as typed and posts them to
	/// /Account/register. Fields that are not found are sent as empty strings.
	/// </summary>
	void OnBtnRegister()
	{
		GameObject curPanel = UIManager.Instance().GetCurPanel();
		if ( curPanel != null)
		{
			string account = string.Empty;
			string password = string.Empty;
			string passwordcheck = string.Empty;
			UIInput[] inputList = curPanel.GetComponentsInChildren<UIInput>();
			foreach (UIInput input in inputList)
			{
				if (input.name == "InputRegName")
				{
					account = input.text;
				}
				else if (input.name == "InputRegPwd")
				{
					password = input.text;
				}
				else if (input.name == "InputConPwd")
				{
					passwordcheck = input.text;
				}
			}	
			
			WWWForm form = new WWWForm();
			form.AddField("account",account);
			form.AddField("password",password);
			form.AddField("repassword",passwordcheck);
			WebNetwork.Instance().Request("/Account/register",form,new ProtoCallback(OnWebRegist));
			maskPanel.enabled = true;
		}
	}
	
	/// <summary>
	/// On success, returns to the logon panel and shows a success box. In every case the mask is
	/// released at the end.
	/// </summary>
	void OnWebRegist(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				UIManager.Instance().Switch("Panel_logon");
				UIManager.Instance().MsgBoxOK( "注册成功", new OnBtnMsg(OnLoginError) );
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, new OnBtnMsg(OnLoginError) ); 
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
		}
		
		maskPanel.enabled = false;
	}
	
	/// <summary>
	/// Creates the account's user from the nickname input and the first check button on the panel.
	/// </summary>
	void OnBtnSetUser()
	{
		GameObject curPanel = UIManager.Instance().GetCurPanel();
		if ( curPanel != null)
		{
			string nickname = string.Empty;
			bool male = false;
			
			UIInput input = curPanel.GetComponentInChildren<UIInput>();
			if (input != null)
			{
				nickname = input.text;
			}
            // getStringLen is checked against the range 1..10. Names that contain forbidden words
            // are rejected. Each rejection shows a box and sends nothing.
            if (DogDatabase.getStringLen(nickname) > 10)
            {
                UIManager.Instance().MsgBoxOK("名字过长，请控制在10个字以内", new OnBtnMsg(OnLoginError));
                return;
            }
			if ( DogDatabase.getStringLen(nickname) == 0 )
			{
				UIManager.Instance().MsgBoxOK( "名字不能为空", new OnBtnMsg(OnLoginError) );
				return;
			}
            if (DogDatabase.Instance().bCheckForbid(nickname))
            {
                UIManager.Instance().MsgBoxOK("名字中含有非法字符", new OnBtnMsg(OnLoginError));
                return;
            }
			
			UICheckButton checkButton = curPanel.GetComponentInChildren<UICheckButton>();
			if (checkButton != null)
			{
				male = checkButton.isChecked;
			}
			
			WWWForm form = new WWWForm();
			form.AddField("nickname",nickname);
			// A checked box sends gender 1 and an unchecked one sends 2. If no check button is
			// found, male stays false, so 2 is sent.
			form.AddField("gender",(male?1:2));
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Account/createUser",form,new ProtoCallback(OnWebSetUser));
			
			UIManager.Instance().setSendWait( true );
			maskPanel.enabled = true;
		}
	}
	
	/// <summary>
	/// After the user is created, it records the user and settings the same way the login path
	/// does, then loads the Create scene through the Loading scene.
	/// </summary>
	void OnWebSetUser(bool ok,string text)
	{
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				JsonData data = cmd.data;
				
				AccountInfo acc = DogDatabase.Instance().accInfo;
				acc.userId = (int)data["userId"];
				acc.nickname = (string)data["nickname"];
				acc.gender = (int)data["gender"];
				
				JsonData userlist = data["user"];
				DogDatabase.Instance().AddUser(acc.userId,acc.nickname,userlist);
				
                JsonData config = cmd.data["sysConfig"];
                DogDatabase.Instance().mainUser.hour_24 = (int)config["hour_24"];
                DogDatabase.Instance().mainUser.bg_music = (int)config["bg_music"];
                DogDatabase.Instance().mainUser.auto_save = (int)config["auto_save"];
                DogDatabase.Instance().mainUser.push_notify = (int)config["push_notify"];
                DogDatabase.Instance().mainUser.add_friend_valid = (int)config["add_friend_valid"];
				
				DogDatabase.Instance().LoadingScene = "Create";
				Application.LoadLevel("Loading");
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, new OnBtnMsg(OnLoginError) ); 
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
		}
		
		UIManager.Instance().setSendWait( false );
	}
	
	/// <summary>
	/// Builds the pet-type list from the eight local dogTypes entries, without a server call. It
	/// then selects type 0, switches to Panel_selType and starts the creation music clip.
	/// </summary>
	void setRaceConfig()
	{
		UITableEx petList = SelPet.GetComponentInChildren<UITableEx>();
		// Assumes dogTypes holds at least eight entries. The head textures head_1 to head_8 are
		// matched to indices 0 to 7.
		for (int i = 0; i < 8; ++i)
		{
			GameObject item = petList.AddItem(i.ToString());
			DogType type = DogDatabase.Instance().dogTypes[i] ;
                    
			
			int typeId = i + 1;
			Texture tex = Resources.Load("Texture/SelDogHead/head_" + typeId,typeof(Texture2D)) as Texture;
			UITexture uiTex = item.GetComponentInChildren<UITexture>();
			// Each list item gets its own material copy. Setting _MainTex on the shared material
			// would give every item the same head.
			Material newMat = UnityEngine.Object.Instantiate( uiTex.material ) as Material;
			newMat.SetTexture("_MainTex",tex);
			uiTex.material =  newMat;
			
			// get item label
			UILabel[] labelList = item.GetComponentsInChildren<UILabel>();
			foreach (UILabel label in labelList)
			{
				if (label.name == "Label_name")
				{
					label.text = type.typeName;
				}
				else if(label.name == "Label_price")
				{
					label.text = type.price.ToString();
				}
			}
			
			UIDogTypeItem itemSc = item.GetComponent<UIDogTypeItem>();
			itemSc.index = i;
			itemSc.target = this.gameObject;
		}
		
		UIGrid grid = petList.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		
		UIDraggablePanel scrollPanel = SelPet.GetComponentInChildren<UIDraggablePanel>();
		// The grid is repositioned and then the scroll panel is updated and reset, so the scroll
		// bounds match the newly added items.
		scrollPanel.gameObject.SendMessage("UpdateTransforms");
		scrollPanel.ResetPosition();
		
				
		maskPanel.enabled = false;
		OnSelPetType(0);
		UIManager.Instance().Switch("Panel_selType");
		
		
		Back.transform.localPosition = new Vector3(1000,0,0);
		BackAudio.audio.clip = createClip;
		BackAudio.audio.Play();
	}
	
	/// <summary>
	/// Server-driven form of setRaceConfig. It first overwrites up to eight dogTypes entries with
	/// the stats from the reply, then builds the list the same way. It does not change the music.
	/// </summary>
	void OnWebGetRaceConfig(bool ok,string text)
	{
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				UITableEx petList = SelPet.GetComponentInChildren<UITableEx>();
				JsonData raceList = cmd.data["dogs"];
				for(int i = 0; i<raceList.Count && i < 8; ++i)
				{
					JsonData raceData = raceList[i];
					DogType type = DogDatabase.Instance().dogTypes[i] ;
					type.typeName = (string)raceData["name"];
					type.strength = (int)raceData["strength"];
					type.weight = (int)raceData["weight"];
					type.speed = (int)raceData["speed"];
					type.intelligent = (int)raceData["intelligent"];
					type.price = (int)raceData["price"];
					type.hair = (int)raceData["hair"];
					type.intro = (string)raceData["intro"];
					
					GameObject item = petList.AddItem(i.ToString());
					int typeId = i + 1;
					Texture tex = Resources.Load("Texture/SelDogHead/head_" + typeId,typeof(Texture2D)) as Texture;
					UITexture uiTex = item.GetComponentInChildren<UITexture>();
					Material newMat = UnityEngine.Object.Instantiate( uiTex.material ) as Material;
					newMat.SetTexture("_MainTex",tex);
					uiTex.material =  newMat;
					
					// get item label
					UILabel[] labelList = item.GetComponentsInChildren<UILabel>();
					foreach (UILabel label in labelList)
					{
						if (label.name == "Label_name")
						{
							label.text = type.typeName;
						}
						else if(label.name == "Label_price")
						{
							label.text = type.price.ToString();
						}
					}
					
					UIDogTypeItem itemSc = item.GetComponent<UIDogTypeItem>();
					itemSc.index = i;
					itemSc.target = this.gameObject;
				}
				
				UIGrid grid = petList.gameObject.GetComponent<UIGrid>();
				grid.Reposition();
				
				UIDraggablePanel scrollPanel = SelPet.GetComponentInChildren<UIDraggablePanel>();
				scrollPanel.gameObject.SendMessage("UpdateTransforms");
				scrollPanel.ResetPosition();
				
				maskPanel.enabled = false;
				OnSelPetType(0);
				UIManager.Instance().Switch("Panel_selType");
				
				Back.transform.localPosition = new Vector3(1000,0,0);
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, new OnBtnMsg(OnLoginError) ); 
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
		}
	}
	
	/// <summary>
	/// Switches the 3D preview to the chosen type. It creates a fresh DogInfo with race_id equal to
	/// index + 1, so index 0 becomes race 1, and focuses the camera on the new preview.
	/// </summary>
	void OnSelPetType(int index)
	{
		// Selecting the type that is already selected does nothing, so the preview is not rebuilt.
		if ( selPetIndex == index )
		{
			return;
		}
		Back.transform.localPosition = new Vector3(1000,0,0);
		selPetIndex = index;
		
		selPetTypeInfo = DogDatabase.Instance().dogTypes[index] ;
		
		DogInfo showDog = new DogInfo();
		showDog.race_id = index + 1;
		showDog.veins = selPetTypeInfo.veins;
		selPetVeins = selPetTypeInfo.veins;
		
		myGold.text = DogDatabase.Instance().mainUser .gold.ToString();
		
		// The previous preview object is destroyed before a new one is created, so only one exists
		// at a time.
		if ( ShowDog != null )
		{
			UnityEngine.Object.Destroy(ShowDog);
		}
		
		ShowDog = DogMgr.CreateDog(showDog,0);	
		ShowDog.transform.Rotate(0.0f,0.0f,0.0f);
		CamCtrl.Instance().setFocus(ShowDog);
	}
	
	/// <summary>
	/// Naming step: opens Panel_setPetName and brings Back to z 9 at the origin. backToSelPet moves
	/// it back out to x 1000.
	/// </summary>
	void selSkin()
	{
		UIManager.Instance().Switch("Panel_setPetName");
		Back.transform.localPosition = new Vector3(0,0,9);
	}
	
	void backToSelPet()
	{
		UIManager.Instance().Switch("Panel_selType");
		Back.transform.localPosition = new Vector3(1000,0,9);
	}
	
	/// <summary>
	/// Validates the pet name with the same rules as the nickname, then posts the creation request
	/// with raceId equal to selPetIndex + 1. Without a prior OnSelPetType, selPetIndex would still
	/// be -1.
	/// </summary>
	void setPet()
	{
		GameObject curPanel = UIManager.Instance().GetCurPanel();
		
		int raceId = selPetIndex + 1;
		string name = string.Empty;
		int sex = 0;
		int veins = 0;
		
		UIInput input = curPanel.GetComponentInChildren<UIInput>();
		name = input.text;
        if (DogDatabase.getStringLen(name) > 10)
        {
            UIManager.Instance().MsgBoxOK("名字过长，请控制在10个字以内", new OnBtnMsg(OnLoginError));
            return;
        }
		if ( DogDatabase.getStringLen(name) == 0 )
		{
			UIManager.Instance().MsgBoxOK( "名字不能为空", new OnBtnMsg(OnLoginError) );
			return;
		}
        if (DogDatabase.Instance().bCheckForbid(name))
        {
            UIManager.Instance().MsgBoxOK("名字中含有非法字符", new OnBtnMsg(OnLoginError));
            return;
        }
		
		// Only the first check button named ChkSex counts: checked gives 1 and unchecked gives 2.
		// If it is missing, sex stays 0.
		UICheckButton[] butList = curPanel.GetComponentsInChildren<UICheckButton>();
		foreach (UICheckButton but in butList)
		{
			if (but.name == "ChkSex")
			{
				sex = (but.isChecked) ? 1 : 2;
				break;
			}
		}
		
		veins = selPetVeins;
		
		maskPanel.enabled = true;
		WWWForm form = new WWWForm();
		form.AddField("raceId",raceId);
		form.AddField("name",name);
		form.AddField("sex",sex);
		form.AddField("veins",veins);
		form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Pet/create",form,new ProtoCallback(OnWebDogCreate));
		
		UIManager.Instance().setSendWait( true );
		
	}
	
	/// <summary>
	/// Second form of pet creation. It also sends voice from SoundGroup's selection + 1 and stature
	/// from the slider; veins stays 0. Names are not validated here, and no mask or send-wait is
	/// set.
	/// </summary>
	void OnBtnSetupPet()
	{
		GameObject curPanel = UIManager.Instance().GetCurPanel();
		
		int raceId = selPetIndex + 1;
		string name = string.Empty;
		int sex = 0;
		int stature = 0;
		int veins = 0;
		int voice = 0;
		
		UIInput input = curPanel.GetComponentInChildren<UIInput>();
		name = input.text;
		
		UICheckButton[] butList = curPanel.GetComponentsInChildren<UICheckButton>();
		foreach (UICheckButton but in butList)
		{
			if (but.name == "ChkSex")
			{
				sex = (but.isChecked) ? 1 : 2;
				break;
			}
		}
		
		// SkinGroup is skipped, and only SoundGroup affects the request.
		UICheckGroup[] groupList = curPanel.GetComponentsInChildren<UICheckGroup>();
		foreach(UICheckGroup group in groupList)
		{
			int index = group.GetCurSel();
			if (group.name == "SkinGroup")
			{
				continue;
			}
			if (group.name == "SoundGroup")
			{
				voice = index + 1;
			}
		}
		
		UISlider slider = curPanel.GetComponentInChildren<UISlider>();
		stature = (int)slider.sliderValue;
		
		WWWForm form = new WWWForm();
		form.AddField("race",raceId);
		form.AddField("name",name);
		form.AddField("sex",sex);
		form.AddField("stature",stature);
		form.AddField("veins",veins);
		form.AddField("voice",voice);
		form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Pet/create",form,new ProtoCallback(OnWebDogCreate));
	}
	
	/// <summary>
	/// The send-wait flag is cleared first, so it is reset on every outcome. On success it updates
	/// gold, adds the pet, shows Panel_CreateOver with a picture picked by the pet's veins, and
	/// loads rewards and the message board.
	/// </summary>
	void OnWebDogCreate(bool ok,string text)
	{
		UIManager.Instance().setSendWait( false );
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{				
				UserInfo user = DogDatabase.Instance().mainUser;
				user.gold = (int)cmd.data["userGold"];
				
				DogInfo dog = DogDatabase.Instance().AddDog(user.id ,cmd.data["pet"]);
				
				UIManager.Instance().Switch("Panel_CreateOver");
				// The picture is loaded from Texture/CreateDog/create_ followed by the veins
				// number.
				Texture tex = Resources.Load("Texture/CreateDog/create_" + dog.veins,typeof(Texture2D)) as Texture;
				CreateDogTex.material.SetTexture("_MainTex",tex);
				
				DogDatabase.Instance().bloginRewards = false;
				DogDatabase.Instance().vipRewards = (int)cmd.data["vipRewards"];
				
				JsonData worldMsgBoard = cmd.data["worldMsgBoard"];
				if ( worldMsgBoard.Count > 0 )
				{
					for(int i=0; i<worldMsgBoard.Count; ++i)
					{
						WorldMsgInfo info = new WorldMsgInfo();
						info.id 	= (int)worldMsgBoard[i]["id"];
						info.name 	= (string)worldMsgBoard[i]["name"];	
						info.wid 	= (int)worldMsgBoard[i]["wid"];
						info.words 	= (string)worldMsgBoard[i]["words"];
						info.time 	= (string)worldMsgBoard[i]["time"];
						DogDatabase.Instance().worldMsgList.Add(info);
					}
				}
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				
				
				maskPanel.enabled = false;
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, new OnBtnMsg(OnLoginError) ); 
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, new OnBtnMsg(OnLoginError) ); 
		}
	}
	
	/// <summary>
	/// Final step after creation, with the same effect as the no-hint branch of OnWebLogin.
	/// </summary>
	void EnterRoom()
	{
		DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
		DogDatabase.Instance().LoadingScene = "Room";
		Application.LoadLevel("Loading");
	}
	 
	/// <summary>
	/// Hides the current button and shows the next one, wrapping from 5 to 0. buttonList needs at
	/// least six entries.
	/// </summary>
	void addBtn()
	{
		buttonList[btnNum].SetActive(false);
		btnNum = btnNum+1;
		if(btnNum > 5)
			btnNum = 0;
		buttonList[btnNum].SetActive(true);
	}
	
	/// <summary>
	/// Steps backwards, wrapping from 0 to 5.
	/// </summary>
	void redBtn()
	{
		buttonList[btnNum].SetActive(false);
		btnNum = btnNum-1;
		if(btnNum < 0)
			btnNum = 5;
		buttonList[btnNum].SetActive(true);
		
	}
	
	/// <summary>
	/// The overlays are shown by snapping them to local zero and hidden by translating them 2000
	/// units. Each open resets the position, but repeated closes keep moving the overlay further
	/// away.
	/// </summary>
	void OpenHelp()
	{
		HelpObj.transform.localPosition = Vector3.zero;
		
		HelphandScript.Instance().OpenHelphand();
		
	}
	void CloseHelp()
	{
		HelpObj.transform.Translate(2000.0f,2000.0f,0.0f);
	}
	
	void MoreGame()
	{
		CmBillingAndroid.Instance.ShowMoreGames();
	}
	
	void ExitGame()
	{
		CmBillingAndroid.Instance.ExitWithUI();
	}
	
	void OpenAbout()
	{
		AboutObj.transform.localPosition = Vector3.zero;
	}
	void CloseAbout()
	{
		AboutObj.transform.Translate(2000.0f,2000.0f,0.0f);
	}
	/// <summary>
	/// Syncs the music check button and its sprite with the stored bg_music flag before the user
	/// can toggle it.
	/// </summary>
	void OpenEdit()
	{
		EditObj.transform.localPosition = Vector3.zero;
		
		if(DogDatabase.Instance().bg_music == true)
		{
			cbBg_music.SetCheck(true);
			SprBg_music.spriteName="pic_editlab3";
		}
		else
		{
			cbBg_music.SetCheck(false);
			SprBg_music.spriteName="pic_editlab4";
		}
		
		
	}
	void CloseEdit()
	{
		EditObj.transform.Translate(2000.0f,2000.0f,0.0f);
	}
	/// <summary>
	/// Saves the check state to DogDatabase.bg_music and updates the sprite and BackAudio to match.
	/// </summary>
	void sendChangeMusic()
	{
		DogDatabase.Instance().bg_music = cbBg_music.isChecked;
		if(cbBg_music.isChecked == true)
		{
			SprBg_music.spriteName="pic_editlab3";
			BackAudio.enabled = true;
			// AudioListener.volume is global, so turning music off also mutes every other sound,
			// not just BackAudio.
			AudioListener.volume = 1f;
		}
		else
		{
			SprBg_music.spriteName="pic_editlab4";
			BackAudio.enabled = false;
			AudioListener.volume = 0f;
		}
	}
}
