using UnityEngine;

public class SelectVisitScript : MonoBehaviour {
	public FriendInfo info;
	public GameObject target;
	public string function;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Sends info rather than the GameObject, so the handler receives the FriendInfo directly.
	/// </summary>
	private void OnClick()
	{
		if(this.enabled && target!=null)
		{
			target.SendMessage(function, info);
		}
	}
}
