// Stand-in for NGUI UIPanel: a panel of widgets keeping its clipping rectangle (center x, y, size x, y).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	private Vector4 mClipRange;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
