using UnityEngine;

// The room camera system (on "CameraSys"): follows the object in focus, and turns the player's taps into the dogs' senses and into OnRaySel on the object hit.
public class CamCtrl : MonoBehaviour
{
	public Camera mainCamera;
	public GameObject focusObject = null;
	public ECamState camState = ECamState.CAMSTAT_FREE;
	public float maxScale = 2.2f;
	public Vector3 tmpDest;

	private Vector3 startPos;
	private ECamState lastState = ECamState.CAMSTAT_FREE;

	public static CamCtrl g_camCtrl = null;
	void Awake()
	{
		g_camCtrl = this;
		startPos = mainCamera.transform.localPosition;
	}

	public static CamCtrl Instance()
	{
		return g_camCtrl;
	}

	public void setFocus(GameObject obj)
	{
		focusObject = obj;
	}

	public void ResetCamPositionY()
	{
		Vector3 v = mainCamera.transform.localPosition;
		v.y = startPos.y;
		mainCamera.transform.localPosition = v;
	}

	public void ResetCamPositionZ()
	{
		Vector3 v = mainCamera.transform.localPosition;
		v.z = startPos.z;
		mainCamera.transform.localPosition = v;
	}

	void Update()
	{
		if (focusObject != null)
		{
			Vector3 v = mainCamera.transform.localPosition;
			v.x = focusObject.transform.position.x;
			mainCamera.transform.localPosition = v;
		}

		PetFeel feel = focusObject != null ? focusObject.GetComponent<PetFeel>() : null;
		if (camState == ECamState.CAMSTAT_TOUCH && lastState != ECamState.CAMSTAT_TOUCH && DogMgr.Instance() != null)
		{
			DogMgr.Instance().OnTouch();
		}
		lastState = camState;

		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}
		Vector2 pt = new Vector2(Input.mousePosition.x - Screen.width / 2, Input.mousePosition.y - mainCamera.pixelRect.height / 2);
		if (camState == ECamState.CAMSTAT_SCREEN && feel != null)
		{
			// a press on the dog in view puts the hand on it: the touch mode. RoleBehavior's BevScreenStat sets it only when coldTime passes 15,
			// which PetFeel.Update sets back to 0 each second (and that STBehavior runs only in the old tree, STBinder without useNew)
			camState = ECamState.CAMSTAT_TOUCH;
		}
		if (camState == ECamState.CAMSTAT_TOUCH && feel != null)
		{
			feel.TouchOnMe(ETouchMode.TOUCHMODE_DOWN, pt);
			return;
		}
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit))
		{
			PetFeel hitFeel = hit.collider.gameObject.GetComponent<PetFeel>();
			if (hitFeel != null)
			{
				if (camState == ECamState.CAMSTAT_FREE)
				{
					setFocus(hit.collider.gameObject);
					camState = ECamState.CAMSTAT_SCREEN;
					hitFeel.SwitchToScreen();
				}
			}
			else
			{
				hit.collider.gameObject.SendMessage("OnRaySel", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (camState == ECamState.CAMSTAT_FREE && DogMgr.Instance() != null && DogMgr.Instance().DogNum > 0)
		{
			DogMgr.Instance().Dog[0].GetComponent<PetFeel>().Hear(gameObject, EPetHear.HearCall);
		}
	}
}
