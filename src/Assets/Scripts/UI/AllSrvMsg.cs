/*
 * Scrolls server-wide messages across the screen one at a time. showSrvMsg shows the first entry
 * of DogDatabase's srvMsgList and resets its x, or hides the whole object when the list is empty.
 * Update moves the label left and, once it has passed the left edge, removes that entry and shows
 * the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllSrvMsg : MonoBehaviour {
    public UILabel showLbl;
    public static AllSrvMsg m_AllSrvMsg = null;
    private TweenPosition msgDown;
    /// <summary>
    /// x starts at 440. showSrvMsg resets it to that value for each message.
    /// </summary>
    Vector3 LabPos = new Vector3(440, 303.3853f, -5);
    private bool bSrvLab = false;
	void Awake () {
        m_AllSrvMsg = this;
	}

	void Start () {
        msgDown = GetComponent<TweenPosition>();
        showSrvMsg();
        SetMoveInAin();
	}
	
	void Update () {
        if (bSrvLab)
        {
            // The label moves 100 units per second from x 440 to past -1244, a distance of 1684,
            // so each message shows for about 16.8 seconds.
            if (showLbl.transform.localPosition.x < -1244)
            {
                if (DogDatabase.Instance().srvMsgList.Count > 0)
                {
                    // Removing the entry that was just shown makes index 0 the next message.
                    DogDatabase.Instance().srvMsgList.Remove(DogDatabase.Instance().srvMsgList[0]);
                }
                showSrvMsg();
            }
            LabPos.x = LabPos.x - Time.deltaTime * 100;
            showLbl.transform.localPosition = LabPos;
        }
    }
    public void SetMoveInAin()
    {
        msgDown.enabled = true;
    }
    public void showSrvMsg()
    {
        if (DogDatabase.Instance() == null)
        {
            return;
        }
        int cnt = DogDatabase.Instance().srvMsgList.Count;
        if (cnt > 0)
        {
            bSrvLab = true;
            gameObject.transform.gameObject.SetActive(true);
            WorldMsgInfo info = (WorldMsgInfo)DogDatabase.Instance().srvMsgList[0];
            showLbl.text = info.words;
        }
        else
        {
            bSrvLab = false;
            // Hiding the object also stops Update, so scrolling resumes only when showSrvMsg is
            // called again.
            gameObject.transform.gameObject.SetActive(false);
        }

        LabPos.x = 440;
    }

    public static AllSrvMsg Instance()
    {
        return m_AllSrvMsg;
    }
}
