/*
 * Shows the local time as hours and minutes, refreshed every second, with the colon replaced by a
 * space on alternate ticks so it blinks.
 */
using UnityEngine;

public class TimeShow : MonoBehaviour 
{
	private UILabel lbl;

	private bool blink;

	// Use this for initialization
	void Start () 
	{
		if (lbl == null)
		{
			lbl = gameObject.GetComponent<UILabel>();
		}	
		InvokeRepeating("OnTime1s", 1.0f, 1.0f);
	}

	void OnTime1s()
	{
		int hour = System.DateTime.Now.Hour;
		int minute = System.DateTime.Now.Minute;
		string time = string.Empty;
		// d2 pads to two digits, so 9:05 shows as 09:05 or 09 05.
		time += hour.ToString("d2");
		if (blink)
		{
			time += ":";
			blink = false;
		} else
		{
			time += " ";
			blink = true;
		}
		time += minute.ToString("d2");
		lbl.text = time;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
