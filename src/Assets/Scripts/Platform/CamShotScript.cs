using UnityEngine;

// The screenshot buttons that PlatformAgent hides and shows.
public class CamShotScript : MonoBehaviour
{
	public GameObject button1;
	public GameObject button2;

	public static CamShotScript g_camShot = null;
	void Awake()
	{
		g_camShot = this;
	}

	public static CamShotScript Instance()
	{
		return g_camShot;
	}
}
