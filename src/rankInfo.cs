/*
 * Plain data holder for one ranked entry's health, name, material and scene objects.
 */
using UnityEngine;

public class rankInfo {
	public Material headMate;
	public float  hp = 50;
	public float maxhp = 50;
	public int veins; //护脉
	public string name=string.Empty;
	public float dist;//距离当前玩家的距离
	public UISlicedSprite RankHp;
	public GameObject posObj;
}
