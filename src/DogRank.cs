/// <summary>
/// Plain ranking record holding ids, names and counters; num defaults to 1.
/// </summary>
public class DogRank
{
	public int sID;
	public int uID;
	public string uName = string.Empty;
	public string pName = string.Empty;
	public int num=1;
	public int vs;
    
}
