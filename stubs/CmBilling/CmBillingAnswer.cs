// Stand-in for the China Mobile billing SDK's native callback: a hidden behaviour that delivers one DoBilling result on a later frame, then removes itself.
using UnityEngine;

internal class CmBillingAnswer : MonoBehaviour
{
	private string objectName;
	private string methodName;
	private string result;
	private int askedFrame;
	private bool sent;

	public void Set(string objectName, string methodName, string result, int askedFrame)
	{
		this.objectName = objectName;
		this.methodName = methodName;
		this.result = result;
		this.askedFrame = askedFrame;
	}

	void Update()
	{
		if (sent || Time.frameCount <= askedFrame)
		{
			return;
		}
		sent = true;
		GameObject target = GameObject.Find(objectName);
		if (target == null)
		{
			Debug.Log("CmBillingAndroid: no object named " + objectName + " for " + methodName + "(\"" + result + "\")");
		}
		else
		{
			target.SendMessage(methodName, result);
		}
		Object.Destroy(gameObject);
	}
}
