using UnityEngine;

public class DogAI : MonoBehaviour {
	// Use this for initialization
	void Start () {
		animation.Play() ;
	}
	
	// Update is called once per frame
	void Update () {
		// Replays the default clip when it stops and turns 0.4 degrees per frame.
		if (animation.isPlaying == false) {
			animation.Play();
		}		
		gameObject.transform.Rotate(0, 0.4f, 0) ;
	}
}
