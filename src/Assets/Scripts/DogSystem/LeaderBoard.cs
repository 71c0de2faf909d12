/*
 * Runs a four-tab leaderboard window (player level, pet level, equipment enhancement, stage
 * progress) shown ten rows per page. Each tab's request method renders from entries cached in
 * DogDatabase when rank 1 is present, or else posts to a /Charts endpoint. Its callback stores the
 * rows and keeps requesting further pages until DogDatabase.rkCount drops below ten or ten pages
 * are reached, then derives the page count and last-page row count. SetLeaderBoardList then draws
 * the current page and SetMyRankList the player's own rows. CloseLeadBoard clears the cache and
 * counters so the next opening starts over.
 */
using UnityEngine;

public class LeaderBoard : MonoBehaviour {

    public static LeaderBoard m_LeaderBoard; //本地静态引用

    public UILabel lbTitle;
    public UILabel lbName;
    public UILabel lbNumb;
    public GameObject board; //主板块
    public GameObject rankList;  //排行榜基础
    public GameObject myRankList; //自身排行榜基础

    public GameObject upDir;  //上页按钮
    public GameObject downDir; //下页按钮

    public UICheckGroup checkGroup;

    /// <summary>
    /// One-based page of the selected board now shown; the first rank on page p is p*10-9, so page
    /// 3 starts at rank 21.
    /// </summary>
    private int page = 1;  //页数
    /// <summary>
    /// The request methods set this to the literals 1 to 4, while rendering and paging compare it
    /// against ProtoConstant LB_TYPE values, so the two sets of numbers must stay equal.
    /// </summary>
    private int selBoard = 1;  //选择查看哪个排行榜

    private string url = string.Empty; //头像路径
    private Vector3 oriPos;

    private GameObject selObj; //查看的玩家



    private int setListNum = 10; //排行榜list的个数
    /// <summary>
    /// Set to the rank table's transform each time a page is rendered.
    /// </summary>
    private Transform grid;    //存放list的grid坐标


    /// <summary>
    /// Each page counter is raised while a fetch chain runs and then recomputed from the cached
    /// list length; CloseLeadBoard puts every pair back to 1 and 0.
    /// </summary>
    private int userLvPage = 1;  //玩家等级排行榜，一共有几页
    private int lastUserLv = 0;   //玩家等级排行榜，除了满的十行外，最后一页有几行

    private int petLvPage = 1;  //宠物等级排行榜，一共有几页
    private int lastPetLv = 0;   //宠物等级排行榜，除了满的十行外，最后一页有几行

    private int equipLvPage = 1;  //装备强化排行榜，一共有几页
    private int lastEquipLv = 0;   //装备强化排行榜，除了满的十行外，最后一页有几行

    private int guanKaLvPage = 1;  //关卡排行榜，一共有几页
    private int lastGuanKaLv = 0;   //关卡排行榜，除了满的十行外，最后一页有几行

    void Awake()
    {
        // The static reference always points at the most recently awakened instance.
        m_LeaderBoard = this;
    }

    public static LeaderBoard Instance()
    {
        return m_LeaderBoard;
    }

	void Start () {
	    if(board != null)
        {
            // Remembered so reqLeadBoard can put the board back before replaying its slide tween.
            oriPos = board.transform.position;
        }
	}
	
	void Update () {
	    if(grid != null && grid.childCount > 0)
        {
        }
	}

    //玩家等级排行榜
    void reqPlayerBoard()
    {
        // The wait indicator stays on until SetLeaderBoardList finishes a page or GetUserLvRank
        // reports an error.
        UIManager.Instance().setSendWait(true);

        lbTitle.text = "玩家姓名";
        lbName.text = "饲养员等级";
        lbNumb.text = "名次";

        // Always starting on page 1, so there is no previous page.
        upDir.SetActive(false);

        selBoard = 1;  //玩家等级排行
        page = 1;


        // Rank 1 missing from the cache means this board has not been fetched since the last
        // close; otherwise the cached page is drawn with no request.
        if (DogDatabase.Instance().getUserLvInfo(page * 10 - 9) == null)
        {
            WWWForm form = new WWWForm();
            form.AddField("page", page); //表示请求第1页，每页10行
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Charts/userLv", form, GetUserLvRank);
        }
        else
        {
            SetLeaderBoardList();
        }

        // Uses the page count known before any new response arrives; GetUserLvRank sets the arrow
        // again after it recomputes the counts.
        if (userLvPage > 1)
        {
            downDir.SetActive(true);
        }
        else
        {
            downDir.SetActive(false);
        }
    }

    /// <summary>
    /// Handles each /Charts/userLv response: caches its rows, then either asks for the next page
    /// or, once the chain stops, works out the page count and draws page 1.
    /// </summary>
    void GetUserLvRank(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                DogDatabase.Instance().AddUserLvRK(cmd);
                //第10次才判断总共有几页，这样可以把没用的请求全部抽出去
                if (DogDatabase.Instance().rkCount < 10 || userLvPage >= 10)
                {
                    // Example: 23 cached entries give userLvPage 3 and lastUserLv 3; 30 entries
                    // give 3 pages and leave lastUserLv at its earlier value, which is 0 after
                    // CloseLeadBoard.
                    int userLv = DogDatabase.Instance().userLvList.Count;
                    if (userLv % 10 != 0)
                    {
                        userLvPage = userLv / 10 + 1;
                        lastUserLv = userLv % 10;
                    }
                    else
                    {
                        userLvPage = userLv / 10;
                    }

                    if (userLvPage > 1)
                    {
                        downDir.SetActive(true);
                    }
                    else
                    {
                        downDir.SetActive(false);
                    }

                    SetLeaderBoardList();
                }
                else
                {
                    // During the chain userLvPage doubles as the number of the next page to fetch;
                    // starting from 1, the first follow-up asks for page 2.
                    userLvPage++;
                    WWWForm form = new WWWForm();
                    form.AddField("page", userLvPage);
                    form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                    WebNetwork.Instance().Request("/Charts/userLv", form, GetUserLvRank);
                }
            }
            else
            {
                // A non-zero status shows the server's message and clears the wait indicator,
                // ending the chain without drawing anything.
                UIManager.Instance().MsgBoxOK(cmd.info, null);
                UIManager.Instance().setSendWait(false);
            }
        }
        else
        {
            // A failed request shows the returned text instead.
            UIManager.Instance().MsgBoxOK(text, null);
            UIManager.Instance().setSendWait(false);
        }
    }

    //宠物等级排行榜
    void reqPetBoard()
    {
        UIManager.Instance().setSendWait(true);

        lbTitle.text = "宠物姓名（主人)";
        lbName.text = "宠物等级";
        lbNumb.text = "名次";

        // Pet level board; unlike the player board, the down arrow here is set before the cache
        // test, and GetPetLvRank corrects it after fetching.
        selBoard = 2;  //宠物等级排行
        upDir.SetActive(false);

        page = 1;

        if (petLvPage > 1)
        {
            downDir.SetActive(true);
        }
        else
        {
            downDir.SetActive(false);
        }


        // Same cache test as the player board: when rank 1 is present, the pet page is drawn
        // straight from cache.
        if (DogDatabase.Instance().getPetLvInfo(page * 10 - 9) == null)
        {
            WWWForm form = new WWWForm();
            form.AddField("page", page); //表示请求第1页，每页10行
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Charts/petLv", form, GetPetLvRank);
        }
        else
        {
            SetLeaderBoardList();
        }
    }

    /// <summary>
    /// Same fetch chain as GetUserLvRank for /Charts/petLv, counted in petLvPage and sized from
    /// petLvList; DownPage also routes single-page fetches here.
    /// </summary>
    void GetPetLvRank(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                DogDatabase.Instance().AddPetLvRK(cmd);
                //第10次才判断总共有几页，这样可以把没用的请求全部抽出去
                if (DogDatabase.Instance().rkCount < 10 || petLvPage >= 10)
                {
                    // Example: 15 pet entries give petLvPage 2 and lastPetLv 5, so page 2 shows
                    // five rows.
                    int petLv = DogDatabase.Instance().petLvList.Count;
                    if (petLv % 10 != 0)
                    {
                        petLvPage = petLv / 10 + 1;
                        lastPetLv = petLv % 10;
                    }
                    else
                    {
                        petLvPage = petLv / 10;
                    }

                    if (petLvPage > 1)
                    {
                        downDir.SetActive(true);
                    }
                    else
                    {
                        downDir.SetActive(false);
                    }

                    SetLeaderBoardList();
                }
                else
                {
                    // The follow-up request asks for the page numbered by the raised counter.
                    petLvPage++;
                    WWWForm form = new WWWForm();
                    form.AddField("page", petLvPage);
                    form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                    WebNetwork.Instance().Request("/Charts/petLv", form, GetPetLvRank);
                }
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

    //装备强化排行榜
    void reqStrongerBoard()
    {
        UIManager.Instance().setSendWait(true);

        lbTitle.text = "玩家姓名";
        lbName.text = "装备强化等级";
        lbNumb.text = "名次";

        // Equipment enhancement board, fetched from /Charts/equipLv.
        selBoard = 3;  //装备强化排行
        upDir.SetActive(false);

        page = 1;

        if (DogDatabase.Instance().getEquipLvInfo(page * 10 - 9) == null)
        {
            WWWForm form = new WWWForm();
            form.AddField("page", page); //表示请求第1页，每页10行
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Charts/equipLv", form, GetEquipLvRank);
        }
        else
        {
            SetLeaderBoardList();
        }


        if (equipLvPage > 1)
        {
            downDir.SetActive(true);
        }
        else
        {
            downDir.SetActive(false);
        }
    }

    /// <summary>
    /// Same fetch chain as GetUserLvRank, counted in equipLvPage and sized from equipLvList.
    /// </summary>
    void GetEquipLvRank(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                DogDatabase.Instance().AddEquipLvRK(cmd);
                //第10次才判断总共有几页，这样可以把没用的请求全部抽出去
                if (DogDatabase.Instance().rkCount < 10 || equipLvPage >= 10)
                {
                    // Example: 40 entries divide evenly, giving equipLvPage 4 with no partial last
                    // page.
                    int equipLv = DogDatabase.Instance().equipLvList.Count;
                    if (equipLv % 10 != 0)
                    {
                        equipLvPage = equipLv / 10 + 1;
                        lastEquipLv = equipLv % 10;
                    }
                    else
                    {
                        equipLvPage = equipLv / 10;
                    }

                    if (equipLvPage > 1)
                    {
                        downDir.SetActive(true);
                    }
                    else
                    {
                        downDir.SetActive(false);
                    }

                    SetLeaderBoardList();
                }
                else
                {
                    equipLvPage++;
                    WWWForm form = new WWWForm();
                    form.AddField("page", equipLvPage);
                    form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                    WebNetwork.Instance().Request("/Charts/equipLv", form, GetEquipLvRank);
                }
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

    //关卡排行榜
    void reqGuanKaBoard()
    {
        UIManager.Instance().setSendWait(true);

        lbTitle.text = "玩家姓名";
        lbName.text = "关卡进度";
        lbNumb.text = "名次";

        // Stage progress board, fetched from the /Charts/gateway endpoint.
        selBoard = 4;  //关卡排行
        upDir.SetActive(false);

        page = 1;

        if (DogDatabase.Instance().getGuanKaLvInfo(page * 10 - 9) == null)
        {
            WWWForm form = new WWWForm();
            form.AddField("page", page); //表示请求第1页，每页10行
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Charts/gateway", form, GetGuanKaLvRank);
        }
        else
        {
            SetLeaderBoardList();
        }

        if (guanKaLvPage > 1)
        {
            downDir.SetActive(true);
        }
        else
        {
            downDir.SetActive(false);
        }
    }

    /// <summary>
    /// Same chain for /Charts/gateway, except that the wait indicator is cleared after every
    /// response, including one that has just sent a follow-up request.
    /// </summary>
    void GetGuanKaLvRank(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                DogDatabase.Instance().AddGuanKaLvRK(cmd);
                //第10次才判断总共有几页，这样可以把没用的请求全部抽出去
                if (DogDatabase.Instance().rkCount < 10 || guanKaLvPage >= 10)
                {
                    // Example: 7 entries give guanKaLvPage 1 and lastGuanKaLv 7, so the only page
                    // shows seven rows and the down arrow stays hidden.
                    int guanKaLv = DogDatabase.Instance().guanKaLvList.Count;
                    if (guanKaLv % 10 != 0)
                    {
                        guanKaLvPage = guanKaLv / 10 + 1;
                        lastGuanKaLv = guanKaLv % 10;
                    }
                    else
                    {
                        guanKaLvPage = guanKaLv / 10;
                    }

                    if (guanKaLvPage > 1)
                    {
                        downDir.SetActive(true);
                    }
                    else
                    {
                        downDir.SetActive(false);
                    }

                    SetLeaderBoardList();
                }
                else
                {
                    guanKaLvPage++;
                    WWWForm form = new WWWForm();
                    form.AddField("page", guanKaLvPage);
                    form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                    WebNetwork.Instance().Request("/Charts/gateway", form, GetGuanKaLvRank);
                }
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

    //显示排行榜的窗口
    public void reqLeadBoard()
    {
        // Opening the window: the board jumps back to its remembered position and its
        // TweenPosition is re-enabled and reset so the slide plays again.
        UIManager.Instance().setSendWait(true);
        
        if (board != null)
        {
            board.transform.localPosition = oriPos;
            TweenPosition pos = board.GetComponent<TweenPosition>();
            if (pos != null)
            {
                pos.enabled = true;
                pos.Reset();
            }
        }

        // Checking the first tab selects the opening board; this method sends no request of its
        // own.
        checkGroup.Checked(checkGroup.buttonList[0]);
        checkGroup.buttonList[0].SetCheck(true);
    }

    //关闭排行榜窗口
    public void CloseLeadBoard()
    {
        UIManager.Instance().Switch(string.Empty);
        // Both the ranking table and the own-rank table lose their rows.
        UITableEx rank = rankList.GetComponentInChildren<UITableEx>();
        rank.ClearItem();

        UITableEx myrank = myRankList.GetComponentInChildren<UITableEx>();
        myrank.ClearItem();

        // Cached ranks are cleared through DogDatabase, and the counters below return to one page
        // with no partial last page, so the next opening fetches afresh.
        DogDatabase.Instance().ClearLvBoard();

        //reset page
        userLvPage = 1;
        lastUserLv = 0;

        petLvPage = 1;
        lastPetLv = 0;

        equipLvPage = 1;
        lastEquipLv = 0;

        guanKaLvPage = 1;
        lastGuanKaLv = 0;
    }

    //设置排行榜的List
    void SetLeaderBoardList()
    {
        // Old rows are removed and the grid and scroll panel are reset before any new row is
        // added.
        UITableEx rank = rankList.GetComponentInChildren<UITableEx>();
        rank.ClearItem();

        UIGrid rankgrid = rank.gameObject.GetComponent<UIGrid>();
        rankgrid.Reposition();

        grid = null;

        UIDraggablePanel panel = rankList.GetComponentInChildren<UIDraggablePanel>();
        panel.gameObject.SendMessage("UpdateTransforms");
        panel.ResetPosition();

        grid = rank.transform;
        // Row count is ten, except on the last page when the board's entry count is not a multiple
        // of ten; with 23 player entries, page 3 gives 3 rows and page 2 gives 10.
        int number = 0;
        if (selBoard == 1)  //玩家等级
        {
            if (lastUserLv != 0 && (page) == userLvPage)
            {
                number = lastUserLv;
            }
            else
            {
                number = setListNum;
            }
        }
        else if(selBoard == 2)  //宠物等级
        {
            if (lastPetLv != 0 && (page) == petLvPage)
            {
                number = lastPetLv;
            }
            else
            {
                number = setListNum;
            }
        }
        else if (selBoard == 3)  //装备强化
        {
            if (lastEquipLv != 0 && (page) == equipLvPage)
            {
                number = lastEquipLv;
            }
            else
            {
                number = setListNum;
            }
        }
        else if(selBoard == 4)  //关卡
        {
            if (lastGuanKaLv != 0 && (page) == guanKaLvPage)
            {
                number = lastGuanKaLv;
            }
            else
            {
                number = setListNum;
            }
        }

        if(number > 0)
        {
            for (int i = 0; i < number; i++)
            {
                // The row is added before its data is looked up, so a rank missing from the cache
                // leaves a blank row rather than no row.
                GameObject go = rank.AddItem("Lv" + i.ToString());



                UILabel[] labels = go.GetComponentsInChildren<UILabel>();
                LeaderBoardInfo info = new LeaderBoardInfo();
                if (selBoard == 1)
                {
                    // Rank for row i is (page-1)*10+i+1, so row 0 on page 2 is rank 11.
                    info = DogDatabase.Instance().getUserLvInfo((page - 1) * 10 + i + 1);
                }
                else if (selBoard == 2)
                {
                    info = DogDatabase.Instance().getPetLvInfo((page - 1) * 10 + i + 1);
                }
                else if (selBoard == 3)
                {
                    info = DogDatabase.Instance().getEquipLvInfo((page - 1) * 10 + i + 1);
                }
                else if (selBoard == 4)
                {
                    info = DogDatabase.Instance().getGuanKaLvInfo((page - 1) * 10 + i + 1);
                }

                if (info == null)
                {
                    continue;
                }


                foreach (UILabel lable in labels)
                {
                    if (lable.name == "lb_title")
                    {
                        if (selBoard == ProtoConstant.LB_TYPE_PET)
                        {
                            // Pet rows show the pet name followed by the owner's name in
                            // parentheses; other boards show the player name with a VIP tag when
                            // vip is above zero.
                            lable.text = info.pname + " (" + info.name + ")";
                        }
                        else
                        {
                            lable.text = info.name;
                            if (info.vip > 0)
                            {
                                lable.text = lable.text + "(vip" + info.vip.ToString() + ")";
                            }
                        }
                    }
                    if (lable.name == "lb_name")
                    {
                        // The stage board shows the gateway text; the equipment board replaces the
                        // level with the enhanced item's name and level, or a blank when the item
                        // id has no ItemBase.
                        if (selBoard == ProtoConstant.LB_TYPE_GUANKA)
                        {
                            lable.text = info.gateway;
                        }
                        else
                        {
                            lable.text = info.lv.ToString();
                            if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
                            {
                                ItemBase item = DogDatabase.Instance().getItemBase(info.eid);
                                if (item != null)
                                    lable.text = "强化" + item.name + "到+" + info.lv;
                                else
                                    lable.text = string.Empty;
                            }
                        }
                    }
                    if (lable.name == "lb_numb")
                    {
                        lable.text = info.rank.ToString();
                    }
                }

                UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in sprites)
                {
                    if (sprite.name == "UserHead")
                    {
                        // Pet rows hide the player head; otherwise gender 1 picks the male head
                        // sprite and any other value the female one.
                        if (selBoard == ProtoConstant.LB_TYPE_PET)
                        {
                            sprite.enabled = false;
                        }
                        else if (info.gender == 1)
                        {
                            sprite.spriteName = "pic_headman";
                        }
                        else
                        {
                            sprite.spriteName = "pic_headwoman";
                        }
                    }
                    if (sprite.name == "UserPic")
                    {
                        // The UserPic sprite is hidden on odd rows, so it appears only on every
                        // other row.
                        if (i % 2 == 1)
                        {
                            sprite.enabled = false;
                        }
                    }
                    if (sprite.name == "bei")
                    {
                        // Ranks 1 to 3 get a medal sprite, the pai set on the equipment board and
                        // the bei set elsewhere; every other rank hides the sprite.
                        if (info.rank == 1)
                        {
                            if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
                            {
                                sprite.spriteName = "pic_leader_pai1";
                            }
                            else
                            {
                                sprite.spriteName = "pic_leader_bei1";
                            }
                        }
                        else if (info.rank == 2)
                        {
                            if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
                            {
                                sprite.spriteName = "pic_leader_pai2";
                            }
                            else
                            {
                                sprite.spriteName = "pic_leader_bei2";
                            }
                        }
                        else if (info.rank == 3)
                        {
                            if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
                            {
                                sprite.spriteName = "pic_leader_pai3";
                            }
                            else
                            {
                                sprite.spriteName = "pic_leader_bei3";
                            }
                        }
                        else
                        {
                            sprite.enabled = false;
                        }
                    }
                }


                //这里是有查看玩家的回调
                SelectHeadScript js = go.GetComponentInChildren<SelectHeadScript>();
                // The row keeps its entry and this object as target; SelectHead later reads the
                // entry back from the clicked row's SelectHeadScript.
                js.userLvInfo = info;
                js.target = this.gameObject;


                DownloadTexture dt = go.GetComponentInChildren<DownloadTexture>();
                UITexture text = go.GetComponentInChildren<UITexture>();
                // A non-empty head URL is handed to DownloadTexture; without one, pet rows get a
                // local head texture chosen by veins, so veins 2 loads
                // Texture/MainHead/mainhead_2, and downloading is switched off.
                if (info.head != string.Empty)
                {
                    dt.url = info.head;
                }
                else
                {
                    // The material check stops a new material from being made for a texture that
                    // already has one.
                    if (selBoard == ProtoConstant.LB_TYPE_PET && text.material == null)
                    {
                        Shader shader = Shader.Find("Unlit/Transparent Colored");
                        Material mat = new Material(shader);
                        text.material = mat;
                        Texture2D main = (Texture2D)Resources.Load("Texture/MainHead/" + "mainhead_" + info.veins);
                        text.material.SetTexture("_MainTex", main);
                    }
                    dt.enabled = false;
                }
            }
        }

        // Layout runs again now that rows exist, then the wait indicator is cleared and the
        // own-rank list is rebuilt, which happens on every page change.
        rankgrid.Reposition();
        panel.gameObject.SendMessage("UpdateTransforms");
        panel.ResetPosition();
        
        UIManager.Instance().setSendWait(false);

        SetMyRankList();
    }

    //设置自身排行榜的List
    void SetMyRankList()
    {
        UITableEx myRank = myRankList.GetComponentInChildren<UITableEx>();
        myRank.ClearItem();

        UIGrid rankgrid1 = myRank.gameObject.GetComponent<UIGrid>();
        rankgrid1.Reposition();

        UIDraggablePanel panel1 = myRankList.GetComponentInChildren<UIDraggablePanel>();
        panel1.gameObject.SendMessage("UpdateTransforms");
        panel1.ResetPosition();

        // Non-pet boards show one own-rank row; the pet board shows one row per entry in
        // myPetLvRk, so an empty list shows none.
        int myRankNumb = 1;

        LeaderBoardInfo myLevel = new LeaderBoardInfo();
        if (selBoard == 1)  //玩家等级
        {
            myLevel = DogDatabase.Instance().myLvRank;
            myRankNumb = 1;
        }
        else if(selBoard == 2)  //宠物等级
        {
            myRankNumb = DogDatabase.Instance().myPetLvRk.Count;
        }
        else if(selBoard == 3)  //装备强化
        {
            myLevel = DogDatabase.Instance().myEquipRank;
            myRankNumb = 1;
        }
        else if (selBoard == 4)  //关卡
        {
            myLevel = DogDatabase.Instance().myGuanKaRank;
            myRankNumb = 1;
        }

        for (int i = 0; i < myRankNumb; i++)
        {
            GameObject go1 = myRank.AddItem("myselfRk" + i.ToString());
            UILabel[] labels1 = go1.GetComponentsInChildren<UILabel>();

            if (selBoard == ProtoConstant.LB_TYPE_PET)
            {
                // Pet rows read each entry by index; the other boards reuse the single entry
                // picked above.
                myLevel = DogDatabase.Instance().getEveryPetLvInfo(i);
            }

            foreach (UILabel lable in labels1)
            {
                if (lable.name == "lb_title")
                {
                    if (selBoard == ProtoConstant.LB_TYPE_PET)
                    {
                        lable.text = myLevel.pname + " (" + myLevel.name + ")";
                    }
                    else
                    {
                        // The VIP tag is taken from mainUser, not from the rank entry.
                        lable.text = myLevel.name;

                        //多自己昵称旁边显示vip等级
                        if(DogDatabase.Instance().mainUser.vipLevel > 0)
                            lable.text = lable.text + " (vip" + DogDatabase.Instance().mainUser.vipLevel + ")";
                    }
                    //排名为0时，名称不显示
                    if (myLevel.rank == 0 && selBoard != 2)
                    {
                        // On the pet board a zero rank keeps the name.
                        lable.text = string.Empty;
                    }
                }
                if (lable.name == "lb_name")
                {
                    // The stage board shows gateway, the equipment board the enhanced item text
                    // and others the level; a zero rank replaces any of these with a fixed
                    // placeholder text.
                    if (selBoard == 4)
                    {
                        lable.text = myLevel.gateway;
                    }
                    else if (selBoard == 3)
                    {
                        ItemBase item = DogDatabase.Instance().getItemBase(myLevel.eid);
                        if (item != null)
                            lable.text = "强化" + item.name + "到+" + myLevel.lv;
                        else
                            lable.text = string.Empty;
                    }
                    else
                    {
                        lable.text = myLevel.lv.ToString();
                    }
                    if (myLevel.rank == 0)
                    {
                        lable.text = "千里之外";
                    }
                }
                if (lable.name == "lb_numb")
                {
                    //排名为0时，排名不显示
                    if (myLevel.rank == 0)
                    {
                        lable.text = string.Empty;
                    }
                    else
                    {
                        lable.text = myLevel.rank.ToString();
                    }
                }
            }
        }
        rankgrid1.Reposition();
        panel1.gameObject.SendMessage("UpdateTransforms");
        panel1.ResetPosition();
    }

    //查看玩家信息的回调函数
    void SelectHead(GameObject info)
    {
        // Gets the clicked row object, keeps it for GetLook, and requests that user's profile from
        // /User/userInfo.
        selObj = info;
        if (DogDatabase.Instance() != null)
        {
            SelectHeadScript HeadScript = selObj.GetComponentInChildren<SelectHeadScript>();
            // Viewing your own entry sends no request.
            if (HeadScript.userLvInfo.id == DogDatabase.Instance().mainUser.id)
            {
                return;
            }
            WWWForm form = new WWWForm();
            form.AddField("uid", HeadScript.userLvInfo.id);
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/User/userInfo", form, GetLook);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// On success caches the profile, gives the friend panel the row's parent object, or null on
    /// the pet board, switches to Panel_newfriendinfo, then applies compMission and activeGift from
    /// the response; the wait indicator is cleared on every path.
    /// </summary>
    void GetLook(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                DogDatabase.Instance().AddLook(cmd);
                if (selBoard == ProtoConstant.LB_TYPE_PET)
                {
                    NewFriendInfo.Instance().setLeadBoardFriend(null);
                }
                else
                {
                    NewFriendInfo.Instance().setLeadBoardFriend(selObj.transform.parent.gameObject);
                }
                UIManager.Instance().Switch("Panel_newfriendinfo");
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


    void DownPage()
    {
        // Defaults to 10 and is replaced by the selected board's page count.
        int maxPage = 10;
        if (selBoard == ProtoConstant.LB_TYPE_USER)
        {
            maxPage = userLvPage;
        }
        else if(selBoard == ProtoConstant.LB_TYPE_PET)
        {
            maxPage = petLvPage;
        }
        else if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
        {
            maxPage = equipLvPage;
        }
        else if (selBoard == ProtoConstant.LB_TYPE_GUANKA)
        {
            maxPage = guanKaLvPage;
        }

        // Both arrows show once the page moves past 1, and the down arrow hides on reaching the
        // last page; with 3 pages, going from 2 to 3 hides it.
        if (page < maxPage)
        {
            downDir.SetActive(true);
            upDir.SetActive(true);
            page++;
            if (page == maxPage)
            {
                downDir.SetActive(false);
            }

            // Player and stage boards draw straight from cache, since their fetch chains loaded
            // every page; pet and equipment boards fetch the new page when its first rank is
            // missing.
            if (selBoard == ProtoConstant.LB_TYPE_USER)
            {
                SetLeaderBoardList();
            }
            else if (selBoard == ProtoConstant.LB_TYPE_PET)
            {
                if (DogDatabase.Instance().getPetLvInfo(page * 10 - 9) == null)
                {
                    WWWForm form = new WWWForm();
                    form.AddField("page", page);
                    form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                    WebNetwork.Instance().Request("/Charts/petLv", form, GetPetLvRank);
                    UIManager.Instance().setSendWait(true);
                }
                else
                {
                    SetLeaderBoardList();
                }
            }
            else if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
            {
                if (DogDatabase.Instance().getEquipLvInfo(page * 10 - 9) == null)
                {
                    WWWForm form = new WWWForm();
                    form.AddField("page", page);
                    form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                    WebNetwork.Instance().Request("/Charts/equipLv", form, GetEquipLvRank);
                    UIManager.Instance().setSendWait(true);
                }
                else
                {
                    SetLeaderBoardList();
                }
            }
            else if (selBoard == ProtoConstant.LB_TYPE_GUANKA)
            {
                SetLeaderBoardList();
            }
        }
        else
        {
            // Already on the last page, so only the arrow is hidden.
            downDir.SetActive(false);
            return;
        }
    }

    void UpPage()
    {
        // Moving back needs page 2 or above; reaching page 1 hides the up arrow, and no board
        // sends a request here.
        if (page >= 2)
        {
            upDir.SetActive(true);
            downDir.SetActive(true);
            page--;
            if (page == 1)
            {
                upDir.SetActive(false);
            }

            if (selBoard == ProtoConstant.LB_TYPE_USER)
            {
                SetLeaderBoardList();
            }
            else if (selBoard == ProtoConstant.LB_TYPE_PET)
            {
                SetLeaderBoardList();
            }
            else if (selBoard == ProtoConstant.LB_TYPE_EQUIP)
            {
                SetLeaderBoardList();
            }
            else if (selBoard == ProtoConstant.LB_TYPE_GUANKA)
            {
                SetLeaderBoardList();
            }
        }
        else
        {
            upDir.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Maps the tab button's name to its board request; any other name does nothing.
    /// </summary>
    void OnCheckMainMenu( UICheckButton button )
    {
        if ( button.name == "playerButton" )
        {
            reqPlayerBoard();
        }
        else if ( button.name == "petButton" )
        {
            reqPetBoard();
        }
        else if ( button.name == "guankaButton" )
        {
            reqGuanKaBoard();
        }
        else if ( button.name == "strongerButton" )
        {
            reqStrongerBoard();
        }
    }
}
