/*
 * Runs the recharge and VIP panel: it lists the purchasable gold packs, shows how far the player's
 * total spend is from the next VIP level, and lets the player page through the privileges of each
 * VIP tier. OpenPay switches the UI to the panel, builds the pack list from DogDatabase's cached
 * shopGoldList and asks the server for the spend total, which GetPayInfo feeds into setVIPLv. Each
 * row carries a PaySelInfo whose Buy sends BuyPay back to this object, and that call starts the
 * platform purchase. SetCheck toggles between the pack view and the privilege view, where ToLeft
 * and ToRight move vipID through the money table.
 */
using UnityEngine;

public class Pay : MonoBehaviour
{
    public GameObject InfoList;
    public GameObject backObj;
    public GameObject toLeft;
    public GameObject toRight;

    public UITextList VIPTextList;  //VIP列表
    public UILabel lbHead;          //VIP列表头文字
    public UISlicedSprite expBar;   //充值经验
    public UILabel levelLabel;      //VIP等级描述
    public GameObject payObj; //充值
    public GameObject vipObj; //VIP等级
    public UILabel checklb; //特权切换文字
    public UILabel lvLb; //当前级别
    public UILabel lvUpLb; //升级到下级
    ShopItemInfo buyInfo;

    /// <summary>
    /// Index of the VIP tier shown in the privilege view; it also indexes money, so 0 shows VIP 1.
    /// </summary>
    int vipID = 0;    //VIP特权id
    /// <summary>
    /// Cumulative recharge total from the server's payCount, compared against money in setVIPLv.
    /// </summary>
    int payOut;     //充值数额
    /// <summary>
    /// 1 means the pack view is showing and 2 means the privilege view is showing; only SetCheck
    /// and OpenPay change it.
    /// </summary>
    int checkNum = 1; //充值/vip特权

    /// <summary>
    /// money[i] is the total spend needed to become VIP i+1. setVIPText and setVIPLv both read it,
    /// and its ten entries match ToRight hiding the arrow at index 9.
    /// </summary>
    int[] money = { 6, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 50000 };//升级所需费用
    public static Pay g_Pay = null;
    void Awake()
    {
        // The static reference is set on Awake, so Instance returns null until some Pay has awoken
        // and afterwards returns the most recent one.
        g_Pay = this;
    }
    // Use this for initialization
    void Start()
    {
        // Without a database nothing is requested and the panels keep their scene state.
        if (DogDatabase.Instance() == null)
        {
            return;
        }
        // GetMoney clears this flag after a successful reply, so later Starts skip the request.
        if (DogDatabase.Instance().reqMoney)
        {
            ReqMoney();
        }
        backObj.SetActiveRecursively(false);
        payObj.SetActive(true);
        vipObj.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static Pay Instance()
    {
        return g_Pay;
    }

    public void ReqMoney()
    {
        if (DogDatabase.Instance() == null)
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Mall/listGoods", form, new ProtoCallback(GetMoney));
    }

    void GetMoney(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == CmdID.COMP)
            {
                // On success the gold pack list, completed missions and active gifts all come from
                // the same reply, and the flag is cleared so the list is not fetched again.
                DogDatabase.Instance().AddShopGold(cmd.data["gold"]);
                DogDatabase.Instance().reqMoney = false;
                DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text);
        }
    }


    public void OpenPay()
    {
        UIManager.Instance().Switch("Panel_Pay");
        MainUIHdl.Instance().clearSel();
        // Layer 10 is set while the panel is open; ClosePay calls setDogLayer with no argument to
        // restore it.
        DogMgr.Instance().setDogLayer(10);
        backObj.SetActiveRecursively(true);
        // Resetting the tween replays the panel's entry motion on every open.
        TweenPosition brosPos = gameObject.GetComponent<TweenPosition>();
        if (brosPos != null)
        {
            brosPos.enabled = true;
            brosPos.Reset();
        }

        payObj.SetActive(true);
        vipObj.SetActive(false);
        // Every open starts in the pack view, so the toggle label must name the other view.
        checkNum = 1;
        checklb.text = "VIP特权";
        WWWForm form = new WWWForm();
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/User/payInfo", form, new ProtoCallback(GetPayInfo));
        // GetPayInfo clears the wait indicator on every outcome, including a failed request.
        UIManager.Instance().setSendWait(true);
        // The pack list is built from the cached shopGoldList at once, without waiting for the
        // payInfo reply.
        setPay();
    }

    public void ClosePay()
    {
        backObj.SetActiveRecursively(false);
        UIManager.Instance().Switch() ;
        CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
        DogMgr.Instance().setDogLayer();
        MainUIHdl.Instance().UpdataDogInfo();
        VIPTextList.Clear(); //关闭界面时把VIP文字移除，不然会重复

        // Pack rows are removed on close only when the pack view is the active one.
        if (payObj.activeSelf)
        {
            UITableEx itemTable = InfoList.GetComponentInChildren<UITableEx>();
            itemTable.ClearItem();
            UIGrid grid = itemTable.gameObject.GetComponent<UIGrid>(); ;
            grid.Reposition();

            payObj.SetActive(false);
         
            vipObj.SetActive(false);
        }
    }



    void GetPayInfo(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == CmdID.COMP)
            {
                // The total is cast to int before setVIPLv divides it by the tier cost.
                payOut = (int)cmd.data["payCount"];
                setVIPLv();
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text);
        }
        UIManager.Instance().setSendWait(false);
    }

    void setPay()
    {
        // Existing rows are cleared first so reopening the panel does not stack a second copy of
        // every pack.
        UITableEx itemTable = InfoList.GetComponentInChildren<UITableEx>();
        itemTable.ClearItem();
        UIGrid grid = itemTable.gameObject.GetComponent<UIGrid>(); ;
        grid.Reposition();
        int t = 0;
        foreach (ShopItemInfo iteminfo in DogDatabase.Instance().shopGoldList)
        {
            t++;
            ItemBase item = DogDatabase.Instance().getItemBase(iteminfo.id);
            // Packs whose id has no item base get no row.
            if (item == null)
            {
                continue;
            }

            GameObject go = itemTable.AddItem(iteminfo.id.ToString());

            UILabel[] goldLabel = go.GetComponentsInChildren<UILabel>();
            foreach (UILabel label in goldLabel)
            {
                if (label.name == "Labnum")
                {
                    // The amounts are appended to whatever text the row prefab's labels already
                    // hold.
                    label.text += iteminfo.gold + iteminfo.giftprice;
                }
                if (label.name == "Lab_pay")
                {
                    label.text += iteminfo.money.ToString()+"元";
                }
            }

            UISprite[] goldPic = go.GetComponentsInChildren<UISprite>();
            foreach (UISprite Pic in goldPic)
            {
                // The price picks the icon: a pack costing 3 gets pic_pay1, 6 gets pic_pay2, and
                // 30 gets pic_pay3. This overwrites the running count in t.
                if (Pic.name == "Item1")
                {
                    if (iteminfo.money < 5)
                    {
                        t = 1;
                    }
                    else if (iteminfo.money < 10)
                    {
                        t = 2;
                    }
                    else
                    {
                        t = 3;
                    }
                    Pic.spriteName = "pic_pay" + t;
                    Pic.MakePixelPerfect();
                }
            }



            PaySelInfo pinfo = go.GetComponent<PaySelInfo>();
            pinfo.shopiteminfo=iteminfo;
           
            pinfo.target = this.gameObject;
        }
        grid.Reposition();
     
        UIDraggablePanel dpanel = InfoList.GetComponentInChildren<UIDraggablePanel>();
        // The draggable panel recalculates its bounds after the grid is repositioned, then scrolls
        // back to the start.
        dpanel.gameObject.SendMessage("UpdateTransforms");
        dpanel.ResetPosition();
      
    }

    void BuyPay(ShopItemInfo shopiteminfo)
    {
        // The chosen pack is kept so that sendBuy can repeat the purchase for the same id.
        buyInfo = shopiteminfo;

        PlatformAgent.Instance().BuyGoldCoins(buyInfo.id, 1);
    }

    /// <summary>
    /// Confirmation callback that buys one unit of the stored pack only when the answer is yes.
    /// </summary>
    void sendBuy(bool yes)
    {
        if (yes)
        {
            PlatformAgent.Instance().BuyGoldCoins(buyInfo.id, 1);
        }

    }

    void ToRight()
    {
        // There is no clamp here; the upper bound holds only because the right arrow is hidden at
        // index 9.
        vipID++;
        if (vipID >= 9)
        {
            toRight.SetActive(false);
        }
        else
        {
            toRight.SetActive(true);
        }
        toLeft.SetActive(true);
        setVIPText(vipID);
    }

    void ToLeft()
    {
        // The lower bound likewise relies on the left arrow being hidden at index 0.
        vipID--;
        if (vipID <= 0)
        {
            toLeft.SetActive(false);
        }
        else
        {
            toLeft.SetActive(true);
        }
        toRight.SetActive(true);
        setVIPText(vipID);
    }

    void setVIPText(int index)
    {
        // The index must also fit NewUserInfo's VipInfo array. Out-of-range indexes leave the
        // previous text in place.
        if (index >= 0 && index < NewUserInfo.Instance().VipInfo.Length)
        {
            lbHead.text = "VIP " + (index + 1) + " 享有以下权限";
            VIPTextList.Clear();
            string vip = string.Empty;
            // Index 2 shows a spend of ￥100 to become VIP3, followed by that tier's privilege
            // text.
            vip = "[f9e911]累计花费 " + "￥" + money[index] + " \n"
                + "可成为VIP" + (index + 1) + "[-]\n" + NewUserInfo.Instance().VipInfo[index] +"";
            VIPTextList.Add(vip);
        }
    }
    public void setVIPLv()
    {
        // The current VIP level indexes the cost of the next level, so VIP 1 is measured against
        // money[1] = 50.
        int index=DogDatabase.Instance().mainUser.vipLevel;

        if (index >= 0 && index < money.Length)
        {
            levelLabel.text = "￥" + payOut + "/" + money[index]; //经验进度
            // The bar is 339 units long at full width. For example, payOut 20 at level 1 gives 339
            // × 20 / 50 = 135.6, and the upper-level text says ￥30 more is needed for VIP 2.
            // Overspending is capped at full width.
            float expLen = 339f * payOut / money[index];           //经验条
            if (expLen > 339)
            {
                expLen = 339;
            }
            expBar.transform.localScale = new Vector3(expLen, 22, 1);
            lvUpLb.text = "再充值￥" + (money[index] - payOut) + "\n升级到 VIP " + (index + 1); //升级条件说明
        }
        // A level outside the money table still updates this label but leaves the progress bar and
        // its text unchanged.
        if (index >= 1)
        {
            lvLb.text = "您当前的级别是 VIP " + index; //级别说明
        }
        else if (index == 0)
        {
            lvLb.text = "您当前还不是 VIP"; //级别说明
        }
    }

    /// <summary>
    /// Entering the privilege view always restarts at VIP 1 with only the right arrow visible.
    /// </summary>
    void SetCheck()  //充值/VIP特权按钮
    {
        if (checkNum == 1) //充值切换到VIP特权
        {
            checkNum = 2;
            payObj.SetActive(false);
            vipObj.SetActive(true);
            checklb.text = "充 值";
            vipID = 0;
            setVIPText(vipID);  //vip第一等级描述
            toLeft.SetActive(false);
            toRight.SetActive(true);
            
        }
        else if (checkNum == 2) //VIP特权切换到充值
        {
            checkNum = 1;
            payObj.SetActive(true);
            vipObj.SetActive(false);
            checklb.text = "VIP特权";
        }
    }
}
