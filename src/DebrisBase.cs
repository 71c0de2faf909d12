/// <summary>
/// Two plain records, each tying an item id and type either to debris requirements or to a point
/// value.
/// </summary>
public class DebrisBase
{
	public int itemid;
	public int type;
	/// <summary>
	/// Five fixed slots, matched by index with DebrisNum.
	/// </summary>
	public int[] DebrisId = new int[5];
	public int[] DebrisNum = new int[5];
	public int bNew; //不是1用mall，是1用powermall
	
	public DebrisBase() {}
}

public class PointBase
{
    public int itemid;
    public int type;
    public int point;
    public int bNew; //不是1用mall，是1用powermall

    public PointBase() { }
}
