/*
 * Switches a sprite, and optionally a label, between checked and unchecked looks when pressed.
 * Inside a UICheckGroup the button only checks itself and lets the group clear the others.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICheckButton : MonoBehaviour 
{
	public UISprite target;

	public string checkedSprite;

	public string uncheckSprite;

	public bool isChecked;

	public bool isTexted;
	public string checkedText = string.Empty;
	public string uncheckText = string.Empty;

	public UICheckGroup checkGroup;

	public UILabel textLable;

	// Use this for initialization
	void Start () 
	{
		if (target == null) 
		{
			target = GetComponentInChildren<UISprite>();
		}

		if (textLable == null)
		{
			textLable = GetComponentInChildren<UILabel>();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnPress(bool pressed)
	{
		if (target != null && pressed)
		{
			if (checkGroup != null)
			{
				// In a group a press never unchecks, so one button stays selected.
				if (!isChecked)
				{
					SetCheck(true);
					checkGroup.Checked(this);
				}
			} else
			{
				SetCheck(!isChecked);
			}
		}
	}

	public void SetCheck(bool check)
	{
		isChecked = check;

		if (target != null)
		{
			target.spriteName = isChecked ? checkedSprite : uncheckSprite;
			// Resizes the sprite to the new sprite's native size, since the two sprites may
			// differ.
			target.MakePixelPerfect();
			if (isTexted)
			{
				textLable.text = isChecked ? checkedText : uncheckText;
			}
		}
	}
}
