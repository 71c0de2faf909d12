/*
 * Steps the player through a tutorial read from DogDatabase. SetGuide looks up the current step
 * and shows the matching hint object from showObj at its configured position, or moves the whole
 * guide off screen when no step exists. RunGuide sends the step's message to its target object.
 * Depending on the step's next value, it then advances, ends, resets or asks the server to
 * complete the guide. GetComplete handles that reply by updating the user's data and showing the
 * reward hint in showObj[5], so showObj needs at least six entries.
 */
using UnityEngine;
using System;

public class UserGuide : MonoBehaviour {
    /// <summary>
    /// Hint object currently shown; it is hidden before a different one is shown.
    /// </summary>
    public GameObject selObj=null;
    public GameObject[] showObj;

    public GuideInfo nowGuide = null;

    // 添旅仓达新的提示管理器
    public static UserGuide g_UserGuide=null;
    void Awake()
    {
        UserGuide.g_UserGuide = this;
    }
    
    
	// Use this for initialization
	void Start () 
    {
	}
	// Update is called once per frame
	void Update () {
	
	}

    public static UserGuide Instance()
    {
        return g_UserGuide;
    }

    public void SetGuide()
    {
        // For example, GuideID 3 and GuideStep 2 give the key 302.
        int guideid = DogDatabase.Instance().mainUser.GuideID * 100 + DogDatabase.Instance().mainUser.GuideStep;
        nowGuide = DogDatabase.Instance().getGuideInfo(guideid);
        if (nowGuide != null)
        {
            // A negative show type leaves the current hint and its position unchanged.
            if (nowGuide.GuideShowType >= 0)
            {
                this.gameObject.transform.localPosition = new Vector3(0f, 0f, -40f);
                if (selObj != null)
                {
                    if (showObj[nowGuide.GuideShowType] != selObj)
                    {
                        selObj.SetActiveRecursively(false);
                    }
                }
                showObj[nowGuide.GuideShowType].SetActiveRecursively(true);
                selObj = showObj[nowGuide.GuideShowType];
                Vector3 pos = nowGuide.GuidePos;
                // moveType 1 or 2 shifts the hint by widthChange; any other value uses GuidePos as
                // it is.
                if (nowGuide.moveType == 1)//左移
                {
                    pos.x -= DogDatabase.Instance().widthChange;
                }
                else if (nowGuide.moveType == 2)//右移
                {
                    pos.x += DogDatabase.Instance().widthChange;
                }
                selObj.transform.localPosition = pos;
            }
        }
        else
        {
            this.gameObject.transform.localPosition = new Vector3(1000f, 1000f, 0f);
        }
    }

    public void RunGuide()
    {
        if (nowGuide != null)
        {
            GameObject GameObj = GameObject.Find(nowGuide.GuideTarget);
            if (GameObj != null) GameObj.SendMessage(nowGuide.GuideFunction);//调用函数
            // next 0 and 1 both advance the step; 0 hides the guide, while 1 shows the next step
            // right away.
            if (nowGuide.next == 0)
            {
                DogDatabase.Instance().mainUser.GuideStep++;
                this.gameObject.transform.localPosition = new Vector3(1000f, 1000f, 0f);
            }
            else if (nowGuide.next == 1)
            {
                DogDatabase.Instance().mainUser.GuideStep++;
                SetGuide();
            }
            else if (nowGuide.next == 2)
            {
                if (selObj != null)
                {
                    selObj.SetActiveRecursively(false);
                }
                // The guide stays at its step until GetComplete handles the server reply, and the
                // wait indicator is shown in the meantime.
                WWWForm Form = new WWWForm();
                Form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                // 发送 主人领取 奖励给 server
                WebNetwork.Instance().Request("/User/completeGuide", Form, GetComplete);
                UIManager.Instance().setSendWait(true);
            }else if(nowGuide.next==3)
            {
                DogDatabase.Instance().mainUser.GuideStep++;
                if (selObj!= null)
                {
                    selObj.SetActiveRecursively(false);
                    selObj= null;
                }
                SetGuide();
            }
            else if(nowGuide.next==4)
            {
                // next 4 ends the guide without contacting the server; any other next value only
                // sends the message.
                if (selObj != null)
                {
                    selObj.SetActiveRecursively(false);
                }
                // 取消 提示
                this.gameObject.transform.localPosition = new Vector3(1000f, 1000f, 0f);
                DogDatabase.Instance().mainUser.GuideID = 0;
                DogDatabase.Instance().mainUser.GuideStep = 1;
            }
        }
    }

    // 领取奖励 返回
    private void GetComplete(bool ok,string text)
    {
        if (ok == true)
        {
            // 获取 返回数据
            CmdBase recv = DogProtocol.GetCommand(text);
            // status 0 means success; any other status shows recv.info in an OK box.
            if (recv.status == 0)
            {
                string reward1 = (string)recv.data["reward1"];
                string reward2 = (string)recv.data["reward2"];
                char[] token = { '*'};

                // Rewards come as an item id and a count split by '*'; for example, 105*3 gives
                // the sprite item_105 and the label x3.
                string[] Ary1 = reward1.Split(token);
                string[] Ary2 = reward2.Split(token);

                getLab[0].text = "x" + Ary1[1];
                getTex[0].spriteName = "item_" + Ary1[0];
                getLab[1].text = "x" + Ary2[1];
                getTex[1].spriteName = "item_" + Ary2[0];
                DogDatabase.Instance().mainUser.money = (int)recv.data["currentMoney"];
                DogDatabase.Instance().mainUser.GuideID = (int)recv.data["nextGuide"];
                // The next guide starts at step 1.
                DogDatabase.Instance().mainUser.GuideStep = 1;
                DogDatabase.Instance().setUserLevel(recv.data["userLv"]);
                if (selObj != null)
                {
                    if (showObj[5] != selObj)
                    {
                        selObj.SetActiveRecursively(false);
                    }
                }
                this.gameObject.transform.localPosition = new Vector3(0f, 0f, -40f);
                showObj[5].SetActiveRecursively(true);
                selObj = showObj[5];
                selObj.transform.localPosition = new Vector3(0f, 0f, 0f);

                // 设置 任务完成提示----------------
                DogDatabase.Instance().setTaskOver(recv.data["compMission"]);
                // 显示 领取铃声 活动完成提示
                DogDatabase.Instance().setGift(recv.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(recv.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        // Runs on every path, so the wait indicator is cleared whether the request succeeded or
        // not.
        UIManager.Instance().setSendWait(false);
    }

    private void cancelGuide()
    {
        if (selObj != null)
        {
            selObj.SetActiveRecursively(false);
            
        }
        // 取消 提示
        this.gameObject.transform.localPosition = new Vector3(1000f, 1000f, 0f);
        DogDatabase.Instance().mainUser.GuideID = 0;
        DogDatabase.Instance().mainUser.GuideStep = 1;         
    }

    // 获取到 物品
    public UILabel[] getLab;
    /// <summary>
    /// getLab and getTex hold the label and sprite for the two rewards, at indices 0 and 1.
    /// </summary>
    public UISlicedSprite[] getTex;
    public UILabel GuideLabNum;

}
