using UnityEngine;

public class PointChange : MonoBehaviour
{
	public PointBase       PointInfo;
	public GameObject      target;
	
	// Use this for initialization
	void Start ()
	{
	}
	// Update is called once per frame
	void Update ()
	{
	}

	private void ExchangeItem()
	{
		if (target != null)
		{
			// SendMessage requires a receiver by default, so target needs a PointExchange method.
			target.SendMessage("PointExchange", PointInfo);
		}
	}
}
