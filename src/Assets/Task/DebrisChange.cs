using UnityEngine;

public class DebrisChange : MonoBehaviour {
	public	DebrisBase	DebrisInfo = null ;
	
	public GameObject target;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void ExchangeItem() {					
						
		// Forwards DebrisInfo to target by SendMessage; does nothing without a target.
		if (target != null) {
			target.SendMessage("ExchangeItem", DebrisInfo);
		}
	}
}
