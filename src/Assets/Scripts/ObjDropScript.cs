/*
 * Shows an object dropping in and then being collected. Start lifts it 10 units and picks a random
 * delay of 0.4 to 2.4 seconds. Once that delay has passed, Update lowers it and plays the drop
 * animation and sound. Five seconds later the pickup sound plays, and the object rises and shrinks
 * until it is destroyed.
 */
using UnityEngine;

public class ObjDropScript : MonoBehaviour {

    public float StateStartTime;
    public GameObject dropObj;
    public AudioSource DropAudio;
    public AudioSource GetAudio;

    private bool play = false;
    private bool playOver = false;
    private float playtime;
    private Vector3 scale = new Vector3(1, 1, 1);
	// Use this for initialization
	void Start () {
        SetRunTime();
        transform.Translate(0, 10, 0);
        playtime = Random.Range(0.4f,2.4f);
	}
	
	// Update is called once per frame
	void Update () {
        if (!play && GetRunTime() > playtime)
        {
            transform.Translate(0, -10, 0);
            dropObj.animation.Play("ObjDropAnimation");
            play = true;
            DropAudio.Play();
        }
        if (GetRunTime() > 5+playtime)
        {
            if (!playOver)
            {
                GetAudio.Play();
                playOver = true;
            }
            transform.Translate(0, Time.deltaTime * 2, 0);
            // The object shrinks by 2 per second from a scale of 1, so it vanishes within half a
            // second while rising.
            scale.x -= Time.deltaTime * 2;
            scale.y = scale.z = scale.x;
            dropObj.transform.localScale = scale;
            if (transform.position.y > 1)
            {
                Destroy(gameObject);
            }
        }
	}

    float GetRunTime()
    { return Time.time - StateStartTime; }
    void SetRunTime()
    { StateStartTime = Time.time; }
}
