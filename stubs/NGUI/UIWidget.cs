// Stand-in for NGUI UIWidget: the base of the drawn widgets, keeping color, depth and material; no drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	private Color mColor = Color.white;
	private int mDepth;
	private Material mMaterial;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Material material
	{
		get
		{
			// the scene gives every drawn widget its material: blank art here
			if (mMaterial == null)
				mMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mMaterial;
		}
		set { mMaterial = value; }
	}

	// Layout: nothing is drawn here, so there is nothing to size.
	public void MakePixelPerfect()
	{
	}
}
