/*
 * Plain record for one guide step: ids, a next link, a position, and target and function name
 * strings.
 */
using UnityEngine;

public class GuideInfo{
	public int GuideID;
	public int GuideStep;
	public int GuideShowType;
	public int next;
	public Vector3 GuidePos = new Vector3(0, 0, -2);
	public int moveType;
	public string GuideTarget = string.Empty;
	public string GuideFunction = string.Empty;
	public GuideInfo(){}
}
