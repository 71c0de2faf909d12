// Stand-in for NGUI TweenPosition: a position tween keeping its from and to positions (fields, as src/ sets their x).
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
}
