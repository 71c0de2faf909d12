using UnityEngine;

public class ParticleHeart : MonoBehaviour {
    public ParticleSystem Part;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Also destroys on the first frame if the system was never started.
        if (!Part.isPlaying)
        {
            Destroy(this.gameObject);
        }
	}
}
