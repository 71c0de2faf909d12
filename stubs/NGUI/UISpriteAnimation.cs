// Stand-in for NGUI UISpriteAnimation: plays a sprite's frames, used by src/ only as a type.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
}
