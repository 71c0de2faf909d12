// Stand-in for NGUI UITweener: the base of the tweens; nothing moves here, so Reset does nothing.
using UnityEngine;

public class UITweener : IgnoreTimeScale
{
	/// <summary>
	/// Does nothing in this stub; in NGUI, Reset puts the tween back at its start.
	/// </summary>
	public void Reset()
	{
	}
}
