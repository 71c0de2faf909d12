/*
 * Three move states numbered 0 to 2; MoveNone is the zero default.
 */
using UnityEngine;

public enum MoveState
{
    MoveNone,
    MoveMainIn,
    MoveMainOut,
}
