/// <summary>
/// One message record; its time and head values are stored as strings that default to empty.
/// </summary>
public class WorldMsgInfo{
	public int id;
	public int wid;
	public int vip;
	public int gender;
	public string name = string.Empty;
	public string words = string.Empty;
	public string time = string.Empty;
	public string head = string.Empty;
	public WorldMsgInfo() {}
}
