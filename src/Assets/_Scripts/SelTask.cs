using UnityEngine;

public class SelTask : MonoBehaviour {
	public TaskBaseInfo tbi;
	public GameObject target;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void FinishTask()
	{
		// Only tasks with status above zero are forwarded. Zero, negative or missing task info
		// ignores the call.
		if(this.enabled && target!=null && tbi!=null && tbi.status>0)
		{
			target.SendMessage("FinishTask", this.gameObject);
		}
	}
}
