/// <summary>
/// Plain opponent record: an id, race and veins, plus five decoration slots, each paired with its
/// own level field.
/// </summary>
public class MatchPVPEnemyInfo{
	public int id;
	public int raceId;
	public int veins;
	public int head_decoration;
	public int head_Lv;
	public int eye_decoration;
	public int eye_Lv;
	public int neck_decoration;
	public int neck_Lv;
	public int body_decoration;
	public int body_Lv;
	public int foot_decoration;
	public int foot_Lv;
	public MatchPVPEnemyInfo(){}
}
