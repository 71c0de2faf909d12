/*
 * Holds the game's client-side data in one MonoBehaviour. When Awake runs it parses fixed tables
 * from text assets under Resources, and at run time the Add/add methods fill per-session state
 * from server JSON replies. Awake stores the instance in g_database, so other code reaches it
 * through Instance() and through keyed getters that return null, or a default vector, for an
 * unknown id. The table loaders share one layout: records end with ';', fields are split by '-',
 * ',' or '~', and field 0 is ignored in most of them. The reply handlers build info objects into
 * dictionaries and ArrayLists, and most clear their target first. AddUser must run before AddDog
 * for the same master, and Reset returns session state to its login defaults while keeping the
 * loaded tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode makes Awake run in the editor as well as in play mode, so every table loader
/// below also runs there and g_database is set to the edit-mode instance.
/// </summary>
[ExecuteInEditMode()]
[AddComponentMenu("Dog Game/Framework/Database")]

public class DogDatabase : MonoBehaviour {
    /// <summary>
    /// Set by AddUser when the added user's id equals accInfo.userId, and set to null by Reset.
    /// RemoveDog, getDebrisNum, setUserLevel and the leaderboard loaders read it without a null
    /// check, so they need the account's user to have been added first.
    /// </summary>
    public UserInfo mainUser;
    /// <summary>
    /// Replaced as a whole by AddVisit. GetDog searches its dogs when an id is not in dogList, and
    /// setFriendLevel does nothing while it is null. Reset leaves it as it is.
    /// </summary>
    public VisitInfo visitInfo;
    public Texture[] veinsTexture;
    public AudioClip[] soundTypes;
    /// <summary>
    /// Set to GAMESTATE_ROOM by getReqHead and BackRoom, and back to GAMESTATE_LOGIN by Reset.
    /// </summary>
    public GameState gameState;
    public PlayState playState;
    /// <summary>
    /// Reset sets this to MATCHTYPE_PVE.
    /// </summary>
    public MatchType matchType;

    public bool bloginRewards;
    /// <summary>
    /// Reset sets this counter and the match fields below it back to zero.
    /// </summary>
    public int logintime;
    public int matchDog;
    public int matchWorld;
    public int matchCup;
    public int matchNum;
    public float matchDogSpeed;
    public int matchDogStrength;
    public int matchDogNum;
    public int PVPMap;
    public int washDog;
    public int washItemID;
    public bool matchBack;
    public int newScore;
    public float widthChange;
    public int spnum;
    public int myDatePetID;
    public int friendDatePetID;
    public int DateExp;
    public int DateLevel;
    public int todayNum;
    public int bornID;
    /// <summary>
    /// Summed from mission statuses in AddUser, raised by setTaskOver and zeroed by Reset. While it
    /// is above 0 the task-done sprite on the main UI is shown.
    /// </summary>
    public int taskOverNum;
    /// <summary>
    /// Raised only by setGift or assigned by AddUser; Reset sets it to 0. The gift sprite shows
    /// while it is above 0.
    /// </summary>
    public int giftNum;
    /// <summary>
    /// Assigned from the profile in AddUser and zeroed by Reset.
    /// </summary>
    public int babyNum;
    public int BeautyContestState;
    public int BeautyContestNum;
    public int BeautyContestVotes;
    /// <summary>
    /// Row count of the most recent chart loaded by any of the four leaderboard loaders.
    /// ClearLvBoard and Reset set it back to 0.
    /// </summary>
    public int rkCount;
    public int remRewardNum;
    /// <summary>
    /// Set by setUserLevel when the main user reaches level 5 or 10 while MainUIHdl has no
    /// instance. Reset clears it.
    /// </summary>
    public bool bPushFrd;
    
    /// <summary>
    /// Dogs registered through AddDog, keyed by pet id. Dictionary.Add throws on an id that is
    /// already present, so RemoveDog has to run before the same dog is added again.
    /// </summary>
    protected Dictionary<int, DogInfo> dogList = new Dictionary<int, DogInfo>();
    /// <summary>
    /// Users registered through AddUser, keyed by user id. Entries are removed by RemoveUser and
    /// all of them by Reset.
    /// </summary>
    protected Dictionary<int, UserInfo> userList = new Dictionary<int, UserInfo>();
    /// <summary>
    /// Nothing shown in this class reads or fills this table.
    /// </summary>
    protected Dictionary<int, PropInfo> propList = new Dictionary<int, PropInfo>();
    /// <summary>
    /// Item definitions from itembase, keyed by item id. They are loaded once in Awake and kept by
    /// Reset.
    /// </summary>
    protected Dictionary<int, ItemBase> itemBaseList = new Dictionary<int, ItemBase>();
    /// <summary>
    /// Upgrade steps keyed by type*100 + target level; loadItemLvBase and getItemLvBase both build
    /// that key.
    /// </summary>
    protected Dictionary<int, ItemLvBase> itemLvBaseList = new Dictionary<int, ItemLvBase>();
    /// <summary>
    /// The outer key is the number 1-9 of the petclothpos file, used as a pet id by the cloth
    /// getters. The inner key is the cloth id, and each value holds a position, rotation and scale.
    /// </summary>
    protected Dictionary<int, Dictionary<int, ClothPosInfo>> petClothList = new Dictionary<int, Dictionary<int, ClothPosInfo>>();

    /// <summary>
    /// Filled through addMatchWorld and cleared by Reset; Add throws on a repeated id.
    /// </summary>
    public Dictionary<int, MatchWorldInfo> matchWorldList = new Dictionary<int, MatchWorldInfo>();
    public Dictionary<int, MatchCupInfo> matchCupList = new Dictionary<int, MatchCupInfo>();
    /// <summary>
    /// Filled through addMatchStage and read through getMatchStage. Reset clears it along with the
    /// world and cup tables.
    /// </summary>
    protected Dictionary<int, MatchStageInfo> matchStageList = new Dictionary<int, MatchStageInfo>();

    /// <summary>
    /// Nothing in this class adds to it, so getItemBack returns null for every id.
    /// </summary>
    protected Dictionary<int, Material> itemBackList = new Dictionary<int, Material>();

    /// <summary>
    /// Keyed by GuideID*100 + GuideStep. For example, guide 3 step 2 is stored under 302.
    /// </summary>
    protected Dictionary<int, GuideInfo> GuideList = new Dictionary<int, GuideInfo>();

    /// <summary>
    /// Every bag item keyed by its server sid, across all categories. The category ArrayLists refer
    /// to the same objects, so a change to one object shows in both places.
    /// </summary>
    protected Dictionary<int, ItemBaseInfo> PackItemList = new Dictionary<int, ItemBaseInfo>();
    /// <summary>
    /// Mission definitions from MissionBase keyed by task id, with reward text already reformatted
    /// for display.
    /// </summary>
    protected Dictionary<int, TaskBase> TaskList = new Dictionary<int, TaskBase>();

    /// <summary>
    /// Keyed by stage id from addStage, or by 9999 + rank from addResult. Which key set it holds
    /// depends on which of the two ran last.
    /// </summary>
    public Dictionary<int, BeautyContestInfo> BeautyContestList = new Dictionary<int, BeautyContestInfo>();
    /// <summary>
    /// Animation groups from DogAni keyed by group number. LoadDogActionTxt clears it before
    /// reloading.
    /// </summary>
    public Dictionary<int, DogAction> dogActionList = new Dictionary<int, DogAction>();
    protected Dictionary<int, TaoZhuangInfo> taoZhuangList = new Dictionary<int, TaoZhuangInfo>();

    /// <summary>
    /// Chart rows keyed by rank. This dictionary and the three that follow are cleared by
    /// ClearLvBoard and Reset, and never by their own loaders.
    /// </summary>
    public Dictionary<int, LeaderBoardInfo> userLvList = new Dictionary<int, LeaderBoardInfo>();
    public Dictionary<int, LeaderBoardInfo> petLvList = new Dictionary<int, LeaderBoardInfo>();
    public Dictionary<int, LeaderBoardInfo> equipLvList = new Dictionary<int, LeaderBoardInfo>();
    public Dictionary<int, LeaderBoardInfo> guanKaLvList = new Dictionary<int, LeaderBoardInfo>();
    /// <summary>
    /// The player's own pets in the pet chart, keyed by their position in the reply's userRank
    /// array rather than by rank.
    /// </summary>
    public Dictionary<int, LeaderBoardInfo> myPetLvRk = new Dictionary<int, LeaderBoardInfo>();

    /// <summary>
    /// The player's own row in the level chart. It is filled from mainUser and the reply's
    /// userRank.
    /// </summary>
    public LeaderBoardInfo myLvRank = new LeaderBoardInfo();
    public LeaderBoardInfo myEquipRank = new LeaderBoardInfo();
    public LeaderBoardInfo myGuanKaRank = new LeaderBoardInfo();

    /// <summary>
    /// Holds TaskBaseInfo entries appended by AddUser. Reset does not clear it, and the
    /// checkCall/checkHave methods search it.
    /// </summary>
    public ArrayList TaskInfoList = new ArrayList();

    protected ArrayList packList = new ArrayList();
    protected ArrayList mallList = new ArrayList();

    public ArrayList worldMsgList = new ArrayList();

    public ArrayList DebrisBaseList = new ArrayList();

    public ArrayList PointBaseList = new ArrayList();

    /// <summary>
    /// AddPackItem fills this with ItemBaseInfo and AddArticles with ArticlesInfo, so the element
    /// type depends on which of the two ran last.
    /// </summary>
    public ArrayList articlesList = new ArrayList();
    public ArrayList toysList = new ArrayList();
    /// <summary>
    /// AddPackItem fills this with ItemBaseInfo and AddGems with GemsInfo. getHornNum reads the
    /// entries as GemsInfo and getGems as ItemBaseInfo.
    /// </summary>
    public ArrayList gemsList = new ArrayList();
    /// <summary>
    /// Filled by AddPackItem and merged into by AddDebris; getDebrisNum reads it.
    /// </summary>
    public ArrayList debrisList = new ArrayList();

    /// <summary>
    /// Filled from the reply key "durgs" in AddPackItem. Reset does not clear this list.
    /// </summary>
    public ArrayList drugsList = new ArrayList();
    public ArrayList furnituresList = new ArrayList();
    public ArrayList clothesList = new ArrayList();

    /// <summary>
    /// The player's own clothes by slot. AddPackItem and AddClothes route items here by id range:
    /// 6000s head, 7000s eye, 8000s neck, 9000s clothing, 10000s shoes.
    /// </summary>
    public ArrayList myheadList = new ArrayList();
    public ArrayList myeyeList = new ArrayList();
    public ArrayList myneckList = new ArrayList();
    public ArrayList myclothingList = new ArrayList();
    public ArrayList myshoesList = new ArrayList();
    /// <summary>
    /// The player's own furniture by kind. Both AddPackItem and AddFurnitures route by id range:
    /// 17000s wallpaper, 18000-19999 floorboard, 20000s sofa.
    /// </summary>
    public ArrayList myWallpaperList = new ArrayList();
    public ArrayList myCarpetList = new ArrayList();
    public ArrayList myFloorboardList = new ArrayList();
    public ArrayList mySofaList = new ArrayList();

    /// <summary>
    /// Gold, silver and gem shop lists, each replaced by its own Add method rather than by
    /// AddAllShop.
    /// </summary>
    public ArrayList shopGoldList = new ArrayList();
    public ArrayList shopSilverList = new ArrayList();
    public ArrayList shopGemsList = new ArrayList();

    /// <summary>
    /// Shop lists replaced by AddAllShop. Reset does not clear them.
    /// </summary>
    public ArrayList shopArticlesList = new ArrayList();
    public ArrayList shopToysList = new ArrayList();
    public ArrayList shopFurnituresList = new ArrayList();
    public ArrayList handbooksList = new ArrayList();
    public ArrayList treasuresList = new ArrayList();
    public ArrayList vipList = new ArrayList();

    public ArrayList shopWallpaperList = new ArrayList();
    public ArrayList shopCarpetList = new ArrayList();
    public ArrayList shopFloorboardList = new ArrayList();
    public ArrayList shopSofaList = new ArrayList();

    public ArrayList shopDrugsList = new ArrayList();

    /// <summary>
    /// Clothes on sale, one list per slot, filled from the head, eye, neck, clothing and shoes keys
    /// of AddAllShop.
    /// </summary>
    public ArrayList headList = new ArrayList();
    public ArrayList eyeList = new ArrayList();
    public ArrayList neckList = new ArrayList();
    public ArrayList clothingList = new ArrayList();
    public ArrayList shoesList = new ArrayList();

    /// <summary>
    /// Item ids from itembase in the 6000s, which getRandCloth picks from for a head slot. The four
    /// lists after it hold the 7000s, 8000s, 9000s and 10000s in the same way.
    /// </summary>
    public ArrayList npcheadList = new ArrayList();
    public ArrayList npceyeList = new ArrayList();
    public ArrayList npcneckList = new ArrayList();
    public ArrayList npcclothingList = new ArrayList();
    public ArrayList npcshoesList = new ArrayList();

    /// <summary>
    /// Friends, neighbours and nearby players, each replaced by AddFriend, AddNeighbor or AddNear.
    /// Only nearList is cleared by Reset.
    /// </summary>
    public ArrayList friendList = new ArrayList();
    public ArrayList neighborList = new ArrayList();
    public ArrayList nearList = new ArrayList();

    /// <summary>
    /// Users from the four groups of an AddStar reply, in one list without any marker of which
    /// group each came from.
    /// </summary>
    public ArrayList StarList = new ArrayList();

    /// <summary>
    /// Loading tips from the loading table; getLoadingText returns one of them at random.
    /// </summary>
    public ArrayList LoadingText = new ArrayList();
    /// <summary>
    /// Non-empty words from the forbid table, used by checkForbid and bCheckForbid in file order.
    /// </summary>
    public ArrayList ForbidText = new ArrayList();

    public ArrayList AlertMsgList = new ArrayList();

    public ArrayList championList = new ArrayList();
    public ArrayList rankList = new ArrayList();

    public ArrayList frdPetList = new ArrayList();

    /// <summary>
    /// Appended to by AddLoveqin and never cleared in this class.
    /// </summary>
    public ArrayList lovepingList = new ArrayList();

    /// <summary>
    /// Appended to by AddChouJiangList and never cleared in this class.
    /// </summary>
    public ArrayList chouJiangList = new ArrayList();

    /// <summary>
    /// A single object that AddLook overwrites field by field on each call.
    /// </summary>
    public LookUserInfo lookUser = new LookUserInfo();

    /// <summary>
    /// Its userId decides which user added through AddUser becomes mainUser.
    /// </summary>
    public AccountInfo accInfo = new AccountInfo();
    /// <summary>
    /// Awake fills all 20 slots with empty DogType objects, so the slots are never null after
    /// Awake.
    /// </summary>
    public DogType[] dogTypes = new DogType[20];

    /// <summary>
    /// Every pet type from petbase keyed by type id. getDogType reads it.
    /// </summary>
    public Dictionary<int, DogType> DogTypeList = new Dictionary<int, DogType>();
    /// <summary>
    /// The first DogType seen for each race in petbase, keyed by race.
    /// </summary>
    public Dictionary<int, DogType> DogCreateTypeList = new Dictionary<int, DogType>();

    /// <summary>
    /// Boss looks from bossbase keyed by 10000 + boss*100 + step, the same key getMatchBoss
    /// expects.
    /// </summary>
    public Dictionary<int, BossDog> DogBossList = new Dictionary<int, BossDog>();

    /// <summary>
    /// Up to 12 entries each from the maninfo and womaninfo tables. Slots the file does not reach
    /// stay null.
    /// </summary>
    public string[] manInfo = new string[12];
    public string[] womanInfo = new string[12];

    /// <summary>
    /// All five request flags start true, and Reset sets them back to true.
    /// </summary>
    public bool reqShop = true;
    public bool reqMoney = true;
    public bool reqMatch = true;
    public bool reqPVP = true;
    public bool reqHotel = true;
    public string[] loginStr = new string[5];
    /// <summary>
    /// Reset restores 1.
    /// </summary>
    public int vipRewards = 1;
    /// <summary>
    /// Three pre-built entries, so indexes 0-2 never hold null.
    /// </summary>
    public MatchEnemyInfo[] matchEnemy = new MatchEnemyInfo[3] { new MatchEnemyInfo(), new MatchEnemyInfo(), new MatchEnemyInfo() };
    public MatchPVPEnemyInfo matchPvpEnemy = new MatchPVPEnemyInfo();
    public bool bWashMine = true;

    /// <summary>
    /// -1 is both the starting value and the value Reset restores.
    /// </summary>
    public int newScoreMatchNum = -1;

    /// <summary>
    /// Reset restores 45.
    /// </summary>
    public int maxPackNum = 45;

    public int clientVersion = 1000;

    /// <summary>
    /// getReqHead and BackRoom set this to "Room" just before loading the Loading scene. Reset
    /// empties it.
    /// </summary>
    public string LoadingScene = string.Empty;


    /// <summary>
    /// Starts true, but CheckBloom sets it to false during Awake.
    /// </summary>
    public bool useBloom = true;

    public string sysNotice = string.Empty;

    /// <summary>
    /// Both flags start true, and Reset sets them back to true.
    /// </summary>
    public bool needReqFriend = true;
    public bool needReqStar = true;

    public bool bShowUpdate = true;
    public bool bShowShop = true;

    public string sUpdateInfo = string.Empty;


    public string roomID = string.Empty;

    /// <summary>
    /// Replaced on each addBaby call.
    /// </summary>
    public ArrayList showBabyList = new ArrayList();
    public ArrayList srvMsgList = new ArrayList();
    /// <summary>
    /// Reset restores 1, as it does for visitBabyFrom below.
    /// </summary>
    public int rewardCount = 1;
    public int visitBabyFrom = 1;
    public bool bg_music = true;

    public string OrderID = string.Empty;
        
    /// <summary>
    /// Points to whichever instance ran Awake last. Instance() returns it.
    /// </summary>
    static public DogDatabase g_database = null;
    /// <summary>
    /// Returns null until some instance's Awake has run. There is no lazy creation.
    /// </summary>
    static public DogDatabase Instance()
    {
        return g_database;
    }

    /// <summary>
    /// Turns useBloom off whatever its starting value. Awake calls it before any table is loaded.
    /// </summary>
    void CheckBloom()
    {
        useBloom = false;

    }
    /// <summary>
    /// Sets g_database first, so code reached from here can call Instance(). Then it fills dogTypes
    /// with 20 empty objects and parses each text table once. Every loader except loadClothPos
    /// reads ta.text without checking ta for null, so a missing asset throws there and the loaders
    /// after it in this list do not run.
    /// </summary>
    void Awake()
    {
        g_database = this;

        CheckBloom();
        for (int i = 0; i < 20;i++ )
        {
            dogTypes[i] = new DogType();
        }

        loadItemBase();
        loadPetType();
        loadClothPos();
        loadNature();
        loadItemLvBase();
        InitItemBack();
        loadLoadingText();
        loadGuideBase();
        
        loadDebrisBase();

        loadPointBase();

        loadForbidBase();

        loadTaskBase();

        LoadDogActionTxt();
        loadTaoZhuang();
        loadDogBossBase();
    }

    void Start()
    {
    }
    void Update()
    {
    }

    /// <summary>
    /// Measures a string in display cells: a char with code below 255 counts 1 and any other char
    /// counts 2. It starts from twice the length and subtracts one for each narrow char. For "ab"
    /// followed by one CJK char the result is 3*2 - 2 = 4, and for an empty string it is 0. A null
    /// str throws on Length.
    /// </summary>
    static public int getStringLen(string str)
    {
        int count2 = str.Length * 2;
        int count1  = 0;
        for(int i=0;i<str.Length;i++)
        {
            int tmpint = str[i];
            // The test is strict, so a char with code exactly 255 is counted as wide.
            if(tmpint<255)
            {
                count1 ++;
            }
        }
        return (count2-count1);
    }

    /// <summary>
    /// Returns null for an unknown set id.
    /// </summary>
    public TaoZhuangInfo getTaoZhuang(int id)
    {
        if (!taoZhuangList.ContainsKey(id))
        {
            return null;
        }
        return taoZhuangList[id];
    }

    /// <summary>
    /// Each ';'-ended record is split on '-'. Field 0 is skipped, field 1 is the set id, fields 2-6
    /// are the head, eye, neck, body and foot decoration ids, and field 7 is the name. Because of
    /// the '-' split, a name cannot contain '-'.
    /// </summary>
    void loadTaoZhuang()
    {
        TextAsset ta = Resources.Load("Text/database/taozhuang", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        // Stops one short of the split result, so the segment after the final ';' is never parsed.
        // Every record therefore needs its terminator, including the last one.
        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            TaoZhuangInfo info = new TaoZhuangInfo();
            info.id = int.Parse(infoArray[1]);

            info.head_decoration = int.Parse(infoArray[2]);
            info.eye_decoration = int.Parse(infoArray[3]);
            info.neck_decoration = int.Parse(infoArray[4]);
            info.body_decoration = int.Parse(infoArray[5]);
            info.foot_decoration = int.Parse(infoArray[6]);
            info.name = infoArray[7];

            // Dictionary.Add throws on a repeated id, so each set id must appear only once in the
            // file.
            taoZhuangList.Add(info.id, info);
        }

    }
    /// <summary>
    /// Same record layout as the other loaders, but fields are split on '~', so content and reward
    /// text can contain '-' and ','.
    /// </summary>
    void loadTaskBase()
    {
        TextAsset ta = Resources.Load("Text/database/MissionBase", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "~".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            TaskBase info = new TaskBase();
            info.taskid = int.Parse(infoArray[1]);
            info.type = int.Parse(infoArray[2]);
            info.content = infoArray[3];
            info.rewards = infoArray[4];
            // Rewrites three item ids written as "id*" into fixed text labels followed by " x ".
            // Each ',' then becomes a spaced full-width comma. The replacements run in this order
            // on the raw reward string, so the ids must be matched before the commas change.
            info.rewards = info.rewards.Replace("90001*", "银币 x ");
            info.rewards = info.rewards.Replace("90000*", "经验 x ");
            info.rewards = info.rewards.Replace("16001*", "白宝石 x ");
            info.rewards = info.rewards.Replace(",", " ， ");
            // Field 5 is a plain integer; a non-numeric value makes int.Parse throw and stops the
            // rest of Awake.
            info.cnum = int.Parse(infoArray[5]);
            TaskList.Add(info.taskid, info);
        }

    }
    /// <summary>
    /// Returns null for an unknown task id.
    /// </summary>
    public TaskBase getTaskBase(int id)
    {
        if (!TaskList.ContainsKey(id))
        {
            return null;
        }
        return TaskList[id];
    }
    /// <summary>
    /// Reads one word per line. It splits on '\n' and then removes '\r', so both Unix and Windows
    /// line ends work. The loop stops before the last segment, so a word on a final line with no
    /// trailing newline is not loaded.
    /// </summary>
    void loadForbidBase()
    {
        TextAsset ta = Resources.Load("Text/database/forbid", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = "\n".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string info = sArray[i];
            info = info.Replace("\r", string.Empty);
            // Empty entries are dropped because String.Replace with an empty old value throws, and
            // IndexOf of an empty string always returns 0.
            if (info != string.Empty)
            {
                ForbidText.Add(info);
            }
        }
    }
    /// <summary>
    /// Replaces every occurrence of each forbidden word with "***", one word at a time in file
    /// order. An earlier word can split a later one: if "ab" comes before "abc", the text "abc"
    /// becomes "***c" and "abc" no longer matches.
    /// </summary>
    public string checkForbid(string checkInfo)
    {
        foreach (string s in ForbidText)
        {
            checkInfo = checkInfo.Replace(s, "***");
        }
        return checkInfo;
    }
    /// <summary>
    /// Returns true as soon as any forbidden word occurs anywhere in the text, and false for text
    /// with none. It tests the same words that checkForbid masks.
    /// </summary>
    public bool bCheckForbid(string checkInfo)
    {
        foreach (string s in ForbidText)
        {
            int ind = checkInfo.IndexOf(s);
            if (ind > -1)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Fields 1-4 become itemid, type, point and bNew. Entries are appended to PointBaseList in
    /// file order without a key, so repeated itemids are all kept.
    /// </summary>
    void loadPointBase()
    {
        TextAsset ta = Resources.Load("Text/database/pointconvert", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            PointBase info = new PointBase();
            info.itemid = int.Parse(infoArray[1]);
            info.type = int.Parse(infoArray[2]);
            info.point = int.Parse(infoArray[3]);
            info.bNew = int.Parse(infoArray[4]);
            PointBaseList.Add(info);
        }
    }
    /// <summary>
    /// Fields 3-12 are five id/count pairs, written into slots 0-4 of DebrisId and DebrisNum.
    /// DebrisBase therefore has to allocate both arrays with at least five slots. Field 13 is bNew,
    /// and entries stay in file order.
    /// </summary>
    void loadDebrisBase()
    {
        TextAsset ta = Resources.Load("Text/database/DebrisBase", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            DebrisBase info = new DebrisBase();
            info.itemid = int.Parse(infoArray[1]);
            info.type = int.Parse(infoArray[2]);
            info.DebrisId[0] = int.Parse(infoArray[3]);
            info.DebrisNum[0] = int.Parse(infoArray[4]);
            info.DebrisId[1] = int.Parse(infoArray[5]);
            info.DebrisNum[1] = int.Parse(infoArray[6]);
            info.DebrisId[2] = int.Parse(infoArray[7]);
            info.DebrisNum[2] = int.Parse(infoArray[8]);
            info.DebrisId[3] = int.Parse(infoArray[9]);
            info.DebrisNum[3] = int.Parse(infoArray[10]);
            info.DebrisId[4] = int.Parse(infoArray[11]);
            info.DebrisNum[4] = int.Parse(infoArray[12]);
            info.bNew = int.Parse(infoArray[13]);
            DebrisBaseList.Add(info);
        }
    }
    /// <summary>
    /// The id must be the composed key GuideID*100 + GuideStep, for example 302 for guide 3 step 2.
    /// It returns null when no such step was loaded.
    /// </summary>
    public GuideInfo getGuideInfo(int id)
    {
        if (!GuideList.ContainsKey(id))
        {
            return null;
        }
        return GuideList[id];
    }
    /// <summary>
    /// Fields are split on ',': guide id, step, show type, position x and y, a target string, a
    /// function string, next, and moveType. None of the text fields can contain ','.
    /// </summary>
    void loadGuideBase()
    {
        TextAsset ta = Resources.Load("Text/database/guide", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = ",".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            GuideInfo info = new GuideInfo();
            info.GuideID = int.Parse(infoArray[1]);
            info.GuideStep = int.Parse(infoArray[2]);
            info.GuideShowType = int.Parse(infoArray[3]);
            info.GuidePos.x = float.Parse(infoArray[4]);
            info.GuidePos.y = float.Parse(infoArray[5]);
            info.GuideTarget = infoArray[6];
            info.GuideFunction = infoArray[7];
            info.next = int.Parse(infoArray[8]);
            info.moveType = int.Parse(infoArray[9]);
            // A step of 100 or more would produce the key of a later guide, for example guide 3
            // step 102 gives 402. Add throws if that key is already taken.
            GuideList.Add(info.GuideID * 100 + info.GuideStep, info);
        }
    }
    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so it returns an index from 0 to
    /// Count-1. An empty list returns an empty string.
    /// </summary>
    public string getLoadingText()
    {
        if (LoadingText.Count > 0)
        {
            int ind = Random.Range(0, LoadingText.Count);
            return (string)LoadingText[ind];
        }
        return string.Empty;
    }
    /// <summary>
    /// Clears the list first, so a second call replaces the tips instead of doubling them.
    /// </summary>
    void loadLoadingText()
    {
        LoadingText.Clear();

        TextAsset ta = Resources.Load("Text/database/loading", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string info = sArray[i];
            LoadingText.Add(info);
        }
    }

    /// <summary>
    /// Has no body, so itemBackList keeps no entries.
    /// </summary>
    void InitItemBack()
    {
    }
    /// <summary>
    /// Returns null for every id while itemBackList is empty.
    /// </summary>
    public Material getItemBack(int id)
    {
        if (!itemBackList.ContainsKey(id))
        {
            return null;
        }

        return itemBackList[id];
    }

    /// <summary>
    /// Each record is one upgrade step for an item type. It holds the target level, a probability,
    /// strength and speed gains, a money cost, the gem id and count required, and protectGold.
    /// </summary>
    void loadItemLvBase()
    {
        TextAsset ta = Resources.Load("Text/database/itemlv", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            ItemLvBase info = new ItemLvBase();
            info.type = int.Parse(infoArray[1]);
            info.tarLevel = int.Parse(infoArray[2]);
            info.prob = int.Parse(infoArray[3]);
            info.addStrength = int.Parse(infoArray[4]);
            info.addSpeed = int.Parse(infoArray[5]);
            info.money = int.Parse(infoArray[6]);
            info.needGemID = int.Parse(infoArray[7]);
            info.needGemNum = int.Parse(infoArray[8]);
            info.protectGold = int.Parse(infoArray[9]);

            // The key is type*100 + tarLevel; for example type 6 to level 12 gives 612.
            // getItemLvBase builds the same key, so target levels have to stay below 100 for the
            // keys to stay distinct.
            itemLvBaseList.Add(info.type * 100 + info.tarLevel, info);
        }
    }
    /// <summary>
    /// Callers pass the type and level separately; the key is composed here the same way the loader
    /// composed it.
    /// </summary>
    public ItemLvBase getItemLvBase(int type, int lv)
    {
        int key = type * 100 + lv;
        if (!itemLvBaseList.ContainsKey(key))
        {
            return null;
        }

        return itemLvBaseList[key];
    }

    /// <summary>
    /// Fills manInfo and then womanInfo from two files. Each is capped at 12 entries by the array
    /// size, and the segment after the last ';' is skipped as in the other loaders.
    /// </summary>
    void loadNature()
    {
        TextAsset ta = Resources.Load("Text/database/maninfo", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1 && i < 12; i++)
        {
            manInfo[i] = sArray[i];
        }

        ta = Resources.Load("Text/database/womaninfo", typeof(TextAsset)) as TextAsset;
        txt = ta.text;
        sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1 && i < 12; i++)
        {
            womanInfo[i] = sArray[i];
        }
    }

    /// <summary>
    /// Tries petclothpos1 through petclothpos9 and skips any file that does not exist; this is the
    /// only loader that accepts a missing asset. Each record holds a cloth id followed by nine
    /// floats: position, rotation and scale, each as x, y, z.
    /// </summary>
    void loadClothPos()
    {
        for (int i = 1; i < 10; i++)
        {
            TextAsset ta = Resources.Load("Text/database/petclothpos" + i, typeof(TextAsset)) as TextAsset;
            if (ta == null)
            {
                continue;
            }
            string txt = ta.text;
            char[] splitPoint = ";".ToCharArray();
            char[] splitPoint1 = ",".ToCharArray();

            string[] sArray = txt.Split(splitPoint);
            Dictionary<int, ClothPosInfo> dicpos = new Dictionary<int, ClothPosInfo>();
            for (int j = 0; j < sArray.Length - 1; j++)
            {
                ClothPosInfo info = new ClothPosInfo ();
                string[] infoArray = sArray[j].Split(splitPoint1);
                info.id = int.Parse(infoArray[1]);
                info.Pos.x = float.Parse(infoArray[2]);
                info.Pos.y = float.Parse(infoArray[3]);
                info.Pos.z = float.Parse(infoArray[4]);
                info.Rota.x = float.Parse(infoArray[5]);
                info.Rota.y = float.Parse(infoArray[6]);
                info.Rota.z = float.Parse(infoArray[7]);
                info.Scale.x = float.Parse(infoArray[8]);
                info.Scale.y = float.Parse(infoArray[9]);
                info.Scale.z = float.Parse(infoArray[10]);

                dicpos.Add(info.id, info);
            }

            // The outer key is the file number i, which getPetClothPos and the two getters after
            // it take as petID. A pet type without a file has no entry.
            petClothList.Add(i, dicpos);
        }
    }

    /// <summary>
    /// An unknown pet or cloth gives the zero vector, so the cloth is placed with no offset.
    /// </summary>
    public Vector3 getPetClothPos(int petID, int clothID)
    {
        if (!petClothList.ContainsKey(petID))
        {
            return new Vector3(0, 0, 0);
        }
        if (!petClothList[petID].ContainsKey(clothID))
        {
            return new Vector3(0, 0, 0);
        }
        return petClothList[petID][clothID].Pos;
    }
    /// <summary>
    /// An unknown pet or cloth gives zero rotation.
    /// </summary>
    public Vector3 getPetClothRota(int petID, int clothID)
    {
        if (!petClothList.ContainsKey(petID))
        {
            return new Vector3(0, 0, 0);
        }
        if (!petClothList[petID].ContainsKey(clothID))
        {
            return new Vector3(0, 0, 0);
        }
        return petClothList[petID][clothID].Rota;
    }
    /// <summary>
    /// An unknown pet or cloth gives (1,1,1) rather than zero, so an unlisted cloth keeps its own
    /// size instead of being scaled to nothing.
    /// </summary>
    public Vector3 getPetClothScale(int petID, int clothID)
    {
        if (!petClothList.ContainsKey(petID))
        {
            return new Vector3(1, 1, 1);
        }
        if (!petClothList[petID].ContainsKey(clothID))
        {
            return new Vector3(1, 1, 1);
        }
        return petClothList[petID][clothID].Scale;
    }

    /// <summary>
    /// Fields are id, race, name, strength, speed, weight, intelligence, price, needLevel, veins
    /// and intro. The name and intro cannot contain '-'.
    /// </summary>
    void loadPetType()
    {
        TextAsset ta = Resources.Load("Text/database/petbase", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length-1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            DogType info = new DogType();
            info.id = int.Parse(infoArray[1]);
            info.race = int.Parse(infoArray[2]);
            info.typeName = infoArray[3];
            info.strength = int.Parse(infoArray[4]);
            info.speed = int.Parse(infoArray[5]);
            info.weight = int.Parse(infoArray[6]);
            info.intelligent = int.Parse(infoArray[7]);
            info.price = int.Parse(infoArray[8]);
            info.needLevel = int.Parse(infoArray[9]);
            info.veins = int.Parse(infoArray[10]);
            info.intro = infoArray[11];
            DogTypeList.Add(info.id, info);
            // Only the first type of each race in file order goes into DogCreateTypeList. Later
            // types of the same race are in DogTypeList only.
            if (!DogCreateTypeList.ContainsKey(info.race))
            {
                DogCreateTypeList.Add(info.race, info);
            }
        }
    }
    /// <summary>
    /// Fields are split on ','. Unlike the other ';' loaders, field 0 is used here: it is the boss
    /// number.
    /// </summary>
    void loadDogBossBase()
    {
        TextAsset ta = Resources.Load("Text/database/bossbase", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = ",".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            BossDog info = new BossDog();

            int bid = int.Parse(infoArray[0]);
            int stepid = int.Parse(infoArray[1]);

            // For example, boss 3 step 5 gives 10000 + 300 + 5 = 10305. Steps of 100 or more would
            // overlap the next boss's keys, and Add throws on a repeated key.
            info.id = 10000 + bid * 100 + stepid;

            info.veins = int.Parse(infoArray[2]);
            info.BodyVeinsId = int.Parse(infoArray[3]);
            info.ForeVeinsId = int.Parse(infoArray[4]);
            info.HindVeinsId = int.Parse(infoArray[5]);
            info.head_decoration = int.Parse(infoArray[6]);
            info.eye_decoration = int.Parse(infoArray[7]);
            info.neck_decoration = int.Parse(infoArray[8]);
            info.body_decoration = int.Parse(infoArray[9]);
            info.foot_decoration = int.Parse(infoArray[10]);
            info.headId = int.Parse(infoArray[11]);
            info.race = int.Parse(infoArray[12]);
            DogBossList.Add(info.id, info);
        }
    }

    /// <summary>
    /// Returns null for an unknown type id.
    /// </summary>
    public DogType getDogType(int id)
    {
        if ( !DogTypeList.ContainsKey(id) )
        {
            return null;
        }

        return DogTypeList[id];
    }
    /// <summary>
    /// Fields 1-16 are id, name, type, intro, hold, p1-p5, validity, dressinglv, price, gold, width
    /// and action_type. Name and intro cannot contain '-'.
    /// </summary>
    void loadItemBase()
    {
        TextAsset ta = Resources.Load("Text/database/itembase", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            ItemBase info = new ItemBase();
            info.id = int.Parse(infoArray[1]);
            info.name = infoArray[2];
            info.type = int.Parse(infoArray[3]);
            info.intro = infoArray[4];
            info.hold = int.Parse(infoArray[5]);
            info.p1 = int.Parse(infoArray[6]);
            info.p2 = int.Parse(infoArray[7]);
            info.p3 = int.Parse(infoArray[8]);
            info.p4 = int.Parse(infoArray[9]);
            info.p5 = int.Parse(infoArray[10]);
            info.validity = int.Parse(infoArray[11]);
            info.dressinglv = int.Parse(infoArray[12]);
            info.price = int.Parse(infoArray[13]);
            info.gold = int.Parse(infoArray[14]);
            info.width = int.Parse(infoArray[15]);
            info.action_type = int.Parse(infoArray[16]);
            itemBaseList.Add(info.id, info);
            // Sorts ids into the NPC cloth pools by thousand-wide range: 6000s head, 7000s eye,
            // 8000s neck, 9000s clothing, 10000s shoes. Any other id is only in itemBaseList.
            if (info.id >= 6000 && info.id < 7000)
            {
                npcheadList.Add(info.id);
            }
            else if (info.id >= 7000 && info.id < 8000)
            {
                npceyeList.Add(info.id);
            }
            else if (info.id >= 8000 && info.id < 9000)
            {
                npcneckList.Add(info.id);
            }
            else if (info.id >= 9000 && info.id < 10000)
            {
                npcclothingList.Add(info.id);

            }
            else if (info.id >= 10000 && info.id < 11000)
            {
                npcshoesList.Add(info.id);
            }

        }
    }

    /// <summary>
    /// Picks an id uniformly at random from the pool that matches the slot type. If that pool is
    /// empty, Random.Range(0,0) returns 0 and the index throws. Types other than the five slots
    /// return 0.
    /// </summary>
    public int getRandCloth(ItemType type)
    {
        if (type == ItemType.ITEM_HAT)
        {
            int ind = Random.Range(0, npcheadList.Count);
            return (int)npcheadList[ind];
        }
        else if (type == ItemType.ITEM_GLASSES)
        {
            int ind = Random.Range(0, npceyeList.Count);
            return (int)npceyeList[ind];
        }
        else if (type == ItemType.ITEM_CHAIN)
        {
            int ind = Random.Range(0, npcneckList.Count);
            return (int)npcneckList[ind];
        }
        else if (type == ItemType.ITEM_CLOTHS)
        {
            int ind = Random.Range(0, npcclothingList.Count);
            return (int)npcclothingList[ind];
        }
        else if (type == ItemType.ITEM_SHOES)
        {
            int ind = Random.Range(0, npcshoesList.Count);
            return (int)npcshoesList[ind];
        }
        return 0;
    }

    /// <summary>
    /// Returns null for an unknown item id. AddChouJiangList stores that null as it is.
    /// </summary>
    public ItemBase getItemBase(int id)
    {
        if (!itemBaseList.ContainsKey(id))
        {
            return null;
        }

        return itemBaseList[id];
    }
	/// <summary>
	/// Counts dogList only, so dogs known only from a visit are not included.
	/// </summary>
	public int getDogCount()
	{
        return dogList.Count;
	}
	/// <summary>
	/// Looks in dogList first and then searches the visited user's dogs one by one. A dog seen
	/// during a visit therefore resolves without being registered. Returns null when neither place
	/// has it.
	/// </summary>
	public DogInfo GetDog(int id)
	{
		if (!dogList.ContainsKey(id))
		{
			if(visitInfo != null)
			{
				foreach(DogInfo dog in visitInfo.dogs)
				{
					if(dog.id == id)
						return dog;
				}
			}
            return null;
		}

		return dogList[id];
	}

	/// <summary>
	/// Returns null for an unknown user id.
	/// </summary>
	public UserInfo GetUser(int id)
	{
		if (!userList.ContainsKey(id))
		{
			return null;
		}

		return userList[id];
	}

    /// <summary>
    /// When checkmaster is set and the dog belongs to mainUser, its id is cleared from the three
    /// team slots. The remaining dogs are then moved forward so the filled slots stay at the front.
    /// Trace: removing 5 from [5,7,9] gives [-1,7,9], then [7,-1,9], then [7,9,-1]. Team slots of
    /// other users are not changed.
    /// </summary>
    public void RemoveDog(int id, bool checkmaster)
    {
        if (!dogList.ContainsKey(id))
        {
            return;
        }

        DogInfo dog = dogList[id];
        if (dog == null)
        {
            return;
        }

        // When the dog is found and checkmaster is true, mainUser must be set, because its id is
        // read here.
        if (checkmaster && dog.master_id == mainUser.id)
        {
            for (int i = 0; i < 3;i++ )
            {
                if (mainUser.dogs[i] == id)
                {
                    mainUser.dogs[i] = -1;
                    break;
                }
            }
            // Slot 0 takes the first filled later slot, checking slot 1 before slot 2.
            if (mainUser.dogs[0] == -1)
            {
                if (mainUser.dogs[1] > 0)
                {
                    mainUser.dogs[0] = mainUser.dogs[1];
                    mainUser.dogs[1] = -1;
                }
                else if (mainUser.dogs[2] > 0)
                {
                    mainUser.dogs[0] = mainUser.dogs[2];
                    mainUser.dogs[2] = -1;
                }
            }
            // This step runs after the slot 0 step, so a gap that step leaves in slot 1 is filled
            // from slot 2.
            if (mainUser.dogs[1] == -1 && mainUser.dogs[2] > 0)
            {
                mainUser.dogs[1] = mainUser.dogs[2];
                mainUser.dogs[2] = -1;
            }
        }
        dogList.Remove(id);
    }

    /// <summary>
    /// Short form that always tidies the main user's team slots.
    /// </summary>
    public void RemoveDog(int id)
    {
        RemoveDog(id, true);
    }

    /// <summary>
    /// Removes the user's three slotted dogs without compacting slots, since the owning user is
    /// removed right after. Slot values of -1 or 0 are simply not found in dogList.
    /// </summary>
    public void RemoveUser(int id)
    {
        if (!userList.ContainsKey(id))
        {
            return;
        }

        UserInfo user = userList[id];
        if (user == null)
        {
            return;
        }

        for (int i = 0; i < 3 ;i++ )
        {
            RemoveDog(user.dogs[i], false);
        }

        userList.Remove(id);
    }

    /// <summary>
    /// Throws on a dog id that is already registered.
    /// </summary>
    public void AddDog(DogInfo info)
    {
        dogList.Add(info.id, info);
    }

    /// <summary>
    /// Adding the account's own user also makes it mainUser. Add throws on a repeated user id.
    /// </summary>
    public void AddUser(UserInfo info)
    {
        if (info.id == accInfo.userId)
        {
            mainUser = info;
        }
        userList.Add(info.id, info);
    }

    /// <summary>
    /// Builds a DogInfo from a server pet object and places it in its master's first free team
    /// slot. It returns null, and adds nothing, when the object is empty, the master is not in
    /// userList, or every slot already holds an id above 0. A missing key or wrong type in dog
    /// makes the casts throw.
    /// </summary>
    public DogInfo AddDog(int masterId, LitJson.JsonData dog)
    {
        if (dog.Count == 0)
        {
            return null;
        }
        DogInfo dog_info = new DogInfo();
        dog_info.id = (int)dog["petId"];
        dog_info.race_id = (int)dog["raceId"];
        dog_info.natureId = (int)dog["natureId"];
        dog_info.name = (string)dog["name"];
        dog_info.sex = (int)dog["sex"];
        dog_info.level = (int)dog["level"];
        dog_info.lvupExp = (int)dog["lvupExp"];
        dog_info.exp = (int)dog["exp"];
        dog_info.age = (string)dog["age"];
        dog_info.birthday = (string)dog["birthday"];
        dog_info.veins = (int)dog["veins"];
        dog_info.strength = (int)dog["strength"];
        dog_info.charm = (int)dog["charm"];
        dog_info.speed = (int)dog["speed"];
        dog_info.hungry = (int)dog["hungry"];
        dog_info.thirsty = (int)dog["thirsty"];
        dog_info.clean = (int)dog["clean"];
        dog_info.happy = (int)dog["happy"];
        dog_info.energy = (int)dog["energy"];
        dog_info.energyMax = (int)dog["energyMax"];
        dog_info.resumeTime = (int)dog["resumeTime"];
        dog_info.head_decoration = (int)dog["head"];
        dog_info.eye_decoration = (int)dog["eye"];
        dog_info.neck_decoration = (int)dog["neck"];
        dog_info.body_decoration = (int)dog["body"];
        dog_info.foot_decoration = (int)dog["foot"];
        dog_info.head_Lv = (int)dog["headLv"];
        dog_info.eye_Lv = (int)dog["eyeLv"];
        dog_info.body_Lv = (int)dog["bodyLv"];
        dog_info.neck_Lv = (int)dog["neckLv"];
        dog_info.foot_Lv = (int)dog["footLv"];
        dog_info.fname = (string)dog["fname"];
        dog_info.mname = (string)dog["mname"];
        dog_info.sname = (string)dog["sname"];
        dog_info.half = (int)dog["half"];
        dog_info.bornTime = (int)dog["babyTime"];
        dog_info.health = (int)dog["health"];

        // features is split on ','. The first part is a space-separated R G B triple, or "0" to
        // keep the default colour, followed by body, fore and hind vein ids. For example "255 128
        // 0,3,4,5" gives colour (1, 0.502, 0) and veins 3, 4 and 5. With fewer than four parts all
        // of these keep their defaults.
        string features = (string)dog["features"];
        char[] splitPoint = ",".ToCharArray();

        string[] valuelist;
        valuelist = features.Split(splitPoint);
        if (valuelist.Length > 3)
        {
            string changslCol = valuelist[0];
            if (changslCol != "0")
            {
                char[] splitPoint1 = " ".ToCharArray();
                string[] RGBValue;
                RGBValue = changslCol.Split(splitPoint1);

                // Each channel from 0 to 255 is divided by 255f to get Unity's 0-1 colour range.
                // Only r, g and b are set.
                float rr = int.Parse(RGBValue[0]) / 255f;
                float gg = int.Parse(RGBValue[1]) / 255f;
                float bb = int.Parse(RGBValue[2]) / 255f;
                dog_info.ChangeColor.r = rr;
                dog_info.ChangeColor.g = gg;
                dog_info.ChangeColor.b = bb;
            }

            dog_info.BodyVeinsId = int.Parse(valuelist[1]);
            dog_info.ForeVeinsId = int.Parse(valuelist[2]);
            dog_info.HindVeinsId = int.Parse(valuelist[3]);
        }

        dog_info.master_id = masterId;

        // The master has to have been added with AddUser before this call.
        UserInfo userInfo = GetUser(masterId);
        if (userInfo == null)
        {
            return null;
        }
        // 重新定义宠物上阵状态
        bool bSuccess = false;
        for (int i = 0; i < userInfo.dogs.Length; i++)
        {
            // A slot holding 0 or less counts as free, which matches the -1 that RemoveDog writes.
            if (userInfo.dogs[i] <= 0)
            {
                bSuccess = true;
                userInfo.dogs[i] = dog_info.id;
                break;
            }
        }

        if (!bSuccess)
        {
            return null;
        }


        // The dog is registered only after it has a team slot, so a dog that does not fit is never
        // in dogList.
        AddDog(dog_info);

        return dog_info;
    }

    /// <summary>
    /// Creates a UserInfo from the server profile and registers it through AddUser(UserInfo), which
    /// can make it mainUser. It also changes session state outside the user: missions are appended
    /// to TaskInfoList, their statuses are summed into taskOverNum, and giftNum and babyNum are
    /// assigned directly.
    /// </summary>
    public UserInfo AddUser(int id, string name, LitJson.JsonData usr)
    {
        UserInfo user_info = new UserInfo();
        user_info.id = id;
        user_info.name = name;

        user_info.level = (int)usr["level"];
        user_info.exp = (int)usr["exp"];
        user_info.lvupExp = (int)usr["lvupExp"];
        user_info.money = (int)usr["money"];
        user_info.gold = (int)usr["gold"];
        user_info.sign = (string)usr["sign"];
        user_info.head = (string)usr["head"];
        user_info.myPackNum = (int)usr["packageMax"];
        LitJson.JsonData furns = usr["furns"];
        LitJson.JsonData garbs = usr["garbs"];

        user_info.newSysMsgs = (int)usr["newSysMsgs"];
        user_info.newChatMsgs = (int)usr["newChatMsgs"];
        user_info.AlertMsgNum = (int)usr["newAlertMsgs"];
        user_info.homePetMax = (int)usr["homePetMax"];
        user_info.hotelPetMax = (int)usr["hotelPetMax"];
        user_info.GuideID = (int)usr["guide"];
        user_info.vipLevel = (int)usr["vip"];
        user_info.vipday = (int)usr["vipRem"];

        user_info.point = (int)usr["points"];

        LitJson.JsonData mslist = usr["missions"];

        if (mslist.Count > 0)
        {
            for (int j = 0; j < mslist.Count; j++)
            {
                TaskBaseInfo info = new TaskBaseInfo();
                info.taskid = (int)mslist[j]["mid"];
                info.status = (int)mslist[j]["st"];
                // Both taskOverNum and TaskInfoList are added to here, not replaced.
                taskOverNum += info.status;
                // Goes through Instance() rather than this, so the missions land on the instance
                // g_database refers to.
                Instance().TaskInfoList.Add(info);
            }
        }

        giftNum = (int)usr["actGift"];

        babyNum = (int)usr["babyNum"];

        // Creates 23 empty slots first so that furniture rows can be written by their position id
        // 0-22.
        for (int j = 0; j < 23; j++)
        {
            furnsInfo infofurns = new furnsInfo();
            user_info.furns.Add(infofurns);
        }

        for (int i = 0; i < furns.Count; i++)
        {
            int ind = (int)furns[i]["pid"];
            // Rows with a position id outside 0-22 are skipped and leave their slot empty.
            if (ind < 0 || ind > 22)
            {
                continue;
            }

            furnsInfo infofurns = (furnsInfo)user_info.furns[ind];
            
            infofurns.sid = (int)furns[i]["sid"];
            infofurns.itemId = (int)furns[i]["itemId"];
            infofurns.remTime  = (int)furns[i]["outputTime"];
            infofurns.money  = (int)furns[i]["outputMoney"];
            infofurns.exp= (int)furns[i]["outputExp"];
            infofurns.petExp = (int)furns[i]["outputPetExp"];
            // Adds RunMgr's GetSyncTime() to the row's relative remTime to store an absolute
            // value.
            infofurns.RepairTime = RunMgr.Instance().GetSyncTime() +  (int)furns[i]["remTime"];
        }

        for (int i = 0; i < garbs.Count ; i++)
        {
            // Only the first five garb ids are kept; any after that are ignored.
            if (i >= 5)
            {
                break;
            }
            int itemid = (int)garbs[i];
            user_info.garbs.Add(itemid);
        }
        AddUser(user_info);

        return user_info;
    }

	/// <summary>
	/// Returns the count of the first gemsList entry with id 80001, or 0 if there is none.
	/// </summary>
	public int getHornNum()
	{
        foreach (GemsInfo gems in gemsList)
        {
            if (gems.id == 80001)
            {
                return gems.number;
            }
        }
        return 0;
	}

	/// <summary>
	/// Lowers the count of each entry with id 80001 by one. With none present, nothing changes.
	/// </summary>
	public void ReduseHornNum()
	{
        foreach (GemsInfo gems in gemsList)
        {
            if (gems.id == 80001)
            {
                gems.number --;
            }
        }
	}

    /// <summary>
    /// Merges a debris update into the bag instead of rebuilding it. A bsid already in PackItemList
    /// has its count overwritten, and a new one is added to both PackItemList and debrisList.
    /// Counts here come from the key "num", while AddPackItem reads "n".
    /// </summary>
    public void AddDebris(CmdBase rt)
    {
        LitJson.JsonData dbrilist = rt.data["debris"];
        if (dbrilist.Count > 0)
        {
            for (int j = 0; j < dbrilist.Count; j++)
            {
                int sid = (int)dbrilist[j]["bsid"];
                ItemBaseInfo info = getItem(sid);
                // getItem looks in PackItemList across all categories, so a sid already owned by
                // any category is updated in place.
                if (info == null)
                {
                    ItemBaseInfo infoData = new ItemBaseInfo();
                    infoData.sid = sid;
                    infoData.id = (int)dbrilist[j]["id"];
                    infoData.num = (int)dbrilist[j]["num"];
                    PackItemList.Add(infoData.sid, infoData);
                    debrisList.Add(infoData);
                }
                else
                {
                    info.num = (int)dbrilist[j]["num"];
                }
            }
        }

    }

    /// <summary>
    /// Adds up the number of entries, not item quantities, in the bag lists. The debris, drugs and
    /// carpet lists are left out.
    /// </summary>
    public int getAllItemNum()
    {
        return articlesList.Count + toysList.Count + gemsList.Count + myheadList.Count + myeyeList.Count + myneckList.Count
            + myclothingList.Count + myshoesList.Count + myWallpaperList.Count + myFloorboardList.Count +mySofaList.Count;
    }

    /// <summary>
    /// Rebuilds the whole bag from one reply. It clears PackItemList and the category lists, then
    /// registers each entry by sid both in PackItemList and in its category list. All sids share
    /// one dictionary, so a sid repeated anywhere in the reply makes Add throw.
    /// </summary>
    public void AddPackItem(CmdBase rt)
    {
        PackItemList.Clear();
        articlesList.Clear();
        toysList.Clear();
        gemsList.Clear();
        debrisList.Clear();

        myheadList.Clear();
        myeyeList.Clear();
        myneckList.Clear();
        myclothingList.Clear();
        myshoesList.Clear();
        myWallpaperList.Clear();
        myFloorboardList.Clear();
        mySofaList.Clear();
        drugsList.Clear();

        LitJson.JsonData artslist = rt.data["arts"];
        if (artslist.Count > 0)
        {
            for (int j = 0; j < artslist.Count; j++)
            {
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)artslist[j]["sid"];
                info.id = (int)artslist[j]["id"];
                info.num = (int)artslist[j]["n"];
                PackItemList.Add(info.sid, info);
                articlesList.Add(info);
            }
        }
        LitJson.JsonData toyslist = rt.data["toys"];
        if (toyslist.Count > 0)
        {
            for (int j = 0; j < toyslist.Count; j++)
            {
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)toyslist[j]["sid"];
                info.id = (int)toyslist[j]["id"];
                info.num = (int)toyslist[j]["n"];
                PackItemList.Add(info.sid, info);
                toysList.Add(info);
            }
        }
        LitJson.JsonData gemslist = rt.data["gems"];
        if (gemslist.Count > 0)
        {
            for (int j = 0; j < gemslist.Count; j++)
            {
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)gemslist[j]["sid"];
                info.id = (int)gemslist[j]["id"];
                info.num = (int)gemslist[j]["n"];
                PackItemList.Add(info.sid, info);
                gemsList.Add(info);
            }
        }

        // The reply key is spelled "durgs", and AddAllShop reads the same spelling.
        LitJson.JsonData durgslist = rt.data["durgs"];
        if (durgslist.Count > 0)
        {
            for (int j = 0; j < durgslist.Count; j++)
            {
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)durgslist[j]["sid"];
                info.id = (int)durgslist[j]["id"];
                info.num = (int)durgslist[j]["n"];
                PackItemList.Add(info.sid, info);
                drugsList.Add(info);
            }
        }

        // Debris entries carry their sid under the key "bsid" instead of "sid".
        LitJson.JsonData debrilist = rt.data["debris"];
        if (debrilist.Count > 0)
        {
            for (int j = 0; j < debrilist.Count; j++)
            {
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)debrilist[j]["bsid"];
                info.id = (int)debrilist[j]["id"];
                info.num = (int)debrilist[j]["n"];
                PackItemList.Add(info.sid, info);
                debrisList.Add(info);
            }
        }

        LitJson.JsonData furnslist = rt.data["furns"];
        if (furnslist.Count > 0)
        {
            for (int j = 0; j < furnslist.Count; j++)
            {
                // Furniture entries carry p1-p3 instead of a count, so num keeps its default.
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)furnslist[j]["sid"];
                info.id = (int)furnslist[j]["id"];
                info.p1 = (int)furnslist[j]["p1"];
                info.p2 = (int)furnslist[j]["p2"];
                info.p3 = (int)furnslist[j]["p3"];

                PackItemList.Add(info.sid, info);
                // Furniture is routed by id range: 17000s to wallpaper, 18000-19999 to floorboard,
                // 20000s to sofa. Other ids are in PackItemList only.
                if (info.id >= 17000 && info.id < 18000)
                {
                    myWallpaperList.Add(info);
                }
                else if (info.id >= 18000 && info.id < 20000)
                {
                    myFloorboardList.Add(info);
                }
                else if (info.id >= 20000 && info.id < 21000)
                {
                    mySofaList.Add(info);
                }
            }
        }


        LitJson.JsonData garbslist = rt.data["clothes"];
        if (garbslist.Count > 0)
        {
            for (int j = 0; j < garbslist.Count; j++)
            {
                // Clothes carry a level and p1-p5 but no count. They are routed by the same id
                // ranges as the NPC pools.
                ItemBaseInfo info = new ItemBaseInfo();
                info.sid = (int)garbslist[j]["sid"];
                info.id = (int)garbslist[j]["id"];
                info.lv = (int)garbslist[j]["lv"];
                info.p1 = (int)garbslist[j]["p1"];
                info.p2 = (int)garbslist[j]["p2"];
                info.p3 = (int)garbslist[j]["p3"];
                info.p4 = (int)garbslist[j]["p4"];
                info.p5 = (int)garbslist[j]["p5"];
                PackItemList.Add(info.sid, info);

                if (info.id >= 6000 && info.id < 7000)
                {
                    myheadList.Add(info);
                }
                else if (info.id >= 7000 && info.id < 8000)
                {
                    myeyeList.Add(info);
                }
                else if (info.id >= 8000 && info.id < 9000)
                {
                    myneckList.Add(info);
                }
                else if (info.id >= 9000 && info.id < 10000)
                {
                    myclothingList.Add(info);
                }
                else if (info.id >= 10000 && info.id < 11000)
                {
                    myshoesList.Add(info);
                }
            }
        }
    }

    /// <summary>
    /// Registers an item by sid in PackItemList only. A sid that is already present keeps its
    /// existing object, and the category lists are not updated.
    /// </summary>
    public void addItem(ItemBaseInfo ib)
    {
        if ( PackItemList.ContainsKey(ib.sid) )
        {
            return;
        }

        PackItemList.Add(ib.sid, ib);
    }

    /// <summary>
    /// Removes the item from PackItemList only; the object stays in whichever category list holds
    /// it.
    /// </summary>
    public void removeItem( int sid)
    {
        if (!PackItemList.ContainsKey(sid))
        {
            return;
        }
        PackItemList.Remove(sid);
    }

    /// <summary>
    /// Returns null for an unknown sid.
    /// </summary>
    public ItemBaseInfo getItem(int sid)
    {
        if (!PackItemList.ContainsKey(sid))
        {
            return null;
        }
        return PackItemList[sid];
    }

    /// <summary>
    /// Replaces articlesList with ArticlesInfo objects built from id and n. PackItemList is not
    /// changed.
    /// </summary>
    public void AddArticles(LitJson.JsonData List)
    {
        articlesList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                ArticlesInfo info = new ArticlesInfo();
                info.id = (int)List[j]["id"];
                info.number = (int)List[j]["n"];

                articlesList.Add(info);
            }
        }
    }

    /// <summary>
    /// Replaces toysList in the same way with ToysInfo objects.
    /// </summary>
    public void AddToys(LitJson.JsonData List)
    {
        toysList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                ToysInfo info = new ToysInfo();
                info.id = (int)List[j]["id"];
                info.number = (int)List[j]["n"];

                toysList.Add(info);
            }
        }

    }

    /// <summary>
    /// Uses the same id ranges as AddPackItem but builds FurnituresInfo objects with a use flag
    /// from "u". myCarpetList is cleared, and none of the ranges here adds to it.
    /// </summary>
    public void AddFurnitures(LitJson.JsonData List)
    {
        myWallpaperList.Clear();
        myCarpetList.Clear();
        myFloorboardList.Clear();
        mySofaList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                FurnituresInfo info = new FurnituresInfo();
                info.id = (int)List[j]["id"];
                info.number = (int)List[j]["n"];
                info.use = (int)List[j]["u"];

                if (info.id >= 17000 && info.id < 18000)
                {
                    myWallpaperList.Add(info);
                }
                else if (info.id >= 18000 && info.id < 20000)
                {
                    myFloorboardList.Add(info);
                }
                else if (info.id >= 20000 && info.id < 21000)
                {
                    mySofaList.Add(info);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the five clothing lists with ClothesInfo objects. Each entry's "p" array is copied
    /// into info.used in order.
    /// </summary>
    public void AddClothes(LitJson.JsonData List)
    {
        myheadList.Clear();
        myeyeList.Clear();
        myneckList.Clear();
        myclothingList.Clear();
        myshoesList.Clear();

        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                ClothesInfo info = new ClothesInfo();
                info.id = (int)List[j]["id"];
                info.lv = (int)List[j]["lv"];
                info.number = (int)List[j]["n"];
                LitJson.JsonData lts = List[j]["p"];
                for (int i = 0; i < lts.Count; i++)
                {
                    int used = (int)lts[i];

                    info.used.Add(used);
                }

                if (info.id >= 6000 && info.id < 7000)
                {
                    myheadList.Add(info);
                }
                else if (info.id >= 7000 && info.id < 8000)
                {
                    myeyeList.Add(info);
                }
                else if (info.id >= 8000 && info.id < 9000)
                {
                    myneckList.Add(info);
                }
                else if (info.id >= 9000 && info.id < 10000)
                {
                    myclothingList.Add(info);
                }
                else if (info.id >= 10000 && info.id < 11000)
                {
                    myshoesList.Add(info);
                }
            }
        }

    }

    /// <summary>
    /// Replaces gemsList with GemsInfo objects built from id and n.
    /// </summary>
    public void AddGems(LitJson.JsonData List)
    {
        gemsList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                GemsInfo info = new GemsInfo();
                info.id = (int)List[j]["id"];
                info.number = (int)List[j]["n"];

                gemsList.Add(info);
            }
        }
    }
    /// <summary>
    /// Searches by item id, not by sid, and returns the first match or null.
    /// </summary>
    public ItemBaseInfo getGems(int id)
    {
        foreach (ItemBaseInfo info in gemsList)
        {
            if (info.id == id)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the held count of the first debris entry with this item id. If there is none, id
    /// 90001 is answered from mainUser.money and any other id gives 0.
    /// </summary>
    public int getDebrisNum(int id)
    {
        foreach (ItemBaseInfo info in debrisList)
        {
            if (info.id == id)
            {
                return info.num;
            }
        }

        if (id == 90001)
        {
            return mainUser.money;
        }
        return 0;
    }

    /// <summary>
    /// Rebuilds the shop lists from one reply. Every category has the same entry shape: id, price
    /// p, discount d, gold g and gift price gp.
    /// </summary>
    public void AddAllShop(CmdBase rt)
    {
        shopArticlesList.Clear();
        shopToysList.Clear();
        shopSofaList.Clear();
        handbooksList.Clear();
        treasuresList.Clear();
        shopWallpaperList.Clear();
        // shopCarpetList is cleared here but never refilled. shopFurnituresList, shopGoldList,
        // shopSilverList and shopGemsList are left as they are, and the last three have their own
        // Add methods.
        shopCarpetList.Clear();
        shopFloorboardList.Clear();

        headList.Clear();
        eyeList.Clear();
        neckList.Clear();
        clothingList.Clear();
        shoesList.Clear();

        vipList.Clear();

        shopDrugsList.Clear();

        LitJson.JsonData artslist = rt.data["articles"];
        if (artslist.Count > 0)
        {
            for (int j = 0; j < artslist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)artslist[j]["id"];
                info.price = (int)artslist[j]["p"];
                info.discount = (int)artslist[j]["d"];
                info.gold = (int)artslist[j]["g"];
                info.giftprice = (int)artslist[j]["gp"];
                shopArticlesList.Add(info);
            }
        }
        LitJson.JsonData toyslist = rt.data["toys"];
        if (toyslist.Count > 0)
        {
            for (int j = 0; j < toyslist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)toyslist[j]["id"];
                info.price = (int)toyslist[j]["p"];
                info.discount = (int)toyslist[j]["d"];
                info.gold = (int)toyslist[j]["g"];
                info.giftprice = (int)toyslist[j]["gp"];
                shopToysList.Add(info);
            }
        }
        LitJson.JsonData handlist = rt.data["handbooks"];
        if (handlist.Count > 0)
        {
            for (int j = 0; j < handlist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)handlist[j]["id"];
                info.price = (int)handlist[j]["p"];
                info.discount = (int)handlist[j]["d"];
                info.gold = (int)handlist[j]["g"];
                info.giftprice = (int)handlist[j]["gp"];
                handbooksList.Add(info);
            }
        }
        LitJson.JsonData treaslist = rt.data["treasures"];
        if (treaslist.Count > 0)
        {
            for (int j = 0; j < treaslist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)treaslist[j]["id"];
                info.price = (int)treaslist[j]["p"];
                info.discount = (int)treaslist[j]["d"];
                info.gold = (int)treaslist[j]["g"];
                info.giftprice = (int)treaslist[j]["gp"];
                treasuresList.Add(info);
            }
        }

        LitJson.JsonData viplist = rt.data["vip"];
        if (viplist.Count > 0)
        {
            for (int j = 0; j < viplist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)viplist[j]["id"];
                info.price = (int)viplist[j]["p"];
                info.discount = (int)viplist[j]["d"];
                info.gold = (int)viplist[j]["g"];
                info.giftprice = (int)viplist[j]["gp"];
                vipList.Add(info);
            }
        }

        LitJson.JsonData wbplist = rt.data["wallpaper"];
        if (wbplist.Count > 0)
        {
            for (int j = 0; j < wbplist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)wbplist[j]["id"];
                info.price = (int)wbplist[j]["p"];
                info.discount = (int)wbplist[j]["d"];
                info.gold = (int)wbplist[j]["g"];
                info.giftprice = (int)wbplist[j]["gp"];
                shopWallpaperList.Add(info);
            }
        }

        // The reply's "furniture" category is stored in shopSofaList.
        LitJson.JsonData fnilist = rt.data["furniture"];
        if (fnilist.Count > 0)
        {
            for (int j = 0; j < fnilist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)fnilist[j]["id"];
                info.price = (int)fnilist[j]["p"];
                info.discount = (int)fnilist[j]["d"];
                info.gold = (int)fnilist[j]["g"];
                info.giftprice = (int)fnilist[j]["gp"];
                shopSofaList.Add(info);
            }
        }

        LitJson.JsonData fllist = rt.data["floorboard"];
        if (fllist.Count > 0)
        {
            for (int j = 0; j < fllist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)fllist[j]["id"];
                info.price = (int)fllist[j]["p"];
                info.discount = (int)fllist[j]["d"];
                info.gold = (int)fllist[j]["g"];
                info.giftprice = (int)fllist[j]["gp"];
                shopFloorboardList.Add(info);
            }
        }


        LitJson.JsonData listdrugs = rt.data["durgs"];
        if (listdrugs.Count > 0)
        {
            for (int j = 0; j < listdrugs.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)listdrugs[j]["id"];
                info.price = (int)listdrugs[j]["p"];
                info.discount = (int)listdrugs[j]["d"];
                info.gold = (int)listdrugs[j]["g"];
                info.giftprice = (int)listdrugs[j]["gp"];
                shopDrugsList.Add(info);
            }
        }

        LitJson.JsonData clothlist = rt.data["head"];
        if (clothlist.Count > 0)
        {
            for (int j = 0; j < clothlist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)clothlist[j]["id"];
                info.price = (int)clothlist[j]["p"];
                info.discount = (int)clothlist[j]["d"];
                info.gold = (int)clothlist[j]["g"];
                info.giftprice = (int)clothlist[j]["gp"];
                headList.Add(info);
            }
        }

        LitJson.JsonData eyelist = rt.data["eye"];
        if (eyelist.Count > 0)
        {
            for (int j = 0; j < eyelist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)eyelist[j]["id"];
                info.price = (int)eyelist[j]["p"];
                info.discount = (int)eyelist[j]["d"];
                info.gold = (int)eyelist[j]["g"];
                info.giftprice = (int)eyelist[j]["gp"];
                eyeList.Add(info);
            }
        }

        LitJson.JsonData necklist = rt.data["neck"];
        if (necklist.Count > 0)
        {
            for (int j = 0; j < necklist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)necklist[j]["id"];
                info.price = (int)necklist[j]["p"];
                info.discount = (int)necklist[j]["d"];
                info.gold = (int)necklist[j]["g"];
                info.giftprice = (int)necklist[j]["gp"];
                neckList.Add(info);
            }
        }

        LitJson.JsonData colist = rt.data["clothing"];
        if (colist.Count > 0)
        {
            for (int j = 0; j < colist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)colist[j]["id"];
                info.price = (int)colist[j]["p"];
                info.discount = (int)colist[j]["d"];
                info.gold = (int)colist[j]["g"];
                info.giftprice = (int)colist[j]["gp"];
                clothingList.Add(info);
            }
        }

        LitJson.JsonData shlist = rt.data["shoes"];
        if (shlist.Count > 0)
        {
            for (int j = 0; j < shlist.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)shlist[j]["id"];
                info.price = (int)shlist[j]["p"];
                info.discount = (int)shlist[j]["d"];
                info.gold = (int)shlist[j]["g"];
                info.giftprice = (int)shlist[j]["gp"];
                shoesList.Add(info);
            }
        }
    }

    /// <summary>
    /// Replaces shopGoldList. Here p arrives as a string and is parsed to a float stored in money
    /// rather than price, and the gold and gift values come from the keys "gold" and "gift".
    /// </summary>
    public void AddShopGold(LitJson.JsonData List)
    {
        shopGoldList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)List[j]["id"];
                info.money = float.Parse((string)List[j]["p"]);
                info.gold = (int)List[j]["gold"];
                info.giftprice = (int)List[j]["gift"];
                shopGoldList.Add(info);
            }
        }
    }

    /// <summary>
    /// Replaces shopSilverList, reading only id and an integer price.
    /// </summary>
    public void AddShopSilver(LitJson.JsonData List)
    {
        shopSilverList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)List[j]["id"];
                info.price = (int)List[j]["p"];

                shopSilverList.Add(info);
            }
        }
    }

    /// <summary>
    /// Replaces shopGemsList, reading only id and an integer price.
    /// </summary>
    public void AddShopGems(LitJson.JsonData List)
    {
        shopGemsList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                ShopItemInfo info = new ShopItemInfo();
                info.id = (int)List[j]["id"];
                info.price = (int)List[j]["p"];

                shopGemsList.Add(info);
            }
        }
    }


    /// <summary>
    /// Updates PvP data in place on each dog that GetDog can find, including dogs of a visited
    /// user. Entries for unknown pet ids are skipped without error. Each found dog's opponent list
    /// is cleared and rebuilt.
    /// </summary>
    public void AddRank(LitJson.JsonData List)
    {
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                int petId = (int)List[j]["petId"];
                DogInfo info = GetDog(petId);
                if (info != null)
                {
                    info.PvPrank = (int)List[j]["rank"];
                    info.nextTime = (int)List[j]["nextTime"];
                    info.point = (int)List[j]["point"];
                    info.PVPInfoList.Clear();
                    LitJson.JsonData targets = List[j]["targets"];
                    for (int g = 0; g < targets.Count; g++)
                    {
                        PVPInfo pvpInfo = new PVPInfo();
                        pvpInfo.id = (int)targets[g]["petId"];
                        pvpInfo.rank = (int)targets[g]["rank"];
                        pvpInfo.level = (int)targets[g]["level"];
                        pvpInfo.name = (string)targets[g]["name"];
                        pvpInfo.master = (string)targets[g]["master"];
                        // The target's "veins" value is stored in head, and "opera" in type.
                        pvpInfo.head = (int)targets[g]["veins"];
                        pvpInfo.type = (int)targets[g]["opera"];
                        info.PVPInfoList.Add(pvpInfo);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Replaces friendList. Friends use short keys, and only friends carry the friendship level
    /// fields flv, fexp and fup together with m and garb.
    /// </summary>
    public void AddFriend(LitJson.JsonData List)
    {
        friendList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)List[j]["id"];
                info.head = (string)List[j]["h"];
                info.flevel = (int)List[j]["flv"];
                info.fexp = (int)List[j]["fexp"];
                info.flvupExp = (int)List[j]["fup"];
                info.name = (string)List[j]["n"];
                info.gender = (int)List[j]["g"];
                info.distance = (string)List[j]["d"];
                info.message = (int)List[j]["m"];
                info.vip = (int)List[j]["vip"];
                info.garb = (int)List[j]["garb"];
                friendList.Add(info);
            }
        }
    }

    /// <summary>
    /// Replaces neighborList using the same short keys as friends, without level, message or garb.
    /// </summary>
    public void AddNeighbor(LitJson.JsonData List)
    {
        neighborList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)List[j]["id"];
                info.head = (string)List[j]["h"];
                info.name = (string)List[j]["n"];
                info.gender = (int)List[j]["g"];
                info.distance = (string)List[j]["d"];
                info.vip = (int)List[j]["vip"];

                neighborList.Add(info);
            }
        }
    }

    /// <summary>
    /// Replaces nearList. Nearby players use longer keys, head and name, and different short ones,
    /// gn and dt, from the friend lists.
    /// </summary>
    public void AddNear(LitJson.JsonData List)
    {
        nearList.Clear();
        if (List.Count > 0)
        {
            for (int j = 0; j < List.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)List[j]["id"];
                info.head = (string)List[j]["head"];
                info.name = (string)List[j]["name"];
                info.gender = (int)List[j]["gn"];
                info.distance = (string)List[j]["dt"];

                nearList.Add(info);
            }
        }
    }

    /// <summary>
    /// Joins four groups into StarList in the order pay, consume, flower, stren. The same user can
    /// appear more than once, and the group an entry came from is not kept.
    /// </summary>
    public void AddStar(CmdBase rt)
    {
        StarList.Clear();
        LitJson.JsonData payslist = rt.data["pay"];
        if (payslist.Count > 0)
        {
            for (int j = 0; j < payslist.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)payslist[j]["uid"];
                info.head = (string)payslist[j]["head"];
                info.name = (string)payslist[j]["name"];
                info.gender = (int)payslist[j]["gender"];

                StarList.Add(info);
            }
        }
        LitJson.JsonData consumelist = rt.data["consume"];
        if (consumelist.Count > 0)
        {
            for (int j = 0; j < consumelist.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)consumelist[j]["uid"];
                info.head = (string)consumelist[j]["head"];
                info.name = (string)consumelist[j]["name"];
                info.gender = (int)consumelist[j]["gender"];

                StarList.Add(info);
            }
        }
        LitJson.JsonData flowerlist = rt.data["flower"];
        if (flowerlist.Count > 0)
        {
            for (int j = 0; j < flowerlist.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)flowerlist[j]["uid"];
                info.head = (string)flowerlist[j]["head"];
                info.name = (string)flowerlist[j]["name"];
                info.gender = (int)flowerlist[j]["gender"];

                StarList.Add(info);
            }
        }
        LitJson.JsonData stenlist = rt.data["stren"];
        if (stenlist.Count > 0)
        {
            for (int j = 0; j < stenlist.Count; j++)
            {
                FriendInfo info = new FriendInfo();
                info.id = (int)stenlist[j]["uid"];
                info.head = (string)stenlist[j]["head"];
                info.name = (string)stenlist[j]["name"];
                info.gender = (int)stenlist[j]["gender"];

                StarList.Add(info);
            }
        }

    }

    /// <summary>
    /// Builds the visited user's profile, furniture slots, garbs and dogs, and assigns visitInfo
    /// only at the end. If a cast throws part way, the earlier visitInfo stays in place. The dogs
    /// are kept only in visitInfo.dogs, which is where GetDog's fallback finds them.
    /// </summary>
    public void AddVisit(CmdBase rt)
	{
		LitJson.JsonData user = rt.data["friend"];
		VisitInfo info = new VisitInfo();
		info.id = (int)user["userId"];
		info.name = (string)user["nickname"];
        info.gender = (int)user["gender"];
		info.level = (int)user["level"];
		info.exp = (int)user["exp"];
		info.lvupExp = (int)user["lvupExp"];
		info.money = (int)user["money"];
		info.sign = (string)user["sign"];
		info.head = (string)user["head"];
		info.flevel = (int)user["flv"];
		info.fexp = (int)user["fexp"];
		info.flvupExp = (int)user["flvupExp"];
        info.Vip = (int)user["vip"];
		info.dis = (string)user["dt"];
        info.babyNum = (int)user["babyNum"];

		LitJson.JsonData furns = user["furns"];
		LitJson.JsonData garbs = user["garbs"];

		LitJson.JsonData pets = rt.data["pets"];

        // Uses the same 23 position slots as AddUser, skipping rows outside 0-22. Unlike AddUser,
        // no RepairTime is set here.
        for (int j = 0; j < 23; j++)
        {
            furnsInfo infofurns = new furnsInfo();
            info.furns.Add(infofurns);
        }

		for (int i = 0; i < furns.Count; i++)
		{
			int ind = (int)furns[i]["pid"];
			if (ind < 0 || ind > 22)
			{
				continue;
			}

            furnsInfo infofurns = (furnsInfo)info.furns[ind];
            
			infofurns.sid = (int)furns[i]["sid"];
			infofurns.itemId = (int)furns[i]["itemId"];
            infofurns.remTime  = (int)furns[i]["outputTime"];
            infofurns.money  = (int)furns[i]["outputMoney"];
            infofurns.exp = (int)furns[i]["outputExp"];
            infofurns.petExp = (int)furns[i]["outputPetExp"];
		}

		for (int i = 0; i < garbs.Count ; i++)
		{
            if (i >= 5)
            {
                break;
            }
			// Garbs are written by index into info.garbs, so VisitInfo has to create that list
			// with at least five elements.
			info.garbs[i] = (int)garbs[i];
		}

		for (int i = 0; i < pets.Count ; i++)
		{
			DogInfo dog_info = new DogInfo();
            dog_info.id = (int)pets[i]["petId"];
            dog_info.race_id = (int)pets[i]["raceId"];
            dog_info.natureId = (int)pets[i]["natureId"];
            dog_info.name = (string)pets[i]["name"];
            dog_info.sex = (int)pets[i]["sex"];
            dog_info.level = (int)pets[i]["level"];
            dog_info.lvupExp = (int)pets[i]["lvupExp"];
            dog_info.exp = (int)pets[i]["exp"];
            dog_info.age = (string)pets[i]["age"];
            dog_info.birthday = (string)pets[i]["birthday"];
            dog_info.veins = (int)pets[i]["veins"];
            dog_info.strength = (int)pets[i]["strength"];
            dog_info.charm = (int)pets[i]["charm"];
            dog_info.speed = (int)pets[i]["speed"];
            dog_info.hungry = (int)pets[i]["hungry"];
            dog_info.thirsty = (int)pets[i]["thirsty"];
            dog_info.clean = (int)pets[i]["clean"];
            dog_info.happy = (int)pets[i]["happy"];
            dog_info.energy = (int)pets[i]["energy"];
            dog_info.energyMax = (int)pets[i]["energyMax"];
            dog_info.resumeTime = (int)pets[i]["resumeTime"];
            dog_info.head_decoration = (int)pets[i]["head"];
            dog_info.eye_decoration = (int)pets[i]["eye"];
            dog_info.neck_decoration = (int)pets[i]["neck"];
            dog_info.body_decoration = (int)pets[i]["body"];
            dog_info.foot_decoration = (int)pets[i]["foot"];
            dog_info.head_Lv = (int)pets[i]["headLv"];
            dog_info.eye_Lv = (int)pets[i]["eyeLv"];
            dog_info.body_Lv = (int)pets[i]["bodyLv"];
            dog_info.neck_Lv = (int)pets[i]["neckLv"];
            dog_info.foot_Lv = (int)pets[i]["footLv"];
            dog_info.fname = (string)pets[i]["fname"];
            dog_info.mname = (string)pets[i]["mname"];
            dog_info.sname = (string)pets[i]["sname"];
            dog_info.half = (int)pets[i]["half"];
            dog_info.bornTime = (int)pets[i]["babyTime"];
            dog_info.health = (int)pets[i]["health"];

            // Uses the same features format as AddDog.
            string features = (string)pets[i]["features"];
            char[] splitPoint = ",".ToCharArray();

            string[] valuelist;
            valuelist = features.Split(splitPoint);
            if (valuelist.Length > 3)
            {
                string changslCol = valuelist[0];
                if (changslCol != "0")
                {
                    char[] splitPoint1 = " ".ToCharArray();
                    string[] RGBValue;
                    RGBValue = changslCol.Split(splitPoint1);

                    float rr = int.Parse(RGBValue[0]) / 255f;
                    float gg = int.Parse(RGBValue[1]) / 255f;
                    float bb = int.Parse(RGBValue[2]) / 255f;
                    dog_info.ChangeColor.r = rr;
                    dog_info.ChangeColor.g = gg;
                    dog_info.ChangeColor.b = bb;
                }

                dog_info.BodyVeinsId = int.Parse(valuelist[1]);
                dog_info.ForeVeinsId = int.Parse(valuelist[2]);
                dog_info.HindVeinsId = int.Parse(valuelist[3]);
            }

            // The dog's master is the visited user. These dogs never take a team slot or enter
            // dogList.
            dog_info.master_id = info.id;
			info.dogs.Add(dog_info);
		}

		visitInfo = info;

	}

    /// <summary>
    /// Replaces frdPetList with lighter pet records read from short keys. Needs, equipment levels
    /// and master are not filled. The features string uses the same format as AddDog.
    /// </summary>
    public void AddFrdPetList(CmdBase rt)
    {
        frdPetList.Clear();
        LitJson.JsonData petlist = rt.data["pets"];
        if (petlist.Count > 0)
        {
            for (int j = 0; j < petlist.Count; j++)
            {
                DogInfo dog_info = new DogInfo();

                dog_info.id = (int)petlist[j]["pid"];
                dog_info.race_id = (int)petlist[j]["rid"];
                dog_info.name = (string)petlist[j]["name"];
                dog_info.level = (int)petlist[j]["lv"];
                dog_info.veins = (int)petlist[j]["vid"];
                dog_info.strength = (int)petlist[j]["str"];
                dog_info.charm = (int)petlist[j]["chm"];
                dog_info.speed = (int)petlist[j]["spd"];
                dog_info.head_decoration = (int)petlist[j]["head"];
                dog_info.eye_decoration = (int)petlist[j]["eye"];
                dog_info.neck_decoration = (int)petlist[j]["neck"];
                dog_info.body_decoration = (int)petlist[j]["body"];
                dog_info.foot_decoration = (int)petlist[j]["foot"];

                string features = (string)petlist[j]["features"];
                char[] splitPoint = ",".ToCharArray();

                string[] valuelist;
                valuelist = features.Split(splitPoint);
                if (valuelist.Length > 3)
                {
                    string changslCol = valuelist[0];
                    if (changslCol != "0")
                    {
                        char[] splitPoint1 = " ".ToCharArray();
                        string[] RGBValue;
                        RGBValue = changslCol.Split(splitPoint1);

                        float rr = int.Parse(RGBValue[0]) / 255f;
                        float gg = int.Parse(RGBValue[1]) / 255f;
                        float bb = int.Parse(RGBValue[2]) / 255f;
                        dog_info.ChangeColor.r = rr;
                        dog_info.ChangeColor.g = gg;
                        dog_info.ChangeColor.b = bb;
                    }

                    dog_info.BodyVeinsId = int.Parse(valuelist[1]);
                    dog_info.ForeVeinsId = int.Parse(valuelist[2]);
                    dog_info.HindVeinsId = int.Parse(valuelist[3]);
                }
                frdPetList.Add(dog_info);
            }
        }


    }

    /// <summary>
    /// Overwrites the fields of the single lookUser object in place, so any reference to lookUser
    /// held elsewhere sees the new data.
    /// </summary>
    public void AddLook(CmdBase rt)
    {
        LitJson.JsonData info = rt.data["userInfo"];

        lookUser.id = (int)info["userId"];
        lookUser.name = (string)info["nickname"];
        lookUser.gender = (int)info["gender"];
        lookUser.distance = (string)info["distance"];
        lookUser.level = (int)info["level"];
        lookUser.exp = (int)info["exp"];
        lookUser.lvupExp = (int)info["lvupExp"];
        lookUser.money = (int)info["money"];
        lookUser.sign = (string)info["sign"];
        lookUser.head = (string)info["head"];
        lookUser.flevel = (int)info["flv"];
        lookUser.fexp = (int)info["fexp"];
        lookUser.flvupExp = (int)info["flvupExp"];
        lookUser.Vip = (int)info["vip"];
    }
	
	/// <summary>
	/// dt is the experience gained. Without a level-up it is the new exp minus the old. With one,
	/// the old threshold lvupExp is added before it is replaced, because exp starts again from
	/// zero. For example, old 80 of 100, a level-up, and new exp 30 give 30 - 80 + 100 = 50.
	/// </summary>
	public void setUserLevel(LitJson.JsonData lv)
	{
        int exp = (int)lv["exp"];
        int dt = exp - mainUser.exp;
		mainUser.exp = exp;
        bool bLvUp = false;
        if ((int)lv["lvup"] == 1)
        {
            bLvUp = true;
            dt += mainUser.lvupExp;
            mainUser.level = (int)lv["level"];
            mainUser.lvupExp = (int)lv["lvupExp"];

            // Sets the flag that setTaskOver later checks to play the level-up effect.
            if (TaskOver.Instance() != null)
            {
                TaskOver.Instance().bShowLevelup = true;
            }
            // On reaching level 5 or 10, if MainUIHdl has an instance, RoomUIHdl's push button is
            // shown. Otherwise bPushFrd is set instead.
            if (mainUser.level == 5 || mainUser.level == 10)
            {
                if (MainUIHdl.Instance() != null)
                {
                    if (RoomUIHdl.Instance().pushBtn != null)
                    {
                        RoomUIHdl.Instance().pushBtn.SetActive(true);
                    }
                }
                else
                {
                    bPushFrd = true;
                }
            }
        }
        // The experience bar is updated only for a positive gain and only while MainUIHdl exists.
        if (MainUIHdl.Instance() != null && dt > 0)
		{

            MainUIHdl.Instance().setExp();
			MainUIHdl.Instance().AddExp( dt , bLvUp);
		}
	}

    /// <summary>
    /// Applies a friendship-experience reply to the visited user. It does nothing when no visit is
    /// loaded or the data is empty. The animation is given the server's addExp rather than a
    /// difference computed here.
    /// </summary>
    public void setFriendLevel(LitJson.JsonData lv)
    {
        if (visitInfo != null)
        {
            if (lv.Count > 0)
            {
                int addexp = (int)lv["addExp"];
                visitInfo.fexp = (int)lv["exp"];
                bool bLvUp = false;
                if ((int)lv["lvup"] == 1)
                {
                    bLvUp = true;
                    visitInfo.flevel = (int)lv["level"];
                    visitInfo.flvupExp = (int)lv["lvupExp"];
                    if (UIManager.Instance() != null)
                    {
                        UIManager.Instance().setDialogMessage("恭喜你们的好友等级提升了");
                    }
                }
                if (VisitMain.Instance() != null)
                {
                    if (addexp > 0)
                    {
                        VisitMain.Instance().AddFriendExp(addexp, bLvUp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// task holds the server's count of finished tasks. A count above the known one plays the task
    /// effect with nShowPro 1. Otherwise a pending level-up flag from setUserLevel plays it with
    /// nShowPro 2. A lower count never lowers taskOverNum.
    /// </summary>
    public void setTaskOver(LitJson.JsonData task)
    {
        int nums = (int)task;

        if (nums > taskOverNum)
        {
            taskOverNum = nums;
            if (TaskOver.Instance() != null)
            {
                TaskOver.Instance().nShowPro = 1;
                TaskOver.Instance().Play();
            }
        }
        else if (TaskOver.Instance() != null)
        {
            if (TaskOver.Instance().bShowLevelup == true)
            {
                TaskOver.Instance().nShowPro = 2;
                TaskOver.Instance().Play();
            }
        }

        // The task sprite shows while taskOverNum is above 0, and the guide sprite also needs
        // checkHaveGuideTask to be true. When the count is 0 both are hidden.
        if (MainUIHdl.Instance() != null)
        {
            if (taskOverNum > 0)
            {
                MainUIHdl.Instance().TaskOverSpr.SetActiveRecursively(true);
                if (checkHaveGuideTask() == true)
                {
                    MainUIHdl.Instance().TaskGuideSpr.SetActiveRecursively(true);
                }
                else
                {
                    MainUIHdl.Instance().TaskGuideSpr.SetActiveRecursively(false);
                }
            }
            else
            {
                MainUIHdl.Instance().TaskGuideSpr.SetActiveRecursively(false);
                MainUIHdl.Instance().TaskOverSpr.SetActiveRecursively(false);
            }
        }
    }
    /// <summary>
    /// giftNum only rises here, so a lower server value is ignored. The gift sprite then follows
    /// giftNum &gt; 0.
    /// </summary>
    public void setGift(LitJson.JsonData gift)
    {
        int gifts = (int)gift;

        if (gifts > giftNum)
        {
            giftNum = gifts;
        }
        if (MainUIHdl.Instance() != null)
        {
            if (giftNum > 0)
            {
                MainUIHdl.Instance().GiftSpr.SetActiveRecursively(true);
            }
            else
            {
                MainUIHdl.Instance().GiftSpr.SetActiveRecursively(false);
            }
        }
    }
	/// <summary>
	/// Add throws on a repeated world id. Reset clears this table along with the cup and stage
	/// tables.
	/// </summary>
	public void addMatchWorld(int id , MatchWorldInfo info)
	{
        matchWorldList.Add(id,info);
	}

	/// <summary>
	/// Add throws on a repeated cup id.
	/// </summary>
	public void addMatchCup( int id , MatchCupInfo info)
	{
        matchCupList.Add(id,info);
	}

	/// <summary>
	/// Add throws on a repeated stage id.
	/// </summary>
	public void addMatchStage(int id , MatchStageInfo info)
	{
        matchStageList.Add(id,info);
	}

    public MatchWorldInfo getMatchWorld(int id)
    {
        if (!matchWorldList.ContainsKey(id))
        {
            return null;
        }
        return matchWorldList[id];
    }


    public MatchCupInfo getMatchCup(int id)
    {
        if (!matchCupList.ContainsKey(id))
        {
            return null;
        }
        return matchCupList[id];
    }

    public MatchStageInfo getMatchStage(int id)
    {
        if (!matchStageList.ContainsKey(id))
        {
            return null;
        }
        return matchStageList[id];
    }

    /// <summary>
    /// id is the composed key 10000 + boss*100 + step built by loadDogBossBase. It returns null
    /// when no such boss exists.
    /// </summary>
    public BossDog getMatchBoss(int id)
    {
        if (!DogBossList.ContainsKey(id))
        {
            return null;
        }
        return DogBossList[id];
    }

    /// <summary>
    /// Acts only on status 0: it stores the returned head URL on mainUser and switches to the
    /// Loading scene with LoadingScene set to "Room". Any other status changes nothing.
    /// </summary>
    public void getReqHead(string info)
    {
        CmdBase rt = DogProtocol.GetCommand(info);

        if (rt.status == 0)
        {
            string head = (string)rt.data["headUrl"];
            mainUser.head = head;
            gameState = GameState.GAMESTATE_ROOM;
            LoadingScene = "Room";
            Application.LoadLevel("Loading");
        }
    }

    /// <summary>
    /// Makes the same scene switch as getReqHead without changing the user.
    /// </summary>
    public void BackRoom()
    {
        gameState = GameState.GAMESTATE_ROOM;
        LoadingScene = "Room";
        Application.LoadLevel("Loading");
    }
    /// <summary>
    /// True if any of three task ids is in TaskInfoList, whatever its status.
    /// </summary>
    public bool checkCallMyDog()
    {
        foreach (TaskBaseInfo info in TaskInfoList)
        {
            //普通召唤任务id完成
            if (info.taskid == 10050 || info.taskid == 10260 || info.taskid == 10390)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// True if task 50080 is in TaskInfoList, whatever its status.
    /// </summary>
    public bool checkCallFriendDog()
    {
        foreach (TaskBaseInfo info in TaskInfoList)
        {
            if (info.taskid == 50080)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// True if task 30070 is in TaskInfoList, whatever its status.
    /// </summary>
    public bool checkOpenExchange()
    {
        foreach (TaskBaseInfo info in TaskInfoList)
        {
            if (info.taskid == 30070)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True if task 10000 is in TaskInfoList.
    /// </summary>
    public bool checkHaveNewTask()
    {
        foreach (TaskBaseInfo info in TaskInfoList)
        {
            if (info.taskid == 10000)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True for task ids 10001-10189 or 30020-30040 inclusive. 10000 itself is not counted;
    /// checkHaveNewTask tests for it.
    /// </summary>
    public bool checkHaveGuideTask()
    {
        foreach (TaskBaseInfo info in TaskInfoList)
        {
            if (info.taskid > 10000 && info.taskid < 10190)
            {
                return true;
            }
            else if (info.taskid >= 30020 && info.taskid <= 30040)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Loads the Loading scene without changing LoadingScene or gameState.
    /// </summary>
    public void EnterLoading()
    {
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// Returns session state to its login defaults: flags, counters, bag, users, dogs, match
    /// tables, contest data and leaderboards. The tables loaded in Awake are kept, and so are
    /// TaskInfoList, visitInfo, lookUser, drugsList, the friend and neighbour lists and the shop
    /// lists.
    /// </summary>
    public void Reset()
    {
        reqShop = true;
        reqMoney = true;
        reqMatch = true;
        reqPVP = true;
        reqHotel = true;

        bloginRewards = false;
        vipRewards = 1;
        logintime = 0;
        matchDog = 0;
        matchWorld = 0;
        matchCup = 0;
        matchNum = 0;
        matchDogSpeed = 0f;
        matchDogStrength = 0;
        matchDogNum = 0;
        PVPMap = 0;

        bWashMine = true;

        washDog = 0;
        washItemID = 0;

        matchBack = false;

        newScoreMatchNum = -1;
        newScore = 0;

        maxPackNum = 45;

        LoadingScene = string.Empty;

        sysNotice = string.Empty;

        needReqFriend = true;
        needReqStar = true;

        widthChange = 0;

        spnum = 0;

        bShowUpdate = true;
        bShowShop = true;

        sUpdateInfo = string.Empty;
        myDatePetID = 0;
        friendDatePetID = 0;
        DateExp = 0;
        DateLevel = 0;
        taskOverNum = 0;
        giftNum = 0;

        babyNum = 0;

        BeautyContestState = 0;
        BeautyContestNum = 0;
        BeautyContestVotes = 0;

        PackItemList.Clear();
        articlesList.Clear();
        toysList.Clear();
        gemsList.Clear();
        debrisList.Clear();
        myheadList.Clear();
        myeyeList.Clear();
        myneckList.Clear();
        myclothingList.Clear();
        myshoesList.Clear();
        myWallpaperList.Clear();
        myFloorboardList.Clear();
        mySofaList.Clear();


        dogList.Clear();
        userList.Clear();

        matchWorldList.Clear();
        matchCupList.Clear();
        matchStageList.Clear();

        AlertMsgList.Clear();
        BeautyContestList.Clear();
        nearList.Clear();

        userLvList.Clear();
        petLvList.Clear();
        equipLvList.Clear();
        guanKaLvList.Clear();
        myPetLvRk.Clear();

        // After this, anything that reads mainUser needs the account's user to be added again
        // through AddUser.
        mainUser = null;

        gameState = GameState.GAMESTATE_LOGIN;

        matchType = MatchType.MATCHTYPE_PVE;

        srvMsgList.Clear();

        rkCount = 0;
        remRewardNum = 0;
        rewardCount = 1;

        bPushFrd = false;

        visitBabyFrom = 1;
    }

    /// <summary>
    /// Replaces showBabyList. Each baby's features use the same format as in AddDog, and an
    /// adoptNum string identifies it.
    /// </summary>
    public void addBaby(LitJson.JsonData baby)
    {
        showBabyList.Clear();
        if (baby.Count > 0)
        {
            for (int j = 0; j < baby.Count; j++)
            {
                BabyInfo info = new BabyInfo();
                info.adoptNum = (string)baby[j]["adoptNum"];
                info.race_id = (int)baby[j]["race_id"];
                info.veins = (int)baby[j]["veins"];
                info.sex = (int)baby[j]["sex"];
                string features = (string)baby[j]["features"];
                char[] splitPoint = ",".ToCharArray();

                string[] valuelist;
                valuelist = features.Split(splitPoint);
                if (valuelist.Length > 3)
                {
                    string changslCol = valuelist[0];
                    if (changslCol != "0")
                    {
                        char[] splitPoint1 = " ".ToCharArray();
                        string[] RGBValue;
                        RGBValue = changslCol.Split(splitPoint1);

                        float rr = int.Parse(RGBValue[0]) / 255f;
                        float gg = int.Parse(RGBValue[1]) / 255f;
                        float bb = int.Parse(RGBValue[2]) / 255f;
                        info.ChangeColor.r = rr;
                        info.ChangeColor.g = gg;
                        info.ChangeColor.b = bb;
                    }

                    info.BodyVeinsId = int.Parse(valuelist[1]);
                    info.ForeVeinsId = int.Parse(valuelist[2]);
                    info.HindVeinsId = int.Parse(valuelist[3]);
                }

                Instance().showBabyList.Add(info);
            }
        }
    }

    /// <summary>
    /// With bClear false, new stages are merged into the current list. A stage id that is already
    /// present is skipped, so the first data seen for a stage wins.
    /// </summary>
    public void addStage(LitJson.JsonData stage , bool bClear = true)
    {
        if (bClear)
        {
            BeautyContestList.Clear();
        }
        if (stage.Count > 0)
        {
            for (int j = 0; j < stage.Count; j++)
            {
                int rsid = (int)stage[j]["rsid"];
                if ( BeautyContestList.ContainsKey(rsid) )
                {
                    continue;
                }
                BeautyContestInfo info = new BeautyContestInfo();
                info.stageId = rsid;
                info.votes = (int)stage[j]["votes"];
                LitJson.JsonData pet = stage[j]["pet"];
                // An empty pet object leaves only stageId and votes set on the entry.
                if (pet.Count > 0)
                {
                    info.userID = (int)pet["uid"];
                    info.userName = (string)pet["nickname"];
                    info.userSex = (int)pet["gender"];
                    info.userHead = (string)pet["headUrl"];
                    info.petName = (string)pet["name"];
                    info.petSex = (int)pet["sex"];
                    info.charm = (int)pet["charm"];
                    info.race_id = (int)pet["rid"];
                    info.veins = (int)pet["vid"];
                    info.slogan = (string)pet["slogan"];
                    info.head_decoration = (int)pet["head"];
                    info.eye_decoration = (int)pet["eye"];
                    info.neck_decoration = (int)pet["neck"];
                    info.body_decoration = (int)pet["body"];
                    info.foot_decoration = (int)pet["foot"];
                    string features = (string)pet["features"];
                    char[] splitPoint = ",".ToCharArray();

                    string[] valuelist;
                    valuelist = features.Split(splitPoint);
                    if (valuelist.Length > 3)
                    {
                        string changslCol = valuelist[0];
                        if (changslCol != "0")
                        {
                            char[] splitPoint1 = " ".ToCharArray();
                            string[] RGBValue;
                            RGBValue = changslCol.Split(splitPoint1);

                            float rr = int.Parse(RGBValue[0]) / 255f;
                            float gg = int.Parse(RGBValue[1]) / 255f;
                            float bb = int.Parse(RGBValue[2]) / 255f;
                            info.ChangeColor.r = rr;
                            info.ChangeColor.g = gg;
                            info.ChangeColor.b = bb;
                        }

                        info.BodyVeinsId = int.Parse(valuelist[1]);
                        info.ForeVeinsId = int.Parse(valuelist[2]);
                        info.HindVeinsId = int.Parse(valuelist[3]);
                    }
                }

                BeautyContestList.Add(info.stageId , info);
            }
        }
    }

    /// <summary>
    /// Rows are keyed by rank, and this method does not clear the list. ClearLvBoard must therefore
    /// run before the same chart is loaded again, or Add throws on the repeated rank. The player's
    /// own row is taken from mainUser plus the reply's userRank.
    /// </summary>
    public void AddUserLvRK(CmdBase rt)
    {
        LitJson.JsonData charts = rt.data["charts"];
        myLvRank.rank = (int)rt.data["userRank"];
        myLvRank.lv = mainUser.level;
        myLvRank.name = mainUser.name;
        myLvRank.vip = mainUser.vipLevel;
        rkCount = charts.Count;
        if (charts.Count > 0)
        {
            for (int j = 0; j < charts.Count; j++)
            {
                LeaderBoardInfo info = new LeaderBoardInfo();
                info.id = (int)charts[j]["id"];
                info.name = (string)charts[j]["name"];
                info.head = (string)charts[j]["head"];
                info.vip = (int)charts[j]["vip"];
                info.lv = (int)charts[j]["lv"];
                info.rank = (int)charts[j]["rank"];
                info.gender = (int)charts[j]["gender"];
                userLvList.Add(info.rank,info);
            }
        }
    }

    /// <summary>
    /// Chart rows go into petLvList keyed by rank, which again needs ClearLvBoard before a reload.
    /// userRank holds "petId-rank" strings; for example "123-4" gives pet 123 at rank 4. Those rows
    /// are keyed by position and filled from the player's own dog when GetDog finds it.
    /// </summary>
    public void AddPetLvRK(CmdBase rt)
    {
        LitJson.JsonData charts = rt.data["charts"];
        LitJson.JsonData userRank = rt.data["userRank"];
        myPetLvRk.Clear();
        rkCount = charts.Count;
        if (charts.Count > 0)
        {
            for (int j = 0; j < charts.Count; j++)
            {
                LeaderBoardInfo info = new LeaderBoardInfo();
                info.id = (int)charts[j]["id"];
                info.name = (string)charts[j]["name"];
                info.vip = (int)charts[j]["vip"];
                info.lv = (int)charts[j]["lv"];
                info.rank = (int)charts[j]["rank"];
                info.pname = (string)charts[j]["pname"];
                info.rid = (int)charts[j]["rid"];
                info.veins = (int)charts[j]["veins"];
                petLvList.Add(info.rank, info);
            }
        }
        for (int j = 0; j < userRank.Count; j++)
        {
            LeaderBoardInfo info = new LeaderBoardInfo();
            char[] splitPoint = "-".ToCharArray();
            string pid = (string)userRank[j];
            string[] sArray = pid.Split(splitPoint);
            info.id = int.Parse(sArray[0]);
            info.rank = int.Parse(sArray[1]);
            // For an unknown pet only id and rank are set, and the name and level stay at their
            // defaults.
            DogInfo dog = GetDog(info.id);
            if (dog != null)
            {
                info.pname = dog.name;
                info.lv = dog.level;
                info.name = mainUser.name;
                info.veins = dog.veins;
            }
            
            myPetLvRk.Add(j, info);
        }
    }

    /// <summary>
    /// The reply's topElv and topEid fill the player's own row with level and equipment id. The
    /// chart rows are keyed by rank, as in the other leaderboard loaders.
    /// </summary>
    public void AddEquipLvRK(CmdBase rt)
    {
        LitJson.JsonData charts = rt.data["charts"];
        myEquipRank.rank = (int)rt.data["userRank"];
        myEquipRank.name = mainUser.name;
        myEquipRank.lv = (int)rt.data["topElv"];
        myEquipRank.eid = (int)rt.data["topEid"];

        rkCount = charts.Count;
        if (charts.Count > 0)
        {
            for (int j = 0; j < charts.Count; j++)
            {
                LeaderBoardInfo info = new LeaderBoardInfo();
                info.id = (int)charts[j]["id"];
                info.name = (string)charts[j]["name"];
                info.head = (string)charts[j]["head"];
                info.vip = (int)charts[j]["vip"];
                info.lv = (int)charts[j]["lv"];
                info.rank = (int)charts[j]["rank"];
                info.gender = (int)charts[j]["gender"];
                info.eid = (int)charts[j]["eid"];
                equipLvList.Add(info.rank, info);
            }
        }
    }

     
    /// <summary>
    /// Progress arrives as a string, userProg for the player and gateway for each row. Rows are
    /// keyed by rank.
    /// </summary>
    public void AddGuanKaLvRK(CmdBase rt)
    {
        LitJson.JsonData charts = rt.data["charts"];

        myGuanKaRank.rank = (int)rt.data["userRank"];
        myGuanKaRank.name = mainUser.name;
        myGuanKaRank.gateway = (string)rt.data["userProg"];

        rkCount = charts.Count;
        if (charts.Count > 0)
        {
            for (int j = 0; j < charts.Count; j++)
            {
                LeaderBoardInfo info = new LeaderBoardInfo();
                info.id = (int)charts[j]["id"];
                info.name = (string)charts[j]["name"];
                info.head = (string)charts[j]["head"];
                info.vip = (int)charts[j]["vip"];
                info.rank = (int)charts[j]["rank"];
                info.gender = (int)charts[j]["gender"];
                info.gateway = (string)charts[j]["gateway"];
                guanKaLvList.Add(info.rank, info);
            }
        }
    }

    /// <summary>
    /// id is a rank, not a user id.
    /// </summary>
    public LeaderBoardInfo getUserLvInfo(int id)
    {
        if (!userLvList.ContainsKey(id))
        {
            return null;
        }
        return userLvList[id];
    }
    public LeaderBoardInfo getPetLvInfo(int id)
    {
        if (!petLvList.ContainsKey(id))
        {
            return null;
        }
        return petLvList[id];
    }

    public LeaderBoardInfo getEquipLvInfo(int id)
    {
        if (!equipLvList.ContainsKey(id))
        {
            return null;
        }
        return equipLvList[id];
    }

    public LeaderBoardInfo getGuanKaLvInfo(int id)
    {
        if (!guanKaLvList.ContainsKey(id))
        {
            return null;
        }
        return guanKaLvList[id];
    }

    /// <summary>
    /// id is the position in the reply's userRank array, starting at 0.
    /// </summary>
    public LeaderBoardInfo getEveryPetLvInfo(int id)
    {
        if (!myPetLvRk.ContainsKey(id))
        {
            return null;
        }
        return myPetLvRk[id];
    }

    /// <summary>
    /// Empties all four charts and resets myLvRank and myPetLvRk. myEquipRank and myGuanKaRank keep
    /// their values.
    /// </summary>
    public void ClearLvBoard()
    {
        userLvList.Clear();
        petLvList.Clear();
        equipLvList.Clear();
        guanKaLvList.Clear();

        myLvRank.Clear();
        myPetLvRk.Clear();

        rkCount = 0;
    }

    /// <summary>
    /// Entries use the numeric string keys "0" to "5". The list is appended to, not cleared.
    /// </summary>
    public void  AddLoveqin(CmdBase rt)
    {
        LitJson.JsonData petlist = rt.data["petList"];
        if (petlist.Count > 0)
        {
            for (int j = 0; j < petlist.Count; j++)
            {
                LoveqinInfo info = new LoveqinInfo();
                info.id = (int)petlist[j]["0"];
                info.name = (string)petlist[j]["1"];
                info.pname = (string)petlist[j]["2"];
                info.xuetong = (int)petlist[j]["3"];
                info.pid = (int)petlist[j]["4"];
                info.veins = (int)petlist[j]["5"];

                lovepingList.Add(info);
            }
        }
    }

    /// <summary>
    /// Each reward is paired with its ItemBase, which is null for an id missing from itembase. The
    /// list is appended to without clearing.
    /// </summary>
    public void AddChouJiangList(LitJson.JsonData rt)
    {
        LitJson.JsonData petlist = rt["rewards"];
        if (petlist.Count > 0)
        {
            for (int j = 0; j < petlist.Count; j++)
            {
                ChouJiangInfo info = new ChouJiangInfo();
                info.id = (int)petlist[j]["rid"];
                ItemBase ib = getItemBase(info.id);
                info.itemBase = ib;
                info.num = (int)petlist[j]["num"];

                chouJiangList.Add(info);
            }
        }


    }

    /// <summary>
    /// Replaces the list with ranked results keyed by 9999 + rank, so rank 1 becomes 10000.
    /// getBeautyContestInfo takes that key, and the features format is the same as in AddDog.
    /// </summary>
    public void addResult(LitJson.JsonData stage)
    {
        BeautyContestList.Clear();
        if (stage.Count > 0)
        {
            for (int j = 0; j < stage.Count; j++)
            {
                BeautyContestInfo info = new BeautyContestInfo();
                info.stageId = (int)stage[j]["rank"];
                info.stageId = 9999 + info.stageId;
                info.votes = (int)stage[j]["votes"];
                LitJson.JsonData pet = stage[j]["pet"];
                if (pet.Count > 0)
                {
                    info.userID = (int)pet["uid"];
                    info.userName = (string)pet["nickname"];
                    info.userSex = (int)pet["gender"];
                    info.userHead = (string)pet["headUrl"];
                    info.petName = (string)pet["name"];
                    info.petSex = (int)pet["sex"];
                    info.charm = (int)pet["charm"];
                    info.race_id = (int)pet["rid"];
                    info.veins = (int)pet["vid"];
                    info.slogan = (string)pet["slogan"];
                    info.head_decoration = (int)pet["head"];
                    info.eye_decoration = (int)pet["eye"];
                    info.neck_decoration = (int)pet["neck"];
                    info.body_decoration = (int)pet["body"];
                    info.foot_decoration = (int)pet["foot"];
                    string features = (string)pet["features"];
                    char[] splitPoint = ",".ToCharArray();

                    string[] valuelist;
                    valuelist = features.Split(splitPoint);
                    if (valuelist.Length > 3)
                    {
                        string changslCol = valuelist[0];
                        if (changslCol != "0")
                        {
                            char[] splitPoint1 = " ".ToCharArray();
                            string[] RGBValue;
                            RGBValue = changslCol.Split(splitPoint1);

                            float rr = int.Parse(RGBValue[0]) / 255f;
                            float gg = int.Parse(RGBValue[1]) / 255f;
                            float bb = int.Parse(RGBValue[2]) / 255f;
                            info.ChangeColor.r = rr;
                            info.ChangeColor.g = gg;
                            info.ChangeColor.b = bb;
                        }

                        info.BodyVeinsId = int.Parse(valuelist[1]);
                        info.ForeVeinsId = int.Parse(valuelist[2]);
                        info.HindVeinsId = int.Parse(valuelist[3]);
                    }
                }

                BeautyContestList.Add(info.stageId, info);
            }
        }
    }
    /// <summary>
    /// Returns null for an unknown key. Whether keys are stage ids or 9999 + rank depends on
    /// whether addStage or addResult ran last.
    /// </summary>
    public BeautyContestInfo getBeautyContestInfo(int id)
    {
        if (!BeautyContestList.ContainsKey(id))
        {
            return null;
        }
        return BeautyContestList[id];
    }

    public int getBeautyContestCount( )
    {
        return BeautyContestList.Count;
    }
    /// <summary>
    /// Records are split on '-': group number, a ',' list of animation names, a time, and then a
    /// loop field written as loop or loop,min,max. For example "1,2,5" gives bLoop 1, min 2 and max
    /// 5, while "0" leaves min and max at their defaults. The list is cleared first, so calling
    /// this again reloads it.
    /// </summary>
    public void LoadDogActionTxt()
    {
        dogActionList.Clear();
        TextAsset ta = Resources.Load("Text/DogAni", typeof(TextAsset)) as TextAsset;

        string txt = ta.text;
        char[] splitPoint = ";".ToCharArray();
        char[] splitPoint1 = "-".ToCharArray();
        char[] splitPoint2 = ",".ToCharArray();

        string[] sArray = txt.Split(splitPoint);

        for (int i = 0; i < sArray.Length - 1; i++)
        {
            string[] infoArray = sArray[i].Split(splitPoint1);
            DogAction info = new DogAction();
            info.groupNum = int.Parse(infoArray[1]);
            string[] strArray = infoArray[2].Split(splitPoint2);
            foreach (string s in strArray)
            {
                info.actionList.Add(s);
            }
            info.time = float.Parse(infoArray[3]);
            string[] strArray1 = infoArray[4].Split(splitPoint2);
            // min and max are read only when the loop field has more than one part; bLoop is
            // always the first part.
            if (strArray1.Length > 1)
            {
                info.min = int.Parse(strArray1[1]);
                info.max = int.Parse(strArray1[2]);
            }
            info.bLoop = int.Parse(strArray1[0]);
            dogActionList.Add(info.groupNum, info);
        }
    }

    /// <summary>
    /// Returns null for an unknown group number.
    /// </summary>
    public DogAction getDogAction(int id)
    {
        if (!dogActionList.ContainsKey(id))
        {
            return null;
        }
        return dogActionList[id];
    }
    public void IOSPushMessage()
    {
    }
}
