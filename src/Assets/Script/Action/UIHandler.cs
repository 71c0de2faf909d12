/*
 * Receives sit and stand click messages; both handlers are empty.
 */
using UnityEngine;

public class UIHandler : MonoBehaviour 
{
	void OnClickSit()
	{
	}

	void OnClickStand()
	{
	}
}
