/*
 * Six garbage kinds numbered 0 to 5; GARB_TUB is the zero default.
 */
using UnityEngine;

public enum GarbType
{
    GARB_TUB,
    GARB_PAPER,
    GARB_CUTT,
    GARB_DUST,
    GARB_PEE,
    GARB_SHIT,
};
