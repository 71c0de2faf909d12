/*
 * Declares the client side of the game server's API: route path constants for server calls, and
 * classes shaped like the JSON bodies it returns. Replies parse with LitJson into a status, info
 * and data envelope. GetCommand turns raw text into a JsonData tree, and GetBase pulls the
 * envelope out, leaving data as raw JsonData for the caller to read. The PRT classes mirror
 * specific payloads such as guest accounts, registration, login, users and dogs, with field names
 * matching the JSON keys.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// Typed envelope with the same status and info as CmdBase, but data is an array of T rather than
/// raw JSON.
/// </summary>
public class Cmd<T>
{
    public int status;
    public string info;
    public T[] data;
};

/// <summary>
/// Untyped envelope filled by GetBase; data keeps the raw JsonData so each caller interprets it per
/// route.
/// </summary>
public class CmdBase
{
    public int status;
    public JsonData data;
    public string info = string.Empty;
};

/// <summary>
/// Guest account credentials, both empty strings until set.
/// </summary>
public class PRTAccGetGuest
{
    public string account = string.Empty;
    public string loginKey = string.Empty;
}

/// <summary>
/// Registration reply: credentials plus a numeric accountId held as long.
/// </summary>
public class PRTAccRegister
{
    public string account = string.Empty;
    public string loginKey = string.Empty;
    public long accountId;
}

/// <summary>
/// Profile values of one user; sign and head are strings, the rest are ints.
/// </summary>
public class PRTUser
{
    public int level;
    public int exp;
    public int lvupExp;
    public int money;
    public string sign;
    public string head;
}

/// <summary>
/// One dog record. Field names follow the JSON keys, so dog_id and the decoration slots keep
/// snake_case, and age and birthday arrive as strings rather than numbers.
/// </summary>
public class PRTDog
{
    public int dog_id;
    public string race;
    public int hair;    
    public string name;
    public int sex;
    public int exp;
    public string age;
    public string birthday;
    public string father;
    public string mother;
    public int stature;
    public int veins;
    public int voice;
    public int strength;
    public int weight;
    public int speed;
    public int intelligent;
    public int hungry;
    public int thirsty;
	public int clean;
    public int happy;
    public int racingNumber;
	public int head_decoration;
	public int eye_decoration;
	public int neck_decoration;
	public int body_decoration;
	public int foot_decoration;
}

/// <summary>
/// Login reply: credentials, serverTime and the user's identity, with user and dogs as arrays.
/// nickName starts empty, while the arrays stay null until filled.
/// </summary>
public class PRTAccLogin
{
    public string account = string.Empty;
    public string loginKey = string.Empty;
    
    public int serverTime;
    public int userId;
    public string nickName = string.Empty;
    public int gender;
    public PRTUser[] user;
    public PRTDog[] dogs;
}

/// <summary>
/// Route paths grouped by server area. Some constants share one path: Acc_binding and User_AccBind,
/// Acc_logout and User_LoginOut, and User_ChangeFurniture and User_changeFurns, so either name of a
/// pair reaches the same route.
/// </summary>
public class DogProtocol
{
    public const string Acc_getGuest = "/Account/getGuest";
    public const string Acc_register = "/Account/register";
    public const string Acc_binding = "/Account/binding";
    public const string Acc_login = "/Account/login";
    public const string Acc_logout = "/Account/logout";
    public const string Acc_finduser = "/Account/finduser";
    public const string Acc_createUser = "/Account/createUser";

    public const string Dog_getRaceConfig = "/Dog/getRaceConfig";
    /// <summary>
    /// Named under Dog but targets the Pet route group, like User_ChangeCloth and User_Bathe.
    /// </summary>
    public const string Dog_create = "/Pet/create";

    public const string User_package = "/User/package";
    public const string User_addPackMax = "/User/addPackMax";
    public const string User_listGoods = "/Shop/listAllGoods";
    public const string User_listMoney = "/Mall/listGoods";
    public const string User_listChothing = "/Shop/listClothes";
    public const string User_Buy = "/Shop/buy";
    public const string User_MallBuy = "/Mall/buy";
    public const string User_FriendList = "/Friend/flist";
    public const string User_NeighborList = "/Friend/nlist";
    public const string User_AddFriend = "/Friend/add";
    public const string User_VisitFriend = "/Friend/visit";
    public const string User_LookUser = "/User/userInfo";
    public const string User_SendChat = "/Chat/send";
    public const string User_SendWorldMsg = "/WorldMsgBoard/send";
    public const string User_ReqChat = "/Chat/select";
    public const string User_ReqDayHot = "/Active/current";
    public const string User_TakeGift = "/Active/takeGift";
    public const string User_ChangeName = "/User/modifyNickname";
    public const string User_ChangeSign = "/User/modifySign";
    public const string User_ChangeConfig = "/User/modifyConfig";
    public const string User_ChangeGender = "/User/modifyGender";
    public const string User_ChangeTemplate = "/Home/changeTemplate";
    public const string User_ChangeFurniture = "/Home/changeFurniture";
    public const string User_ChangeCloth = "/Pet/changeClothes";
    public const string User_Bathe = "/Pet/bathe";
    public const string User_FriendBathe = "/FriendPet/bathe";
    public const string User_ListMsgs = "/SysMsg/listMsgs";
    public const string User_ConfirmAdd = "/SysMsg/confirmAdd";
    public const string User_ReqMatchInfo = "/Game/getSche";
    public const string User_ReqStageDiff = "/Game/getSubDiff";
    public const string User_SendResult = "/Game/sendResult";

    /// <summary>
    /// The only path here that ends in a slash.
    /// </summary>
    public const string User_Sync = "/Sync/";
    public const string User_SellItem = "/Shop/sell";
    public const string User_Make = "/Dress/strengthen";

	public const string User_listFurns = "/Shop/listFurns";
	public const string User_changeFurns = "/Home/changeFurniture";
	public const string User_moveFurns = "/Home/moveFurniture";

	public const string User_getLoginRewards = "/User/getLoginRewards";
	public const string User_getVipRewards = "/User/getVipLoginRewards";
	public const string User_getAddHomePet = "/User/addHomePet";
	public const string User_sendIdea = "/UserSug/send";
	public const string User_ClearGrab = "/Home/sweep";

	public const string User_PetFeed = "/Pet/feeding";
	public const string User_PetTouch = "/Pet/fondle";

	public const string User_FriendPetTouch = "/FriendPet/fondle";
	public const string User_FriendPetFeed = "/FriendPet/feeding";
	public const string User_FriendClearGrab = "/Friend/sweep";

	public const string User_AccBind = "/Account/binding";
	public const string User_FriendMap = "/Friend/map";

	public const string User_CompleteGuide = "/User/completeGuide";
	public const string User_SendGift = "/Gift/give";
	public const string User_GiftReceive = "/Gift/receive";

	public const string User_SkipGuide = "/User/skipGuide";
	public const string User_AddEnergy = "/Pet/addEnergy";

	public const string User_DelFriend = "/Friend/delete";

	public const string User_LoginOut = "/Account/logout";
	public const string User_SearchUser = "/Friend/search";

	public const string User_FindChat = "/Chat/findFirst";
	public const string User_FindStar = "/Friend/star";

	public const string User_ReqRank = "/Rank/query";
	public const string User_ReqPVP = "/Rank/challenge";
	public const string User_SendPVPResult = "/Rank/sendResult";
	public const string User_ReqPVPReport = "/Rank/reportList";
	public const string User_ReqWorldMsg = "/WorldMsgBoard/query";

	public const string User_RepairItem = "/User/repairItem";

	public const string User_Rewards = "/Rank/rewards";
	public const string User_Debris = "/Convert/userDebris";
	public const string User_PayDebris = "/Convert/payDebris";
	public const string User_PayPoint = "/Convert/payPoint";

	public const string User_SetFurTime = "/Home/setOutputTime";
	public const string User_GetFurOut = "/Home/getOutput"; //收取家具产出
	public const string User_AddFurOutSpeed = "/Home/speedUpOut";//加速家具产出
	public const string User_StealFurOut = "/Friend/stealingOutput";//偷取好友家具产出

	public const string User_ReqTask = "/Mission/query";
	public const string User_FinishTask = "/Mission/complete";

	public const string User_SendAction = "/User/userAction";

	public const string User_ForeverDeposit = "/Hotel/foreverDeposit"; //永久寄养
	public const string User_ReqHotelPet = "/Hotel/listPets"; //请求店里宠物
	public const string User_Deposit = "/Hotel/deposit"; //寄养宠物
	public const string User_GetBackPet = "/Hotel/getBack"; //取回宠物
	public const string User_AddHotelPet = "/User/addHotelPet"; //扩充寄养上限

    public const string User_PetFriendly = "/Mate/petFriendly"; //发送友好度操作
    public const string User_PetDate = "/Mate/petDate";
    public const string User_PetPropose = "/Mate/petPropose";
    public const string User_ReqMating = "/Mate/sendMatingReq";
    public const string User_SendSuc = "/Mate/sendSuccessRate";
    public const string User_SendBorn = "/Mate/deliver";
    public const string User_SendBabyRoom = "/Mate/babyRoom"; //发送接生布局请求
    public const string User_SendOperaBaby = "/Mate/operaBaby";//发送保护幼年犬操作
    public const string User_SendUseAdoptNum = "/Mate/useAdoptNum";//发送领养场的名额使用
    public const string User_SendDivorce = "/Mate/divorce";//发送离婚请求
    public const string User_PreviewAdopt = "/Mate/previewAdoptNum";

	public const string User_ReqAlertMsg = "/AlertMsg/query";
	public const string User_SendAlertMsg = "/AlertMsg/operation";
	
	//美犬大赛
	public const string User_ReqBeautyStatus = "/BeautyContest/getStatus";
	public const string User_SendSignUp = "/BeautyContest/signUp";
	public const string User_SendBrowse ="/BeautyContest/browse";
	public const string User_ReqResult = "/BeautyContest/beautyResult";
	public const string User_ReqVote = "/BeautyContest/vote";
	public const string User_SelBrowse = "/BeautyContest/locating";
	public const string User_ReqHistory = "/BeautyContest/history";
	public const string User_ReqCurRank = "/BeautyContest/currentRank";

    public const string User_MessageList = "/Message/listMsgs";

	public const string User_PillList = "/Pet/takePill";
	public const string User_FriendPillList = "/FriendPet/takePill";
	
	//Friend PK相关
	public const string User_FriendPK = "/FriendPet/pk";
	public const string User_FriendPKResult = "/FriendPet/pkResult";
	public const string User_FriendPetQuery = "/FriendPet/query";

	//排行榜
	public const string User_UserLvRank = "/Charts/userLv";
	public const string User_PetLvRank = "/Charts/petLv";
	public const string User_EquipLvRank = "/Charts/equipLv";
	public const string User_GuanKaLvRank = "/Charts/gateway";
	
	//缘分功能相关
	public const string User_Loveqin = "/BlindDate/listPet";

	//福利相关
	public const string User_reqFuli = "/User/queryBonusNum";
	public const string User_openFuli = "/User/openBonus";

	//每日抽奖攻能相关
	public const string User_openChouJiang = "/User/drawOverall";
	public const string User_seeChouJiang = "/User/drawStatus";

	//好友推荐
	public const string User_openFrdrecommend = "/Friend/recommend";

	public const string User_payInfo = "/User/payInfo";

    /// <summary>
    /// Parses the whole text into a LitJson tree; malformed JSON makes JsonMapper throw, and
    /// nothing here catches it.
    /// </summary>
    public static JsonData ToData(string text)
    {
        JsonData data = JsonMapper.ToObject(text);
        return data;
    }

    /// <summary>
    /// Copies the envelope out of a parsed object. The explicit casts need status to be a JSON
    /// integer and info a JSON string, while data is kept as is, leaving each route's payload shape
    /// to the caller.
    /// </summary>
    public static CmdBase GetBase(JsonData data)
    {
        CmdBase base1 = new CmdBase();        
        base1.status = (int)data["status"];

        base1.info = (string)data["info"];
        base1.data = data["data"];

        return base1;
    }

    /// <summary>
    /// Text to envelope in one step; errors from parsing or from the casts in GetBase reach the
    /// caller.
    /// </summary>
    public static CmdBase GetCommand(string text)
    {
        JsonData data = ToData(text);
        return GetBase(data);
    }

    //协议注册
    private static bool RegProtocol()
    {
        return false;
    }
}
