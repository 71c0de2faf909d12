/*
 * Four touch modes numbered 0 to 3; TOUCHMODE_NO is the zero default.
 */
using UnityEngine;

public enum ETouchMode
{
    TOUCHMODE_NO,
    TOUCHMODE_POINT,
    TOUCHMODE_UP,
    TOUCHMODE_DOWN
}
