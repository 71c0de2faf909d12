/*
 * SLIDE_NO aliases SLIDE_NONE at 0, so the four directions run 1 to 4.
 */
using UnityEngine;

public enum SlideType:int
{
	SLIDE_NONE,
	SLIDE_NO = SLIDE_NONE,
	SLIDE_LEFT,
	SLIDE_RIGHT,
	SLIDE_TOP,
	SLIDE_BOTTOM,
}
