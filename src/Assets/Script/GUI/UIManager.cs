/*
 * Central UI controller. Panels and dialogs are shown by moving them to viewPos, and hidden by
 * moving them back to the local position they had before, which is kept in savedPos or saveDlgPos.
 * Only one panel and one dialog are in view at a time. A slide stores a step function in
 * slideFunc, which Update calls every frame with the seconds since the previous frame until the
 * panel reaches its end position. Update also shows a wait indicator one second after
 * setSendWait(true) and moves a short message off screen three seconds after setDialogMessage.
 */
using UnityEngine;

/// <summary>
/// Called once per frame with the seconds elapsed since the previous frame.
/// </summary>
public delegate void OnSlideFunc(float elapsed);
public delegate void OnBtnMsg();
public delegate void OnYesnoMsg(bool yesno);

[AddComponentMenu("Dog Game/GUI/GUI Manager")]
[ExecuteInEditMode]
public class UIManager : MonoBehaviour
{
	public GameObject[] panelList;
	public Vector3 panelSize;
	public Vector3 viewPos;
	public float slideSpeed;

	/// <summary>
	/// Panel currently in view; savedPos is its original local position, restored when another
	/// panel replaces it.
	/// </summary>
	protected GameObject curPanel;
	protected SlideStat slideStat;
	protected SlideType slideType;
	protected OnSlideFunc slideFunc;

	protected float saveTime;

	protected Vector3 savedPos = new Vector3(0f,0f);
	protected Vector3 saveDlgPos = new Vector3(0f,0f);

    public float StateStartTime;

    public bool bShowWait = false;
    // 过一会儿才显示 请稍后程序
    public GameObject sendWaitInfo;
    public GameObject sendWaitCollider;

    // 弹出 物品获得面板的 控件
    public GameObject dialogMessage;
    public float MessageStartTime;
    public bool bShowMessage = false;

    public UIDialogEx dialogOK;
    public UIDialogEx dialogYesNo;
    public UIDialogEx dialogConfirm;
    public UIDialogEx dialogItem;
    protected GameObject curDialog;
    
    //单例
    public static UIManager g_UIMgr = null;
    void Awake()
    {
        UIManager.g_UIMgr = this;

    }

	// Use this for initialization
	void Start ()
    {
	}

	// Update is called once per frame
	void Update ()
    {
		// Measured every frame, even when no slide runs, so elapsed stays one frame long once a
		// slide starts.
		float elapsed = Time.time - saveTime;
		saveTime = Time.time;
		// slideType is set only by SlideIn, so a SlideOut animates only after some SlideIn has set
		// it.
		if (slideStat != SlideStat.SLIDE_NO && slideType != SlideType.SLIDE_NO && 
			slideFunc != null && curPanel != null)
		{
			slideFunc(elapsed);
		}

        if (bShowWait)
        {
            // The info object appears only if the wait lasts longer than one second; short
            // requests show just the collider.
            if (GetRunTime() > 1.0f)
            {
                sendWaitInfo.SetActiveRecursively(true);
            }
        }

        // Three seconds after setDialogMessage, the message is parked at (2000, 2000) until the
        // next call.
        if (GetMessageTime() > 3f)
        {
            if (bShowMessage)
            {
                dialogMessage.transform.localPosition = new Vector3(2000f, 2000f, 0f);
                bShowMessage = false;
            }
        }
	}

    // 获取 单例
    public static UIManager Instance()
    {
        return g_UIMgr;
    }

	public GameObject GetCurPanel()
	{
		return curPanel;
	}

	public GameObject GetCurDialog()
	{
		return curDialog;
	}
	
	public GameObject FindPanel(string name)
	{
		foreach (GameObject panel in panelList)
		{
			if (panel.name == name)
			{
				return panel;
			}
		}
		return null;
	}
	
	public void Switch(string panelName = "")
	{
		if (curPanel != null)
		{
			curPanel.transform.localPosition = savedPos;
		}
		GameObject newPanel = FindPanel(panelName);
		if (newPanel != null)
		{
			// The z of the panel's original position is kept, so only x and y come from viewPos.
			savedPos = newPanel.transform.localPosition;
			Vector3 viewPx = viewPos;
			viewPx.z = savedPos.z;
			newPanel.transform.localPosition = viewPx;
			curPanel = newPanel;
		}
	}
	
	public void SlideIn(SlideType type, string panelName)
	{
		if (curPanel != null)
		{
			curPanel.transform.localPosition = savedPos;
		}
		GameObject newPanel = FindPanel(panelName);
		if (newPanel != null)
		{
			savedPos = newPanel.transform.localPosition;
			slideType = type;
			slideStat = SlideStat.SLIDE_IN;
			curPanel = newPanel;
			Vector3 viewPx = viewPos;
			viewPx.z = savedPos.z;
			switch (type)
			{
			case SlideType.SLIDE_LEFT:
				slideFunc = new OnSlideFunc(SlideLeftIn);
				// The panel starts one panel width left of view, and SlideLeftIn moves it right
				// until it reaches viewPos.x.
				viewPx.x -= panelSize.x;
				break;
			case SlideType.SLIDE_RIGHT:
				viewPx.x += panelSize.x;
				slideFunc = new OnSlideFunc(SlideRightIn);
				break;
			case SlideType.SLIDE_TOP:
				viewPx.y -= panelSize.y;
				slideFunc = new OnSlideFunc(SlideTopIn);
				break;
			case SlideType.SLIDE_BOTTOM:
				viewPx.y += panelSize.y;
				slideFunc = new OnSlideFunc(SlideBottemIn);
				break;
			default:
				break;
			}
			newPanel.transform.localPosition = viewPx;
		}
	}
	
	public void SlideOut(SlideType type)
	{
		if (curPanel != null)
		{
			slideStat = SlideStat.SLIDE_OUT;
			switch (type)
			{
			case SlideType.SLIDE_LEFT:
				slideFunc = new OnSlideFunc(SlideLeftOut);
				break;
			case SlideType.SLIDE_RIGHT:
				slideFunc = new OnSlideFunc(SlideRightOut);
				break;
			case SlideType.SLIDE_TOP:
				slideFunc = new OnSlideFunc(SlideTopOut);
				break;
			case SlideType.SLIDE_BOTTOM:
				slideFunc = new OnSlideFunc(SlideBottemOut);
				break;
			default:
				break;
			}
		}
	}

	public void ShowDialog(GameObject go)
	{
		// Without this guard, showing the same dialog twice would save its in-view position as
		// saveDlgPos, and it could no longer be moved back.
		if (go == curDialog)
		{
			return;
		}

		if (curDialog != null)
		{
			curDialog.transform.localPosition = saveDlgPos;	
		}
		curDialog = go;
		saveDlgPos = go.transform.localPosition;
		Vector3 viewPx = viewPos;
		viewPx.z = saveDlgPos.z;
		go.transform.localPosition = viewPx;
	}
	
	public void OnCloseDialog()
	{
		if (curDialog != null)
		{
			curDialog.transform.localPosition = saveDlgPos;
			curDialog = null;
		}
	}

	public void MsgBoxOK(string text, OnBtnMsg msg = null)
    {
		if (dialogOK != null)
		{
			dialogOK.SetDialogText(text);
			dialogOK.msgOK = msg;
			// A null msg also clears any callback left over from an earlier OK box.
			dialogOK.onBtn = OnCloseDialog;
			ShowDialog(dialogOK.gameObject);
		}
	}

	public void MsgBoxYesNo(string text, OnYesnoMsg msg)
    {
		if (dialogYesNo != null)
		{
			dialogYesNo.SetDialogText(text);
			dialogYesNo.msgYesno = msg;
			dialogYesNo.onBtn = OnCloseDialog;
			ShowDialog(dialogYesNo.gameObject);
		}
	}

	public void MsgBoxConfirm(string text, OnYesnoMsg msg)
    {
		if (dialogConfirm != null)
		{
			dialogConfirm.SetDialogText(text);
			dialogConfirm.msgYesno = msg;
			dialogConfirm.onBtn = OnCloseDialog;
			ShowDialog(dialogConfirm.gameObject);
		}
	}
	
	void SlideLeftIn(float elapsed)
	{
		Vector3 viewPx = curPanel.transform.localPosition;
		// Moves at slideSpeed units per second; for example, with panelSize.x 800 and slideSpeed
		// 1600 the panel arrives after 0.5 s, where it is clamped to viewPos.x and the slide
		// stops.
		viewPx.x += elapsed * slideSpeed;
		if (viewPx.x >= viewPos.x)
		{
			viewPx.x = viewPos.x;
			slideFunc = null;
			slideStat = SlideStat.SLIDE_NO;
		}
		curPanel.transform.localPosition = viewPx;
	}
	
	void SlideLeftOut(float elapsed)
	{
		float outPos = viewPos.x - panelSize.x;
		Vector3 viewPx = curPanel.transform.localPosition;
		viewPx.x -= elapsed * slideSpeed;
		if (viewPx.x <= outPos)
		{
			viewPx.x = outPos;
			slideFunc = null;
			slideStat = SlideStat.SLIDE_NO;
		}
		curPanel.transform.localPosition = viewPx;
	}
	
	void SlideRightIn(float elapsed)
	{
		Vector3 viewPx = curPanel.transform.localPosition;
		viewPx.x -= elapsed * slideSpeed;
		if (viewPx.x <= viewPos.x)
		{
			viewPx.x = viewPos.x;
			slideFunc = null;
			slideStat = SlideStat.SLIDE_NO;
			// Only the right slide-in notifies the panel on arrival, by an InOver message.
			curPanel.SendMessage("InOver");
		}
		curPanel.transform.localPosition = viewPx;
	}
	
	void SlideRightOut(float elapsed)
	{
		float outPos = viewPos.x + panelSize.x;
		Vector3 viewPx = curPanel.transform.localPosition;
		viewPx.x += elapsed * slideSpeed;
		if (viewPx.x >= outPos)
		{
			viewPx.x = outPos;
			slideFunc = null;
			slideStat = SlideStat.SLIDE_NO;
		}
		curPanel.transform.localPosition = viewPx;
	}
	
	void SlideTopIn(float elapsed)
	{
    }
	
	void SlideTopOut(float elapsed)
	{
    }
	
	void SlideBottemIn(float elapsed)
	{
    }
	
	void SlideBottemOut(float elapsed)
	{
    }

    public void setSendWait(bool bShow)
    {
         if (sendWaitCollider != null)
         {
             sendWaitCollider.SetActiveRecursively(bShow);

             // Showing starts the one-second timer that Update checks; hiding also hides the info
             // object directly.
             if (bShow)
             {
                 SetRunTime();
             }
             else
             {
                 sendWaitInfo.SetActiveRecursively(bShow);
             }

             bShowWait = bShow;
        }
    }


    private float GetRunTime() { return Time.time - StateStartTime; }

    private void SetRunTime()
    {
        StateStartTime = Time.time;
    }
    // msg 弹出对话框 显示物品信息
    public void MsgBoxItem(string text, int itemID,int num=1)
    {
        if (dialogItem != null)
        {
            dialogItem.SetDialogText(text);
            dialogItem.SetDialogItem(itemID, num);
            dialogItem.onBtn = OnCloseDialog;
            ShowDialog(dialogItem.gameObject);
        }
    }

    private float GetMessageTime() { return Time.time - MessageStartTime; }

    private void SetMessageTime()
    {
        MessageStartTime = Time.time;
    }
    // 显示 操作信息  3秒消失
    public void setDialogMessage(string text)
    {
        if (dialogMessage != null)
        {
            UILabel lbl = dialogMessage.GetComponentInChildren<UILabel>();
            if (lbl != null)
            {
                lbl.text = text;
            }
            bShowMessage = true;

            // A z of -80 places the message in front; the timer restarts on every call, so a new
            // message gets a full three seconds.
            dialogMessage.transform.localPosition = new Vector3(0f,0f,-80f);
            SetMessageTime();
        }
    }




    
}
