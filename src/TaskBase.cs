public class TaskBase {
	public int taskid=0; //任务ID
	public int type=0; //任务类型 0日常任务 1成就任务
	public int cnum=0; //所需数量
	public string content = string.Empty; //任务描述
	/// <summary>
	/// Rewards are kept as a single string and are not parsed here.
	/// </summary>
	public string rewards = string.Empty; //任务奖励
}

public class TaskBaseInfo {
	public int taskid=0; //任务id
	public int status=0; //任务完成情况 0未完成  1已完成
	public int param=0; //参数，辅助作用，完成任务时传参
}

/// <summary>
/// The info string starts empty rather than null.
/// </summary>
public class AlertMsg {
	public int id;
	public int type;
	public string info = string.Empty;
}
