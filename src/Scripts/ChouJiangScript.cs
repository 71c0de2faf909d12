/*
 * Runs a prize draw over a ring of 12 buttons. A server reply picks the winning slot, and Update
 * then steps an enlarged highlight around btns through four timed phases until it stops on that
 * slot. State 1 shortens the step interval, state 2 holds the pace for two seconds, state 3
 * lengthens the interval until it passes minSpeed, and state 4 keeps slowing until the highlight
 * reaches tartget. At that point it spawns a star effect and shows the prize. SetCurTime and
 * GetCurtTime share playTime to time each step, and StartChouJiang only sends a request while
 * state is 0.
 */
using UnityEngine;

public class ChouJiangScript: MonoBehaviour
{
    public GameObject[] btns;
    public UILabel intro;
    public UILabel money;
    public GameObject back;
    GameObject curObj;
	/// <summary>
	/// Seconds between highlight steps. Each draw resets it to startSpeed, and the phases in Update
	/// then shrink or grow it.
	/// </summary>
	float interval = 0.05f;
	float lessSpeed = 0.04f;
	/// <summary>
	/// startSpeed 0.029 is already below maxSpeed 0.03, and changeSpeed keeps its default of zero,
	/// so state 1 passes to state 2 after its first step.
	/// </summary>
	float startSpeed = 0.029f;
	float maxSpeed = 0.03f;
	float minSpeed = 0.35f;
	/// <summary>
	/// Slot index from the server's "pid". State 4 stops only when id equals it, so it must be in
	/// 0..11.
	/// </summary>
	int tartget;
	int id;
	/// <summary>
	/// 0 is idle; 1 to 4 are the spin phases that Update runs in order.
	/// </summary>
	int state;
	float changeSpeed;
	float playTime;
	float totalTime;
    public static ChouJiangScript m_ChouJiangScript;
    UISpriteAnimation starAni;
    int selItemNum;
    /// <summary>
    /// Scale that marks the current slot. Each step resets the previous slot to Vector3.one before
    /// enlarging the next.
    /// </summary>
    Vector3 Big = new Vector3(1.2f,1.2f,1.0f);
    ItemBase selItemBs = new ItemBase();

    void Awake()
    {
        // Last instance to wake becomes the one that Instance returns; before any Awake it returns
        // null.
        m_ChouJiangScript = this;
    }

    public static ChouJiangScript Instance()
    {
        return m_ChouJiangScript;
    }


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(state == 1){
			// Each phase steps only once the time since playTime exceeds interval, and SetCurTime
			// then restarts that clock.
			if(GetCurtTime() > interval){
				SetCurTime ();
				interval -= changeSpeed;
				if(interval<maxSpeed){
					state = 2;
					totalTime = 0;
				}
				btns[id].transform.localScale = Vector3.one;
				id++;
				// Wrapping after 11 assumes btns holds at least 12 entries.
				if(id>11){
					id=0;
				}
				btns[id].transform.localScale = Big;
			}
		}else if(state == 2){
            if (GetCurtTime() > interval)
            {
                SetCurTime ();
                btns[id].transform.localScale = Vector3.one;
                id++;
				if(id>11){
					id=0;
				}
				btns[id].transform.localScale = Big;
            }
			// totalTime grows every frame, not per step, so state 2 lasts about two seconds
			// whatever the interval.
			totalTime+= Time.deltaTime;
			if(totalTime>2){
				SetCurTime();
				state ++;
				totalTime = 0;
			}
		}else if(state == 3){
			if(GetCurtTime() > interval){
				SetCurTime();
				interval += lessSpeed;
                btns[id].transform.localScale = Vector3.one;
                id++;
				if(id == 12){
					id=0;
				}
				btns[id].transform.localScale = Big;
				// Starting from 0.029 and adding 0.04 per step, interval runs 0.069, 0.109 …
				// 0.349, then 0.389. The ninth step passes 0.35 and moves on to state 4.
				if(interval>minSpeed){
					state ++;
					SetCurTime();
				}
			}
		}else if(state == 4){
			if(GetCurtTime() > interval){
				SetCurTime();
				interval+= lessSpeed;
                btns[id].transform.localScale = Vector3.one;
                id++;
				if(id >11){
					id = 0;
				}
				btns[id].transform.localScale = Big;
				// Checked after moving, so the highlight halts on the first arrival at tartget
				// while still slowing by 0.04 per step.
				if(id ==tartget){
					state = 0;
                    GameObject star = Resources.Load("Prefabs/UIPre/Star")as GameObject;
					GameObject newStar = (GameObject)Instantiate(star);
					// The star shares the slot's parent and local position so it overlays the
					// winning button.
					newStar.transform.parent = btns[id].transform.parent;
					newStar.transform.localPosition = btns[id].transform.localPosition;
                    newStar.transform.localScale = new Vector3(1, 1, 1);
					starAni = newStar.GetComponent<UISpriteAnimation>();
					starAni.enabled = true;
                    if (selItemBs != null)
                    {
                        UIManager.Instance().MsgBoxItem("你获得了" + selItemBs.name, selItemBs.id, selItemNum);
                    }
				}
			}
		}else if (state == 0){
            // Idle state removes the star once its sprite animation has disabled itself.
            if (starAni != null && !(starAni.enabled))
            {
                Destroy(starAni.gameObject);
            }
        }
	}

	/// <summary>
	/// Clears any leftover enlarged slot, shows the backdrop and refills labels and icons from
	/// DogDatabase.
	/// </summary>
	public void OpenChouJiang()
    {
        foreach (GameObject i in btns)
        {
			i.transform.localScale = Vector3.one;
		}
		if(back!=null){
			back.SetActive(true);
		}
        setChouJiangList();
    }
	public void CloseChouJiang(){
		// An empty panel name is passed to UIManager.Switch before the backdrop is hidden.
		UIManager.Instance().Switch(string.Empty);
		if(back!=null){
		back.SetActive(false);
		}
	}

	/// <summary>
	/// With free draws left it requests at once; otherwise it asks to spend gold and routes the
	/// answer to startChouJiangAgain. The request is identical in both cases and sends only the
	/// session id.
	/// </summary>
	void StartChouJiang(){
        foreach (GameObject i in btns)
        {
            i.transform.localScale = Vector3.one;
		}
        if (state == 0)
        {
            if (DogDatabase.Instance().remRewardNum > 0)
            {
                WWWForm form = new WWWForm();
                form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
                WebNetwork.Instance().Request("/User/drawOverall", form, GetOpenChouJiang);
                UIManager.Instance().setSendWait(true);
            }
            else
            {
                UIManager.Instance().MsgBoxYesNo("今天免费抽奖次数已完。\n是否花 [f9e911]10[-] 个金币继续抽奖？", startChouJiangAgain);
            }
        }
	}

    void startChouJiangAgain(bool yes)
    {
       
        if (yes)
        {
            
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/User/drawOverall", form, GetOpenChouJiang);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// Starts the spin at slot 0 only on status 0, storing the target, prize, count and new gold
    /// and free-draw totals from the reply. Every path clears the send-wait that the request set.
    /// </summary>
    void GetOpenChouJiang(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if (cb.status == 0)
            {
                SetCurTime();
                state = 1;
                id = 0;
                btns[id].transform.localScale = Big;
                interval = startSpeed;
                DogDatabase.Instance().remRewardNum = (int)cb.data["free"];
                tartget = (int)cb.data["pid"];
                money.text = ((int)cb.data["remGold"]).ToString();
                selItemNum = (int)cb.data["num"];
                int rid = (int)cb.data["rid"];
                selItemBs = DogDatabase.Instance().getItemBase(rid);
                if (DogDatabase.Instance().mainUser.vipLevel >= 1)
                {
                    intro.text = "您是 VIP " + DogDatabase.Instance().mainUser.vipLevel + " 会员\n"
                            + "每天可免费抽奖 " + DogDatabase.Instance().rewardCount + " 次\n"
                            + "今天剩余 " + DogDatabase.Instance().remRewardNum + " 次";
                }
                else
                {
                    intro.text = "您还不是VIP会员\n"
                            + "每天可免费抽奖 " + DogDatabase.Instance().rewardCount + " 次\n"
                            + "今天剩余 " + DogDatabase.Instance().remRewardNum + " 次";
                }
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cb.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        UIManager.Instance().setSendWait(false);
    }
	private void SetCurTime(){
		playTime = Time.time;
	}
	private float GetCurtTime(){
		return Time.time - playTime;
	}
	/// <summary>
	/// Fills each button from chouJiangList at the same index, so the list needs at least
	/// btns.Length entries. Icons use the item base id when num &gt; 0 and the entry's own id when
	/// num is 0; a negative num leaves the sprite unchanged.
	/// </summary>
	private void setChouJiangList(){
        if (DogDatabase.Instance().mainUser.vipLevel >= 1)
        {
            intro.text = "您是 VIP " + DogDatabase.Instance().mainUser.vipLevel + " 会员\n"
                    + "每天可免费抽奖 " + DogDatabase.Instance().rewardCount + " 次\n"
                    + "今天剩余 " + DogDatabase.Instance().remRewardNum + " 次";
        }
        else
        {
            intro.text = "您还不是VIP会员\n"
                    + "每天可免费抽奖 " + DogDatabase.Instance().rewardCount + " 次\n"
                    + "今天剩余 " + DogDatabase.Instance().remRewardNum + " 次";
        }
        money.text = DogDatabase.Instance().mainUser.gold.ToString();
        for (int i = 0; i < btns.Length;i++ )
        {
            GameObject obj = btns[i] as GameObject;
            UISlicedSprite[] objs = obj.GetComponentsInChildren<UISlicedSprite>();
            ChouJiangInfo chouJiangInfo = (ChouJiangInfo)DogDatabase.Instance().chouJiangList[i];
            foreach (UISlicedSprite j in objs)
            {
                if (j.name == "TexItemPic")
                {
                    if (chouJiangInfo.num > 0)
                    {
                        j.spriteName = "item_" + chouJiangInfo.itemBase.id;
                    }
                    else if (chouJiangInfo.num == 0)
                    {
                        j.spriteName = "item_" + chouJiangInfo.id;
                    }
                }
            }
            UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
            foreach (UILabel j in labels)
            {
                if (j.name == "Numb")
                {
                    if (chouJiangInfo.num > 0)
                    {
                        // For example, num 5 shows "x5"; zero or less clears the label.
                        j.text = "x" + chouJiangInfo.num;
                    }
                    else
                    {
                        j.text = string.Empty;
                    }
                }
            }
        }
	}
}
