// Stand-in for NGUI UIInput: a text input field keeping the text typed into it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}
