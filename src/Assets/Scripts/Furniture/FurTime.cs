using UnityEngine;

public class FurTime : MonoBehaviour
{

	public int TimeType;
	public GameObject target;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Forwards TimeType to the target's SetTime handler; it does nothing without a target.
	/// </summary>
	void SetTime()
	{

		if(target != null)
		{	
			target.SendMessage("SetTime",TimeType);
		}
	}
}	
