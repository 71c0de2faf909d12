using UnityEngine;

public class TouchHeadHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only logs. Unity sends OnMouseDown only to objects that have a collider.
	/// </summary>
	void OnCollisionEnter(Collision collisionInfo)
	{
		print("click head");
	}

	void OnMouseDown()
	{
		print("mouse down");
	}
}
