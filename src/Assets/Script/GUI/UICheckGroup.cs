/*
 * Keeps a set of UICheckButtons mutually exclusive, selects the one named defaultButton at start,
 * and forwards each new selection to targetObject by message.
 */
using UnityEngine;

public class UICheckGroup : MonoBehaviour 
{
	public UICheckButton[] buttonList;

	public GameObject targetObject;
	public string functionName;

	public string defaultButton = string.Empty;

	// Use this for initialization
	void Start () 
	{
		// An empty list in the inspector means all child buttons are used.
		if (buttonList.Length < 1) 
		{
			buttonList = GetComponentsInChildren<UICheckButton>();
		}
		foreach(UICheckButton checkBtn in buttonList)
		{
			if (checkBtn.gameObject.name == defaultButton)
			{
				checkBtn.SetCheck(true);
			} else
			{
				checkBtn.SetCheck(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void Checked(UICheckButton button)
	{
		foreach(UICheckButton checkBtn in buttonList)
		{
			if (checkBtn != button)
			{
				if (checkBtn.isChecked)
				{
					checkBtn.SetCheck(false);
				}
			}
		}
		
		if (targetObject != null)
		{
			targetObject.SendMessage(functionName, button);
		}
	}

	public int GetCurSel()
	{
		for (int i = 0; i < buttonList.Length; i++)
		{
			if (buttonList[i].isChecked)
			{
				return i;
			}
		}
		// No checked button also yields 0, the same result as when the first button is checked.
		return 0;
	}
}
