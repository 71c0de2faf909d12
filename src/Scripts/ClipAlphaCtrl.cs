/*
 * Slides its object 1280 units up its local y axis at defaultSpeed per second, keeping its
 * BoxCollider on while moving. When the slide ends it turns the collider off and runs a one-shot
 * callback. FadeIn starts at y 0 and FadeOut at y -1280, both taking 1280/defaultSpeed seconds,
 * which is 12.8 s at the default 100. Start runs FadeIn automatically.
 */
using UnityEngine;

public class ClipAlphaCtrl : MonoBehaviour {

    public static ClipAlphaCtrl g_ClipAlpha;
    private FadeCallback callBack;
    float savedTime = 0.0f;
    float destTime = 0.0f;
    bool canMov = false;
    public float defaultSpeed = 100.0f;
    BoxCollider box;
    void Awake()
    {
        g_ClipAlpha = this;
        box = gameObject.GetComponent<BoxCollider>();
    }

    public static ClipAlphaCtrl Instance()
    {
        return g_ClipAlpha;
    }
	// Use this for initialization
	void Start () {
        FadeIn();
	}
	
	// Update is called once per frame
	void Update () {
        if (canMov)
        {
            float deltaTime = Time.deltaTime;
            savedTime += deltaTime;
            if (savedTime < destTime)
            {
                float dy = defaultSpeed * deltaTime;
                gameObject.transform.Translate(0.0f, dy, 0.0f, Space.Self);
            }
            else
            {
                // Last frame moves only the remainder. For example, with destTime 12.8 and
                // savedTime going from 12.79 to 12.81 (deltaTime 0.02), dy = (12.8 - 12.81 + 0.02)
                // * 100 = 1, so the total is exactly 1280.
                float dy = (destTime - savedTime + deltaTime) * defaultSpeed;
                gameObject.transform.Translate(0.0f, dy, 0.0f, Space.Self);
                canMov = false;
                box.enabled = false;
                if (callBack != null)
                {
                    // Cleared before the call so the callback can register a new one with
                    // SetCallback without it being wiped.
                    FadeCallback cb = callBack;
                    callBack = null;
                    cb();
                }
            }
        }
	}

    public void FadeIn()
    {
        box.enabled = true;
        gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -60.0f);
        canMov = true;
        savedTime = 0.0f;
        destTime = 1280.0f / defaultSpeed;
    }

    public void FadeOut()
    {
        box.enabled = true;
        gameObject.transform.localPosition = new Vector3(0.0f, -1280.0f, -60.0f);
        canMov = true;
        savedTime = 0.0f;
        destTime = 1280.0f / defaultSpeed;
    }

    public bool IsMoving()
    {
        return canMov;
    }

    public void SetCallback(FadeCallback func)
    {
        callBack = func;
    }
}
