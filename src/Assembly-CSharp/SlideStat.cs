/*
 * Three slide states with explicit values 0 to 2; SLIDE_NO is zero.
 */
using UnityEngine;

public enum SlideStat
{
	SLIDE_NO = 0,
	SLIDE_IN = 1,
	SLIDE_OUT = 2,
}
