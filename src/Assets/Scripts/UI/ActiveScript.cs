/*
 * Shows a panel listing three fixed timed events. OpenActive restores the panel's start position
 * and replays its tween. The list is built by SetActiveList only when no rows exist yet, which
 * fills each row from three parallel arrays that share one index.
 */
using UnityEngine;

public class ActiveScript : MonoBehaviour {

    public GameObject back;
    public GameObject actList;
    /// <summary>
    /// rewards, time and headPic are read with the same index, so they must keep the same length
    /// and order.
    /// </summary>
    string[] rewards = { "活动时间内上线即可获得4点体力", "活动时间内上线即可获得4点体力", "活动时间内狗狗速度加成10%" };
    string[] time = { "每日 12:00-13:00", "每日 18:00-19:00", "每日 18:00-19:00" };
    string[] headPic = { "pic_activeHead1", "pic_activeHead1", "pic_activeHead2" };
    public static ActiveScript m_ActiveScript;
    Transform grid;
    Vector3 oriPos;
	// Use this for initialization
	void Awake () 
    {
        m_ActiveScript = this;
	}

    void Start()
    {
        // Stores the panel's position at start so OpenActive can put it back before the tween
        // replays.
        oriPos = back.transform.position;
    }

    public static ActiveScript Instance()
    {
        return m_ActiveScript;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OpenActive()
    {
        back.SetActive(true);
        if (back != null)
        {
            back.transform.localPosition = oriPos;
            TweenPosition tp = back.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.enabled = true;
                tp.Reset();
            }
        }
        // The list is built only the first time, or when the grid has no children, so reopening
        // the panel does not add duplicate rows.
        if (grid == null || grid.childCount <= 0)
        {
            SetActiveList();
        }
    }
    public void CloseActive()
    {
        back.SetActive(false);
    }
    void SetActiveList()
    {
        actList.SetActive(true);
        UITableEx uiEx = actList.GetComponentInChildren<UITableEx>();
        // The grid is cleared and the drag panel reset before rows are added, and again after, so
        // the scroll view matches the final set of rows.
        uiEx.ClearItem();
        UIGrid uiGrid = uiEx.gameObject.GetComponent<UIGrid>();
        uiGrid.Reposition();
        UIDraggablePanel uiDrag = actList.GetComponentInChildren<UIDraggablePanel>();
        uiDrag.gameObject.SendMessage("UpdateTransforms");
        uiDrag.ResetPosition();
        grid = uiEx.transform;

        // cnt is used as an index into the three arrays, so it must not exceed their length of 3.
        int cnt = 3;
        if (cnt > 0)
        {
            for (int i = 0; i < cnt; ++i)
            {
                // Each row is named active0, active1 and so on, and its labels and sprite are
                // found by child name.
                GameObject go = uiEx.AddItem("active" + i.ToString());
                UILabel[] lbs = go.GetComponentsInChildren<UILabel>();
                foreach (UILabel lb in lbs)
                {
                    if (lb.name == "lb_time")
                    {
                        lb.text = time[i];
                        continue;
                    }
                    if (lb.name == "lb_get")
                    {
                        lb.text = rewards[i];
                        continue;
                    }
                }
                UISprite[] sps = go.GetComponentsInChildren<UISprite>();
                foreach (UISprite sp in sps)
                {
                    if (sp.name == "UserBack")
                    {
                        sp.spriteName = headPic[i];
                        continue;
                    }
                }
            }
        }
        uiGrid.Reposition();
        uiDrag.gameObject.SendMessage("UpdateTransforms");
        uiDrag.ResetPosition();
    }
}
