/*
 * Three match kinds numbered 0 to 2; MATCHTYPE_SAME shares value 0 with MATCHTYPE_PVE.
 */
using UnityEngine;

public enum MatchType
{
    MATCHTYPE_PVE,
    MATCHTYPE_PVP,
    MATCHTYPE_PVF,
    MATCHTYPE_SAME = MATCHTYPE_PVE,
}
