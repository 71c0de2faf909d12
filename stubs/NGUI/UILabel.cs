// Stand-in for NGUI UILabel: a text widget keeping its text and line width.
using UnityEngine;

public class UILabel : UIWidget
{
	private string mText = "";
	private int mLineWidth;

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}
}
