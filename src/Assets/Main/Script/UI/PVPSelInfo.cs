using UnityEngine;

public class PVPSelInfo : MonoBehaviour
{

	public PVPInfo pvpInfo;
	public GameObject target;
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void StartPVP() {
		if (target != null) {
			// SendMessage requires a receiver here by default, so a target without StartPVPMatch
			// logs an error.
			target.SendMessage ("StartPVPMatch",pvpInfo);
		}
	}

	void GetScore() {
		if (target != null) {
			target.SendMessage ("GetMyScore", pvpInfo);
		}
	}

}
