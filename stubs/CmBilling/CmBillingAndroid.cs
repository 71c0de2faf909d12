// Stand-in for the China Mobile billing SDK (CmBillingAndroid): logs its calls and answers every purchase unpaid a frame later.
using UnityEngine;

public class CmBillingAndroid
{
	private static CmBillingAndroid instance;

	// Whether DoBilling answers paid; only a test's own call to AnswerPaidForTest sets it.
	private bool answerPaid;

	public static CmBillingAndroid Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CmBillingAndroid();
			}
			return instance;
		}
	}

	// For tests only: make the following purchases answer paid (true) or unpaid (false, the default).
	public void AnswerPaidForTest(bool paid)
	{
		answerPaid = paid;
	}

	public void InitializeApp()
	{
		Debug.Log("CmBillingAndroid.InitializeApp");
	}

	public void SetExternalArguments(string arguments)
	{
		Debug.Log("CmBillingAndroid.SetExternalArguments " + arguments);
	}

	public void SetLoginListener(string objectName, string methodName)
	{
		Debug.Log("CmBillingAndroid.SetLoginListener " + objectName + " " + methodName);
	}

	public bool IsMusicEnabled()
	{
		Debug.Log("CmBillingAndroid.IsMusicEnabled: true");
		return true;
	}

	public void ShowMoreGames()
	{
		Debug.Log("CmBillingAndroid.ShowMoreGames");
	}

	public void Exit()
	{
		Debug.Log("CmBillingAndroid.Exit");
	}

	public void ExitWithUI()
	{
		Debug.Log("CmBillingAndroid.ExitWithUI");
	}

	// Answers a frame later: sends methodName to the object named objectName with
	// "billingIndex|0|cpParam" (not paid), or "billingIndex|1|cpParam" after AnswerPaidForTest(true).
	// The second field is the one PlatformAgent.OnPayResult tests ("1" = paid).
	public void DoBilling(bool useSms, bool isRepeated, string billingIndex, string cpParam, string objectName, string methodName)
	{
		string result = billingIndex + "|" + (answerPaid ? "1" : "0") + "|" + cpParam;
		Debug.Log("CmBillingAndroid.DoBilling " + billingIndex + " " + cpParam + " -> " + objectName + "." + methodName + "(\"" + result + "\") next frame");
		GameObject holder = new GameObject("CmBillingAndroidAnswer");
		Object.DontDestroyOnLoad(holder);
		CmBillingAnswer answer = holder.AddComponent<CmBillingAnswer>();
		answer.Set(objectName, methodName, result, Time.frameCount);
	}
}
