using UnityEngine;

public class StartMatchScript : MonoBehaviour {
	public GameObject target;       
	public string function; 
	public int matchNum;
	public int lockState;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// A negative lockState blocks the click. Otherwise matchNum goes to the target's method named
	/// by function.
	/// </summary>
	void OnClick()
	{
		if( enabled && target != null && lockState >= 0)
		{
			target.SendMessage( function, matchNum );
		}
	}
}
