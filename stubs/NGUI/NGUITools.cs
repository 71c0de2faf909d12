// Stand-in for NGUI NGUITools: SetActive, which activates or deactivates an object and all its children.
using UnityEngine;

public class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		go.SetActiveRecursively(state);
	}
}
