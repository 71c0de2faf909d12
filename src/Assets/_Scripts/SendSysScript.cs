using UnityEngine;

public class SendSysScript : MonoBehaviour {
	public messageInfo msgInfo;
	public GameObject target;
	public string function;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Passes msgInfo itself to target's named method. Skipped when disabled or without a target.
	/// </summary>
	private void OnClick()
	{
		if(this.enabled && target!=null)
		{
			target.SendMessage(function, msgInfo);
		}
	}
}
