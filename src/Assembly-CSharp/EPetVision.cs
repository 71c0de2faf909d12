/*
 * Eight pet vision values, from SeeNone (0) through SeeOther (7).
 */
using UnityEngine;

public enum EPetVision
{
    SeeNone,
    SeeDog,
    SeeMan,
    SeeTV,
    SeeSofa,
    SeeToy,
    SeeBowl,
    SeeOther,
};
