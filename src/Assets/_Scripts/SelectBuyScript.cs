using UnityEngine;

public class SelectBuyScript : MonoBehaviour {
	public ShopItemInfo shopitem;
	public GameObject target;
	public string function;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Passes this GameObject rather than shopitem, so the handler reads the item from this
	/// component.
	/// </summary>
	private void OnClick()
	{
		if(this.enabled && target!=null)
		{
			target.SendMessage(function, this.gameObject);
		}
	}
}
