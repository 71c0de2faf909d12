using UnityEngine;

public class SelMsgInfo : MonoBehaviour {
	public WorldMsgInfo wmi;
	public GameObject target;
	public string function;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Relays the selection to the method named in function on target, passing this object. Does
	/// nothing when disabled or without a target.
	/// </summary>
	private void OpenUserInfo()
	{
		if(this.enabled && target!=null)
		{
			target.SendMessage(function, this.gameObject);
		}
	}
}
