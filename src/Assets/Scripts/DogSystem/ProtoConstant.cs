using UnityEngine;

// The leaderboard types (LeaderBoard.selBoard).
public class ProtoConstant
{
	/// <summary>
	/// Values run 1 to 4 without gaps; no type uses 0.
	/// </summary>
	public const int LB_TYPE_USER = 1;   //玩家等级排行
	public const int LB_TYPE_PET = 2;    //宠物等级排行
	public const int LB_TYPE_EQUIP = 3;  //装备等级排行
	public const int LB_TYPE_GUANKA = 4; //关卡排行
}
