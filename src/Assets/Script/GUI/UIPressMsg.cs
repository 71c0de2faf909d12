/*
 * Sends functionName to target every frame for as long as the object is held pressed, passing this
 * object as the argument.
 */
using UnityEngine;

public class UIPressMsg : MonoBehaviour 
{
	public GameObject target;

	public string functionName;

	public bool includeChildren;

    private bool isBtnPressed = false;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
        if (isBtnPressed)
        {
            Send();
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            isBtnPressed = isPressed;
        }
    }

	void Send()
	{
		if (!gameObject.active || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			// Falls back to this object, and the fallback is kept for later sends.
			target = this.gameObject;
		}

		if (includeChildren)
		{
			// The list includes the target itself, so with includeChildren the target receives the
			// message too.
			Transform[] trans = target.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = trans.Length; i < imax; ++i)
			{
				Transform t = trans[i];
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
