/*
 * Value type holding three float components named x, y and z.
 */
using UnityEngine;

public struct _MotionInfo {
    public float x;
    public float y;
    public float z;
}
