/// <summary>
/// Named set of five decoration ids, one for each slot.
/// </summary>
public class TaoZhuangInfo {
	public int id;
	public string name = string.Empty;
	public int head_decoration;
	public int eye_decoration;
	public int neck_decoration;
	public int body_decoration;
	public int foot_decoration;
}
