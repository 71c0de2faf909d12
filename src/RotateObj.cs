using UnityEngine;

public class RotateObj : MonoBehaviour {
	
	public bool	bRotY = true;
	
	public float rotY = 1.0f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if ( bRotY ) {
			// rotY is in degrees per second, turning about the world Y axis.
			transform.Rotate(0, rotY * Time.deltaTime  , 0,Space.World);
		}
	}
}
