/// <summary>
/// Plain enemy record: a name, a walking speed, hit points and an AI number.
/// </summary>
public class MatchEnemyInfo{
	public string	name = string.Empty;
	public float	speed;	//行走速度
	public int		hp;	//怪物血量
	public int		AI;	//怪物的ID
	public MatchEnemyInfo(){}
}
