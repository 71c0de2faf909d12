/*
 * Runs an exchange panel with two lists: recipes that turn collected fragments into an item, and
 * items bought with points. Opening the panel requests the user's fragments. Once GetDebris stores
 * them and clears bOpen, the tab handlers rebuild either list from DogDatabase, filtered by
 * showType. ExchangeItem and PointExchange record the chosen item in exchangeId and hand it to
 * ReqExchange, which fills a confirmation box. sendReq then posts the matching request, and
 * GetPayDebris or GetPayPoint apply the result and redraw. CloseExchange empties both lists and
 * sets bOpen again.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class ExchangeScript : MonoBehaviour {
    public GameObject DebrisList;
    public GameObject PointList;
    public GameObject PointObj;
    public UILabel PointLab;
    public static ExchangeScript g_ExchangeScript = null;
    /// <summary>
    /// Screen position for whichever filter tab group is active. The other group is parked off
    /// screen at (3000, 3000).
    /// </summary>
    private Vector3 UcgPos = new Vector3(-435, -135, 0);
    /// <summary>
    /// A filter shared by both lists, compared against each entry's type: -1 shows all, 0 treasures
    /// (point list only), 1 Cloth, 2 Fur.
    /// </summary>
    private int showType = -1;
    /// <summary>
    /// True until the first fragment response arrives. While it is true, tab changes do not rebuild
    /// either list.
    /// </summary>
    private bool bOpen = true;
    public UICheckGroup TypeUcg;
    public UICheckGroup PointTypeUcg;
    public UICheckGroup ChangeUcg;
    public UICheckButton TypeDef;
    public UICheckButton PointTypeDef;
    public UICheckButton ChangeDef;
    public GameObject ReqObj;
    public UILabel LabShow;
    public UILabel LabInfo;
    public UISlicedSprite ItemSpr;
	public GameObject backObj;
    
    void Awake()
    {
        g_ExchangeScript = this;
    }

	// Use this for initialization
	void Start () {
		// Hidden until OpenExchange shows it.
		backObj.SetActiveRecursively(false);
	}

	// Update is called once per frame
	void Update () {
	
	}

    public static ExchangeScript Instance()
    {
        return g_ExchangeScript;
    }

    #region 请求碎片列表
    /// <summary>
    /// Skipped entirely without a database; then no wait state is set and bOpen stays true.
    /// </summary>
    private void ReqDebris()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Convert/userDebris", form, GetDebris);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// On success this stores the fragments, allows list rebuilding and draws the fragment list
    /// with the current filter.
    /// </summary>
    private void GetDebris(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);

            if (cb.status == 0)
            {
                DogDatabase.Instance().AddDebris(cb);
                // Cleared before setDebrisList, so later tab changes redraw the lists.
                bOpen = false;
                setDebrisList();

                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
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
    #endregion

    /// <summary>
    /// Requests the fragment list first. The panel switch, layer change and default tab selection
    /// happen before the response can arrive, and while bOpen is true no tab handler builds a list.
    /// </summary>
    public void OpenExchange()
    {
        ReqDebris();

        UIManager.Instance().Switch("Panel_Exchange");

		backObj.SetActiveRecursively(true);

        MainUIHdl.Instance().clearSel();

        // The dog layer stays at 10 while the panel is open; CloseExchange sets it back to 0.
        DogMgr.Instance().setDogLayer(10);

        ChangeUcg.Checked(ChangeDef);
        ChangeDef.SetCheck(true);

        // Restarts the optional slide-in tween from its start each time the panel opens.
        TweenPosition tp = this.gameObject.GetComponent<TweenPosition>();
        if (tp != null)
        {
            tp.enabled = true;
            tp.Reset();
        }

        // Reports the opening to the server only when checkOpenExchange allows it. The reply goes
        // to getSend with no wait state set.
        if(DogDatabase.Instance().checkOpenExchange())
        {
            WWWForm form = new WWWForm();
            form.AddField("operating", "OpenConvert");
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/User/userAction", form, getSend);
        }
    }

    /// <summary>
    /// Applies mission and gift updates from a successful reply. Failures and error statuses are
    /// dropped without a message, since no wait state was set for this request.
    /// </summary>
    private void getSend(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);

            if (cb.status == 0)
            {
                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
            }
        }
    }

    /// <summary>
    /// Restores the main view: clears the panel switch, refocuses the camera on DogMgr, resets the
    /// dog layer and refreshes the dog info.
    /// </summary>
    public void CloseExchange()
    {
        UIManager.Instance().Switch(string.Empty);

		backObj.SetActiveRecursively(false);
        CamCtrl.Instance().setFocus( DogMgr.Instance().gameObject);
        DogMgr.Instance().setDogLayer(0);
        MainUIHdl.Instance().UpdataDogInfo();
        

        // Both tables are emptied, and bOpen is set so the next opening waits for the fragment
        // response before drawing.
        UITableEx tx = DebrisList.GetComponentInChildren<UITableEx>();
        tx.ClearItem();
        UIGrid ug = tx.gameObject.GetComponent<UIGrid>();
        ug.Reposition();

        UITableEx tx1 = PointList.GetComponentInChildren<UITableEx>();
        tx1.ClearItem();
        UIGrid ug1 = tx1.gameObject.GetComponent<UIGrid>();
        ug1.Reposition();

        bOpen = true;
    }

    /// <summary>
    /// Swaps the filter groups. "suipian" shows the fragment filters and hides the points display;
    /// "jifen" shows the point filters and the current point total. Each then checks its default
    /// tab.
    /// </summary>
    void OnCheckMainMenu(UICheckButton button)
    {
        if (button.name == "suipian")
        {
            PointObj.SetActiveRecursively(false);
            // The unused group is moved off screen rather than deactivated.
            PointTypeUcg.transform.localPosition = new Vector3(3000, 3000, 0);

            TypeUcg.transform.localPosition = UcgPos;

            TypeUcg.Checked(TypeDef);
            TypeDef.SetCheck(true);
        }
        if(button.name =="jifen")
        {
            PointObj.SetActiveRecursively(true);
            PointLab.text = DogDatabase.Instance().mainUser.point.ToString();
            TypeUcg.transform.localPosition = new Vector3(3000, 3000, 0);

            PointTypeUcg.transform.localPosition = UcgPos;

            PointTypeUcg.Checked(PointTypeDef);
            PointTypeDef.SetCheck(true);
        }
    }

    /// <summary>
    /// Fragment filters. A button with any name other than All, Cloth or Fur leaves showType as it
    /// was.
    /// </summary>
    void OnCheckMenu(UICheckButton button)
    {
        if (button.name == "All")
        {
            showType = -1;
        }
        else if (button.name == "Cloth")
        {
            showType = 1;
        }
        else if (button.name == "Fur")
        {
            showType = 2;
        }

        // Rebuilds only after the fragment data has arrived.
        if (!bOpen)
            setDebrisList();
    }

    /// <summary>
    /// The point filters add "treasures" as type 0, which the fragment filters have no tab for.
    /// </summary>
    void OnCheckPointMenu(UICheckButton button)
    {
        if (button.name == "All")
        {
            showType = -1;
        }
        else if(button.name =="treasures")
        {
            showType = 0;
        }
        else if (button.name == "Cloth")
        {
            showType = 1;
        }
        else if (button.name == "Fur")
        {
            showType = 2;
        }

        if (!bOpen)
            setPointList();
    }

    #region 碎片
    /// <summary>
    /// Both tables are emptied first, so only one list shows. Then one row is added for each recipe
    /// that passes the filter and has a known item base.
    /// </summary>
    private void setDebrisList()
    {
        UITableEx tx = DebrisList.GetComponentInChildren<UITableEx>();
        tx.ClearItem();
        UIGrid ug = tx.gameObject.GetComponent<UIGrid>();
        ug.Reposition();

        UITableEx tx1 = PointList.GetComponentInChildren<UITableEx>();
        tx1.ClearItem();
        UIGrid ug1 = tx1.gameObject.GetComponent<UIGrid>();
        ug1.Reposition();

        int i = 0;
        foreach (DebrisBase db in DogDatabase.Instance().DebrisBaseList)
        {
            // With showType -1 every type passes; otherwise only an exact type match does.
            if (showType > -1 && showType != db.type)
                continue;

            ItemBase ib = DogDatabase.Instance().getItemBase(db.itemid);
            if (ib == null)
                continue;

            // Rows are named by a count of rows actually added, so skipped entries leave no gaps.
            // With entries of types 1, 2, 1 and filter 1, the rows are "0" and "1".
            GameObject go = tx.AddItem(i.ToString());

            UILabel[] uiText = go.GetComponentsInChildren<UILabel>();
            UISlicedSprite[] uiSpr = go.GetComponentsInChildren<UISlicedSprite>();

            foreach (UILabel lab in uiText)
            {
                if (lab.name == "Lab_name")
                {
                    // Appends to whatever text the row template already holds in Lab_name.
                    lab.text += ib.name;
                }
                else if (lab.name == "Lab_new")
                {
                    // The "new" marker is hidden when bNew is 0; any other value keeps it.
                    if (db.bNew == 0)
                        lab.enabled = false;
                }
                else if (lab.name == "Lab_Item1")
                {
                    // Each recipe has five slots, and slot k uses DebrisId[k] and DebrisNum[k]. An
                    // id of 0 or less marks an empty slot, whose label keeps the template text.
                    if (db.DebrisId[0] > 0)
                    {
                        ItemBase b1 = DogDatabase.Instance().getItemBase(db.DebrisId[0]);
                        if (b1 != null)
                        {
                            int itemNum = DogDatabase.Instance().getDebrisNum(db.DebrisId[0]);
                            // Shows owned/needed, with the owned count wrapped in NGUI red color
                            // markup when it is short. Owning 2 of 5 gives "[FF0000]2[-]/5";
                            // owning 5 of 5 gives "5/5".
                            if (itemNum < db.DebrisNum[0])
                            {
                                lab.text = "[FF0000]" + itemNum + "[-]" + "/" + db.DebrisNum[0];
                            }
                            else
                            {
                                lab.text = itemNum + "/" + db.DebrisNum[0];
                            }
                        }
                    }
                }
                else if (lab.name == "Lab_Item2")
                {
                    if (db.DebrisId[1] > 0)
                    {
                        ItemBase b2 = DogDatabase.Instance().getItemBase(db.DebrisId[1]);
                        if (b2 != null)
                        {
                            int itemNum = DogDatabase.Instance().getDebrisNum(db.DebrisId[1]);
                            if (itemNum < db.DebrisNum[1])
                            {
                                lab.text = "[FF0000]" + itemNum + "[-]" + "/" + db.DebrisNum[1];
                            }
                            else
                            {
                                lab.text = itemNum + "/" + db.DebrisNum[1];
                            }
                        }
                    }
                }
                else if (lab.name == "Lab_Item3")
                {
                    if (db.DebrisId[2] > 0)
                    {
                        ItemBase b3 = DogDatabase.Instance().getItemBase(db.DebrisId[2]);
                        if (b3 != null)
                        {
                            int itemNum = DogDatabase.Instance().getDebrisNum(db.DebrisId[2]);
                            if (itemNum < db.DebrisNum[2])
                            {
                                lab.text = "[FF0000]" + itemNum + "[-]" + "/" + db.DebrisNum[2];
                            }
                            else
                            {
                                lab.text = itemNum + "/" + db.DebrisNum[2];
                            }
                        }
                    }
                }
                else if (lab.name == "Lab_Item4")
                {
                    if (db.DebrisId[3] > 0)
                    {
                        ItemBase b4 = DogDatabase.Instance().getItemBase(db.DebrisId[3]);
                        if (b4 != null)
                        {
                            int itemNum = DogDatabase.Instance().getDebrisNum(db.DebrisId[3]);
                            if (itemNum < db.DebrisNum[3])
                            {
                                lab.text = "[FF0000]" + itemNum + "[-]" + "/" + db.DebrisNum[3];
                            }
                            else
                            {
                                lab.text = itemNum + "/" + db.DebrisNum[3];
                            }
                        }
                    }
                }
                else if (lab.name == "Lab_Item5")
                {
                    if (db.DebrisId[4] > 0)
                    {
                        ItemBase b5 = DogDatabase.Instance().getItemBase(db.DebrisId[4]);
                        if (b5 != null)
                        {
                            int itemNum = DogDatabase.Instance().getDebrisNum(db.DebrisId[4]);
                            if (itemNum < db.DebrisNum[4])
                            {
                                lab.text = "[FF0000]" + itemNum + "[-]" + "/" + db.DebrisNum[4];
                            }
                            else
                            {
                                lab.text = itemNum + "/" + db.DebrisNum[4];
                            }
                        }
                    }
                }
            }

            foreach (UISlicedSprite spr in uiSpr)
            {
                
                // Icons are named "item_" plus the item id; for item 1203 the sprite is
                // "item_1203".
                if (spr.name == "GetItem")
                {
                    spr.spriteName = "item_" + ib.id;
                }
                else if(spr.name == "SprItem1")
                {
                    // Empty slots hide their icon rather than showing the template sprite.
                    if (db.DebrisId[0] > 0)
                    {
                        spr.spriteName = "item_" + db.DebrisId[0];
                        
                    }
                    else
                    {
                        spr.enabled = false;
                    }
                }
                else if (spr.name == "SprItem2")
                {
                    if (db.DebrisId[1] > 0)
                    {
                        spr.spriteName = "item_" + db.DebrisId[1];
                    }
                    else
                    {
                        spr.enabled = false;
                    }
                }
                else if (spr.name == "SprItem3")
                {
                    if (db.DebrisId[2] > 0)
                    {
                        spr.spriteName = "item_" + db.DebrisId[2];
                    }
                    else
                    {
                        spr.enabled = false;
                    }
                }
                else if (spr.name == "SprItem4")
                {
                    if (db.DebrisId[3] > 0)
                    {
                        spr.spriteName = "item_" + db.DebrisId[3];
                    }
                    else
                    {
                        spr.enabled = false;
                    }
                }
                else if (spr.name == "SprItem5")
                {
                    if (db.DebrisId[4] > 0)
                    {
                        spr.spriteName = "item_" + db.DebrisId[4];
                    }
                    else
                    {
                        spr.enabled = false;
                    }
                }
                else if (spr.name == "SliNew")
                {
                    if (db.bNew == 0)
                        spr.enabled = false;
                }
            }

            // Each row's DebrisChange gets its recipe and this object as target, so the row can
            // refer back to both.
            DebrisChange dc = go.GetComponent<DebrisChange>();
            dc.DebrisInfo = db;
            dc.target = this.gameObject;

            i++;
        }

        // The grid is repositioned after all rows are added. Then the draggable panel's bounds are
        // recomputed and it scrolls back to the start.
        ug.Reposition();

        UIDraggablePanel ud = DebrisList.GetComponentInChildren<UIDraggablePanel>();
        ud.gameObject.SendMessage("UpdateTransforms");
        ud.ResetPosition();
    }
    #endregion

    #region 积分兑换
    /// <summary>
    /// Builds the point list the same way as setDebrisList, but each row shows a point cost instead
    /// of fragment slots.
    /// </summary>
    private void setPointList()
    {
        UITableEx tx = PointList.GetComponentInChildren<UITableEx>();
        tx.ClearItem();
        UIGrid ug = tx.gameObject.GetComponent<UIGrid>();
        ug.Reposition();

        UITableEx tx1 = DebrisList.GetComponentInChildren<UITableEx>();
        tx1.ClearItem();
        UIGrid ug1 = tx1.gameObject.GetComponent<UIGrid>();
        ug1.Reposition();
        int i = 0;
        foreach (PointBase db in DogDatabase.Instance().PointBaseList)
        {
            if (showType > -1 && showType != db.type)
                continue;

            ItemBase ib = DogDatabase.Instance().getItemBase(db.itemid);
            if (ib == null)
                continue;

            GameObject go = tx.AddItem(i.ToString());

            UILabel[] uiText = go.GetComponentsInChildren<UILabel>();
            UISlicedSprite[] uiSpr = go.GetComponentsInChildren<UISlicedSprite>();

            foreach (UILabel lab in uiText)
            {
                if (lab.name == "Lab_name")
                {
                    lab.text += ib.name;
                }
                else if (lab.name == "Lab_new")
                {
                    if (db.bNew == 0)
                        lab.enabled = false;
                }
                else if(lab.name =="Lab_point")
                {
                        // The cost is the entry's point amount followed by a unit suffix.
                        lab.text = db.point + "点"; 
                }
            }

            foreach (UISlicedSprite spr in uiSpr)
            {
                
                if (spr.name == "GetItem")
                {
                    spr.spriteName = "item_" + ib.id;
                }
                else if (spr.name == "SliNew")
                {
                    if (db.bNew == 0)
                        spr.enabled = false;
                }
            }

            // Each row's PointChange gets its entry and this object as target.
            PointChange pc = go.GetComponent<PointChange>();
            pc.PointInfo = db;
            pc.target = this.gameObject;

            i++;
        }

        ug.Reposition();

        UIDraggablePanel ud = PointList.GetComponentInChildren<UIDraggablePanel>();
        ud.gameObject.SendMessage("UpdateTransforms");
        ud.ResetPosition();
    }
    #endregion

    /// <summary>
    /// Stores the reward item id and opens the confirmation as a fragment exchange (type 0). A
    /// recipe whose item base is missing does nothing.
    /// </summary>
    private void ExchangeItem(DebrisBase DebrisInfo)
    {
        ItemBase ib = DogDatabase.Instance().getItemBase(DebrisInfo.itemid);
        if (ib == null)
            return;
        exchangeId = DebrisInfo.itemid;

        ReqExchange("是否要兑换" + ib.name + "?",ib, 0);
    }

    private void sendPayDebris(bool yes)
    {
        if (yes)
        {
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            form.AddField("itemId", exchangeId);

            WebNetwork.Instance().Request("/Convert/payDebris", form, GetPayDebris);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// On success the returned money replaces the stored amount, and each returned fragment gets
    /// its new count. The fragment list is then redrawn and a success message is shown.
    /// </summary>
    private void GetPayDebris(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);

            if (cb.status == 0)
            {
                DogDatabase.Instance().mainUser.money = (int)cb.data["money"];

                JsonData assetList = cb.data["debris"];

                if (assetList.Count > 0)
                {
                    for (int i = 0; i < assetList.Count; i++)
                    {
                        // Entries are matched by "bsid", and a fragment the database does not know
                        // is skipped.
                        int bsId = (int)assetList[i]["bsid"];
                        ItemBaseInfo info = DogDatabase.Instance().getItem(bsId);
                        if (info != null)
                        {
                            info.num = (int)assetList[i]["num"];
                            // A count that reaches 0 removes the fragment from both debrisList and
                            // the item store.
                            if (info.num == 0)
                            {
                                DogDatabase.Instance().debrisList.Remove(info);
                                DogDatabase.Instance().removeItem(info.sid);
                            }
                        }
                    }
                }

                // The redraw runs even when no fragment entries came back, so the owned/needed
                // labels show the current counts.
                setDebrisList();
                UIManager.Instance().setDialogMessage("兑换成功");

                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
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

    /// <summary>
    /// Same as ExchangeItem, but marks a point exchange (type 1).
    /// </summary>
    private void PointExchange(PointBase PointInfo)
    {
        ItemBase ib = DogDatabase.Instance().getItemBase(PointInfo.itemid);
        if (ib == null)
            return;
        exchangeId = PointInfo.itemid;

        ReqExchange("是否要兑换" + ib.name + "?",ib, 1);
    }

    private void sendPayPoint(bool yes)
    {
        if (yes)
        {
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            form.AddField("itemId", exchangeId);

            WebNetwork.Instance().Request("/Convert/payPoint", form, GetPayPoint);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// On success the returned point total replaces the stored one and the label, and the point
    /// list is redrawn. Other statuses and transport failures only show a message.
    /// </summary>
    private void GetPayPoint(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);

            if (cb.status == 0)
            {
                DogDatabase.Instance().mainUser.point = (int)cb.data["currentPoint"];

                PointLab.text = DogDatabase.Instance().mainUser.point.ToString();
               
                setPointList();
                UIManager.Instance().setDialogMessage("兑换成功");

                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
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

    /// <summary>
    /// Item id chosen by ExchangeItem or PointExchange, and read when sendReq posts the request.
    /// </summary>
    private int exchangeId = 0;
    /// <summary>
    /// 0 for fragments, 1 for points, and -1 before any choice; sendReq sends nothing for -1.
    /// </summary>
    private int exChangeType = -1;
    /// <summary>
    /// Shows the confirmation box with the item icon, the question text and a description.
    /// </summary>
    private void ReqExchange(string info, ItemBase ib, int type)
    {
        ReqObj.SetActiveRecursively(true);
        exChangeType = type;
        LabShow.text = info;
        ItemSpr.spriteName = "item_"+ib.id;
        string content = string.Empty;
        // Item types 6 through 10 list their level and then the nonzero stats in the order p2, p1,
        // p3. Other types show the item's intro text. For level 3 with p2 = 5, p1 = 0 and p3 = 2,
        // that gives a level line, a "+5" line and a "+2" line.
        if (ib.type >= 6 && ib.type <= 10)
        {
            content += "  Lv " + ib.dressinglv + "\n";
            if (ib.p2 > 0)
                content += " 速度+" + ib.p2 + "\n";
            if (ib.p1 > 0)
                content += " 耐力+" + ib.p1 + "\n";
            if (ib.p3 > 0)
                content += " 魅力+" + ib.p3 + "\n";
        }
        else
        {
            content =ib.intro;
        }

        LabInfo.text = content;
    }

    /// <summary>
    /// Hides the box and posts the chosen exchange; exChangeType picks the endpoint and the
    /// response handler.
    /// </summary>
    private void sendReq()
    {
        ReqObj.SetActiveRecursively(false);
        if(exChangeType ==0)
        {
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            form.AddField("itemId", exchangeId);

            WebNetwork.Instance().Request("/Convert/payDebris", form, GetPayDebris);
            UIManager.Instance().setSendWait(true);
        }
        else if (exChangeType == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            form.AddField("itemId", exchangeId);

            WebNetwork.Instance().Request("/Convert/payPoint", form, GetPayPoint);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// Cancels by hiding the box. exchangeId and exChangeType keep their values until the next
    /// choice.
    /// </summary>
    private void closeReq()
    {
        ReqObj.SetActiveRecursively(false);
    }
}
