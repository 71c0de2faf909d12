/*
 * Four furniture edit values; FET_NONE is zero and so the default.
 */
using UnityEngine;

public enum FurniEditType
{
    FET_NONE,
    FET_PUT,
    FET_MDF,
    FET_SEL,
}
