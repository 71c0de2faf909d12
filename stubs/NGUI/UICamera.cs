// Stand-in for NGUI UICamera: the event camera; src/ uses it as a type and reads its MouseOrTouch (touched object, drag so far).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// One mouse or touch: the object it is over and how far it has dragged since it went down.
	public class MouseOrTouch
	{
		public GameObject current;
		public Vector2 totalDelta;
	}
}
