/*
 * Pet states run from 0 to 5, and PETSTAT_PRE jumps to 9.
 */
using UnityEngine;

public enum EPetState
{
    PETSTAT_FREE,
    PETSTAT_SCREEN,
    PETSTAT_TOUCH,
    PETSTAT_FEED,
    PETSTAT_DRINK,
    PETSTAT_BALL,

    PETSTAT_PRE = 9,
}
