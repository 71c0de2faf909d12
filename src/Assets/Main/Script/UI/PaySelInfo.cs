using UnityEngine;

public class PaySelInfo : MonoBehaviour {

    public ShopItemInfo shopiteminfo;
    public GameObject target;
	// Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Buy()
    {
        if (target != null)
        {
            // Hands this row's item to the panel's BuyPay, which starts the purchase.
            target.SendMessage("BuyPay", shopiteminfo);
        }
    }
}
