using UnityEngine;

public class BaiDuSDK : MonoBehaviour {

    public BaiDuSDK() { }

    /// <summary>
    /// Instance() returns whatever this field holds; this class never assigns it.
    /// </summary>
    public static BaiDuSDK g_BaiDuSDK = null;
    void Awake()
    {
    }
    public static BaiDuSDK Instance()
    {
        return g_BaiDuSDK;
    }
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
