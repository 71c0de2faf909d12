using UnityEngine;

public class MatchGuide : MonoBehaviour {
	
	UISprite TeachSpr;
	
	// Use this for initialization
	void Start () {
		// Cached once; changePress and changeNor swap this sprite's image.
		TeachSpr=gameObject.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void changePress()
	{
		TeachSpr.spriteName="guidepress";
	}
	
	void changeNor()
	{
		TeachSpr.spriteName="guidenor";
	}
	
}
