/*
 * Five pose values numbered 0 to 4; PoseLie is zero and the default.
 */
using UnityEngine;

public enum EPoseType
{
    PoseLie,
    PoseSit,
    PoseStand,
    PoseScreen,
    PoseSleep,
};
