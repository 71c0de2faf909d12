// Stand-in for NGUI IgnoreTimeScale: the base of the tweens, used by src/ only as a base class.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
}
