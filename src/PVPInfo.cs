/// <summary>
/// Plain record of one PVP entry: ids, rank, level and two names.
/// </summary>
public class PVPInfo{
	public int id;
	public int rank;
	public int level;
	public int head;
	public int type;
	public string name = string.Empty;
	public string master = string.Empty;
	public PVPInfo() {}
}
