// Stand-in for NGUI UISprite: a sprite widget keeping the name of the sprite it shows.
using UnityEngine;

public class UISprite : UIWidget
{
	private string mSpriteName = "";

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
