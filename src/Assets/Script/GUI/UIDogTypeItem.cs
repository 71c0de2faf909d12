using UnityEngine;

public class UIDogTypeItem : MonoBehaviour 
{
	public int index;
	public GameObject target;
	public string function;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// A disabled component ignores clicks. Otherwise it sends function to target with this item's
	/// index.
	/// </summary>
	void OnClick()
	{
		if (enabled)
		{
			if (target != null) 
			{
				target.SendMessage(function,index);
			}
		}
	}
}
