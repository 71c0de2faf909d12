using UnityEngine;

public class ShowPress : MonoBehaviour 
{
	public UISpriteAnimation StarAni;
	
	// Use this for initialization
	void Start () 
	{
		StarAni.enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Removes its own object as soon as the star animation component ends up disabled.
		if(StarAni != null && !StarAni.enabled)
		{
			Destroy(gameObject);
		}
	}
	

}
