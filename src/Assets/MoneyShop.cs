/*
 * Shows an in-game shop with three tabbed pages (gold, silver, gems) and a buy dialog with a
 * quantity picker. ReqMoney asks the server for the goods list. GetMoney stores that list in
 * DogDatabase and rebuilds the rows on every page, leaving each page inactive until OpenShop or
 * OnCheckMenu shows one. Selecting a row through selShopItem fills the detail labels and records
 * the entry that OpenBuy, the quantity stepper methods and buyItem then read. A purchase reply
 * refreshes the player's money and gold.
 */
using UnityEngine;

public class MoneyShop : MonoBehaviour
{
	public GameObject GoldPage;
	public GameObject SilverPage;
	public GameObject GemsPage;
	
	public GameObject BuyPage;
	public UILabel buyNumLab;
	public UILabel buyPriceLab;
	public UILabel buyNameLab;
	
	public UILabel ItemNameLab;
	public UILabel ItemLvLab;
	public UILabel ItemInfoLab;
	public UISprite buyType;
	
	/// <summary>
	/// SelPage is the page now shown. Switching code moves the old page to x 2000, deactivates it
	/// and brings the new one into place.
	/// </summary>
	public GameObject SelPage;
	/// <summary>
	/// SelObj is the highlighted row object, whose child sprite named ItemSel is turned on while
	/// the row is selected. Null means nothing is selected, and then OpenBuy does nothing.
	/// </summary>
	public GameObject SelObj;
	public UICheckGroup menuUcg;
	
	/// <summary>
	/// Shop entry of the selected row, copied from its SelectBuyScript. Its money, gold and price
	/// fields decide the buy dialog's limit and total.
	/// </summary>
	public ShopItemInfo shopiteminfo;
	
	public GameObject showHide;
	
	/// <summary>
	/// Item definition looked up for the selected entry. buyItem and setItemInfo return early while
	/// it is null.
	/// </summary>
	private ItemBase selItem;
	/// <summary>
	/// While the buy dialog is open, the stepper methods keep buyNum between 1 and buyNumMax.
	/// </summary>
	private int buyNum;
	private int buyNumMax;
	
	public static MoneyShop g_MoneyShop = null;
		
	void Awake()
	{ 
		// Set in Awake so Instance returns this component. Before Awake runs, Instance returns
		// null.
		g_MoneyShop = this;
	}
	
	void Start() 
	{
		
	}
	
	void Update() {}

	public static MoneyShop Instance()
	{
		return g_MoneyShop;
	}
	
	public GameObject rightObj;
	
	public void ReqMoney()
	{
		// Returns quietly when the database singleton is absent, since the session id comes from
		// it.
		if (DogDatabase.Instance() == null)
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id );
		// The reply arrives later in GetMoney; nothing here waits for it.
		WebNetwork.Instance().Request( "/Mall/listGoods", form, GetMoney);
	}
	
	void GetMoney( bool ok, string text )
	{
		if( ok )
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			
			if ( cmd.status == 0 )
			{
				// The three lists are stored first because the SetShop methods below build their
				// rows from DogDatabase, not from this response.
				DogDatabase.Instance().AddShopGold( cmd.data["gold"] );
				DogDatabase.Instance().AddShopSilver( cmd.data["money"] );
				DogDatabase.Instance().AddShopGems( cmd.data["gem"] );			
				
				SetShopGold();
				SetShopSilver();
				SetShopGems();
				
				// The database flag is cleared only once the list has loaded. It stays set if the
				// request or the status check fails.
				DogDatabase.Instance().reqMoney = false;
				
				// Mission completion and gift data come with this response, as they do with
				// purchase replies.
				DogDatabase.Instance().setTaskOver( cmd.data["compMission"] );
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				// On a non-zero status the server's info text is shown. On transport failure
				// (below) the raw reply text is shown instead.
				UIManager.Instance().MsgBoxOK( cmd.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );	
		}
	}
	
	public void OpenShop()
	{
		UIManager.Instance().SlideIn( SlideType.SLIDE_RIGHT, "Panel_MoneyShop" );
		
		MainUIHdl.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
		
		// Hides the page shown last, unless it is already the gold page, which the next lines
		// reactivate anyway.
		if ( SelPage != null && SelPage != GoldPage )
		{
			SelPage.transform.localPosition = new Vector3(2000, 0, 0);
			SelPage.SetActiveRecursively(false);
		}
		
		GoldPage.SetActiveRecursively(true);
		// Opening always starts on the gold page at the origin, while tab switches place pages at
		// y -55.
		SelPage = GoldPage;
		SelPage.transform.localPosition = new Vector3(0, 0, 0);
		
		// Removes the highlight left on a row from the last visit and forgets that row, so OpenBuy
		// returns early until a new row is chosen.
		if ( SelObj != null )
		{
			UISprite[] sprList = SelObj.GetComponentsInChildren<UISprite>();
			foreach(UISprite spr in sprList)
			{
				if ( spr.name == "ItemSel" )
				{
					spr.enabled = false;
				}
			}
			SelObj = null;
		}
		
		// Checks the first menu button so the check group's state matches the gold page just
		// shown.
		menuUcg.Checked(menuUcg.buttonList[0]);
		menuUcg.buttonList[0].SetCheck(true);
		
        // showHide is moved to 2000,2000 here, and InOver puts it back at the origin.
        showHide.transform.localPosition = new Vector3(2000, 2000, 0);
	}
	
	void InOver()
	{
		// Refreshes the main UI's money display once the shop is in place.
		MainUIHdl.Instance().openMoney();
		MainUIHdl.Instance().setMoney();
		
		showHide.transform.localPosition = new Vector3(0, 0, 0);
	}
	
	public void CloseShop()
	{
		// SelPage must be non-null here, as OpenShop leaves it. The page is moved aside,
		// deactivated and forgotten so the next OpenShop starts from no page.
		SelPage.transform.localPosition = new Vector3(2000, 0, 0);
		SelPage.SetActiveRecursively(false);
		SelPage = null;
		
		UIManager.Instance().Switch(string.Empty);
		CamCtrl.Instance().setFocus( DogMgr.Instance().gameObject );
		
		// Restores the dog layer that OpenShop set to 10.
		DogMgr.Instance().setDogLayer(0);
		
		MainUIHdl.Instance().UpdataDogInfo();
	}
	
	/// <summary>
	/// Handles a tab click by button name ("gold", "silver" or "gems"); any other name changes
	/// nothing. Each branch removes the row highlight, hides the current page, shows the chosen
	/// page at y -55, resets its scroll and clears the selection and detail labels.
	/// </summary>
	void OnCheckMenu( UICheckButton button )
	{
		if ( button.name == "gold" )
		{
			if ( SelObj != null )
			{
				UISprite[] sprList = SelObj.GetComponentsInChildren<UISprite>();
				foreach(UISprite spr in sprList)
				{
					if ( spr.name == "ItemSel" )
					{
						spr.enabled = false;
					}
				}
			}
			
			if ( SelPage != null )
			{
				SelPage.transform.localPosition = new Vector3(2000, 0, 0);
				SelPage.SetActiveRecursively(false);
			}
			
			GoldPage.SetActiveRecursively(true);
			SelPage = GoldPage;	
			SelPage.transform.localPosition = new Vector3(0, -55, 0);
            
			// UpdateTransforms is sent before ResetPosition so the draggable panel recomputes its
			// bounds from the rows now active, then scrolls back to its start.
			UIDraggablePanel parenet = GoldPage.GetComponentInChildren<UIDraggablePanel>();
			parenet.gameObject.SendMessage("UpdateTransforms");
			parenet.ResetPosition();
			
			// With the selection cleared, OpenBuy does nothing until a row on the new page is
			// picked.
			SelObj = null;
			selItem = null;
			ItemNameLab.text = string.Empty;
			ItemLvLab.text = string.Empty;
			ItemInfoLab.text = string.Empty;
				
		}
		else if ( button.name == "silver" )
		{
			if ( SelObj != null )
			{
				UISprite[] sprList = SelObj.GetComponentsInChildren<UISprite>();
				foreach(UISprite spr in sprList)
				{
					if ( spr.name == "ItemSel" )
					{
						spr.enabled = false;
					}
				}
			}
			
			if ( SelPage != null )
			{
				SelPage.transform.localPosition = new Vector3(2000, 0, 0);
				SelPage.SetActiveRecursively(false);
			}
			
			SilverPage.SetActiveRecursively(true);
			SelPage = SilverPage;	
			SelPage.transform.localPosition = new Vector3(0, -55, 0);
            
			UIDraggablePanel parenet = SilverPage.GetComponentInChildren<UIDraggablePanel>();
			parenet.gameObject.SendMessage("UpdateTransforms");
			parenet.ResetPosition();
			
			
			SelObj = null;
			selItem = null;
			ItemNameLab.text = string.Empty;
			ItemLvLab.text = string.Empty;
			ItemInfoLab.text = string.Empty;
		}
		else if ( button.name == "gems" )
		{
			if ( SelObj != null )
			{
				UISprite[] sprList = SelObj.GetComponentsInChildren<UISprite>();
				foreach(UISprite spr in sprList)
				{
					if ( spr.name == "ItemSel" )
					{
						spr.enabled = false;
					}
				}
			}
			
			if ( SelPage != null )
			{
				SelPage.transform.localPosition = new Vector3(2000, 0, 0);
				SelPage.SetActiveRecursively(false);
			}
			
			GemsPage.SetActiveRecursively(true);
			SelPage = GemsPage;	
			SelPage.transform.localPosition = new Vector3(0, -55, 0);
            
			UIDraggablePanel parenet = GemsPage.GetComponentInChildren<UIDraggablePanel>();
			parenet.gameObject.SendMessage("UpdateTransforms");
			parenet.ResetPosition();
		
			SelObj = null;
			selItem = null;
			ItemNameLab.text = string.Empty;
			ItemLvLab.text = string.Empty;
			ItemInfoLab.text = string.Empty;
				
		}
	}
	
	/// <summary>
	/// Rebuilds the gold page's rows from shopGoldList, skipping ids that have no ItemBase. Each
	/// row gets the picture "item_" plus the id, the item name, a price of "￥" plus the entry's
	/// money at a fixed spot, a hidden currency sprite, the highlight off, and a SelectBuyScript
	/// linked back here. The grid is repositioned before and after filling, and the draggable panel
	/// is reset.
	/// </summary>
	void SetShopGold()
	{
		UITableEx tableEx= GoldPage.GetComponentInChildren<UITableEx>();
		tableEx.ClearItem();
		
		{
			UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
		
		foreach ( ShopItemInfo shopitem in DogDatabase.Instance().shopGoldList )
		{
			ItemBase item = DogDatabase.Instance().getItemBase( shopitem.id );
			if ( item == null )
			{
				continue;
			}
			
			// Each row is keyed by the entry id as a string.
			GameObject obj = tableEx.AddItem(shopitem.id.ToString());
			
			UILabel[] lab = obj.GetComponentsInChildren<UILabel>();
			UISlicedSprite[] sliced = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach( UISlicedSprite spr in sliced )
			{
				if ( spr.name == "TexItemPic" )
				{
					spr.spriteName = "item_" + item.id;
				}
				if ( spr.name == "TexItemBack" )
				{
					spr.spriteName = "pic_itemback";
				}
			}
			
			foreach( UILabel lb in lab)
			{
				if ( lb.name == "Label_name" )
				{
					lb.text = item.name;
				}
				if ( lb.name == "Label_price" )
				{
					lb.transform.localPosition = new Vector3(-40, -15, -4);
					// Gold entries show the money field with a currency sign, where the other
					// pages use the price field.
					lb.text = "￥"+shopitem.money;
				}
			}
			
			UISprite[] spr2 = obj.GetComponentsInChildren<UISprite>();
			foreach( UISprite spr in spr2)
			{
				if ( spr.name == "Sprite_money" )
				{
					spr.enabled = false;
				}
				if ( spr.name == "ItemSel" )
				{
					spr.enabled = false;
				}
			}
			
			SelectBuyScript select = obj.GetComponent<SelectBuyScript>();
			// The row keeps its shop entry and a link back here; selShopItem later reads both from
			// the clicked row.
			select.shopitem = shopitem;
			select.target = this.gameObject;
		}
		
		{
			UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
		UIDraggablePanel parenet = GoldPage.GetComponentInChildren<UIDraggablePanel>();
		parenet.gameObject.SendMessage("UpdateTransforms");
		parenet.ResetPosition();
		
		// The page ends inactive; OpenShop or OnCheckMenu reactivates it when it is shown.
		GoldPage.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Same build as SetShopGold, but from shopSilverList: the price label shows the entry's price,
	/// and the currency sprite is set to pic_gold instead of hidden.
	/// </summary>
	void SetShopSilver()
	{	
		UITableEx tableEx= SilverPage.GetComponentInChildren<UITableEx>();
		tableEx.ClearItem();
		
		{
			UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
		
		foreach ( ShopItemInfo shopitem in DogDatabase.Instance().shopSilverList )
		{
			ItemBase item = DogDatabase.Instance().getItemBase( shopitem.id );
			if ( item == null )
			{
				continue;
			}
			
			GameObject obj = tableEx.AddItem(shopitem.id.ToString());
			
			UILabel[] lab = obj.GetComponentsInChildren<UILabel>();
			UISlicedSprite[] sliced = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach( UISlicedSprite spr in sliced )
			{
				if ( spr.name == "TexItemPic" )
				{
					spr.spriteName = "item_" + item.id;
				}
				if ( spr.name == "TexItemBack" )
				{
					spr.spriteName = "pic_itemback";
				}
			}
			
			foreach( UILabel lb in lab)
			{
				if ( lb.name == "Label_name" )
				{
					lb.text = item.name;
				}
				if ( lb.name == "Label_price" )
				{
					lb.text = shopitem.price.ToString();
				}
			}
			
			UISprite[] spr2 = obj.GetComponentsInChildren<UISprite>();
			foreach( UISprite spr in spr2)
			{
				if ( spr.name == "Sprite_money" )
				{
					spr.spriteName = "pic_gold";
				}
				if ( spr.name == "ItemSel" )
				{
					spr.enabled = false;
				}
			}
			
			SelectBuyScript select = obj.GetComponent<SelectBuyScript>();
			select.shopitem = shopitem;
			select.target = this.gameObject;
		}
		
		{
			UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
		UIDraggablePanel parenet = SilverPage.GetComponentInChildren<UIDraggablePanel>();
		parenet.gameObject.SendMessage("UpdateTransforms");
		parenet.ResetPosition();
		
		SilverPage.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Same build as SetShopSilver, reading shopGemsList and filling GemsPage.
	/// </summary>
	void SetShopGems()
	{	
		
		UITableEx tableEx= GemsPage.GetComponentInChildren<UITableEx>();
		tableEx.ClearItem();
		
		{
			UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
		
		foreach ( ShopItemInfo shopitem in DogDatabase.Instance().shopGemsList )
		{
			ItemBase item = DogDatabase.Instance().getItemBase( shopitem.id );
			if ( item == null )
			{
				continue;
			}
			
			GameObject obj = tableEx.AddItem(shopitem.id.ToString());
			
			UILabel[] lab = obj.GetComponentsInChildren<UILabel>();
			UISlicedSprite[] sliced = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach( UISlicedSprite spr in sliced )
			{
				if ( spr.name == "TexItemPic" )
				{
					spr.spriteName = "item_" + item.id;
				}
				if ( spr.name == "TexItemBack" )
				{
					spr.spriteName = "pic_itemback";
				}
			}
			
			foreach( UILabel lb in lab)
			{
				if ( lb.name == "Label_name" )
				{
					lb.text = item.name;
				}
				if ( lb.name == "Label_price" )
				{
					lb.text = shopitem.price.ToString();
				}
			}
			
			UISprite[] spr2 = obj.GetComponentsInChildren<UISprite>();
			foreach( UISprite spr in spr2)
			{
				if ( spr.name == "Sprite_money" )
				{
					spr.spriteName = "pic_gold";
				}
				if ( spr.name == "ItemSel" )
				{
					spr.enabled = false;
				}
			}
			
			SelectBuyScript select = obj.GetComponent<SelectBuyScript>();
			select.shopitem = shopitem;
			select.target = this.gameObject;
		}
		
		{
			UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
		UIDraggablePanel parenet = GemsPage.GetComponentInChildren<UIDraggablePanel>();
		parenet.gameObject.SendMessage("UpdateTransforms");
		parenet.ResetPosition();
		
		GemsPage.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Moves the highlight from the previous row to the clicked one, then reads that row's
	/// SelectBuyScript to set shopiteminfo, look up selItem and fill the detail labels. If the
	/// lookup finds no item, selItem becomes null and setItemInfo leaves the labels as they were.
	/// </summary>
	void selShopItem( GameObject shopitem )
	{
		if ( SelObj != null )
		{
			UISprite[] sprList = SelObj.GetComponentsInChildren<UISprite>();
			foreach(UISprite spr in sprList)
			{
				if ( spr.name == "ItemSel" )
				{
					spr.enabled = false;
				}
			}
		}
		SelObj = shopitem;
		
		UISprite[] sprList2 = SelObj.GetComponentsInChildren<UISprite>();
		foreach(UISprite spr in sprList2)
		{
			if ( spr.name == "ItemSel" )
			{
				spr.enabled = true;
			}
		}
		
		SelectBuyScript select = shopitem.GetComponent<SelectBuyScript>();
		
		shopiteminfo = select.shopitem;
		selItem = DogDatabase.Instance().getItemBase( select.shopitem.id );
		setItemInfo();
	}
	
	/// <summary>
	/// Opens the buy dialog at quantity 1 and works out the largest quantity allowed. Entries with
	/// money above 0 allow only 1. Otherwise the player's gold is divided by the entry's gold, or
	/// by its price when gold is 0: 250 gold at price 30 gives 250/30 = 8. A result below 1 (20
	/// gold at price 30 gives 0) is raised to 1, so at least one can always be chosen.
	/// </summary>
	void OpenBuy()
	{
		if ( SelObj == null )
		{
			return;
		}
		
		BuyPage.SetActiveRecursively(true);
		
		buyNum = 1;
		buyNumLab.text = buyNum.ToString();
		buyNameLab.text = selItem.name;

		if ( shopiteminfo.money > 0 )
		{
			buyNumMax = 1;
			buyType.spriteName = "pic_gold";
		}
		else
		{
			buyNumMax = 1;
			if ( shopiteminfo.gold > 0 )
			{
				buyNumMax = DogDatabase.Instance().mainUser.gold/shopiteminfo.gold;
			}
			else if ( shopiteminfo.price > 0 )
			{
				buyNumMax = DogDatabase.Instance().mainUser.gold/shopiteminfo.price;
			}
			buyType.spriteName = "pic_gold";
		}
		
		if ( buyNumMax < 1 )
		{
			buyNumMax = 1;
		}
		
		// The total is quantity times gold when the entry has a gold cost, else quantity times
		// price; at quantity 3 and gold 50 it shows 150.
		int buyprice = buyNum*shopiteminfo.price;
		if( shopiteminfo.gold > 0)
		{
			buyprice = buyNum*shopiteminfo.gold;
		}
		
		buyPriceLab.text = buyprice.ToString();
		
	}
	
	void CloseBuy()
	{
		BuyPage.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Adds one while below buyNumMax, then redraws the count and the total using OpenBuy's rule
	/// (gold when set, else price).
	/// </summary>
	void setBuyAdd()
	{
		if ( buyNum < buyNumMax )
		{
			buyNum ++;
			buyNumLab.text = buyNum.ToString();
			int buyprice = buyNum*shopiteminfo.price;
			if( shopiteminfo.gold > 0)
			{
				buyprice = buyNum*shopiteminfo.gold;
			}
			buyPriceLab.text = buyprice.ToString();
		}
	}
	
	/// <summary>
	/// Jumps to buyNumMax and recomputes the total the same way.
	/// </summary>
	void setBuyMax()
	{
		buyNum = buyNumMax;
		buyNumLab.text = buyNum.ToString();
		int buyprice = buyNum*shopiteminfo.price;
		if( shopiteminfo.gold > 0)
		{
			buyprice = buyNum*shopiteminfo.gold;
		}
		buyPriceLab.text = buyprice.ToString();
	}
	
	/// <summary>
	/// Removes one only while above 1, so the count never drops below 1.
	/// </summary>
	void setBuyReduce()
	{
		if ( buyNum > 1 )
		{
			buyNum --;
			buyNumLab.text = buyNum.ToString();
			int buyprice = buyNum*shopiteminfo.price;
			if( shopiteminfo.gold > 0)
			{
				buyprice = buyNum*shopiteminfo.gold;
			}
			buyPriceLab.text = buyprice.ToString();
		}
	}
	
	/// <summary>
	/// Resets the quantity to 1 and redraws the total.
	/// </summary>
	void setBuyMin()
	{
		buyNum = 1;
		buyNumLab.text = buyNum.ToString();
		int buyprice = buyNum*shopiteminfo.price;
		if( shopiteminfo.gold > 0)
		{
			buyprice = buyNum*shopiteminfo.gold;
		}
		buyPriceLab.text = buyprice.ToString();
	}
	
	/// <summary>
	/// Sends the selected entry id and buyNum to the purchase endpoint and shows the wait
	/// indicator, which GetBuy hides on every path. Nothing is sent when no item is selected or its
	/// type is 100.
	/// </summary>
	void buyItem()
	{
		if ( selItem == null )
		{
			return;
		}
		if ( selItem.type == 100 )
		{
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField( "id", shopiteminfo.id );
		form.AddField( "num", buyNum );
		form.AddField( "session_id", DogDatabase.Instance().accInfo.session_id );
		
		WebNetwork.Instance().Request( "/Mall/buy", form, GetBuy);
		UIManager.Instance().setSendWait(true);
	}
	
	void GetBuy( bool ok, string text )
	{
		if( ok )
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			
			if ( cmd.status == 0 )
			{
				// The server's current money and gold replace the local values, then the main UI
				// redraws them.
				DogDatabase.Instance().mainUser.money = (int)cmd.data["currentMoney"];
				DogDatabase.Instance().mainUser.gold = (int)cmd.data["currentGold"];
				MainUIHdl.Instance().setMoney();
				
				DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
				
				// The buy dialog closes only on success; after an error message it stays open with
				// its quantity.
				BuyPage.SetActiveRecursively(false);
				UIManager.Instance().setDialogMessage("购买成功");

				DogDatabase.Instance().setTaskOver( cmd.data["compMission"] );
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK( cmd.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );	
		}
		// Runs after success, server error and transport failure alike, ending the wait begun in
		// buyItem.
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Shows the selected item's name, "Lv" plus its dressinglv, and its intro text.
	/// </summary>
	void setItemInfo()
	{
		if ( selItem == null )
		{
			return;
		}
		ItemNameLab.text = selItem.name;
		ItemLvLab.text = "Lv"+selItem.dressinglv;
		
		string txt = string.Empty;
		{
			txt = selItem.intro;
		}
		ItemInfoLab.text = txt;
	}
}
