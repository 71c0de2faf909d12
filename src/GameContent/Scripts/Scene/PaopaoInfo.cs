/*
 * Plain data pairing an optional bound transform with a 2D position.
 */
using UnityEngine;

public class PaopaoInfo
{
    public Transform bindTrm = null;
    public Vector2 TrmPos;

    public PaopaoInfo()
    {
    }
}
