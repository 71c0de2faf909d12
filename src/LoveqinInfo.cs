/// <summary>
/// Mutable record whose Clear puts each field back to its initializer value, so one instance can be
/// reused.
/// </summary>
public class LoveqinInfo {
	public int id = 0;
	public string pname= string.Empty;
	public string name = string.Empty;
	public int xuetong = 1;
	public int pid = 0;
    public int veins = 0;

	public LoveqinInfo() {
	}
	/// <summary>
	/// xuetong resets to 1, matching its initializer.
	/// </summary>
	public void Clear() {
		id = 0;
		pname = string.Empty;
		name = string.Empty;
		xuetong = 1;
		pid = 0;
        veins = 0;
	}
}
