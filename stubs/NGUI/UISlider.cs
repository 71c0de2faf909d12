// Stand-in for NGUI UISlider: a slider keeping its value (0 to 1; 1 until set).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	private float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = value; }
	}
}
