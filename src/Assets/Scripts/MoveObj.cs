/*
 * Lets the mouse drag this object across a plane at its current distance from the camera. On press
 * it snaps to the cursor. While the button is held and a ray from the cursor hits this object's
 * collider, OnRaySel moves it to the cursor plus offset.
 */
using UnityEngine;

public class MoveObj : MonoBehaviour {
	private Vector3 screenSpace;
	private Vector3 offset;
	
	// Use this for initialization
	void  Start (){
		
	}
	// Update is called once per frame
	void  Update (){
		if (Input.GetMouseButtonDown(0)){
			// screenSpace.z keeps the object's depth from the camera, so ScreenToWorldPoint maps
			// the cursor onto that same plane.
			screenSpace = Camera.main.WorldToScreenPoint(gameObject.transform.position);
			gameObject.transform.position = Camera.main.ScreenToWorldPoint (
				new Vector3 (
					Input.mousePosition.x,
					Input.mousePosition.y,
					screenSpace.z));
		}
		if (Input.GetMouseButton(0)){		
			Ray ray;
			RaycastHit hit;
			
			ray  = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
			hit = new RaycastHit();
			if(Physics.Raycast(ray,out hit) && hit.collider.gameObject == gameObject){
				OnRaySel();
			}
		}
	}
	
	public void OnRaySel()
	{
		Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
		Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;
		gameObject.transform.position = curPosition;
	}
}
