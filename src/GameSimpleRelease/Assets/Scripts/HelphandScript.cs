/*
 * Drives a help panel. OpenHelphand shows the back panel at its saved position, restarts its
 * TweenPosition and checks the first tab. OnCheckMainMenu resets the scroll panel and shows the
 * info object matching the checked button's name.
 */
using UnityEngine;

public class HelphandScript : MonoBehaviour {

    public  static	HelphandScript	m_HelphandScript;
	
	public UITextList	VIPTextList;
	public GameObject	back;

	public GameObject	qianghuaInfo;
	public GameObject	jiaopeiInfo;
	public UIDraggablePanel	drgPanel;
	public UICheckGroup		checkGroup;
	
	private Vector3		oriPos;
	
	private int id;
	private string[] helpList = new string[2];

	void Awake ()
    {
    	m_HelphandScript = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		if(back != null) {
			// Captured once here and restored each time the panel opens.
			oriPos	= back.transform.position;
		}
	}
	
	public static HelphandScript Instance()
    {
    	return m_HelphandScript;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OpenHelphand()
	{
		if(back != null) {
			back.SetActive(true);
			back.transform.localPosition = oriPos;
			TweenPosition tp = back.GetComponent<TweenPosition>();
			if(tp != null) {
				tp.enabled = true;
				tp.Reset();
			}
		}
		checkGroup.Checked(checkGroup.buttonList[0]);
		checkGroup.buttonList[0].SetCheck(true);
	}

	public void CloseHelphand()
	{
		if ( back != null ) back.SetActive(false);
		UIManager.Instance().Switch ( string.Empty );
	}
	
	void OnCheckMainMenu(UICheckButton button) {
		if(drgPanel != null) {
			drgPanel.ResetPosition();
		}
		// Both info objects are hidden first, so a button with any other name leaves neither
		// shown.
		if(qianghuaInfo != null && jiaopeiInfo != null) {
			qianghuaInfo.SetActive(false);
			jiaopeiInfo.SetActive(false);
		}
		if(button.name == "QianhuaButton") {
			qianghuaInfo.SetActive(true);
		}
		else if(button.name == "JiaopeiButton") {
			jiaopeiInfo.SetActive(true);
		}
	}

}
