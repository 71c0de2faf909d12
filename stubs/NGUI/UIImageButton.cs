// Stand-in for NGUI UIImageButton: a button that swaps sprites on hover and press, used by src/ only as a type.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
}
