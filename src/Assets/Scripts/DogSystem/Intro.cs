/*
 * Startup scene controller that carries the SingletonObj object across scene loads, calls setAwake
 * on the Android MainActivity class and copies CmBillingAndroid's music setting into DogDatabase
 * before moving on to the Logon scene. If the network is unreachable at Awake, netCollider is
 * shown and Update waits for connectivity; otherwise Logon loads once more than two seconds have
 * passed since Start.
 */
using UnityEngine;
public class Intro : MonoBehaviour {
    float StateStartTime;
    public GameObject netCollider;
    bool bNetOk = true;
    void Awake()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            bNetOk = false;
            netCollider.SetActive(true);
        }
    }

	void Start () 
    {
        GameObject singleton = GameObject.Find("SingletonObj");
        DontDestroyOnLoad(singleton);

        SetRunTime();

        AndroidJavaClass jc = new AndroidJavaClass("com.cmgame.DogRun.MainActivity");
        jc.CallStatic("setAwake");
        if (CmBillingAndroid.Instance.IsMusicEnabled())
        {
            DogDatabase.Instance().bg_music = true;
        }
        else
        {
            DogDatabase.Instance().bg_music = false;
        }
	}
	
	void Update () {
        if (!bNetOk)
        {
            // Polled every frame while offline; once reachable, netCollider is hidden and Logon
            // loads at once, without the two-second wait.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                bNetOk = true;
                netCollider.SetActive(false);
                Application.LoadLevel("Logon");
            }
            return;
        }
        if (GetRunTime() > 2f)
        {
            if (!netCollider.activeSelf)
            {
                Application.LoadLevel("Logon");
            }
        }
	}

    float GetRunTime()
    {
        return Time.time - StateStartTime;
    }

    void SetRunTime()
    {
        StateStartTime = Time.time;
    }
}
