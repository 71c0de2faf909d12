/*
 * Runs the pet beauty contest window: it shows the player's pets as head buttons, spawns a 3D
 * preview of the selected pet, and sends the backend requests for contest status, sign-up,
 * entering the contest, viewing results and the champions history. Each request goes through
 * WebNetwork with a callback and turns on the send-wait indicator, and each callback turns it off
 * again on every path. The status reply is stored on DogDatabase as BeautyContestState, and
 * StartButton branches on that stored value, so OpenWindow, which calls reqStatus, has to run
 * before the button means anything. On success the replies update missions and gifts, and the
 * enter and result replies can switch scenes with a fade.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 网页选美大赛
/// </summary>
public class BeautyContest : MonoBehaviour
{

    /// <summary>
    /// Only the x and z of MainSys are used, as the spawn point for the preview pet; MainCam is the
    /// object the pet is first turned to face.
    /// </summary>
    public GameObject MainSys; //主相机
    public GameObject MainCam; //选择宠物玩法的相机
    public UILabel HeadLab; //活动状态
    public UILabel ButtonLab; //按钮文字
    /// <summary>
    /// Slot i matches mainUser.dogs[i]; setDogHead hides any slot whose pet id is not positive.
    /// </summary>
    public GameObject[] DogHead = new GameObject[3]; //宠物头像
    public UICheckGroup headUcg; //选择宠物的
    /// <summary>
    /// An index from 0 to 2 into mainUser.dogs, set by OnCheckHead and read by setDogCloth and
    /// sendSignUp to pick the pet id.
    /// </summary>
    int selectPet = 0; //选中宠物
    /// <summary>
    /// Holds the current preview instance, which is destroyed before a new one is created and on
    /// CloseWindow, so this field refers to at most one preview.
    /// </summary>
    public GameObject showDog; //显示宠物
    public GameObject signObj;
    public UIInput signInput;
    /// <summary>
    /// panels[0] and panels[1] are the tab pages switched by OnCheckMenu; panels[2] is the
    /// champions panel that is moved on and off screen and carries the TweenPosition cached in tp.
    /// </summary>
    public GameObject[] panels = new GameObject[3];
    /// <summary>
    /// This object is hidden by moving it to (2000, 2000) in OpenWindow rather than by deactivating
    /// it, and InOver moves it back to the origin.
    /// </summary>
    public GameObject showHide;
    public GameObject rightObj;
    public GameObject leftObj;
    public UICheckGroup xuanMeiUcg;
    public GameObject championList;
	/// <summary>
	/// Cached in Start from panels[2]; SetChampionList re-enables and resets it each time the list
	/// is rebuilt.
	/// </summary>
	TweenPosition tp;

    //初始化
    public static BeautyContest g_BeautyContest = null;
    /// <summary>
    /// Registers this instance as the static singleton returned by Instance(); a later Awake
    /// replaces it.
    /// </summary>
    void Awake()
    {
        g_BeautyContest = this;
    }

    // Use this for initialization
    void Start()
    {
        // The right and left groups are shifted in opposite horizontal directions by widthChange:
        // for example, widthChange 40 puts rightObj at x -40 and leftObj at x 40.
        if (rightObj != null && DogDatabase.Instance() != null)
        {
            rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
        }
        if (leftObj != null && DogDatabase.Instance() != null)
        {
            leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
        }
        setDogHead();
        // The right side stays hidden until OpenWindow activates it.
        rightObj.SetActive(false);
		tp = panels[2].GetComponent<TweenPosition>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static BeautyContest Instance()
    {
        return g_BeautyContest;
    }

    //刷新宠物贴图
    void setDogHead()
    {
        if (DogDatabase.Instance() != null)
        {
            // The fixed bound of 3 means both mainUser.dogs and DogHead need at least three
            // entries.
            for (int i = 0; i < 3; i++)
            {
                // A pet id of 0 or less marks an empty slot, and its head is hidden.
                if (DogDatabase.Instance().mainUser.dogs[i] > 0)
                {
                    DogHead[i].SetActive(true);
                    DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
                    if (dog != null)
                    {
                        UITexture headTex = DogHead[i].GetComponentInChildren<UITexture>();
                        // The path is built from the pet's veins value: veins 4 loads
                        // "Texture/MainHead/mainhead_4".
                        Texture2D headTexture = Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D)) as Texture2D;
                        // The material is cloned before the texture is set, so the texture change
                        // stays on this head instead of the material shared with the other heads.
                        Material mat = Object.Instantiate(headTex.material) as Material;
                        mat.SetTexture("_MainTex", headTexture);
                        headTex.material = mat;
                        UICheckButton headBtn = DogHead[i].GetComponent<UICheckButton>();
                        if (headBtn != null)
                        {
                            // Sex 1 gets the "m" button sprites; any other value gets the "w"
                            // sprites.
                            if (dog.sex == 1)
                            {
                                headBtn.uncheckSprite = "btn_pethead_mnor";
                                headBtn.checkedSprite = "btn_pethead_mpre";
                            }
                            else
                            {
                                headBtn.uncheckSprite = "btn_pethead_wnor";
                                headBtn.checkedSprite = "btn_pethead_wpre";
                            }
                        }
                        UISlicedSprite headNotCheck = DogHead[i].GetComponentInChildren<UISlicedSprite>();
                        if (headNotCheck != null)
                        {
                            if (dog.sex == 1)
                            {
                                headNotCheck.spriteName = "btn_pethead_mnor";
                            }
                            else
                            {
                                headNotCheck.spriteName = "btn_pethead_wnor";
                            }
                        }
                    }
                }
                else
                {
                    DogHead[i].SetActive(false);
                }
            }
        }
    }

    //从后台获取选美大赛状态和参赛次数与投票次数
    public void reqStatus()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/BeautyContest/getStatus", wwwform, new ProtoCallback(GetBeautyStatus));
            // The wait indicator stays up until GetBeautyStatus clears it.
            UIManager.Instance().setSendWait(true);
        }
    }
    //获取选美大赛状态和参赛次数与投票次数
    void GetBeautyStatus(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            // Status 0 means success; any other status shows the server's info text, and a
            // transport failure shows the raw text.
            if (cmdBase.status == 0)
            {
                int number = (int)cmdBase.data["number"];
                // State 0 means sign-up, 1 means the contest is running and 2 means awards; for
                // any other value the stored numbers are still updated but both labels stay
                // unchanged.
                DogDatabase.Instance().BeautyContestState = (int)cmdBase.data["status"];
                DogDatabase.Instance().BeautyContestNum = (int)cmdBase.data["count"];
                DogDatabase.Instance().BeautyContestVotes = (int)cmdBase.data["votes"];
                if (DogDatabase.Instance().BeautyContestState == 0)
                {
                    HeadLab.text = "第 " + number + " 届选美大赛\n正在报名";
                    ButtonLab.text = "报 名";
                }
                else if (DogDatabase.Instance().BeautyContestState == 1)
                {
                    HeadLab.text = "第 " + number + " 届选美大赛\n正在进行";
                    ButtonLab.text = "参 赛";
                }
                else if (DogDatabase.Instance().BeautyContestState == 2)
                {
                    HeadLab.text = "第 " + number + " 届选美大赛\n正在颁奖";
                    ButtonLab.text = "观 看";
                    // During the award stage the stored count is replaced with 10 whatever the
                    // server sent.
                    DogDatabase.Instance().BeautyContestNum = 10;
                }
                DogDatabase.Instance().setTaskOver(cmdBase.data["compMission"]);
                DogDatabase.Instance().setGift(cmdBase.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        UIManager.Instance().setSendWait(false);
    }

    //选择头像
    void OnCheckHead(UICheckButton button)
    {
        // Button names Dog1 to Dog3 map to indexes 0 to 2; any other name keeps the previous
        // selection but still rebuilds the preview.
        if (button.name == "Dog1")
        {
            selectPet = 0;
        }
        if (button.name == "Dog2")
        {
            selectPet = 1;
        }
        if (button.name == "Dog3")
        {
            selectPet = 2;
        }
        setDogCloth();
    }

    //恢复主界面显示
    void InOver()
    {
        // Restores the main screen's money display and brings showHide back from its offscreen
        // position.
        MainUIHdl.Instance().openMoney();
        MainUIHdl.Instance().setMoney();
        showHide.transform.localPosition = new Vector3(0, 0, 0);
    }

    //显示宠物
    void setDogCloth()
    {
        // If the selected slot has no DogInfo, the method returns and the existing preview stays
        // in place.
        DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selectPet]);
        if (info == null)
        {
            return;
        }
        if (showDog != null)
        {
            Object.Destroy(showDog);
        }
        // The preview is built from a new DogInfo that receives only the appearance and level
        // fields, not from the stored record.
        DogInfo news = new DogInfo();
        news.race_id = info.race_id;
        news.veins = info.veins;
        news.body_decoration = info.body_decoration;
        news.head_decoration = info.head_decoration;
        news.eye_decoration = info.eye_decoration;
        news.neck_decoration = info.neck_decoration;
        news.foot_decoration = info.foot_decoration;
        news.level = info.level;
        news.half = info.half;
        news.HindVeinsId = info.HindVeinsId;
        news.ForeVeinsId = info.ForeVeinsId;
        news.BodyVeinsId = info.BodyVeinsId;
        news.ChangeColor = info.ChangeColor;

        showDog = DogMgr.CreateNoAIDog(news, 0);
        // The height is fixed at 0.07; only the horizontal position comes from MainSys.
        Vector3 InitHeroPos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
        showDog.transform.position = InitHeroPos;
        // The pet faces the camera, then Translate (in its own local space by default) shifts it
        // 0.3 to its right, and it is turned -60 degrees about y.
        showDog.transform.LookAt(MainCam.transform);
        showDog.transform.Translate(0.3f, 0, 0);
        showDog.transform.Rotate(0, -60, 0);
        // Pitch and roll left over from LookAt are cleared, keeping only the yaw.
        Vector3 angle = new Vector3(0, showDog.transform.eulerAngles.y, 0);
        showDog.transform.eulerAngles = angle;
        showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        petNoAiCtrl pet = showDog.GetComponent<petNoAiCtrl>();
        // The stand animation loops until the preview is destroyed.
        pet.SetAniMode(WrapMode.Loop);
        pet.PlayAni("stand");
    }

    //关闭页面
    public void CloseWindow()
    {
        if (showDog != null)
        {
            Object.Destroy(showDog);
        }
        rightObj.SetActive(false);
    }

    //打开页面
    public void OpenWindow()
    {
        rightObj.SetActive(true);
        // Both check groups are reset to their first button each time the window opens.
        headUcg.Checked(headUcg.buttonList[0]);
        headUcg.buttonList[0].SetCheck(true);
        xuanMeiUcg.Checked(xuanMeiUcg.buttonList[0]);
        xuanMeiUcg.buttonList[0].SetCheck(true);
        reqStatus();
        // Moves showHide offscreen while the contest window is open.
        showHide.transform.localPosition = new Vector3(2000, 2000, 0);
    }

    //显示报名窗口
    void openSignUp()
    {
        signObj.SetActive(true);
        signInput.text = string.Empty;
    }

    //关闭报名窗口
    void closeSignUp()
    {
        signObj.SetActive(false);
    }

    //按钮
    void StartButton()
    {
        // The action follows the last stored state: 0 opens sign-up, 1 requests the contest view,
        // and any other value requests the results.
        if (DogDatabase.Instance().BeautyContestState == 0)
        {
            openSignUp();
        }
        else if (DogDatabase.Instance().BeautyContestState == 1)
        {
            reqBrowse();
        }
        else
        {
            reqResult();
        }
    }

    //发送报名显示
    void sendSignUp()
    {
        string slogan = signInput.text;
        // An empty slogan is ignored without a message; a slogan longer than 20 characters is
        // rejected with a message box.
        if (slogan.Length == 0)
        {
            return;
        }
        if (slogan.Length > 20)
        {
            UIManager.Instance().MsgBoxOK("比赛宣言超过20个字。", null);
            return;
        }
        WWWForm wwwform = new WWWForm();
        // The entry is sent for the pet in the selected slot.
        wwwform.AddField("pid", DogDatabase.Instance().mainUser.dogs[selectPet]);
        wwwform.AddField("slogan", slogan);
        wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/BeautyContest/signUp", wwwform, new ProtoCallback(GetSignUp));
        UIManager.Instance().setSendWait(true);
    }
    //报名返回
    void GetSignUp(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            if (cmdBase.status == 0)
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, null);
                // The server's currentMoney replaces the local money value, and the display is
                // refreshed.
                DogDatabase.Instance().mainUser.money = (int)cmdBase.data["currentMoney"];
                MainUIHdl.Instance().setMoney();
                DogDatabase.Instance().setTaskOver(cmdBase.data["compMission"]);
                DogDatabase.Instance().setGift(cmdBase.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        // The sign-up dialog closes whether the request succeeded or failed.
        closeSignUp();
        UIManager.Instance().setSendWait(false);
    }

    //请求选美大赛界面
    public void reqBrowse()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm wwwform = new WWWForm();
            // Asks for the first page of 10 entries.
            wwwform.AddField("limit", 10);
            wwwform.AddField("page", 1);
            wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/BeautyContest/browse", wwwform, new ProtoCallback(GetBrowse));
            UIManager.Instance().setSendWait(true);
        }
    }
    //进入选美大赛
    void GetBrowse(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            if (cmdBase.status == 0)
            {
                DogDatabase.Instance().addStage(cmdBase.data["stages"], true);
                DogDatabase.Instance().setTaskOver(cmdBase.data["compMission"]);
                DogDatabase.Instance().setGift(cmdBase.data["activeGift"]);
                // The scene changes only when getBeautyContestCount is above 0: FadeOut runs, and
                // its callback EnterLoading loads the scene named in LoadingScene.
                if (DogDatabase.Instance().getBeautyContestCount() > 0)
                {
                    DogDatabase.Instance().LoadingScene = "xuanmei";
                    ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
                    ClipAlphaCtrl.Instance().FadeOut();
                }
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        // closeSignUp also runs here, so the sign-up dialog is never left open after this reply.
        closeSignUp();
        UIManager.Instance().setSendWait(false);
    }

    //请求选美大赛结果
    public void reqResult()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("limit", 10);
            wwwform.AddField("page", 1);
            wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/BeautyContest/beautyResult", wwwform, new ProtoCallback(GetResult));
            UIManager.Instance().setSendWait(true);
        }
    }
    //进入选美大赛结果
    void GetResult(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            if (cmdBase.status == 0)
            {
                // The results are read from the same "stages" key as in the contest view but are
                // stored through addResult.
                DogDatabase.Instance().addResult(cmdBase.data["stages"]);
                DogDatabase.Instance().setTaskOver(cmdBase.data["compMission"]);
                DogDatabase.Instance().setGift(cmdBase.data["activeGift"]);
                // Uses the same count check and scene switch as GetBrowse.
                if (DogDatabase.Instance().getBeautyContestCount() > 0)
                {
                    DogDatabase.Instance().LoadingScene = "xuanmei";
                    ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
                    ClipAlphaCtrl.Instance().FadeOut();
                }
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        closeSignUp();
        UIManager.Instance().setSendWait(false);
    }

    //向服务器请求排行榜
    public void reqHistory()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/BeautyContest/history", wwwform, new ProtoCallback(GetHistory));
            UIManager.Instance().setSendWait(true);
        }
    }
    //服务器返回排行榜
    void GetHistory(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            if (cmdBase.status == 0)
            {
                // Each champion entry maps bn, un and pn to DogRank num, uName and pName and is
                // appended to the cached championList; an empty array leaves the cache and the
                // displayed rows unchanged.
                JsonData champs = cmdBase.data["champs"];
                int length = champs.Count;
                if (length >= 1)
                {
                    for (int i = 0; i < length; i++)
                    {
                        DogRank rank = new DogRank();
                        rank.num = (int)champs[i]["bn"];
                        rank.uName = (string)champs[i]["un"];
                        rank.pName = (string)champs[i]["pn"];
                        DogDatabase.Instance().championList.Add(rank);
                    }
                    SetChampionList();
                }
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        UIManager.Instance().setSendWait(false);
    }

    //打开内容
    void OnCheckMenu(UICheckButton button)
    {
        // Both tabs are hidden first so only the matching one is shown; an unrecognised button
        // name leaves both hidden.
        panels[0].SetActive(false);
        panels[1].SetActive(false);
        if (button.name == "xuanmei")
        {
            panels[0].SetActive(true);
        }
        else if (button.name == "jiangli")
        {
            panels[1].SetActive(true);
        }
    }
	
	void SetChampionList()
	{
		// The panel is placed at y -640, and then its tween is restarted from its start state.
		Vector3 postion = new Vector3(0, -640, -20);
        panels[2].transform.position = postion;
		tp.enabled = true;
		tp.Reset();
		// Old rows are cleared, and the grid and drag panel are reset before the rows are rebuilt
		// from the cache.
		UITableEx childTable = championList.GetComponentInChildren<UITableEx>();
        childTable.ClearItem();
        UIGrid grid = childTable.gameObject.GetComponent<UIGrid>();
        grid.Reposition();
        UIDraggablePanel panel = championList.GetComponentInChildren<UIDraggablePanel>();
        panel.gameObject.SendMessage("UpdateTransforms");
        panel.ResetPosition();
		int ctn = DogDatabase.Instance().championList.Count;
		for(int i = 0; i < ctn; i++)
		{
			// One row is added per cached champion, named by its index, and its labels are found
			// by the child names Num, Name and petName.
			GameObject item = childTable.AddItem(i.ToString());
			UILabel[] lbs = item.GetComponentsInChildren<UILabel>();
			DogRank dReq = (DogRank)DogDatabase.Instance().championList[i];
			foreach(UILabel lb in lbs)
			{
				if(lb.name == "Num")
				{
					lb.text = "第 " + dReq.num + " 届";
				}
				if(lb.name == "Name")
				{
					lb.text = dReq.uName;
				}
				if(lb.name == "petName")
				{
					lb.text = dReq.pName;
				}
			}
			UISprite[] sps = item.GetComponentsInChildren<UISprite>();
			foreach(UISprite sp in sps)
			{
				// The user picture is hidden on odd rows, so rows 1, 3, 5 and so on show none.
				if(sp.name == "UserPic" && i % 2 == 1)
				{
					sp.gameObject.SetActive(false);
				}
			}
		}
		// The grid and scroll panel are laid out again after the rows are added, so the new rows
		// are positioned and the scroll starts at the top.
		grid.Reposition();
        panel.gameObject.SendMessage("UpdateTransforms");
        panel.ResetPosition();
	}
	
	//打开榜单
	public void OpenHistoryRank()
	{
		// With no cached champions the list is requested from the server; otherwise it is rebuilt
		// right away from the cache.
		if(DogDatabase.Instance().championList.Count <= 0)
		{
			reqHistory();
		}
		else
		{
			SetChampionList();
		}
		// When the list has to be requested, GetHistory calls SetChampionList later, after this
		// position has already been applied.
		panels[2].transform.position = new Vector3(0, -2000, -20);
	}
	
	//关闭榜单
	public void CloseHistory()
	{
		// The rows are removed but championList is kept, so reopening rebuilds from the cache
		// without a request.
		panels[2].transform.position = new Vector3(0, -2000, -20);
		UITableEx childTable = championList.GetComponentInChildren<UITableEx>();
        childTable.ClearItem();
        UIGrid grid = childTable.gameObject.GetComponent<UIGrid>();
        grid.Reposition();
        UIDraggablePanel panel = championList.GetComponentInChildren<UIDraggablePanel>();
        panel.gameObject.SendMessage("UpdateTransforms");
        panel.ResetPosition();
	}
}
