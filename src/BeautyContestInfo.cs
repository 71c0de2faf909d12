/*
 * Plain data holder for one contest entry: votes, user and pet identity, and appearance fields
 * such as veins, five decoration slots and a tint color.
 */
using UnityEngine;

public class BeautyContestInfo {
	public int stageId;
	public int votes;
	public int userID;
	public int userSex;
	public int petSex;
	public int charm;
	public int race_id;
	public int veins;
	public int BodyVeinsId;
	public int ForeVeinsId;
	public int HindVeinsId;
	public int head_decoration;
	public int eye_decoration;
	public int neck_decoration;
	public int body_decoration;
	public int foot_decoration;
	/// <summary>
	/// Strings start empty rather than null, so reading them before assignment gives empty text.
	/// </summary>
	public string userName = string.Empty;
	public string userHead = string.Empty;
	public string petName = string.Empty;
	public Color ChangeColor = new Color(1f, 1f, 1f);
	public string slogan = string.Empty;
}
