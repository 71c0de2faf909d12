using UnityEngine;

public class SelectHeadScript : MonoBehaviour {
	public FriendInfo info;
	public LeaderBoardInfo userLvInfo;
	public LoveqinInfo userLoveqinInfo;
	public GameObject target;
	public string function;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnClick()
	{
		if(this.enabled && target!=null)
		{
			target.SendMessage(function, this.gameObject);
		}
	}
	
	/// <summary>
	/// Unlike OnClick, this skips the enabled and target checks and sends info itself rather than
	/// the GameObject.
	/// </summary>
	private void AddFriend()
	{
		target.SendMessage("AddFriend", info);
	}
}
