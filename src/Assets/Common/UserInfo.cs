/*
 * Plain data holders for the client's game state: dogs, babies, the logged-in account, the player,
 * items, shop entries, friends, visited and inspected players, leaderboard rows, mail and match
 * entries. None of these classes has behaviour except LeaderBoardInfo.Clear. Each field starts
 * from an inline default, so a freshly built object can be read before any server data fills it.
 * DateRoom reads DogInfo.veins, name, energy and energyMax. Both DateRoom and DayHotScript send
 * AccountInfo.session_id with every request they make.
 */
using UnityEngine;
/// <summary>
/// Per-dog record. DateRoom builds a head texture path from veins, shows name, and subtracts the
/// server's energy cost from energy. It also scales an energy bar by energy over energyMax, so
/// energyMax must be above zero before that bar is drawn.
/// </summary>
public class DogInfo
{
    public int race_id = 0;
    public int natureId = 0 ;

    /// <summary>
    /// Starts at -1 rather than 0, like several other id fields in this file, so an unfilled record
    /// can be told apart from one carrying id 0.
    /// </summary>
    public int id = -1;
    public string name = string.Empty;
    public int sex = 0;
    public int level = 0;
    public int exp = 0;
    public int lvupExp = 0;
    public string age = string.Empty;
    public string birthday = string.Empty;
    public int veins = 0;
    public int strength = 0;
    public int charm = 0;
    public int speed = 0;
    /// <summary>
    /// clean is the only care stat here that starts at 100; hungry, thirsty, happy and energy start
    /// at 0.
    /// </summary>
    public int clean = 100;
    public int hungry = 0;
    public int thirsty = 0;
    public int happy = 0;
    public int energy = 0;
    public int energyMax = 0;
    public int resumeTime = 0;
	
	public int head_decoration = 0; //头部装饰
	public int head_Lv = 0;
	public int eye_decoration = 0;   //眼部装饰
	public int eye_Lv = 0;
	public int neck_decoration = 0; //身体装饰
	public int neck_Lv = 0;
	public int body_decoration = 0; //翅膀装饰
	public int body_Lv = 0;
	public int foot_decoration = 0;	  //脚饰
	public int foot_Lv= 0;
	
	public int bornTime = 0 ;
	
	/// <summary>
	/// The three veins ids have no initializer, so C# gives them 0.
	/// </summary>
	public int BodyVeinsId;

	public int ForeVeinsId;
	
	public int HindVeinsId;
	
	public int master_id = -1;
	public string fname = string.Empty;
	public string mname = string.Empty;
	public int half = 1;
	public string sname = string.Empty;
	
	/// <summary>
	/// The three-argument Color constructor sets alpha to 1, so the default is opaque white.
	/// </summary>
	public Color ChangeColor = new Color(1, 1, 1);

	
	public int PvPrank = 0;
	/// <summary>
	/// Untyped list; code that reads it must cast each element back to the type that was stored.
	/// </summary>
	public System.Collections.ArrayList PVPInfoList = new System.Collections.ArrayList();
	
	public int nextTime = 0 ;
	
	public int point = 0;
	
	public int health = 0;
	
}

/// <summary>
/// Carries the appearance fields DogInfo also has (race_id, veins, the three veins ids, sex,
/// ChangeColor), plus adoptNum, which is kept as a string rather than a number.
/// </summary>
public class BabyInfo
{
	public int race_id = 0;
	public int veins = 0;
	
	public int BodyVeinsId;

	public int ForeVeinsId;
	
	public int HindVeinsId;
	
	public int sex = 0;
	
	public string adoptNum = string.Empty;
	public Color ChangeColor = new Color(1, 1, 1);
}

/// <summary>
/// Login state for the current account; session_id is the value posted as the session_id form field
/// by DateRoom and DayHotScript.
/// </summary>
public class AccountInfo
{
    public int userId = 0;
    public string account = string.Empty;
    public int gender = 0;

    public string loginKey = string.Empty;
    public string nickname = string.Empty;
    public int serverTime = 0;
    public string session_id = string.Empty;
}

public class UserInfo
{
    public int id = -1;
    public string name = string.Empty;
    public string sign = string.Empty;
    public string head = string.Empty;
    public int level = 0;
    public int exp = 0;
    public int lvupExp = 0;
    public int money = 0;
    public int gold = 0;

    public int newSysMsgs = 0;
    public int newChatMsgs = 0;
    public int AlertMsgNum = 0;

    public int vipLevel = 0;
    public int vipday = 0;
    public int point = 0;
    public int hour_24 = 0;
    /// <summary>
    /// Fixed three-slot array; every slot is 0 until filled, and the length does not grow.
    /// </summary>
    public int[] dogs = new int[3];
    public int tpl = -1;

    /// <summary>
    /// Both lists are untyped, so readers must cast their elements.
    /// </summary>
    public System.Collections.ArrayList furns = new System.Collections.ArrayList();
    public System.Collections.ArrayList garbs = new System.Collections.ArrayList();
    public int myPackNum = 9;

    public int homePetMax = 1;
    public int hotelPetMax = 1;

    public int bg_music = 0;
    public int auto_save = 0;
    public int push_notify = 0;
    public int add_friend_valid = 0;
    public int GuideID = 1;
    public int GuideStep = 1;
    public System.Collections.ArrayList HotelPetList = new System.Collections.ArrayList();
}

public class PropInfo
{
    public int id = -1;
    public string name = string.Empty;
}

public class MallItem
{
    public int id = -1;
    public string name = string.Empty;
    public int price = 0;
}

/// <summary>
/// Every field except sid and itemId starts at -1 instead of 0, so a zero sent by the server can be
/// told apart from a field that was never set.
/// </summary>
public class furnsInfo
{
    public int sid;
    public int itemId;
    public int remTime = -1;
    public int money = -1;
    public int exp = -1;
    public int petExp = -1;
    public int RepairTime = -1;
}

public class DogType
{
    public int id = 0;
    public string typeName = string.Empty;
    public int race = 0;
    public string intro = string.Empty;
    public int needLevel = 0;

    public int strength = 0;
    public int weight = 0;
    public int speed = 0;
    public int intelligent = 0;
    public int price = 0;
	public int hair = 0;
	public int veins = 0;
}

/// <summary>
/// Keeps only appearance fields, each starting at 0, plus headId; id alone starts at 105.
/// </summary>
public class BossDog
{
	
	public int race = 0 ;
	public int veins = 0 ;
	public int head_decoration = 0 ;
	public int eye_decoration = 0 ;
	public int neck_decoration = 0 ;
	public int body_decoration = 0 ;
	public int foot_decoration = 0 ;
	public int BodyVeinsId = 0 ;
	public int ForeVeinsId = 0 ;
	public int HindVeinsId = 0 ;
    public int headId = 0;

    public int id = 105;
}

public class LeaderBoardInfo
{
    public int id = 0;
    public int vip = 0;
    public string name = string.Empty;
    public int lv = 0;
    public int rank = 0;

    //新榜单的属性
    public int rid = 0;
    public int veins = 0;
    public int eid = 0;
    public string head = string.Empty;
    public int gender = 1;
    public string pname = string.Empty;
    public string gateway = string.Empty;

    /// <summary>
    /// Resets all twelve fields to the values their initializers give, with gender going back to 1
    /// rather than 0. This way a reused row matches a freshly constructed one. No assignment reads
    /// another field, so their order does not matter.
    /// </summary>
    public void Clear()
    {
        id = 0;
        name = string.Empty;
        head = string.Empty;
        vip = 0;
        lv = 0;
        rank = 0;

        gender = 1;
        pname = string.Empty;
        rid = 0;
        veins = 0;
        eid = 0;
        gateway = string.Empty;
    }
}

public class ArticlesInfo
{
    public int id = 0;
    public int number = 0;
}

public class ToysInfo
{
    public int id = 0;
    public int number = 0;
}

public class FurnituresInfo
{
    public int id = 0;
    public int number = 0;
    public int use = 0;
}

public class ClothesInfo
{
    public int id = 0;
    public int lv = 0;
    public int number = 0;
    /// <summary>
    /// Untyped list; elements must be cast on read.
    /// </summary>
    public System.Collections.ArrayList used = new System.Collections.ArrayList();
}

public class GemsInfo
{
    public int id = 0;
    public int number = 0;
}

public class ShopItemInfo
{
    public int id = 0;
    public int price = 0;
    public int discount = 0;
    public int gold = 0;
    /// <summary>
    /// money is a float while price, discount, gold and giftprice are ints, so a fractional amount
    /// fits only in money.
    /// </summary>
    public float money = 0f;
    public int giftprice = 0;
}

/// <summary>
/// num defaults to 1, so a record built without a count stands for a single item; p1 to p5 are
/// generic value slots, as in ItemBase.
/// </summary>
public class ItemBaseInfo
{
    public int sid = 0;
    public int id = 0;
    public int lv = 0;
    public int num = 1;
    public int p1 = 0;
    public int p2 = 0;
    public int p3 = 0;
    public int p4 = 0;
    public int p5 = 0;
}

public class FriendInfo
{
    public int id = 0;
    public string head = string.Empty;
    public string name = string.Empty;
    public int level = 0;
    public int flevel = 0;
    public int fexp = 0 ;
    public int flvupExp = 0;
    public int gender = 0;
    public int message = 0;
    public string distance = string.Empty;
    public int vip = 0;
    public int garb = 0;
}

public class VisitInfo
{
    public int id = -1;
    public string name = string.Empty;
    public string sign = string.Empty;
    public string head = string.Empty;
    public int gender = 0;
    public int level = 0;
    public int exp = 0;
    public int lvupExp = 0;
    public int money = 0;
    public int gold = 0;
    public int flevel = 0;
    public int fexp = 0;
    public int flvupExp = 0;
    public int Vip = 0;
    public int tpl = -1;
    public System.Collections.ArrayList furns = new System.Collections.ArrayList();
    /// <summary>
    /// Five slots preset to -1, so an empty slot reads -1 instead of 0.
    /// </summary>
    public int[] garbs = { -1, -1, -1, -1, -1 };
    public string dis = string.Empty;
    public System.Collections.ArrayList dogs = new System.Collections.ArrayList();
    public int babyNum = 0;
}

public class LookUserInfo
{
    public int gender = 0;
    public int level = 0;
    public int exp = 0;
    public int lvupExp = 0;
    public int money = 0;
    public int gold = 0;
    public int flevel = 0;
    public int fexp = 0;
    public int flvupExp = 0;
    public int Vip = 0;
    public int id = -1;
    public string name = string.Empty;
    public string distance = string.Empty;
    public string sign = string.Empty;
    public string head = string.Empty;
    public System.Collections.ArrayList dogs = new System.Collections.ArrayList();
}

public class LookDogInfo
{
    public int id = -1;
    public int raceid = -1;
    public string name = string.Empty;
    public int sex = 0;
    public int level = 0;
    public int exp = 0;
    public int lvupExp = 0;
    public string age = string.Empty;
    public string birthday = string.Empty;
    public int veins = 0;
    public int strength = 0;
    public int charm = 0;
    public int speed = 0;
    public int energy = 0;
    public int energyMax = 0;
}


/// <summary>
/// Item definition; DayHotScript looks one up by id through getItemBase and prints its name in the
/// gift message.
/// </summary>
public class ItemBase
{
	public int id = 0 ;
	public int type = 0 ;
    public int hold = 0;
	public string name = string.Empty ;
	public string intro = string.Empty ;
	public int p1 = 0 ;	
	public int p2 = 0 ;
	public int p3 = 0 ;
	public int p4 = 0 ;
	public int p5 = 0 ;
	public int validity = 0 ;
	public int dressinglv = 0 ;
	public int price = 0 ;
	public int gold = 0 ;
    public int width = 0;
    public int action_type = 0;
}


public class ClothPosInfo
{
	public int id = 0 ;		//饰品ID 与配件tpletid一一对应
	/// <summary>
	/// Position and rotation start at zero and scale at one, so the defaults describe no offset, no
	/// turn and unchanged size.
	/// </summary>
	public Vector3 Pos = new Vector3(0f,0f,0f) ;
	public Vector3 Rota = new Vector3(0f,0f,0f) ;
	public Vector3 Scale = new Vector3(1f,1f,1f) ;
}


#region messageBox
//站内信
public class messageInfo
{
	public int id = 0 ;
	public int type = 0 ;		
	public int targetId = 0 ;
	public string message = string.Empty ;
	public string time = string.Empty ;
	public string targetHead = string.Empty ;
}
#endregion

#region MatchWorld
public class MatchWorldInfo
{
    public int id = -1;
    public int lockState = 0;
    public string name = string.Empty;
}
#endregion

#region MatchCup
public class MatchCupInfo
{
    public int id = -1;
    public int lockState = 0;
    public int score = 0;
    public int totalScore = 0;
    public string name = string.Empty;
}
#endregion
