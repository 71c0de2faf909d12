// Stand-in for NGUI UIDraggablePanel: a scrollable panel; it keeps its UIPanel in the public field mPanel, and its layout calls do nothing.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	// Read and written by src/ (showselectpetScript.cs): the panel on the same object.
	public UIPanel mPanel;

	void Awake()
	{
		FindPanel();
	}

	// The panel that this one scrolls: the UIPanel on the same object, added if there is none.
	private void FindPanel()
	{
		if (mPanel == null)
		{
			mPanel = GetComponent<UIPanel>();
			if (mPanel == null)
			{
				mPanel = gameObject.AddComponent<UIPanel>();
			}
		}
	}

	public void ResetPosition()
	{
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
	}

	// Receiver of the "UpdateTransforms" message that src/ sends to these objects: layout, so nothing to do.
	public void UpdateTransforms()
	{
	}
}
