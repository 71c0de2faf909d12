public class MatchStageInfo{
	public int	id;				//关卡
	public int	lockState;		//状态
	public int	exp;			//经验奖励
	public int	money;			//金钱奖励
	/// <summary>
	/// Exactly three item slots, zero-filled until set.
	/// </summary>
	public int	[] item = new int[3];
	public MatchStageInfo(){}
}
