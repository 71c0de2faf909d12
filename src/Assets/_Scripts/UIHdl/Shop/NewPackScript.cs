/*
 * Runs the pet bag panel. It asks the server for the bag's contents, lists the items of the chosen
 * category in a table and shows details for the selected row. It also sends use, sell, repair,
 * dress and furniture requests, and their replies update DogDatabase, the room and the preview
 * dog. selPageType is set from the category buttons; it picks which DogDatabase list showList
 * points at and which rules apply (5–9 wearables, 10–12 furniture). After a row is picked,
 * selectPet, iteminfo and selItem hold the current dog and item for the action methods. Requests
 * raise the send-wait overlay, and the reply handlers lower it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handlers such as OnCheckHead, OnCheckMenu, selPackItem, OpenSell and UseItem are private and
/// referenced nowhere in this class. Find their callers (UI buttons or other scripts) before
/// renaming them.
/// </summary>
public class NewPackScript : MonoBehaviour
{
    /// <summary>
    /// Anchor for the preview dog's position. Its local transform is also saved before furniture
    /// placement and restored afterwards.
    /// </summary>
    public GameObject MainSys;
    public GameObject MainCam;

    /// <summary>
    /// Parent of the UITableEx and UIDraggablePanel that hold one row per listed item.
    /// </summary>
    public GameObject SelPage;
    /// <summary>
    /// Quantity dialog for selling, shown by OpenSell and hidden by CloseSell or after a successful
    /// sale.
    /// </summary>
    public GameObject SellPage;    
    public GameObject mainUI;
    /// <summary>
    /// Preview dog built by setDogCloth. It is destroyed and rebuilt whenever the selected dog or
    /// its clothes change.
    /// </summary>
    public GameObject showDog;
    /// <summary>
    /// Group holding the remaining-days bar. It is only shown for wearables and furniture.
    /// </summary>
    public GameObject showDay;

    public UILabel ItemDay;
    public UISlicedSprite DaySpr;
    public UILabel sellNumLab;
    public UILabel sellPriceLab;
    public UILabel sellNameLab;
    public UILabel ItemNameLab;
    public UILabel ItemLvLab;
    public UILabel ItemInfoLab;
    public UILabel UseLable;
    public UISprite EditLable;
    public UILabel ItemNumLab;
    
    /// <summary>
    /// Row currently highlighted. selPackItem uses it to switch off the previous row's ItemSel
    /// sprite.
    /// </summary>
    public GameObject SelObj;

    /// <summary>
    /// One head button per dog slot, indexed 0–2 in step with selectPet and mainUser.dogs.
    /// </summary>
    public GameObject[] DogHead = new GameObject[3];

    public UICheckGroup headUcg;
    public UICheckGroup menuUcg;
    public UICheckGroup ItemUcg;
    public UICheckGroup ClothUcg;
    public UICheckGroup FurUcg;

    /// <summary>
    /// Owned item instance of the selected row. Its sid is what the use, sell and repair requests
    /// send.
    /// </summary>
    public ItemBaseInfo iteminfo = null;
    /// <summary>
    /// Catalogue entry for iteminfo.id, giving name, type, price, gold and validity.
    /// </summary>
    private ItemBase selItem = null;

    /// <summary>
    /// Count chosen in the sell dialog, kept between 1 and selObjMaxNum by the +/- handlers.
    /// </summary>
    private int sellObjNum = 0;
    /// <summary>
    /// Upper bound for sellObjNum, taken from iteminfo.num when the dialog opens.
    /// </summary>
    private int selObjMaxNum = 0;
    /// <summary>
    /// Category code set by OnCheckMenu. 1 articles, 2 gems, 3 drugs, 4 debris, 5–9
    /// head/eye/neck/clothing/shoes, 10–12 sofa/wallpaper/floorboard.
    /// </summary>
    private int selPageType = 1;
    /// <summary>
    /// Slot 0–2 of the dog whose clothes are previewed and who receives feed, drugs, wash and
    /// clothing requests.
    /// </summary>
    private int selectPet = 0;
    /// <summary>
    /// Reference to one of DogDatabase's lists, not a copy, so removing from it also changes the
    /// database list.
    /// </summary>
    private ArrayList showList = null;
    public GameObject showHide;

    public GameObject rightObj;
    public GameObject leftObj;

    /// <summary>
    /// Position where the active tab group sits. Hidden groups are parked at x 2000 instead of
    /// being deactivated.
    /// </summary>
    Vector3 PagePos = new Vector3( 80, -75, -5 );

    /// <summary>
    /// MainSys local position saved before entering furniture placement. resetCam and ReturnUse
    /// restore it.
    /// </summary>
    Vector3 MainSysPos;
    Vector3 MainSysRote;

    /// <summary>
    /// Set in Awake, so Instance() returns null for callers that run before this object has awoken.
    /// </summary>
    public static NewPackScript g_NewPackScript = null;
    void Awake()
    {
        g_NewPackScript = this;
    }
    /// <summary>
    /// Shifts the side panels by DogDatabase's widthChange in opposite directions, right by minus
    /// and left by plus. It also hides the back objects until OpenPack shows them.
    /// </summary>
    void Start()
    {
        if (rightObj != null && DogDatabase.Instance() != null)
        {
            rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
        }
        if (leftObj != null && DogDatabase.Instance() != null)
        {
            leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
        }
        // Head buttons are set up once here. Dogs added later are not reflected until setDogHead
        // runs again.
        setDogHead();

        leftBackObj.SetActive(false);
        rightBackObj.SetActive(false);	
    }

    void Update()
    {
    }

    public static NewPackScript Instance()
    {
        return g_NewPackScript;
  }

    /// <summary>
    /// Posts the session id to /User/package. GetPackage receives the reply and fills the table.
    /// </summary>
    public void ReqPackage()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm form = new WWWForm();

            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

            WebNetwork.Instance().Request("/User/package", form, GetPackage);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// On status 0, loads the items into DogDatabase and then rebuilds the table. bOpen is cleared
    /// first, so later category clicks rebuild the table directly.
    /// </summary>
    void GetPackage(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);

            // Any other status shows the server's info text. A transport failure shows the raw
            // text instead.
            if (cmd.status == 0)
            {
                DogDatabase.Instance().AddPackItem(cmd);
                bOpen = false;
                SetPackItem();
                setNum();

                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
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
        // Runs on every path, so the wait overlay is cleared whatever the outcome.
        UIManager.Instance().setSendWait(false);
    }

    /// <summary>
    /// True from OpenPack until the package reply arrives. During that window OnCheckMenu only
    /// picks the list and does not build rows from stale data.
    /// </summary>
    private bool bOpen = false;

    /// <summary>
    /// Remembers whether the pending /Pet/feeding request was food (1) or drink (2), so GetFeed can
    /// play the matching animation. GetFeed resets it to 0.
    /// </summary>
    private int FeedType = 0;

    /// <summary>
    /// Slides the panel in, puts the dogs on layer 10 and preselects the third main-menu tab. It
    /// then requests fresh bag contents, and the rows are built when the reply comes.
    /// </summary>
    public void OpenPack()
    {
        UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_NewPack");

        leftBackObj.SetActive(true);
        rightBackObj.SetActive(true);

        MainUIHdl.Instance().clearSel();
        DogMgr.Instance().setDogLayer(10);
        bOpen = true;
		
		// SelPet 1–3 maps to head index 0–2. For example SelPet 2 gives selPet_pk 1. Any other
		// value keeps the previous selPet_pk.
		if( MainUIHdl.Instance().SelPet == 1 
		 || MainUIHdl.Instance().SelPet == 2
		 || MainUIHdl.Instance().SelPet == 3 )
		 {
			selPet_pk = MainUIHdl.Instance().SelPet - 1;	
		 }
		
        menuUcg.Checked(menuUcg.buttonList[2]);
        menuUcg.buttonList[2].SetCheck(true);

        // Both wearable and furniture groups start parked at x 2000, so only the group chosen by
        // the main menu is on screen.
        FurUcg.transform.localPosition = new Vector3(2000, 0, 0);
        ClothUcg.transform.localPosition = new Vector3(2000, 0, 0);

        // showHide stays off screen until InOver moves it back to the origin.
        showHide.transform.localPosition = new Vector3(2000, 2000, 0);

        ReqPackage();
    }

    /// <summary>
    /// Shows the money display and brings showHide back to the origin after OpenPack moved it away.
    /// </summary>
    void InOver()
    {
        MainUIHdl.Instance().openMoney();
        MainUIHdl.Instance().setMoney();
        showHide.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Undoes OpenPack. It switches to no panel, refocuses the camera on DogMgr, puts the dogs back
    /// on layer 0, empties the table, clears the selection and removes the preview dog.
    /// </summary>
    public void ClosePack()
    {
        UIManager.Instance().Switch(string.Empty);

        leftBackObj.SetActive(false);
        rightBackObj.SetActive(false);

        CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
        DogMgr.Instance().setDogLayer(0);

        // The rows are cleared on close, so the next OpenPack always starts from an empty table
        // until the package reply arrives.
        UITableEx table = SelPage.GetComponentInChildren<UITableEx>();
        table.ClearItem();

        UIGrid grid = table.gameObject.GetComponent<UIGrid>();
        grid.Reposition();

        MainUIHdl.Instance().UpdataDogInfo();

        SelObj = null;
        selItem = null;
        iteminfo = null;

        ItemNameLab.text = string.Empty;
        ItemLvLab.text = string.Empty;
        ItemInfoLab.text = string.Empty;

        if (showDog != null)
        {
            Destroy(showDog);
       }
    }

    /// <summary>
    /// Each call turns the preview by 100 × deltaTime degrees about world Y. At 60 fps that is
    /// about 1.67 degrees per call, so a held button gives about 100 degrees per second.
    /// </summary>
    void TurnLeft()
    {
        if (showDog != null)
        {
            showDog.transform.Rotate(0, Time.deltaTime * 100, 0, Space.World);
       }
    }
    /// <summary>
    /// Mirror of TurnLeft, with the negative angle.
    /// </summary>
    void TurnRight()
    {
        if (showDog != null)
        {
            showDog.transform.Rotate(0, -Time.deltaTime * 100, 0, Space.World);
       }
    }

    /// <summary>
    /// Returns to the bag panel from another screen. It refreshes money, rebuilds the rows and
    /// re-runs the selection of the current dog so the preview and wear markers are rebuilt.
    /// </summary>
    public void MakeBack()
    {
        UIManager.Instance().Switch("Panel_NewPack");

        MainUIHdl.Instance().setMoney( );
		
        SetPackItem();

        if (selectPet == 0)
        {
            SelDog1();
        }
        else if (selectPet == 1)
        {
            SelDog2();
        }
        else if (selectPet == 2)
        {
            SelDog3();
        }
    }

    /// <summary>
    /// selPet_pk is updated even when the matching SelDogN refuses because that slot has no dog.
    /// </summary>
    void OnCheckHead(UICheckButton button)
    {
        if (button.name == "Dog1")
        {
			selPet_pk = 0;
            SelDog1();
        }
        if (button.name == "Dog2")
        {
			selPet_pk = 1;
            SelDog2();
        }
        if (button.name == "Dog3")
        {
			selPet_pk = 2;
            SelDog3();
        }
    }

    /// <summary>
    /// Switches between the three main tabs by parking the other groups at x 2000 and bringing the
    /// chosen one to PagePos. EditLable gets a different sprite for each tab.
    /// </summary>
    void OnCheckMainMenu(UICheckButton button)
    {
        if (button.name == "riyong")
        {
            FurUcg.transform.localPosition = new Vector3(2000, 0, 0);
            ClothUcg.transform.localPosition = new Vector3(2000, 0, 0);

            // Only indices 0–2 exist in headUcg.buttonList. Any other selPet_pk leaves the head
            // tab unchecked.
            if ( selPet_pk >= 0 && selPet_pk <= 2 )
            {
                headUcg.Checked(headUcg.buttonList[selPet_pk]);
                headUcg.buttonList[selPet_pk].SetCheck(true);
            }
            headUcg.transform.localPosition = new Vector3(0, 0, -3);

            // Entering the articles tab always selects the HuLiBtn category.
            ItemUcg.Checked(HuLiBtn);
            HuLiBtn.SetCheck(true);

            ItemUcg.transform.localPosition = PagePos;

            EditLable.spriteName = "pic_itemEditLab1";
        }
        else if (button.name == "shipin")
        {
            FurUcg.transform.localPosition = new Vector3(2000, 0, 0);
            ItemUcg.transform.localPosition = new Vector3(2000, 0, 0);

            if ( selPet_pk >= 0 && selPet_pk <= 2 )
            {
                headUcg.Checked(headUcg.buttonList[selPet_pk]);
                headUcg.buttonList[selPet_pk].SetCheck(true);
            }
            headUcg.transform.localPosition = new Vector3(0, 0, -3);

            ClothUcg.Checked(ClothUcg.buttonList[0]);
            ClothUcg.buttonList[0].SetCheck(true);

            ClothUcg.transform.localPosition = PagePos;

            EditLable.spriteName = "pic_itemEditLab3";
        }
        else if (button.name == "jiaju")
        {
            // The furniture tab hides the dog heads and removes the preview dog, because no dog is
            // dressed there.
            ClothUcg.transform.localPosition = new Vector3(2000, 0, 0);
            ItemUcg.transform.localPosition = new Vector3(2000, 0, 0);
            headUcg.transform.localPosition = new Vector3(2000, 0, 0);

            if (showDog != null)
            {
                Destroy(showDog);
            }
            // Furniture always opens on its third sub-button.
            FurUcg.Checked(FurUcg.buttonList[2]);
            FurUcg.buttonList[2].SetCheck(true);

            FurUcg.transform.localPosition = PagePos;

            EditLable.spriteName = "pic_itemEditLab2";
        }
    }

    /// <summary>
    /// Maps the category button name to selPageType. Names not listed leave the previous
    /// selPageType in place.
    /// </summary>
    void OnCheckMenu(UICheckButton button)
    {
        if (button.name == "huli")
        {
            selPageType = 1;
        }
        else if (button.name == "treasures")
        {
            selPageType = 2;
        }
        else if (button.name == "debris")
        {
            selPageType = 4;
        }
        else if (button.name == "toushi")
        {
            selPageType = 5;
        }
        else if (button.name == "yanjing")
        {
            selPageType = 6;
        }
        else if (button.name == "xiangquan")
        {
            selPageType = 7;
        }
        else if (button.name == "yifu")
        {
            selPageType = 8;
        }
        else if (button.name == "xie")
        {
            selPageType = 9;
        }
        else if (button.name == "shafa")
        {
            selPageType = 10;
        }
        else if (button.name == "bizhi")
        {
            selPageType = 11;
        }
        else if (button.name == "diban")
        {
            selPageType = 12;
        }
        else if (button.name == "durgs")
        {
            // Drugs use code 3, outside the name order of the other branches. UseItem and useEdit
            // rely on this value.
            selPageType = 3;
        }

        // The list reference is always refreshed. The rows are rebuilt only when no package
        // request is pending.
        setShowList();

        if (!bOpen)
        {
            SetPackItem();
        }
    }
    /// <summary>
    /// selPageType picks the DogDatabase list. Any other value sets showList to null, which makes
    /// SetPackItem return at once.
    /// </summary>
    void setShowList()
    {
        if (selPageType == 1)
        {
            showList = DogDatabase.Instance().articlesList;
        }
        else if (selPageType == 2)
        {
            showList = DogDatabase.Instance().gemsList;
        }
        else if (selPageType == 4)
        {
            showList = DogDatabase.Instance().debrisList;
        }
        else if (selPageType == 5)
        {
            showList = DogDatabase.Instance().myheadList;
        }
        else if (selPageType == 6)
        {
            showList = DogDatabase.Instance().myeyeList;
        }
        else if (selPageType == 7)
        {
            showList = DogDatabase.Instance().myneckList;
        }
        else if (selPageType == 8)
        {
            showList = DogDatabase.Instance().myclothingList;
        }
        else if (selPageType == 9)
        {
            showList = DogDatabase.Instance().myshoesList;
        }
        else if (selPageType == 10)
        {
            showList = DogDatabase.Instance().mySofaList;
        }
        else if (selPageType == 11)
        {
            showList = DogDatabase.Instance().myWallpaperList;
        }
        else if (selPageType == 12)
        {
            showList = DogDatabase.Instance().myFloorboardList;
        }
        else if ( selPageType == 3 )
        {
            showList = DogDatabase.Instance().drugsList ;
        }
        else
        {
            showList = null;
        }
    }
    /// <summary>
    /// Shows the total item count over the bag capacity. For example 37 items in a 60-slot bag show
    /// "37/60".
    /// </summary>
    void setNum()
    {
        ItemNumLab.text = DogDatabase.Instance().getAllItemNum() + "/" + DogDatabase.Instance().mainUser.myPackNum;
    }

    /// <summary>
    /// Rebuilds the table from showList. Each entry with a known catalogue entry becomes a row that
    /// is tinted, labelled and marked, and whose SelectPackScript points back to this object.
    /// Afterwards the selection and detail labels are cleared, because the old rows are gone.
    /// </summary>
    public void SetPackItem()
    {
        if (showList == null)
        {
            return;
        }
        UITableEx table = SelPage.GetComponentInChildren<UITableEx>();
        table.ClearItem();

        UIGrid grid = table.gameObject.GetComponent<UIGrid>();
        grid.Reposition();

        // Index only advances for rows actually added, so names stay contiguous (PackItem0,
        // PackItem1, …) even when entries are skipped.
        int Index = 0;

        foreach (ItemBaseInfo item in showList)
        {
            ItemBase itembase = DogDatabase.Instance().getItemBase(item.id);
            // Entries whose id has no catalogue entry are left out of the table but stay in
            // showList.
            if (itembase == null)
            {
                continue;
            }
            GameObject itemobj = table.AddItem("PackItem" + Index);

            UILabel[] labels = itemobj.GetComponentsInChildren<UILabel>();
            UISlicedSprite[] spirits = itemobj.GetComponentsInChildren<UISlicedSprite>();

            foreach (UISlicedSprite tSpirit in spirits)
            {
                if (tSpirit.name == "TexItemPic")
                {
                    tSpirit.spriteName = "item_" + itembase.id;
                }
                if (tSpirit.name == "TexItemBack")
                {
                    tSpirit.spriteName = "pic_itemback";

                    // For wearables, a p4 smaller than the sync time turns the background red.
                    // Otherwise, if p5 is set and is not the selected dog's id, it turns grey.
                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        if (item.p4 < RunMgr.Instance().GetSyncTime())
                        {
                            tSpirit.color = new Color(0.9f, 0, 0, 1.0f);
                        }
                        else if (item.p5 > 0 && item.p5 != DogDatabase.Instance().mainUser.dogs[selectPet])
                        {
                            tSpirit.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
                        }
                    }

                    // For furniture, expiry is read from p3 instead of p4.
                    if (selPageType >= 10 && selPageType <= 12)
                    {
                        if (item.p3 < RunMgr.Instance().GetSyncTime())
                        {
                            tSpirit.color = new Color(0.9f, 0, 0, 1.0f);
                        }
                    }
                }
            }

            foreach (UILabel tLabel in labels)
            {
                if (tLabel.name == "Label_num")
                {
                    tLabel.text = "x" + item.num;
                }
                // Level labels are only written for wearables. Other rows keep whatever the row
                // template holds.
                if ((selPageType >= 5 && selPageType <= 9) && tLabel.name == "Label_lv")
                {
                    tLabel.text = "+" + item.lv;
                }
            }

            UISprite[] uis = itemobj.GetComponentsInChildren<UISprite>();
            foreach (UISprite ui in uis)
            {
                // Every new row starts without the selection highlight. selPackItem turns it on
                // later.
                if (ui.name == "ItemSel")
                {
                    ui.enabled = false;
                }

                // For wearables, ItemUse is on when p5 > 0. For furniture it is on when p1 == 1.
                // Other categories leave the template's state.
                if (ui.name == "ItemUse")
                {
                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        if (item.p5 > 0)
                        {
                            ui.enabled = true;
                        }
                        else
                        {
                            ui.enabled = false;
                        }
                    }
                    if (selPageType >= 10 && selPageType <= 12)
                    {
                        if (item.p1 == 1)
                        {
                            ui.enabled = true;
                        }
                        else
                        {
                            ui.enabled = false;
                        }
                    }
                }
            }

            SelectPackScript tsps = itemobj.GetComponent<SelectPackScript>();
            // Links the row to its data and to this object. selPackItem later reads packitem from
            // this component.
            tsps.packitem = item;
            tsps.target = gameObject;
            Index++;
        }

        // Repositioned again after adding, because the earlier Reposition ran on an empty table.
        grid.Reposition();

        var pan = SelPage.GetComponentInChildren<UIDraggablePanel>();
        // Refreshes the draggable panel's bounds and scrolls it back to the start for the new row
        // set.
        pan.gameObject.SendMessage("UpdateTransforms");
        pan.ResetPosition();

        SelObj = null;
        selItem = null;
        iteminfo = null;

        ItemNameLab.text = string.Empty;
        ItemLvLab.text = string.Empty;
        ItemInfoLab.text = string.Empty;

        // The days bar hides until a row is selected again.
        showDay.SetActiveRecursively(false);
    }

    /// <summary>
    /// Puts MainSys back where useEdit or useFur saved it.
    /// </summary>
    public void resetCam()
    {
        MainSys.transform.localPosition = MainSysPos;
        MainSys.transform.localEulerAngles = MainSysRote;
    }
    /// <summary>
    /// Leaves furniture placement. It returns to the bag panel, brings mainUI back, aborts any
    /// placement in progress and restores MainSys.
    /// </summary>
    void ReturnUse()
    {
        UIManager.Instance().Switch("Panel_NewPack");
        mainUI.transform.localPosition = new Vector3(0, 0, 0);

        FurnitureData.Instance().AbortPutFurni();

        // When the guide is at ID 9 step 7, leaving placement advances and runs the guide.
        if (DogDatabase.Instance().mainUser.GuideID == 9 && DogDatabase.Instance().mainUser.GuideStep == 7)
        {
            UserGuide.Instance().SetGuide();
            UserGuide.Instance().RunGuide();
        }

        MainSys.transform.localPosition = MainSysPos;
        MainSys.transform.localEulerAngles = MainSysRote;
    }

    /// <summary>
    /// Refreshes the tint and wear marker of the existing rows for the newly selected dog, without
    /// rebuilding the table.
    /// </summary>
    void setClothUse()
    {
        UITableEx table = SelPage.GetComponentInChildren<UITableEx>();

        ArrayList items = table.GetList();

        foreach (GameObject item in items)
        {
            SelectPackScript sps = item.GetComponent<SelectPackScript>();

            // Rows without packitem data are skipped, so only item rows are recoloured.
            if (sps.packitem == null)
            {
                continue;
            }

            UISlicedSprite[] slices = item.GetComponentsInChildren<UISlicedSprite>();
            foreach (UISlicedSprite ui in slices)
            {
                if (ui.name == "TexItemBack")
                {
                    ui.spriteName = "pic_itemback";
                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        // The colour is reset to white first, so a row that was grey for the
                        // previous dog clears when this dog is the wearer.
                        ui.color = new Color(1f, 1f, 1f, 1.0f);
                        if (sps.packitem.p4 < RunMgr.Instance().GetSyncTime())
                        {
                            ui.color = new Color(0.9f, 0, 0, 1.0f);
                        }
                        else if (sps.packitem.p5 > 0 && sps.packitem.p5 != DogDatabase.Instance().mainUser.dogs[selectPet])
                        {
                            ui.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
                        }
                    }
                }
            }

            UISprite[] uis = item.GetComponentsInChildren<UISprite>();
            foreach (UISprite ui in uis)
            {
                if (ui.name == "ItemUse")
                {
                    // The marker here tests p5 != 0. SetPackItem tests p5 > 0, so the two differ
                    // only for negative p5.
                    if (sps.packitem.p5 != 0)
                    {
                        ui.enabled = true;
                    }
                    else
                    {
                        ui.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the existing rows after a furniture change. The ItemUse marker follows p1 != 0.
    /// Background colours are only rewritten when the current page is 5–9.
    /// </summary>
    public void setFurUse()
    {
        UITableEx table = SelPage.GetComponentInChildren<UITableEx>();

        ArrayList items = table.GetList();

        foreach (GameObject item in items)
        {
            SelectPackScript sps = item.GetComponent<SelectPackScript>();

            if (sps.packitem == null)
            {
                continue;
            }

            UISlicedSprite[] slices = item.GetComponentsInChildren<UISlicedSprite>();
            foreach (UISlicedSprite ui in slices)
            {
                if (ui.name == "TexItemBack")
                {
                    ui.spriteName = "pic_itemback";
                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        if (sps.packitem.p4 < RunMgr.Instance().GetSyncTime())
                        {
                            ui.color = new Color(0.9f, 0, 0, 1.0f);
                        }
                        else
                        {
                            ui.color = new Color(1f, 1f, 1f, 1.0f);
                        }
                    }
                }
            }

            UISprite[] uis = item.GetComponentsInChildren<UISprite>();
            foreach (UISprite ui in uis)
            {
                if (ui.name == "ItemUse")
                {
                    if (sps.packitem.p1 != 0)
                    {
                        ui.enabled = true;
                    }
                    else
                    {
                        ui.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up the three head buttons. In visit mode it reads the visited user's dog list;
    /// otherwise it reads mainUser.dogs ids greater than 0. Slots with no dog are deactivated.
    /// </summary>
    void setDogHead()
    {
        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
            {
                for (int i = 0; i < 3; i++)
                {
                    // With 2 visited dogs, heads 0 and 1 are filled and head 2 is hidden.
                    if (i < DogDatabase.Instance().visitInfo.dogs.Count)
                    {
                        DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];
                        DogHead[i].SetActiveRecursively(true);
                        if (info != null)
                        {
                            UITexture sot = DogHead[i].GetComponentInChildren<UITexture>();
                            Texture tex;

                            // The head picture is loaded by veins value from
                            // Resources/Texture/MainHead.
                            tex = Resources.Load("Texture/MainHead/mainhead_" + info.veins, typeof(Texture2D)) as Texture;
                            // The material is cloned before setting the texture, so each head
                            // shows its own picture instead of all sharing the last one loaded.
                            Material ma = Instantiate(sot.material) as Material;
                            ma.SetTexture("_MainTex", tex);
                            sot.material = ma;

                            UICheckButton button = DogHead[i].GetComponent<UICheckButton>();
                            if (button != null)
                            {
                                // sex 1 picks one sprite pair for the button states. Any other
                                // value picks the other pair.
                                if (info.sex == 1)
                                {
                                    button.uncheckSprite = "btn_pethead_mnor";
                                    button.checkedSprite = "btn_pethead_mpre";
                                }
                                else
                                {
                                    button.uncheckSprite = "btn_pethead_wnor";
                                    button.checkedSprite = "btn_pethead_wpre";
                                }
                            }
                            // Also sets the visible sprite straight away, because changing the
                            // button's sprite names alone may not repaint it.
                            UISlicedSprite uis = DogHead[i].GetComponentInChildren<UISlicedSprite>();
                            if (uis != null)
                            {
                                if (info.sex == 1)
                                {
                                    uis.spriteName = "btn_pethead_mnor";
                                }
                                else
                                {
                                    uis.spriteName = "btn_pethead_wnor";
                                }
                            }
                        }
                    }
                    else
                    {
                        DogHead[i].SetActiveRecursively(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    // A dog id of 0 or below marks an empty slot.
                    if (DogDatabase.Instance().mainUser.dogs[i] > 0)
                    {
                        DogHead[i].SetActiveRecursively(true);
                        // GetDog may return null. The head stays active, but its texture and
                        // sprites are left unchanged.
                        DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
                        if (info != null)
                        {
                            UITexture sot = DogHead[i].GetComponentInChildren<UITexture>();
                            Texture tex;

                            tex = Resources.Load("Texture/MainHead/mainhead_" + info.veins, typeof(Texture2D)) as Texture;
							Material ma = Instantiate(sot.material) as Material;
							ma.SetTexture("_MainTex", tex);
							sot.material = ma;

                            UICheckButton button = DogHead[i].GetComponent<UICheckButton>();
                            if (button != null)
                            {
                                if (info.sex == 1)
                                {
                                    button.uncheckSprite = "btn_pethead_mnor";
                                    button.checkedSprite = "btn_pethead_mpre";
                                }
                                else
                                {
                                    button.uncheckSprite = "btn_pethead_wnor";
                                    button.checkedSprite = "btn_pethead_wpre";
                                }
                            }
                            UISlicedSprite uis = DogHead[i].GetComponentInChildren<UISlicedSprite>();
                            if (uis != null)
                            {
                                if (info.sex == 1)
                                {
                                    uis.spriteName = "btn_pethead_mnor";
                                }
                                else
                                {
                                    uis.spriteName = "btn_pethead_wnor";
                                }
                            }
                        }
                    }
                    else
                    {
                        DogHead[i].SetActiveRecursively(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Selects slot 0 only if a dog exists there. Outside visit mode it also re-marks the clothing
    /// rows for that dog. SelDog2 and SelDog3 do the same for slots 1 and 2.
    /// </summary>
    void SelDog1()
    {
        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
            {
                // Visit mode only needs at least one visited dog and never re-marks rows, since
                // the visitor's own clothes are not being changed.
                if (DogDatabase.Instance().visitInfo.dogs.Count > 0)
                {
                    selectPet = 0;
                    setDogCloth();
                }
            }
            else
            {
                if (DogDatabase.Instance().mainUser.dogs[0] > 0)
                {
                    selectPet = 0;
                    setDogCloth();

                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        setClothUse();
                    }
                }
            }
        }
    }

    void SelDog2()
    {
        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
            {
                if (DogDatabase.Instance().visitInfo.dogs.Count > 1)
                {
                    selectPet = 1;
                    setDogCloth();
                }
            }
            else
            {
                if (DogDatabase.Instance().mainUser.dogs[1] > 0)
                {
                    selectPet = 1;
                    setDogCloth();

                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        setClothUse();
                    }
                }
            }
        }
    }

    void SelDog3()
    {
        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
            {
                if (DogDatabase.Instance().visitInfo.dogs.Count > 2)
                {
                    selectPet = 2;
                    setDogCloth();
                }
            }
            else
            {
                if (DogDatabase.Instance().mainUser.dogs[2] > 0)
                {
                    selectPet = 2;
                    setDogCloth();

                    if (selPageType >= 5 && selPageType <= 9)
                    {
                        setClothUse();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the preview dog for selectPet from a fresh DogInfo holding only the appearance
    /// fields. It is placed beside MainSys and turned toward the camera.
    /// </summary>
    void setDogCloth()
    {
        DogInfo info;
        if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
        {
            info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selectPet];
        }
        else
        {
            info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selectPet]);
        }
        // When the dog cannot be found, the old preview is kept and nothing is rebuilt.
        if (info == null)
        {
            return;
        }

        if (showDog != null)
        {
            Destroy(showDog);
        }
        // The preview is built from a new DogInfo holding only appearance fields, so stats and
        // needs on the preview are defaults.
        DogInfo newInfo = new DogInfo();
        newInfo.race_id = info.race_id;
        newInfo.veins = info.veins;
        newInfo.body_decoration = info.body_decoration;
        newInfo.head_decoration = info.head_decoration;
        newInfo.eye_decoration = info.eye_decoration;
        newInfo.neck_decoration = info.neck_decoration;
        newInfo.foot_decoration = info.foot_decoration;
        newInfo.level = info.level;
        newInfo.half = info.half;
        newInfo.HindVeinsId = info.HindVeinsId;
        newInfo.ForeVeinsId = info.ForeVeinsId;
        newInfo.BodyVeinsId = info.BodyVeinsId;
        newInfo.ChangeColor = info.ChangeColor;
        
        showDog = DogMgr.CreateNoAIDog( newInfo, 0);

        // Puts the preview at MainSys's x and z, just above the floor (y 0.07).
        Vector3 vec = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
        showDog.transform.position = vec;
        // Faces the camera, then moves 0.3 units along the dog's own x axis and turns 60 degrees
        // away.
        showDog.transform.LookAt(MainCam.transform);
        showDog.transform.Translate(0.3f, 0, 0);
        showDog.transform.Rotate(0, -60f,0);
        // Keeps only the yaw, so the tilt that LookAt adds toward a higher camera is removed and
        // the dog stands upright.
        Vector3 vec2 = new Vector3(0, showDog.transform.eulerAngles.y, 0);
        showDog.transform.eulerAngles = vec2;
        petNoAiCtrl pc = showDog.GetComponent<petNoAiCtrl>();

        pc.SetAniMode(WrapMode.Loop);
        pc.PlayAni("stand");
        showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
    }
    /// <summary>
    /// Fills the detail labels for the selected row and, for wearables and furniture, shows the
    /// remaining days as text and as a bar.
    /// </summary>
    void setItemInfo()
    {
        if (selItem == null)
        {
            return;
        }
        ItemNameLab.text = selItem.name;
        if (selItem.dressinglv > 0)
        {
            ItemLvLab.text = "Lv" + selItem.dressinglv;
        }
        else
        {
            ItemLvLab.text = string.Empty;
        }

        string infoStr = string.Empty;
        // Types 6–10 list stat bonuses. The checks read the catalogue's p1/p2, but the printed
        // numbers come from the owned instance, and the third line prints the catalogue's p3.
        if (selItem.type >= 6 && selItem.type <= 10)
        {
            if (selItem.p2 > 0)
            {
                infoStr += "     速度+" + iteminfo.p2 + "  ";
            }
            if (selItem.p1 > 0)
            {
                infoStr += "  耐力+" + iteminfo.p1 + "\n";
            }
            if (selItem.p3 > 0)
            {
                infoStr += "     魅力+" + selItem.p3 + "\n";
            }
        }
        else if (selItem.type >= 1 && selItem.type <= 4)
        {
            if (selItem.p1 > 0)
            {
                infoStr += "     饥饱+" + selItem.p1 + "\n";
            }
            if (selItem.p2 > 0)
            {
                infoStr += "     口渴+" + selItem.p2 + "\n";
            }
            if (selItem.p3 > 0)
            {
                infoStr += "     清洁+" + selItem.p3 + "\n";
            }
            if (selItem.p4 > 0)
            {
                infoStr += "     开心+" + selItem.p4 + "\n";
            }
        }
        else if (selItem.type == 81)
        {
            infoStr = string.Empty;
        }
        else
        {
            infoStr = selItem.intro;
        }

        ItemInfoLab.text = infoStr;

        if (selPageType >= 5 && selPageType <= 9)
        {
            showDay.SetActiveRecursively(true);
            // Days left = (expiry − sync time) / 86400, floored at 0. For example 200000 seconds
            // left gives day 2.
            float tm = iteminfo.p4 - RunMgr.Instance().GetSyncTime();
            if (tm < 0)
            {
                tm = 0;
            }
            int day = (int)(tm / (24 * 3600));
            ItemDay.text = day + "天";
            // The bar spans 91 units at full validity. 15 days left of 30 gives 91 × 15 / 30 =
            // 45.5.
            float x = 91f * day /  selItem.validity;
            DaySpr.transform.localScale = new Vector3(x, 20, 1);
        }
        else if (selPageType >= 10 && selPageType <= 12)
        {
            showDay.SetActiveRecursively(true);
            float tm = iteminfo.p3 - RunMgr.Instance().GetSyncTime();
            if (tm < 0)
            {
                tm = 0;
            }
            int day = (int)(tm / (24 * 3600));
            ItemDay.text = day + "天";
            float x = 91f * day / selItem.validity;
            DaySpr.transform.localScale = new Vector3(x, 20, 1);
        }
        else
        {
            showDay.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Called with a row object. It moves the highlight to that row, then loads its owned item and
    /// catalogue entry and fills the detail labels.
    /// </summary>
    void selPackItem(GameObject packitem)
    {
        if (SelObj != null)
        {
            UISprite[] uis = SelObj.GetComponentsInChildren<UISprite>();
            foreach (UISprite ui in uis)
            {
                if (ui.name == "ItemSel")
                {
                    ui.enabled = false;
                }
            }
        }
        SelObj = packitem;
        UISprite[] uis1 = SelObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite ui in uis1)
        {
            if (ui.name == "ItemSel")
            {
                ui.enabled = true;
            }
        }
        SelectPackScript ccs = packitem.GetComponent<SelectPackScript>();
        iteminfo = ccs.packitem;
        // iteminfo must be set on the row. A row without packitem would fail here.
        selItem = DogDatabase.Instance().getItemBase(iteminfo.id);
        setItemInfo();
    }

    /// <summary>
    /// Opens the sell dialog for the selected row. It refuses, with a dialog, when the item is worn
    /// (wearables with p5 != 0) or placed (furniture with p1 == 1).
    /// </summary>
    void OpenSell()
    {
        if (SelObj == null)
        {
            return;
        }
        if (selPageType >= 5 && selPageType <= 9 && iteminfo.p5 != 0)
        {
            UIManager.Instance().setDialogMessage("不能卖掉正在穿着中的服装");
            return;
        }
        if (selPageType >= 10 && selPageType <= 12 && iteminfo.p1 == 1)
        {
            UIManager.Instance().setDialogMessage("不能卖掉正在摆放中的家具");
            return;
        }
        SellPage.SetActiveRecursively(true);
        sellObjNum = 1;
        selObjMaxNum = iteminfo.num;
        sellNumLab.text = sellObjNum.ToString();
        // The sale price is a tenth of the catalogue price, truncated. For example 3 × 55 / 10
        // gives 16.
        int price = (int)(sellObjNum * selItem.price / 10);
        sellPriceLab.text = price.ToString();

        sellNameLab.text = selItem.name;
    }

    void CloseSell()
    {
        SellPage.SetActiveRecursively(false);
    }

    /// <summary>
    /// Raises the count by one, up to selObjMaxNum, and recomputes the price the same way OpenSell
    /// does.
    /// </summary>
    void setSellAdd()
    {
        if (sellObjNum < selObjMaxNum)
        {
            sellObjNum++;
            sellNumLab.text = sellObjNum.ToString();
            int price = (int)(sellObjNum * selItem.price / 10);
            sellPriceLab.text = price.ToString();
        }
    }
    /// <summary>
    /// Jumps straight to the full owned quantity.
    /// </summary>
    void setSellMax()
    {
        sellObjNum = selObjMaxNum;
        sellNumLab.text = sellObjNum.ToString();
        int price = (int)(sellObjNum * selItem.price / 10);
        sellPriceLab.text = price.ToString();
    }

    /// <summary>
    /// Lowers the count by one, never below 1.
    /// </summary>
    void setSellReduce()
    {
        if (sellObjNum > 1)
        {
            sellObjNum--;
            sellNumLab.text = sellObjNum.ToString();
            int price = (int)(sellObjNum * selItem.price / 10);
            sellPriceLab.text = price.ToString();
        }
    }
    void setSellMin()
    {
        sellObjNum = 1;
        sellNumLab.text = sellObjNum.ToString();
        int price = (int)(sellObjNum * selItem.price / 10);
        sellPriceLab.text = price.ToString();
    }

    /// <summary>
    /// Posts the selected sid and the chosen count to /Shop/sell. GetSell applies the reply.
    /// </summary>
    void SellObj()
    {
        if (DogDatabase.Instance() != null)
        {
            WWWForm form = new WWWForm();

            form.AddField("itemSid", iteminfo.sid);
            form.AddField("num", sellObjNum);
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

            WebNetwork.Instance().Request("/Shop/sell", form, GetSell);
            UIManager.Instance().setSendWait(true);
        }
    }

    void GetSell(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                // The money total is taken from the server, not computed here.
                DogDatabase.Instance().mainUser.money = (int)cmd.data[ "totalMoney"];
                MainUIHdl.Instance().setMoney();

                // The remaining count comes from the server. At 0 or below, the item is dropped
                // from both showList and DogDatabase before the rows are rebuilt.
                int sy = (int)cmd.data[ "currentNum"];
                iteminfo.num = sy;
                if (iteminfo.num <= 0)
                {
                    showList.Remove(iteminfo);
                    DogDatabase.Instance().removeItem(iteminfo.sid);
                }

                SetPackItem();
                SellPage.SetActiveRecursively(false);

                DogDatabase.Instance().setUserLevel( cmd.data[ "userLv" ] );
                setNum();

                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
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

    /// <summary>
    /// The edit button does different things per category. 1–4 jump to the shop, 5–9 open the
    /// upgrade screen for the selected wearable, and 10 enters furniture selection. Other
    /// categories do nothing.
    /// </summary>
    void useEdit()
    {
        if ((selPageType >= 1) && (selPageType <= 4))
        {
            ClosePack();
            NewShopScript.Instance().OpenShop();
        }
        else if (selPageType >= 5 && selPageType <= 9)
        {
            if (selItem == null)
            {
                UIManager.Instance().setDialogMessage("请先选择需要强化的服装");
                return;
            }
            // The preview dog is only removed when MakeScript reports that its screen opened.
            if (MakeScript.Instance().OpenMake(iteminfo.id, iteminfo.lv, iteminfo.sid))
            {
                Destroy(showDog);
            }
        }
        else if (selPageType == 10)
        {
            // MainSys is saved here so ReturnUse or resetCam can restore it after the room camera
            // moves.
            MainSysPos = MainSys.transform.localPosition;
            MainSysRote = MainSys.transform.localEulerAngles;

            UIManager.Instance().Switch("Panel_useFur");
            mainUI.transform.localPosition = new Vector3(2000, 0, 0);

            FurnitureData.Instance().BeginSelectFurni();
        }
    }
    /// <summary>
    /// Dispatches the use button on selPageType. Debris (4) has no action.
    /// </summary>
    void UseItem()
    {
        if (selItem == null)
        {
            return;
        }

        if (selPageType >= 1 && selPageType <= 2)
        {
            UseArtiItem();
        }
        else if (selPageType >= 5 && selPageType <= 9)
        {
            useCloth();
        }
        else if (selPageType == 10)
        {
            useFur();
        }
        else if (selPageType >= 11 && selPageType <= 12)
        {
            useRoomFur();
        }
        else if (selPageType == 3)
        {
            useDrugs();
        }
    }
    /// <summary>
    /// Handles sofa-page furniture. An unplaced item (p1 == 0) that has expired (p3 before sync
    /// time) triggers a repair offer; otherwise it starts placement mode. A placed item only gets
    /// the repair offer when expired, and is otherwise left alone.
    /// </summary>
    void useFur()
    {
        if ( iteminfo.p1 == 0 )
        {
            if ( iteminfo.p3 < RunMgr.Instance( ).GetSyncTime( ) )
            {
                string text = string.Empty;
                if ( selItem.gold > 0 )
                {
                    // The repair cost is in gold when the catalogue's gold is above 0, otherwise
                    // in silver at the catalogue price.
                    text = "这件家具已经过期,是否花费" + selItem.gold + "个金币修理?";
                }
                else
                {
                    text = "这件家具已经过期,是否花费" + selItem.price + "个银币修理?";
                }
                UIManager.Instance( ).MsgBoxYesNo ( text, sendRepair );
                return;
            }
            MainSysPos = MainSys.transform.localPosition;
            MainSysRote = MainSys.transform.localEulerAngles;

            UIManager.Instance().Switch("Panel_useFur");
            mainUI.transform.localPosition = new Vector3(2000, 0, 0);
            FurnitureData.Instance().BeginPutFurni(iteminfo);
        }
        else
        {
            if (iteminfo.p3 < RunMgr.Instance().GetSyncTime())
            {
                string text = string.Empty;
                if (selItem.gold > 0)
                {
                    text = "这件家具已经过期,是否花费" + selItem.gold + "个金币修理?";
                }
                else
                {
                    text = "这件家具已经过期,是否花费" + selItem.price + "个银币修理?";
                }
                UIManager.Instance().MsgBoxYesNo(text, sendRepair);
                return;
            }
        }
    }

    /// <summary>
    /// Wallpaper and floor items are swapped through the server. operation is 1 when the item is
    /// not in use (p1 == 0) and 0 when it is. An unused expired item gets a repair offer instead.
    /// </summary>
    void useRoomFur()
    {
        int operation = 0;
        if ( iteminfo.p1 == 0 )
        {
            if ( iteminfo.p3 < RunMgr.Instance( ).GetSyncTime( ) )
            {
                string text = string.Empty;
                if ( selItem.gold > 0 )
                {
                    text = "这件家具已经过期,是否花费" + selItem.gold + "个金币修理?";
                }
                else
                {
                    text = "这件家具已经过期,是否花费" + selItem.price + "个银币修理?";
                }
                UIManager.Instance( ).MsgBoxYesNo ( text, sendRepair );
                return;
            }
            operation = 1;
        }

        // Catalogue types 17, 18 and 19 map to slots 20, 21 and 22. Any other type keeps slot 20.
        int slot = 20;

        //20墙纸；21地毯；22地板
        if ( selItem.type == 17 )
        {
            slot = 20;
        }
        if ( selItem.type == 18 )
        {
            slot = 21;
        }
        if ( selItem.type == 19 )
        {
            slot = 22;
        }

        // OnPutFurni handles the reply.
        WWWForm form = new WWWForm();

        form.AddField ( "itemSid", iteminfo.sid );
        form.AddField ( "psnId", slot );
        form.AddField ( "operation", operation );
        form.AddField ( "session_id", DogDatabase.Instance().accInfo.session_id );

        WebNetwork.Instance().Request ( "/Home/changeFurniture", form, OnPutFurni );
        UIManager.Instance().setSendWait ( true );
    }

    void OnPutFurni ( bool ok, string text )
    {
        // The wait overlay is cleared first, so the early returns below still leave it cleared.
        UIManager.Instance().setSendWait (false);
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand (text);
            if (cmd.status == 0)
            {
                int sid = ( int ) cmd.data[ "itemSid" ];
                int itemId = ( int ) cmd.data[ "itemId" ];
                int psnId = ( int ) cmd.data[ "psnId" ];
                int operation = ( int ) cmd.data[ "operation" ];

                // The item named in the reply must exist locally, along with its catalogue entry.
                // Otherwise the reply is ignored, including task and gift updates.
                ItemBaseInfo info = DogDatabase.Instance().getItem(sid);
                if (info == null)
                {
                    return;
                }

                ItemBase itembase = DogDatabase.Instance().getItemBase(itemId);
                if (itembase == null)
                {
                    return;
                }
                int itemId2 = 0;
                // On a put, the new item is marked used in slot psnId, and the item it replaced
                // (replaceId) is freed. The slot in mainUser.furns then points to the new sid.
                if (operation == 1)
                {
                    info.p1 = 1;
                    info.p2 = psnId;
                    int replaceId = ( int ) cmd.data[ "replaceId" ];

                    ItemBaseInfo info2 = DogDatabase.Instance().getItem(replaceId);
                    if (info2 != null)
                    {
                        info2.p1 = 0;
                        info2.p2 = 0;
                    }
                    // mainUser.furns is indexed by psnId, so psnId must be a valid slot index.
                    furnsInfo finfo = ( furnsInfo ) DogDatabase.Instance().mainUser.furns[psnId];
                    finfo.itemId = itemId;
                    finfo.sid = sid;

                    setFurUse();
                    itemId2 = itemId;
                }
                else if (operation == 0)
                {
                    info.p1 = 0;
                    info.p2 = 0;
                    furnsInfo finfo = ( furnsInfo ) DogDatabase.Instance().mainUser.furns[psnId];
                    finfo.itemId = 0;
                    finfo.sid = 0;

                    setFurUse();
                }
                // Updates the room visual for slots 20–22 with itemId2: the new item on a put, 0
                // on a removal.
                if (psnId == 20)
                {
                    FurnitureData.Instance().setWallpaper(itemId2);
                }
                if (psnId == 21)
                {
                   FurnitureData.Instance().setCarpet( itemId2 );
                }
                if (psnId == 22)
                {
                   FurnitureData.Instance().setFloorboard( itemId2 );
                }

                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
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

    /// <summary>
    /// Feeds the selected drug to the selected dog. Only health below 0 sends /Pet/takePill. Health
    /// 0 and health above 0 each show a message instead.
    /// </summary>
    void useDrugs()
    {
        DogInfo info = DogDatabase.Instance().GetDog ( DogDatabase.Instance().mainUser.dogs [ selectPet ] );

        if (info.health == 0)
        {
            UIManager.Instance().MsgBoxOK("狗狗处于健康状态，不需要喂药哦！");
        }
        else if (info.health < 0)
        {
            WWWForm form = new WWWForm ( );

            form.AddField ( "itemSid", iteminfo.sid );
            form.AddField ( "petId", DogDatabase.Instance().mainUser.dogs [ selectPet ] );
            form.AddField ( "session_id", DogDatabase.Instance().accInfo.session_id );

            WebNetwork.Instance().Request ( "/Pet/takePill", form, GetDrugs );
            UIManager.Instance().setSendWait ( true );
        }
        else
        {
            UIManager.Instance().MsgBoxOK("狗狗已经吃过药了正在康复中，不需要喂药哦！");
        }
    }
    /// <summary>
    /// On success, applies the new health value and sets hunger, thirst, cleanliness and happiness
    /// to 100. It then refreshes the dog panel and needs, and closes the room's pack.
    /// </summary>
    void GetDrugs ( bool ok, string text )
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);

            if (cmd.status == 0)
            {
                int id = (int)cmd.data[ "petId" ];
                DogInfo info = DogDatabase.Instance().GetDog ( id );
                if (info != null)
                {
                    info.health = (int)cmd.data[ "health" ];
                    info.hungry = 100;
                    info.thirsty = 100;
                    info.clean = 100;
                    info.happy = 100;
                }
                MainUIHdl.Instance().UpdataDogInfo();
                DogNeed.Instance().checkDogNeed();
                RoomUIHdl.Instance().closePack();

                // A health of 0 returns the scene dog to a standing state: STBinder is re-enabled,
                // a get-up animation plays and the weak animation stops.
                if ( info.health == 0 )
                {
                    PetCtrl pcrtl = DogMgr.Instance ( ).Dog [ selectPet ].GetComponent <PetCtrl>();
                    STBinder stb = DogMgr.Instance ( ).Dog [ selectPet ].GetComponent <STBinder>();
                    stb.enabled = true;
                    pcrtl.PlayAni ( "lie012stand" );
                    pcrtl.StopWeakAni ( );
                }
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

    /// <summary>
    /// Consumes an article or gem. Types 1 and 2 feed or water the dog through the server, type 3
    /// starts the wash scene, and the item with id 80002 adds energy.
    /// </summary>
    void UseArtiItem()
    {
        if (selItem.type == 1)
        {
            // Feeding is skipped unless a GameObject named DogMgr with a DogMgr component is in
            // the scene.
            GameObject cct = GameObject.Find("DogMgr");
            if (cct == null)
            {
                return;
            }
            DogMgr dcc = cct.GetComponent<DogMgr>();
            if (dcc == null)
            {
                return;
            }
            FeedType = 1;
            sendFeed(iteminfo.sid);
            // The feedback text is set before the reply arrives. GetFeed clears it when the
            // request fails.
            DogMgr.Instance().showFeedOver = "饥饱 + " + selItem.p1;
            RoomUIHdl.Instance().closePack();
        }
        else if (selItem.type == 2)
        {
            GameObject cct = GameObject.Find("DogMgr");
            if (cct == null)
            {
                return;
            }
            DogMgr dcc = cct.GetComponent<DogMgr>();
            if (dcc == null)
            {
                return;
            }
            FeedType = 2;
            sendFeed(iteminfo.sid);
            DogMgr.Instance().showFeedOver = "口渴 + " + selItem.p2;
            RoomUIHdl.Instance().closePack();
        }
        else if (selItem.type == 3)
        {
            DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selectPet]);
            if (info != null)
            {
                // A dog at clean 100 is refused. Otherwise the wash target and item sid are stored
                // in DogDatabase, and the screen fades out into the loading scene "wash".
                if (info.clean == 100)
                {
                    UIManager.Instance().MsgBoxOK("这只狗狗不需要洗澡哦！");
                }
                else if (info.clean < 100 && selectPet >= 0 )
                {
                    if (DogDatabase.Instance() != null)
                    {
                        DogDatabase.Instance().bWashMine = true;
                        DogDatabase.Instance().washDog = selectPet;
                        DogDatabase.Instance().washItemID = iteminfo.sid;
                    }
                    DogDatabase.Instance().LoadingScene = "wash";
                    ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
                    ClipAlphaCtrl.Instance().FadeOut();
                }
            }
        }
        else if ( selItem.id == 80002 )
        {
        	WWWForm form = new WWWForm ( );

            form.AddField ( "itemSid", iteminfo.sid );
            form.AddField ( "petId", DogDatabase.Instance().mainUser.dogs[selectPet] );
			form.AddField ( "session_id", DogDatabase.Instance().accInfo.session_id );

            WebNetwork.Instance().Request ( "/Pet/addEnergy", form, GetAddEnergy );
            UIManager.Instance().setSendWait ( true );
        }
    }

    /// <summary>
    /// The value posted as itemSid is the owned item's sid, which is what the callers pass in.
    /// </summary>
    void sendFeed(int itemID)
    {
        WWWForm form = new WWWForm();

        form.AddField("itemSid", itemID);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

        WebNetwork.Instance().Request("/Pet/feeding", form, GetFeed);
        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// The reply can update several pets. Each entry in petStatus sets hunger, thirst and happiness
    /// for the dog with that id.
    /// </summary>
    void GetFeed(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);

            if (cmd.status == 0)
            {
                LitJson.JsonData petStatus = cmd.data["petStatus"];
                for (int i = 0; i < petStatus.Count; i++)
                {
                    int petid = (int)petStatus[i]["petId"];
                    DogInfo info = DogDatabase.Instance().GetDog(petid);
                    if (info != null)
                    {
                        info.hungry = (int)petStatus[i]["hungry"];
                        info.thirsty = (int)petStatus[i]["thirsty"];
                        info.happy = (int)petStatus[i]["happy"];
                    }
                }
                MainUIHdl.Instance().UpdataDogInfo();
                DogNeed.Instance().checkDogNeed();

                DogDatabase.Instance().setUserLevel( cmd.data[ "userLv" ] );
                // Plays the eat or drink animation chosen by FeedType, then resets FeedType.
                if (FeedType == 1)
                {
                    DogMgr.Instance().ToFeed();
                }
                else if (FeedType == 2)
                {
                    DogMgr.Instance().ToDrink();
                }
                FeedType = 0;
                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info);
                DogMgr.Instance().showFeedOver = string.Empty;
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text);
            DogMgr.Instance().showFeedOver = string.Empty;
        }
        UIManager.Instance().setSendWait(false);
    }
	
	    /// <summary>
	    /// On success, sets the dog's energy from curtEnergy and reports it. It then takes one from
	    /// the local count and rebuilds the rows.
	    /// </summary>
	    void GetAddEnergy(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);

            if (cmd.status == 0)
            {
                int petid = (int)cmd.data["petId"];
                DogInfo info = DogDatabase.Instance().GetDog(petid);
                if (info != null)
                {
                    info.energy = (int)cmd.data["curtEnergy"];
                    string str= "您的宠物"+info.name+"增加了10点行动力";
                    UIManager.Instance().setDialogMessage( str );
                }

                // The count is lowered locally rather than read from the reply. At 0 or below, the
                // item is removed from gemsList and the database.
                iteminfo.num--;
                if (iteminfo.num <= 0)
                {
                    DogDatabase.Instance().gemsList.Remove(iteminfo);
                    DogDatabase.Instance().removeItem(iteminfo.sid);
                }

                SetPackItem();
                DogDatabase.Instance().setUserLevel( cmd.data[ "userLv" ] );

                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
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

    /// <summary>
    /// Puts on or takes off the selected wearable for the selected dog. operation is 1 when nobody
    /// wears it (p5 == 0) and 0 when this dog does. An item worn by another dog is refused. An
    /// unworn expired item gets a repair offer instead.
    /// </summary>
    void useCloth()
    {
        int operation = 0;
        if (iteminfo.p5 == 0)
        {
            if (iteminfo.p4 < RunMgr.Instance().GetSyncTime())
            {
                string text = string.Empty;
                if (selItem.gold > 0)
                {
                    text = "这件衣服已经过期,是否花费" + selItem.gold + "个金币修理?";
                }
                else
                {
                    text = "这件衣服已经过期,是否花费" + selItem.price + "个银币修理?";
                }
                UIManager.Instance().MsgBoxYesNo(text, sendRepair);
                return;
            }
            operation = 1;
        }
        else
        {
            if (iteminfo.p5 > 0 && iteminfo.p5 != DogDatabase.Instance().mainUser.dogs[selectPet])
            {
                UIManager.Instance().setDialogMessage("这件衣服被其他宠物穿着中");
                return;
            }
        }
        WWWForm form = new WWWForm();

        form.AddField("petId", DogDatabase.Instance().mainUser.dogs[selectPet]);
        form.AddField("itemSid", iteminfo.sid);
        form.AddField("operation", operation);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Pet/changeClothes", form, GetUseCloth);
        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// Applies a dress change. It updates the dog's stats, moves the wearer mark (p5) between the
    /// put-on and taken-off items, writes the slot decoration, then reloads the scene dog and the
    /// preview.
    /// </summary>
    void GetUseCloth(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);

            if (cmd.status == 0)
            {
                DogDatabase.Instance().setUserLevel( cmd.data[ "userLv" ] );
                int petid = (int)cmd.data["petId"];

                DogInfo info = DogDatabase.Instance().GetDog ( petid );
                if (info == null)
                {
                    // An unknown pet id leaves without clearing the wait overlay or applying
                    // tasks.
                    return;
                }

                info.strength = (int)cmd.data["strength"];
                info.speed = (int)cmd.data["speed"];
                info.charm = (int)cmd.data["charm"];

                int idx = (int)cmd.data["putOnId"];
                int idx2 = (int)cmd.data["getOffId"];

                ItemBaseInfo putOn = DogDatabase.Instance().getItem(idx);
                ItemBaseInfo getOff = DogDatabase.Instance().getItem(idx2);

                ItemBase putOnBase = null;
                ItemBase getOffBase = null;
                int iid = 0;
                int lv = 0;

                if (putOn != null)
                {
                    putOn.p5 = petid;
                    putOnBase = DogDatabase.Instance().getItemBase(putOn.id);
                    iid = putOn.id;
                    lv = putOn.lv;
                }
                if (getOff != null)
                {
                    getOff.p5 = 0;
                    getOffBase = DogDatabase.Instance().getItemBase(getOff.id);
                }

                // The slot is taken from the put-on item's type, or from the taken-off item's type
                // if nothing was put on.
                int itype = 0;
                if (putOnBase != null)
                {
                    itype = putOnBase.type;
                }
                else if (getOffBase != null)
                {
                    itype = getOffBase.type;
                }

                // Types 6–10 map to head, eye, neck, body and foot. After a take-off only, iid and
                // lv are still 0, so the slot is cleared.
                if (itype == 6)
                {
                    info.head_decoration = iid;
                    info.head_Lv = lv;
                }
                if (itype == 7)
                {
                    info.eye_decoration = iid;
                    info.eye_Lv = lv;
                }
                if (itype == 8)
                {
                    info.neck_decoration = iid;
                    info.neck_Lv = lv;
                }
                if (itype == 9)
                {
                    info.body_decoration = iid;
                    info.body_Lv = lv;
                }
                if (itype == 10)
                {
                    info.foot_decoration = iid;
                    info.foot_Lv = lv;
                }

                DogMgr.Instance().ReloadDog(info);

                // Re-running the current dog's selection rebuilds the preview in its new clothes
                // and refreshes the wear markers.
                if (selectPet == 0)
                {
                    SelDog1();
                }
                else if (selectPet == 1)
                {
                    SelDog2();
                }
                else if (selectPet == 2)
                {
                    SelDog3();
                }

                // Guide ID 5 step 6 is advanced and run. Guide ID 7 step 7 is only advanced.
                if (DogDatabase.Instance().mainUser.GuideID == 5 && DogDatabase.Instance().mainUser.GuideStep == 6)
                {
                    UserGuide.Instance().SetGuide();
                    UserGuide.Instance().RunGuide();
                }

                if (DogDatabase.Instance().mainUser.GuideID == 7 && DogDatabase.Instance().mainUser.GuideStep == 7)
                {
                    UserGuide.Instance().SetGuide();
                }

                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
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

    /// <summary>
    /// Callback of the repair yes/no box. Only a yes posts /User/repairItem for the selected sid.
    /// </summary>
    void sendRepair(bool yes)
    {
        if (yes)
        {
            WWWForm form = new WWWForm();

            form.AddField("itemSid", iteminfo.sid);
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

            WebNetwork.Instance().Request("/User/repairItem", form, GetRepair);
            UIManager.Instance().setSendWait(true);
        }
    }
    /// <summary>
    /// A matching sid writes the new validity into p4 (types 6–10) or p3 (other types). For
    /// furniture that is in use (p1 == 1) with p2 below 20, the slot's repair time in
    /// mainUser.furns, FurnitureData and the scene object's FurniCtrl is also updated.
    /// </summary>
    void GetRepair(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                int sid = (int)cmd.data[ "itemSid"];
                // If the selection changed while waiting, the item fields and rows are left alone,
                // but money, gold, tasks and gifts are still applied.
                if (iteminfo != null && iteminfo.sid == sid)
                {
                    int Validity = (int)cmd.data[ "validity"];
                    if (selItem.type >= 6 && selItem.type <= 10)
                    {
                        iteminfo.p4 = Validity;
                    }
                    else
                    {
                        iteminfo.p3 = Validity;

                        if (iteminfo.p1 == 1 && iteminfo.p2 < 20)
                        {

                            furnsInfo finfo = (furnsInfo)DogDatabase.Instance().mainUser.furns[iteminfo.p2];
                            finfo.RepairTime = Validity;
                            // p2 indexes both mainUser.furns and FurnitureData.slotList here, so
                            // they must describe the same slot.
                            FurnitureData.Instance().slotList[iteminfo.p2].RepairTime = Validity;

                            FurniCtrl fc = FurnitureData.Instance().slotList[iteminfo.p2].furniObj.GetComponentInChildren<FurniCtrl>();
                            fc.RepairTime = Validity;

                            FurState.Instance().UpdateState();
                        }
                    }

                    SetPackItem();
                }

                DogDatabase.Instance().mainUser.money = (int)cmd.data[ "money"];
                DogDatabase.Instance().mainUser.gold = (int)cmd.data[ "gold"];
                MainUIHdl.Instance().setMoney();

                DogDatabase.Instance().setTaskOver( cmd.data[ "compMission" ] );
                DogDatabase.Instance().setGift( cmd.data[ "activeGift" ] );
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

    /// <summary>
    /// Opens the furniture tab the same way OnCheckMainMenu does for "jiaju", minus the main-menu
    /// check, so another screen can jump straight there.
    /// </summary>
    public void OpenJiaJuForBeauty()
    {
        ClothUcg.transform.localPosition = new Vector3(2000, 0, 0);
        ItemUcg.transform.localPosition = new Vector3(2000, 0, 0);
        headUcg.transform.localPosition = new Vector3(2000, 0, 0);

        if (showDog != null)
        {
            Destroy(showDog);
        }
        FurUcg.Checked(FurUcg.buttonList[2]);
        FurUcg.buttonList[2].SetCheck(true);

        FurUcg.transform.localPosition = PagePos;

        EditLable.spriteName = "pic_itemEditLab2";
    }
    /// <summary>
    /// Selects the drug category in the article group when drugBtn is assigned. Otherwise it does
    /// nothing.
    /// </summary>
    public void ToDrugGroup()
    {
        if (drugBtn != null)
        {
            ItemUcg.Checked(drugBtn);
            drugBtn.SetCheck(true);
        }
    }

    public UICheckButton HuLiBtn;
    public UICheckButton drugBtn;

    public GameObject leftBackObj;
    public GameObject rightBackObj;
	
	/// <summary>
	/// Index 0–2 of the head button to check when a wearable or article tab opens. OpenPack seeds
	/// it from MainUIHdl.SelPet, and OnCheckHead updates it.
	/// </summary>
	public int selPet_pk = 0;
}
