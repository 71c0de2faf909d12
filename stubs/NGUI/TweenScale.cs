// Stand-in for NGUI TweenScale: a scale tween, used by src/ only as a type (its enabled flag is Behaviour's).
using UnityEngine;

public class TweenScale : UITweener
{
}
