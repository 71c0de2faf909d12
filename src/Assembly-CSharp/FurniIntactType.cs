/*
 * Five values numbered 0 to 4, from FIT_NONE to FIT_PEE.
 */
using UnityEngine;

public enum FurniIntactType
{
    FIT_NONE,
    FIT_LOOK,
    FIT_AMONG,
    FIT_FIND,
    FIT_PEE,
}
