/*
 * Runs the shop panel: it fetches the goods catalogue from the server, fills a scrolling table
 * with the items of the chosen category, previews the selected item on a temporary dog model or
 * furniture object in the scene, and sends purchase requests. Button callbacks set selPageType,
 * which setShowList maps to one of DogDatabase's lists and SetShopItem renders. Selecting a row
 * stores selItem and shopiteminfo, which the quantity handlers and buyItem then read. The five
 * decoration fields carry a pending outfit across calls to setDogCloth, so preview picks build on
 * each other until a main-menu switch or OpenShop resets them. In GAMESTATE_VISIT prices come from
 * giftprice, items without one are hidden, and purchases go to the gift endpoint; a successful
 * clothing purchase chains a second request that dresses the selected dog.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;

public class NewShopScript : MonoBehaviour {
	public GameObject MainSys;
	public GameObject MainCam;
	public GameObject SelPage;
	public GameObject BuyPage;
	public GameObject showDog;
	public GameObject BuyVipPage;
	public UILabel	vipInfoLab;
	public UILabel	buyNumLab;
	public UILabel	buyPriceLab;
	public UILabel	buyNameLab;
	public UILabel	ItemNameLab;
	public UILabel	ItemLvLab;
	public UILabel	ItemInfoLab;
	public UISprite	buyType;
	public GameObject SelObj;
	public UICheckGroup headUcg;
	public UICheckGroup menuUcg;
	public UICheckGroup ItemUcg;
	public UICheckGroup ClothUcg;
	public UICheckGroup FurUcg;
	public UICheckButton shipin;
	public ShopItemInfo shopiteminfo;
	/// <summary>
	/// Catalogue entry of the selected row, fetched with getItemBase from the row's ShopItemInfo
	/// id. It is null until a row is picked and is cleared whenever the table is rebuilt.
	/// </summary>
	private ItemBase		selItem;
	/// <summary>
	/// Quantity in the buy dialog. OpenBuy and OpenVipBuy reset it to 1, and the add and reduce
	/// handlers keep it between 1 and buyNumMax.
	/// </summary>
	private int				buyNum;
	/// <summary>
	/// Largest quantity the buy dialog allows. OpenBuy sets it to the balance divided by the unit
	/// price, clamped to 1..99.
	/// </summary>
	private int				buyNumMax;
	/// <summary>
	/// Holds a SelShopPage value as an int. Several checks compare it against ranges such as
	/// ITEM_HAT..ITEM_SHOES, so those checks depend on the enum's numeric order.
	/// </summary>
	private int				selPageType = (int)SelShopPage.ITEM_ARTICLE;
	/// <summary>
	/// Index 0 to 2 of the dog being previewed or dressed. Only SelDog1 to SelDog3 set it, and each
	/// does so only after confirming that slot holds a dog.
	/// </summary>
	private int				selectPet;
	/// <summary>
	/// Points at the DogDatabase list itself, because the assignment copies the reference and not
	/// the elements.
	/// </summary>
	private	ArrayList		showList;
	public GameObject showHide;
	public	GameObject		rightObj;
	public	GameObject		leftObj;
	public	GameObject		leftBackObj;
	public	GameObject		rightBackObj;
	public	GameObject		TZObj;
	/// <summary>
	/// Position used for whichever submenu group is visible. Hidden groups are moved off screen to
	/// x = 2000 instead of being deactivated.
	/// </summary>
	private	Vector3			PagePos = new Vector3(80f,-75f,-5f);
	private	UILabel			tzName;
	/// <summary>
	/// The numbering matters: 5 to 9 are the wearable pages, where rows get the ItemTest marker and
	/// selection dresses the preview dog, and 5 to 12 are the pages whose rows enable all their
	/// sliced sprites.
	/// </summary>
	public	enum SelShopPage
	{
		ITEM_ARTICLE = 1,
		ITEM_BOOK = 2,
		ITEM_TREASURES = 3,
		ITEM_VIP = 4,
		ITEM_HAT = 5,
		ITEM_GLASSES = 6,
		ITEM_CHAIN = 7,
		ITEM_CLOTHS = 8, 
		ITEM_SHOES = 9,
		ITEM_FURNITURE = 10,
		ITEM_WALLPAPER = 11,
		ITEM_FLOORBOARD = 12,
		ITEM_DURGS = 13,
	}
	/// <summary>
	/// These five item ids form the pending preview outfit. A value of 0 tells setDogCloth to fall
	/// back to the real dog's own item in that slot.
	/// </summary>
	private	int				body_decoration;	//身体装饰
	private	int				head_decoration;		//头装饰
	private	int				eye_decoration;		//眼装饰
	private	int				neck_decoration;		//项装饰
	private	int				foot_decoration;		//足装饰
	
	/// <summary>
	/// One head button per dog slot. Index i shows dog i of the visited user or of mainUser.dogs.
	/// </summary>
	public GameObject[] DogHead = new GameObject[3];
	public	static	NewShopScript	g_NewShopScript = null;
	/// <summary>
	/// Stores this component in the static field so Instance() returns the most recently awakened
	/// shop.
	/// </summary>
	void Awake () { g_NewShopScript = this; }
	// Use this for initialization
	void Start () {
		// Runs before the DogDatabase null check because setDogHead makes that check itself.
		setDogHead();
		if(DogDatabase.Instance() == null)
			return;
		// The catalogue is requested only while reqShop is set, and GetShop clears the flag on
		// success, so later Starts reuse the cached lists.
		if(DogDatabase.Instance().reqShop == true)
			ReqShop();
		// Shifts the two side panels by widthChange in opposite directions. For example, with
		// widthChange 40 the right panel sits at x = -40 and the left panel at x = 40.
		if(rightObj != null && DogDatabase.Instance() != null)
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange,0,0);
		if(leftObj != null && DogDatabase.Instance() != null)
			leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange,0,0);
		leftBackObj.SetActive(false);
		rightBackObj.SetActive(false);
		TZObj.SetActive(false);
		// TZObj must contain a child named TaozhuangName that carries a UILabel, because checkTZ
		// writes the label through tzName.
		tzName = TZObj.transform.FindChild("TaozhuangName").GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static NewShopScript Instance() { return g_NewShopScript; }
	
	////////////////////////////////////////////
	//商城部分
	public	void	ReqShop()
	{
		if(DogDatabase.Instance() == null)
			return;
		
		//请求商品列表
		WWWForm form = new WWWForm();
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		// The request is asynchronous. GetShop receives the transport result and the response text
		// later.
		WebNetwork.Instance().Request( "/Shop/listAllGoods", form,
			new ProtoCallback(GetShop));
	}
	
	/// <summary>
	/// Handles three outcomes. When ok is false, text holds the transport error and is shown. When
	/// status is nonzero, the server's info is shown. Otherwise DogDatabase fills the per-category
	/// lists that setShowList reads.
	/// </summary>
	private	void	GetShop(bool ok, string text)
	{
		if(ok == true)
		{
			CmdBase CurCmd = DogProtocol.GetCommand(text);
			
			if(CurCmd.status == 0)
			{
				DogDatabase.Instance().AddAllShop(CurCmd);
				DogDatabase.Instance().reqShop = false;
				
				//任务相关
				DogDatabase.Instance().setTaskOver(CurCmd.data["compMission"]);
				DogDatabase.Instance().setGift(CurCmd.data["activeGift"]);
			}
			else
			{
				//弹出错误消息
				UIManager.Instance().MsgBoxOK(CurCmd.info);
			}
		}
		else
		{
			//弹出错误消息
			UIManager.Instance().MsgBoxOK(text);
		}
	}
	
	//OpenShop
	public	void	OpenShop()
	{
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_Shop");
		leftBackObj.SetActive(true);
		rightBackObj.SetActive(true);
		TZObj.SetActive(false);
		// Clears the pending outfit so the first preview starts from the dog's real decorations.
		body_decoration = 0;
		head_decoration = 0;
		eye_decoration = 0;
		neck_decoration = 0;
		foot_decoration = 0;
		// Clears the selection on whichever main UI matches the game state, either VisitMain or
		// MainUIHdl.
		if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			VisitMain.Instance().clearSel();
		}
		else
		{
			MainUIHdl.Instance().clearSel();
		}
		// Puts the dogs on layer 10 while the shop is open. CloseShop restores layer 0.
		DogMgr.Instance().setDogLayer(10);
		menuUcg.Checked(menuUcg.buttonList[2]);
		menuUcg.buttonList[2].SetCheck(true);
		// Parks every submenu group and showHide off screen. showHide stays there until InOver
		// moves it back to the origin.
		headUcg.transform.localPosition = new Vector3(2000,0,0);
		FurUcg.transform.localPosition = new Vector3(2000,0,0);
		ClothUcg.transform.localPosition = new Vector3(2000,0,0);
		showHide.transform.localPosition = new Vector3(2000,2000,0);
	}
	
	void InOver()
	{
		// Shows and refreshes the money display on the UI that matches the game state, then undoes
		// the off-screen parking of showHide.
		if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			VisitMain.Instance().openMoney();
			VisitMain.Instance().setMoney();
		}
		else
		{
			MainUIHdl.Instance().openMoney();
			MainUIHdl.Instance().setMoney();
		}
		showHide.transform.localPosition = new Vector3(0,0,0);
	}
	
	//CloseShop
	public	void	CloseShop()
	{
		UIManager.Instance().Switch("");
		leftBackObj.SetActive(false);
		rightBackObj.SetActive(false);
		TZObj.SetActive(false);
		
		// Hands the camera back to the DogMgr object and restores layer 0, reversing what OpenShop
		// set.
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
		DogMgr.Instance().setDogLayer(0);
		// Empties the item table so the next open starts with no stale rows. Reposition lays out
		// the now-empty grid.
		UITableEx item_tab = SelPage.GetComponentInChildren<UITableEx>();
		item_tab.ClearItem();
		UIGrid grid = item_tab.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			VisitMain.Instance().UpdataDogInfo();
		}
		else
		{
			MainUIHdl.Instance().UpdataDogInfo();
		}
		
		// Clears the info labels and destroys any preview object, because the next open rebuilds
		// both from scratch.
		ItemNameLab.text = "";
		ItemLvLab.text = "";
		ItemInfoLab.text = "";
		if(showDog != null)
		{
			Destroy(showDog);
		}
		// Also called after row selections that may have sent wallpaper, carpet or floor ids to
		// FurnitureData.
		FurnitureData.Instance().UpdateFur();
	}
	
	/// <summary>
	/// Picks the second main-menu button. OpenClothPage and OpenTrePage preselect fixed button
	/// indices in the same way.
	/// </summary>
	void OpenCloth()
	{
		
		menuUcg.Checked(menuUcg.buttonList[1]);
		menuUcg.buttonList[1].SetCheck(true);
	}
	
	void OpenClothPage()
	{
		ClothUcg.Checked(ClothUcg.buttonList[3]);
		ClothUcg.buttonList[3].SetCheck(true);
	}
	void OpenTrePage()
	{
		ItemUcg.Checked(ItemUcg.buttonList[1]);
		ItemUcg.buttonList[1].SetCheck(true);
	}
	/// <summary>
	/// Dispatches on the button's GameObject name, so the head buttons must be named Dog1, Dog2 and
	/// Dog3 exactly.
	/// </summary>
	void OnCheckHead(UICheckButton button)
	{
		if(button.name == "Dog1")
		{
			SelDog1();
		}
		if(button.name == "Dog2")
		{
			SelDog2();
		}
		if(button.name == "Dog3")
		{
			SelDog3();
		}
	}
	void OnCheckMainMenu(UICheckButton button)
	{
		// Each main-menu switch discards the pending outfit, so picks from a previous visit to the
		// clothing page do not carry over.
		body_decoration = 0;
		head_decoration = 0;
		eye_decoration = 0;
		neck_decoration = 0;
		foot_decoration = 0;
		// Each branch hides the other groups by moving them to x = 2000. "riyong" and "jiaju" also
		// destroy the preview, while "shipin" leaves the existing preview in place.
		if(button.name == "riyong")
		{
			FurUcg.transform.localPosition = new Vector3(2000,0,0);
			ClothUcg.transform.localPosition = new Vector3(2000,0,0);
			headUcg.transform.localPosition = new Vector3(2000,0,0);
			if(showDog != null)
			{
				Destroy(showDog);
			}
			ItemUcg.Checked(ItemUcg.buttonList[0]);
			ItemUcg.buttonList[0].SetCheck(true);
			ItemUcg.transform.localPosition = PagePos;
		}
		else if(button.name == "shipin")
		{
			FurUcg.transform.localPosition = new Vector3(2000,0,0);
			ItemUcg.transform.localPosition = new Vector3(2000,0,0);
			headUcg.Checked(headUcg.buttonList[0]);
			headUcg.buttonList[0].SetCheck(true);
			// The head selector goes to (0,0,-3) rather than PagePos, so it sits apart from the
			// clothing category group.
			headUcg.transform.localPosition = new Vector3(0,0,-3);
			ClothUcg.Checked(ClothUcg.buttonList[0]);
			ClothUcg.buttonList[0].SetCheck(true);
			ClothUcg.transform.localPosition = PagePos;
		}
		else if(button.name == "jiaju")
		{
			ClothUcg.transform.localPosition = new Vector3(2000,0,0);
			ItemUcg.transform.localPosition = new Vector3(2000,0,0);
			headUcg.transform.localPosition = new Vector3(2000,0,0);
			if(showDog != null)
			{
				Destroy(showDog);
			}
			FurUcg.Checked(FurUcg.buttonList[2]);
			FurUcg.buttonList[2].SetCheck(true);
			FurUcg.transform.localPosition = PagePos;
		}
	}
	
	/// <summary>
	/// Maps a category button name to its page. An unrecognised name keeps the previous
	/// selPageType, and the list is still rebuilt from it.
	/// </summary>
	void OnCheckMenu ( UICheckButton button )
	{
		if(button.name == "huli")
		{
			selPageType = (int)SelShopPage.ITEM_ARTICLE;
		}
		else if(button.name == "shouce")
		{
			selPageType = (int)SelShopPage.ITEM_BOOK;
		}
		else if(button.name == "treasures")
		{
			selPageType = (int)SelShopPage.ITEM_TREASURES;
		}
		else if(button.name == "vip")
		{
			selPageType = (int)SelShopPage.ITEM_VIP;
		}
		else if(button.name == "toushi")
		{
			selPageType = (int)SelShopPage.ITEM_HAT;
		}
		else if(button.name == "yanjing")
		{
			selPageType = (int)SelShopPage.ITEM_GLASSES;
		}
		else if(button.name == "xiangquan")
		{
			selPageType = (int)SelShopPage.ITEM_CHAIN;
		}
		else if(button.name == "yifu")
		{
			selPageType = (int)SelShopPage.ITEM_CLOTHS;
		}
		else if(button.name == "xie")
		{
			selPageType = (int)SelShopPage.ITEM_SHOES;
		}
		else if(button.name == "shafa")
		{
			selPageType = (int)SelShopPage.ITEM_FURNITURE;
		}
		else if(button.name == "bizhi")
		{
			// The wallpaper and floor pages have no object preview; selecting on them changes the
			// room through FurnitureData instead.
			selPageType = (int)SelShopPage.ITEM_WALLPAPER;
			if(showDog != null)
			{
				Destroy(showDog);
			}
		}
		else if(button.name == "diban")
		{
			selPageType = (int)SelShopPage.ITEM_FLOORBOARD;
			if(showDog != null)
			{
				Destroy(showDog);
			}
		}
		else if(button.name == "durgs")
		{
			selPageType = (int)SelShopPage.ITEM_DURGS;
		}
		// setShowList must run before SetShopItem, because SetShopItem renders whatever list
		// showList holds.
		TZObj.SetActive(false);
		FurnitureData.Instance().UpdateFur();
		setShowList();
		SetShopItem();
	}
	
	/// <summary>
	/// Falls back to null only when selPageType is outside 1..13. In that case SetShopItem returns
	/// without touching the table.
	/// </summary>
	private	void	setShowList()
	{
		if(selPageType == (int)SelShopPage.ITEM_ARTICLE)
		{
			showList = DogDatabase.Instance().shopArticlesList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_BOOK)
		{
			showList = DogDatabase.Instance().handbooksList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_TREASURES)
		{
			showList = DogDatabase.Instance().treasuresList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_VIP)
		{
			showList = DogDatabase.Instance().vipList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_HAT)
		{
			showList = DogDatabase.Instance().headList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_GLASSES)
		{
			showList = DogDatabase.Instance().eyeList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_CHAIN)
		{
			showList = DogDatabase.Instance().neckList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_CLOTHS)
		{
			showList = DogDatabase.Instance().clothingList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_SHOES)
		{
			showList = DogDatabase.Instance().shoesList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_FURNITURE)
		{
			showList = DogDatabase.Instance().shopSofaList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_WALLPAPER)
		{
			showList = DogDatabase.Instance().shopWallpaperList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_FLOORBOARD)
		{
			showList = DogDatabase.Instance().shopFloorboardList;
		}
		else if(selPageType == (int)SelShopPage.ITEM_DURGS)
		{
			showList = DogDatabase.Instance().shopDrugsList;
		}
		else
		{
			showList = null;
		}
	}
	
	private	void	SetShopItem()
	{
		if(showList == null)
			return;
		
		UITableEx item_tab = SelPage.GetComponentInChildren<UITableEx>();
		item_tab.ClearItem();
		UIGrid grid = item_tab.gameObject.GetComponent<UIGrid>();
		grid.Reposition();
		// k counts only the rows actually added, so row names stay contiguous (ShopItem0,
		// ShopItem1, …) even when entries are skipped.
		int k = 0;
		foreach(ShopItemInfo info in showList)
		{
			ItemBase item = DogDatabase.Instance().getItemBase(info.id);
			// Entries with no catalogue item are skipped. This guarantees that every row built
			// here resolves to a non-null ItemBase later.
			if(item == null)
				continue;
			if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				// In visit mode a giftprice of 0 means the item cannot be gifted, so it gets no
				// row.
				if(info.giftprice == 0)
					continue;
			}
			GameObject draw = item_tab.AddItem("ShopItem" + k.ToString());
			
			UILabel[] labels = draw.GetComponentsInChildren<UILabel>();
			UISlicedSprite[] images = draw.GetComponentsInChildren<UISlicedSprite>();
			foreach(UISlicedSprite image in images)
			{
				if(image.name == "TexItemPic")
				{
					// The sprite name is built from the item id; for example, id 12 gives
					// "item_12".
					image.spriteName = "item_" + item.id;
				}
				if(image.name == "TexItemBack")
				{
					if(item.type == (long)ItemType.IT_VIP)
					{
						image.spriteName = "pic_itemvipback";
					}
					else
					{
						image.spriteName = "pic_itemback";
					}
				}
				if(image.name == "TexItemDays")
				{
					image.enabled = false;
				}
				// This check is not tied to a sprite name. On pages 5 to 12 it enables every
				// sliced sprite in the row, including TexItemDays, which was just disabled.
				if(selPageType >= (int)SelShopPage.ITEM_HAT && selPageType <=(int)SelShopPage.ITEM_FLOORBOARD)
				{
					image.enabled = true;
				}
			}
			foreach(UILabel label in labels)
			{
				// Price priority is giftprice in visit mode, else gold when it is above 0, else
				// price. For example, gold 0 and price 500 show "500" with the silver icon chosen
				// below.
				if(label.name == "Label_price")
				{
					if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
					{
						label.text = info.giftprice.ToString();
					}
					else if(info.gold > 0)
					{
						label.text = info.gold.ToString();
					}
					else
					{
						label.text = info.price.ToString();
					}
				}
			}
			UISprite[] sprites = draw.GetComponentsInChildren<UISprite>();
			foreach(UISprite sprite in sprites)
			{
				if(sprite.name == "Sprite_money")
				{
					if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
					{
						sprite.spriteName = "pic_gold";
					}
					else if(info.gold > 0)
					{
						sprite.spriteName = "pic_gold";
					}
					else
					{
						sprite.spriteName = "pic_silver";
					}
				}
				// Both markers start hidden. selShopItem turns them on for the chosen row.
				if(sprite.name == "ItemSel")
				{
					sprite.enabled = false;
				}
				if(sprite.name == "ItemTest")
				{
					sprite.enabled = false;
				}
			}
			
			// The row keeps its ShopItemInfo so selShopItem can read it back from the clicked row.
			SelectBuyScript selbuy = draw.GetComponent<SelectBuyScript>();
			selbuy.shopitem = info;
			selbuy.target = gameObject;
			++k;
		}
		// Lays out the rows that were added, then asks the draggable panel to recompute its bounds
		// and scroll back to the start.
		grid.Reposition();
		UIDraggablePanel drag_panel = SelPage.GetComponentInChildren<UIDraggablePanel>();
		drag_panel.gameObject.SendMessage("UpdateTransforms");
		drag_panel.ResetPosition();
		//选择
		SelObj = null;
		selItem = null;
		ItemNameLab.text = "";
		ItemLvLab.text = "";
		ItemInfoLab.text = "";
	}
	
	//设置狗部分
	void	setDogHead()
	{
		if(DogDatabase.Instance() != null)
		{
			if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				for(int i = 0; i<3; i++)
				{
					if(i < DogDatabase.Instance().visitInfo.dogs.Count)
					{
						DogInfo	dog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];
						DogHead[i].SetActiveRecursively(true);
						if(dog !=null)
						{
							UITexture	tex = DogHead[i].GetComponentInChildren<UITexture>();
							Texture texture = (Texture)Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D));
							// Copies the material before setting the head texture, so the other
							// head buttons sharing the original material keep their own images.
							Material m = (Material)Instantiate(tex.material);
							m.SetTexture("_MainTex", texture);
							tex.material = m;
							UICheckButton button = DogHead[i].GetComponent<UICheckButton>();
							if(button != null)
							{
								// A sex value of 1 selects the "m" button sprites; any other value
								// selects the "w" sprites.
								if(dog.sex == 1)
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
							UISlicedSprite sprite = DogHead[i].GetComponentInChildren<UISlicedSprite>();
							if(sprite != null)
							{
								if(dog.sex == 1)
								{
									sprite.spriteName =	"btn_pethead_mnor";
								}
								else
								{
									sprite.spriteName =	"btn_pethead_wnor";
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
				for(int i = 0; i<3; i++)
				{
					if(DogDatabase.Instance().mainUser.dogs[i] > 0)
					{
						DogHead[i].SetActiveRecursively(true);
						DogInfo	dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
						if(dog !=null)
						{
							UITexture	tex = DogHead[i].GetComponentInChildren<UITexture>();
							Texture texture = (Texture)Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D));
							Material m = (Material)Instantiate(tex.material);
							m.SetTexture("_MainTex", texture);
							tex.material = m;
							UICheckButton button = DogHead[i].GetComponent<UICheckButton>();
							if(button != null)
							{
								if(dog.sex == 1)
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
							UISlicedSprite sprite = DogHead[i].GetComponentInChildren<UISlicedSprite>();
							if(sprite != null)
							{
								if(dog.sex == 1)
								{
									sprite.spriteName =	"btn_pethead_mnor";
								}
								else
								{
									sprite.spriteName =	"btn_pethead_wnor";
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
	/// Selects dog 0 and rebuilds the preview only if that slot exists. SelDog2 and SelDog3 do the
	/// same for slots 1 and 2.
	/// </summary>
	void SelDog1()
	{
		if(DogDatabase.Instance() != null)
		{
			if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				if(DogDatabase.Instance().visitInfo.dogs.Count > 0)
				{
					selectPet = 0;
					setDogCloth();
				}
			}
			else
			{
				if(DogDatabase.Instance().mainUser.dogs[0] > 0)
				{
					selectPet = 0;
					setDogCloth();
				}
			}
		}
	}
	
	void SelDog2()
	{
		if(DogDatabase.Instance() != null)
		{
			if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				if(DogDatabase.Instance().visitInfo.dogs.Count > 1)
				{
					selectPet = 1;
					setDogCloth();
				}
			}
			else
			{
				if(DogDatabase.Instance().mainUser.dogs[1] > 0)
				{
					selectPet = 1;
					setDogCloth();
				}
			}
		}
	}
	void SelDog3()
	{
		if(DogDatabase.Instance() != null)
		{
			if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				if(DogDatabase.Instance().visitInfo.dogs.Count > 2)
				{
					selectPet = 2;
					setDogCloth();
				}
			}
			else
			{
				if(DogDatabase.Instance().mainUser.dogs[2] > 0)
				{
					selectPet = 2;
					setDogCloth();
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a throwaway DogInfo for the preview. Appearance fields are copied from the real dog,
	/// and each decoration slot takes the pending id when it is above 0, else the dog's own.
	/// </summary>
	private	void	setDogCloth()
	{
		DogInfo dog;
		if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			dog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selectPet];
		}
		else
		{
			dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selectPet]);
		}
		if(dog == null)
			return;
		if(showDog != null)
		{
			Destroy(showDog);
		}
		// A fresh DogInfo keeps preview changes off the real dog's data.
		DogInfo newDog = new DogInfo();
		newDog.race_id = dog.race_id;
		newDog.veins = dog.veins;
		newDog.half = dog.half;
		newDog.HindVeinsId = dog.HindVeinsId;
		newDog.ForeVeinsId = dog.ForeVeinsId;
		newDog.BodyVeinsId = dog.BodyVeinsId;
		newDog.ChangeColor = dog.ChangeColor;
		if(body_decoration > 0)
		{
			newDog.body_decoration = body_decoration;
		}
		else
		{
			newDog.body_decoration = dog.body_decoration;
		}
		if(head_decoration > 0)
		{
			newDog.head_decoration = head_decoration;
		}
		else
		{
			newDog.head_decoration = dog.head_decoration;
		}
		if(eye_decoration > 0)
		{
			newDog.eye_decoration = eye_decoration;
		}
		else
		{
			newDog.eye_decoration = dog.eye_decoration;
		}
		if(neck_decoration > 0)
		{
			newDog.neck_decoration = neck_decoration;
		}
		else
		{
			newDog.neck_decoration = dog.neck_decoration;
		}
		if(foot_decoration > 0)
		{
			newDog.foot_decoration = foot_decoration;
		}
		else
		{
			newDog.foot_decoration = dog.foot_decoration;
		}
		newDog.level = dog.level;
		// A selected clothing item overrides its slot and is also written to the pending field.
		// Picking hat 101 and then glasses 202 therefore previews both: the second call reads 101
		// back from head_decoration. Non-clothing items change no slot.
		if(selItem != null)
		{
			if(selItem.type == (long)ItemType.IT_CLOTH_HEAD)
			{
				newDog.head_decoration = selItem.id;
				head_decoration = selItem.id;
			}
			if(selItem.type == (long)ItemType.IT_CLOTH_EYES)
			{
				newDog.eye_decoration = selItem.id;
				eye_decoration = selItem.id;
			}
			if(selItem.type == (long)ItemType.IT_CLOTH_NECK)
			{
				newDog.neck_decoration = selItem.id;
				neck_decoration = selItem.id;
			}
			if(selItem.type == (long)ItemType.IT_CLOTH_BODY)
			{
				newDog.body_decoration = selItem.id;
				body_decoration = selItem.id;
			}
			if(selItem.type == (long)ItemType.IT_CLOTH_FOOT)
			{
				newDog.foot_decoration = selItem.id;
				foot_decoration = selItem.id;
			}
		}
		showDog = DogMgr.CreateNoAIDog(newDog, 0);
		// Places the model at MainSys's x and z at height 0.07 and turns it toward the camera. It
		// then shifts it 0.3 along its local x and turns it by -60 degrees.
		Vector3 pos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
		showDog.transform.position = pos;
		
		showDog.transform.LookAt(MainCam.transform);
		showDog.transform.Translate(0.3f, 0, 0);
		showDog.transform.Rotate(0, -60, 0);
		// Keeps only the yaw, so LookAt cannot leave the model tilted toward the camera's height.
		Vector3 newvec = new Vector3(0, showDog.transform.eulerAngles.y, 0);
		showDog.transform.eulerAngles = newvec;
		
		// The created dog must carry petNoAiCtrl; the looping "stand" animation is started through
		// it.
		petNoAiCtrl pcontrol = showDog.GetComponent<petNoAiCtrl>();
		pcontrol.SetAniMode(WrapMode.Loop);
		pcontrol.PlayAni("stand");
		showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
	}
	
	/// <summary>
	/// Shows the selected furniture using the prefab at Prefabs/Furnitures/Furnitures_ plus the
	/// item id. Any previous preview is destroyed first, so a missing prefab leaves nothing on
	/// display.
	/// </summary>
	private	void	setShowFur()
	{
		if(showDog != null)
		{
			Destroy(showDog);
		}

		GameObject prefab = Resources.Load("Prefabs/Furnitures/Furnitures_" + selItem.id) as GameObject;
		
		if(prefab == null)
		{
			return;
		}
		
		showDog = Instantiate(prefab) as GameObject;
		Vector3 pos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
		showDog.transform.position = pos;
		showDog.transform.LookAt(MainCam.transform);
		showDog.transform.Translate(0.3f, 0, 0);
		showDog.transform.Rotate(0, -30, 0);
		showDog.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		Vector3 newvec = new Vector3(0, showDog.transform.eulerAngles.y, 0);
		showDog.transform.eulerAngles = newvec;
	}
	
	void	TurnLeft()
	{
		// Turns about the world Y axis at 100 degrees per second scaled by the frame time, so
		// continuous turning needs a call every frame.
		if(showDog != null)
			showDog.transform.Rotate(0, Time.deltaTime * 100, 0, Space.World);
	}
	
	void	TurnRight()
	{
		if(showDog != null)
			showDog.transform.Rotate(0, -Time.deltaTime * 100, 0, Space.World);
	}
	
	void checkTZ()
	{
		// A p4 above 0 is looked up with getTaoZhuang. The panel is shown even when the lookup
		// returns null, but its name is only set on a hit.
		if(selItem.p4 > 0)
		{
			TZObj.SetActive(true);
			TaoZhuangInfo info = DogDatabase.Instance().getTaoZhuang(selItem.p4);
			if(info != null)
				tzName.text = info.name;
		}
		else
			TZObj.SetActive(false);
	}
	
	void showTZ()
	{
		// Loads all five ids of the getTaoZhuang entry into the pending outfit and rebuilds the
		// preview. setDogCloth still lets a selected clothing item override its own slot.
		if(selItem.p4 > 0)
		{
			TaoZhuangInfo info = DogDatabase.Instance().getTaoZhuang(selItem.p4);
			if(info != null)
			{
				body_decoration = info.body_decoration;
				head_decoration = info.head_decoration;
				eye_decoration = info.eye_decoration;
				neck_decoration = info.neck_decoration;
				foot_decoration = info.foot_decoration;
				setDogCloth();
			}
		}
	}
	
	void	selShopItem(GameObject shopitem)
	{
		// Hides the markers of the previously selected row before highlighting the new one, so
		// only one row shows them at a time.
		if(SelObj != null)
		{
			UISprite[] sprites = SelObj.GetComponentsInChildren<UISprite>();
			foreach(UISprite sprite in sprites)
			{
				if(sprite.name == "ItemSel")
				{
					sprite.enabled = false;
				}
				if(sprite.name == "ItemTest")
				{
					sprite.enabled = false;
				}
			}
		}
		
		SelObj = shopitem;
		UISprite[] sprites1 = SelObj.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites1)
		{
			if(sprite.name == "ItemSel")
			{
				sprite.enabled = true;
			}
			if(sprite.name == "ItemTest")
			{
				// The ItemTest marker is shown only on the wearable pages 5 to 9.
				if(selPageType >= (int)SelShopPage.ITEM_HAT && selPageType <=(int)SelShopPage.ITEM_SHOES)
				{
					sprite.enabled = true;
				}
			}
		}
		
		SelectBuyScript selbuy = shopitem.GetComponent<SelectBuyScript>();
		shopiteminfo = selbuy.shopitem;
		// Rows exist only for entries whose catalogue item was found, so for rows built by
		// SetShopItem this lookup returns an item.
		selItem = DogDatabase.Instance().getItemBase(selbuy.shopitem.id);
		setItemInfo();
		// The page range is checked before the item type. Pages 5 to 9 dress the preview dog and
		// page 10 shows furniture; only other pages reach the wallpaper, carpet and floor
		// branches, which apply to the room.
		if(selPageType >= (int)SelShopPage.ITEM_HAT && selPageType <=(int)SelShopPage.ITEM_SHOES)
		{
			setDogCloth();
			checkTZ();
		}
		else if(selPageType == (int)SelShopPage.ITEM_FURNITURE)
		{
			setShowFur();
		}
		else if(selItem.type == (long)ItemType.IT_WALLPAPER)
		{
			FurnitureData.Instance().setWallpaper(selItem.id);
		}
		else if(selItem.type == (long)ItemType.IT_BLANKET)
		{
			FurnitureData.Instance().setCarpet(selItem.id);
		}
		else if(selItem.type == (long)ItemType.IT_FLOOR)
		{
			FurnitureData.Instance().setFloorboard(selItem.id);
		}
	}
	
	/// <summary>
	/// Fills the name, level and description labels. The level shows only when dressinglv is above
	/// 0.
	/// </summary>
	void	setItemInfo()
	{
		if(selItem == null)
			return;
		ItemNameLab.text = selItem.name;
		
		if(selItem.dressinglv > 0)
		{
			ItemLvLab.text = "Lv" + selItem.dressinglv;
		}
		else
		{
			ItemLvLab.text = "";
		}
		
		string	info = "";
		// Clothing types list p2, p1 and p3, food types list p1 to p4, VIP items show nothing, and
		// everything else shows intro. Each stat line is five spaces, a label and "+value"; for
		// example p2 = 3 gives "     速度+3".
		if(selItem.type >= (long)ItemType.IT_CLOTH_HEAD && selItem.type <= (long)ItemType.IT_CLOTH_FOOT)
		{
			if(selItem.p2 > 0)
			{
				info += "     " + "速度+" + selItem.p2 + "\n";
			}
			if(selItem.p1 > 0)
			{
				info += "     " + "耐力+" + selItem.p1 + "\n";
			}
			if(selItem.p3 > 0)
			{
				info += "     " + "魅力+" + selItem.p3 + "\n";
			}
		}
		else if(selItem.type >= (long)ItemType.IT_FOOD_WET && selItem.type <= (long)ItemType.IT_FOOD_DRY)
		{
			if(selItem.p1 > 0)
			{
				info += "     " + "饥饱+" + selItem.p1 + "\n";
			}
			if(selItem.p2 > 0)
			{
				info += "     " + "口渴+" + selItem.p2 + "\n";
			}
			if(selItem.p3 > 0)
			{
				info += "     " + "清洁+" + selItem.p3 + "\n";
			}
			if(selItem.p4 > 0)
			{
				info += "     " + "开心+" + selItem.p4 + "\n";
			}
		}
		else if(selItem.type == (long)ItemType.IT_VIP)
		{
			info = "";
		}
		else
		{
			info = selItem.intro;
		}
		
		ItemInfoLab.text = info;
	}
	
	void	OpenBuy()
	{
		if(SelObj == null)
			return;
		// VIP items skip the quantity dialog and open the VIP page instead.
		if(selItem.type == (int)ItemType.IT_VIP)
		{
			OpenVipBuy();
			return;
		}
		BuyPage.SetActiveRecursively(true);
		buyNum = 1;
		buyNumLab.text = buyNum.ToString();
		buyNameLab.text = selItem.name;
		// The maximum is the affordable count. For example, 250 gold at 30 gold each gives 8.
		// Visit mode then replaces it with gold divided by giftprice.
		if(shopiteminfo.gold > 0)
		{
			buyNumMax = DogDatabase.Instance().mainUser.gold/shopiteminfo.gold;
			buyType.spriteName = "pic_gold";
		}
		else
		{
			buyNumMax = DogDatabase.Instance().mainUser.money/shopiteminfo.price;
			buyType.spriteName = "pic_silver";
		}
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			buyNumMax = DogDatabase.Instance().mainUser.gold/shopiteminfo.giftprice;
			buyType.spriteName = "pic_gold";
		}
		// Clamped to 1..99, so the dialog allows at least one unit even when the balance covers
		// none.
		if(buyNumMax < 1)
			buyNumMax = 1;
		if(buyNumMax > 99)
		{
			buyNumMax = 99;
		}
		int buyprice = buyNum*shopiteminfo.price;
		if(shopiteminfo.gold > 0)
		{
			buyprice = buyNum*shopiteminfo.gold;
		}
		// In visit mode the initial price is giftprice alone; with buyNum at 1 this equals the
		// per-unit total used by the quantity handlers.
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			buyprice = shopiteminfo.giftprice;
		}
		buyPriceLab.text = buyprice.ToString();
	}
	
	void	CloseBuy()
	{
		BuyPage.SetActiveRecursively(false);
	}
	
	void	OpenVipBuy()
	{
		BuyVipPage.SetActiveRecursively(true);
		string	info = "";
		info += selItem.intro;
		vipInfoLab.text = info;
		// The VIP dialog has no quantity controls shown here, so the purchase always sends a
		// number of 1.
		buyNum = 1;
	}
	
	void	CloseVipBuy()
	{
		BuyVipPage.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Increases the quantity only while it is below buyNumMax. The total uses the same priority as
	/// the rows: giftprice in visit mode, else gold when above 0, else price. setBuyMax,
	/// setBuyReduce and setBuyMin recompute the total the same way.
	/// </summary>
	void	setBuyAdd()
	{
		if(buyNum < buyNumMax)
		{
			buyNum++;
			buyNumLab.text = buyNum.ToString();
			int buyprice = buyNum*shopiteminfo.price;
			if(shopiteminfo.gold > 0)
			{
				buyprice = buyNum*shopiteminfo.gold;
			}
			if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				buyprice = buyNum*shopiteminfo.giftprice;
			}
			buyPriceLab.text = buyprice.ToString();
		}
	}
	
	void	setBuyMax()
	{
		buyNum = buyNumMax;
		buyNumLab.text = buyNum.ToString();
		int buyprice = buyNum*shopiteminfo.price;
		if(shopiteminfo.gold > 0)
		{
			buyprice = buyNum*shopiteminfo.gold;
		}
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			buyprice = buyNum*shopiteminfo.giftprice;
		}
		buyPriceLab.text = buyprice.ToString();
	}
	
	void	setBuyReduce()
	{
		if(buyNum > 1)
		{
			buyNum--;
			buyNumLab.text = buyNum.ToString();
			int buyprice = buyNum*shopiteminfo.price;
			if(shopiteminfo.gold > 0)
			{
				buyprice = buyNum*shopiteminfo.gold;
			}
			if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
			{
				buyprice = buyNum*shopiteminfo.giftprice;
			}
			buyPriceLab.text = buyprice.ToString();
		}
	}
	
	void	setBuyMin()
	{
		buyNum = 1;
		buyNumLab.text = buyNum.ToString();
		int buyprice = buyNum*shopiteminfo.price;
		if(shopiteminfo.gold > 0)
		{
			buyprice = buyNum*shopiteminfo.gold;
		}
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			buyprice = buyNum*shopiteminfo.giftprice;
		}
		buyPriceLab.text = buyprice.ToString();
	}
	
	/// <summary>
	/// Takes one of four routes. Visit mode gifts to the visited user through /Gift/give. Wearable
	/// pages check the dog's level first, VIP items check the current membership first, and
	/// everything else buys directly. Each request turns on the send wait, and the response
	/// handlers turn it off.
	/// </summary>
	void	buyItem()
	{
		if(selItem == null)
			return;
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
		{
			WWWForm form = new WWWForm();
			form.AddField("fid", DogDatabase.Instance().visitInfo.id);
			form.AddField("gid", shopiteminfo.id);
			form.AddField("num", buyNum);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Gift/give", form,
				   new ProtoCallback(GetSendBuy));
			UIManager.Instance().setSendWait(true);
		}
		else if(selPageType >= (int)SelShopPage.ITEM_HAT && selPageType <= (int)SelShopPage.ITEM_SHOES)
		{
			// Compares the owner's selected dog level with the item's dressinglv. A lower level
			// asks for confirmation, and buyHigh sends the purchase if the player agrees.
			DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selectPet]);
			if(dog.level >= selItem.dressinglv)
			{
				WWWForm form = new WWWForm();
				form.AddField("itemId", shopiteminfo.id);
				form.AddField("number", buyNum);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Shop/buy", form,
					   new ProtoCallback(GetBuy));
				UIManager.Instance().setSendWait(true);
			}
			else
			{
				UIManager.Instance().MsgBoxYesNo("这件服装的等级高于你选择的宠物，是否购买？", buyHigh);
			}
		}
		else if(selItem.type == (long)ItemType.IT_VIP)
		{
			// An existing member is always asked to confirm. The message depends on whether the
			// new item's level from getItemVipLevel equals the current vipLevel.
			if(DogDatabase.Instance().mainUser.vipLevel > 0)
			{
				int viplvl = getItemVipLevel(selItem.id);
				if(viplvl == DogDatabase.Instance().mainUser.vipLevel)
				{
					UIManager.Instance().MsgBoxYesNo("您要购买相同级别的VIP会员，其效果会累计当前的VIP时间，确定购买么？", buyHigh);
				}
				else
				{
					UIManager.Instance().MsgBoxYesNo("您要购买不同级别的VIP会员，会覆盖当前的VIP，确定购买么？", buyHigh);
				}
			}
			else
			{
				WWWForm form = new WWWForm();
				form.AddField("itemId", shopiteminfo.id);
				form.AddField("number", buyNum);
				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
				WebNetwork.Instance().Request("/Shop/buy", form,
					   new ProtoCallback(GetBuy));
				UIManager.Instance().setSendWait(true);
			}
		}
		else
		{
			WWWForm form = new WWWForm();
			form.AddField("itemId", shopiteminfo.id);
			form.AddField("number", buyNum);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Shop/buy", form,
				   new ProtoCallback(GetBuy));
			UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// Maps item ids in blocks of three to a level: 81001–81003 give 1 and so on up to 81013–81015,
	/// which give 5. For example, 81008 gives 3, and any other id gives 0.
	/// </summary>
	int getItemVipLevel(int id)
	{
		if(id >= 81001 && id <= 81003)
		{
			return 1;
		}
		else if(id >= 81004 && id <= 81006)
		{
			return 2;
		}
		else if(id >= 81007 && id <= 81009)
		{
			return 3;
		}
		else if(id >= 81010 && id <= 81012)
		{
			return 4;
		}
		else if(id >= 81013 && id <= 81015)
		{
			return 5;
		}
		return 0;
	}
	
	/// <summary>
	/// A yes sends the same /Shop/buy request as a direct purchase. A no closes the quantity
	/// dialog.
	/// </summary>
	void buyHigh(bool yes)
	{
		if(yes)
		{
			WWWForm form = new WWWForm();
			form.AddField("itemId", shopiteminfo.id);
			form.AddField("number", buyNum);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Shop/buy", form,
				   new ProtoCallback(GetBuy));
			UIManager.Instance().setSendWait(true);
		}
		else
		{
			BuyPage.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Handles the gift response. On success the server's currentGold replaces the local gold and
	/// the visit UI is refreshed. The send wait is cleared on every path.
	/// </summary>
	private	void	GetSendBuy(bool ok, string text)
	{
		if(ok == true)
		{
			CmdBase CurCmd = DogProtocol.GetCommand(text);
			
			if(CurCmd.status == 0)
			{
				DogDatabase.Instance().mainUser.gold = (int)CurCmd.data["currentGold"];
				VisitMain.Instance().setMoney();
				//更改用户等级
				DogDatabase.Instance().setUserLevel(CurCmd.data["userLv"]);
				BuyPage.SetActiveRecursively(false);
				UIManager.Instance().setDialogMessage(CurCmd.info);	
				//任务相关
				DogDatabase.Instance().setTaskOver(CurCmd.data["compMission"]);
				DogDatabase.Instance().setGift(CurCmd.data["activeGift"]);
			}
			else
			{
				//弹出错误消息
				UIManager.Instance().MsgBoxOK(CurCmd.info);
			}
		}
		else
		{
			//弹出错误消息
			UIManager.Instance().MsgBoxOK(text);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Handles the purchase response. On success the server's money and gold replace the local
	/// values. selPageType, selItem and selectPet are read when the response arrives, so they
	/// reflect the selection at that moment.
	/// </summary>
	private	void	GetBuy(bool ok, string text)
	{
		if(ok == true)
		{
			CmdBase CurCmd = DogProtocol.GetCommand(text);
			
			if(CurCmd.status == 0)
			{
				DogDatabase.Instance().mainUser.money = (int)CurCmd.data["currentMoney"];
				DogDatabase.Instance().mainUser.gold = (int)CurCmd.data["currentGold"];
				MainUIHdl.Instance().setMoney();
				//更改用户等级
				DogDatabase.Instance().setUserLevel(CurCmd.data["userLv"]);
				BuyPage.SetActiveRecursively(false);
				BuyVipPage.SetActiveRecursively(false);
				//更改用户等级
				DogDatabase.Instance().setUserLevel(CurCmd.data["userLv"]);
				// Cleared before the optional follow-up request, which turns the wait on again
				// until GetUseCloth ends it.
				UIManager.Instance().setSendWait(false);
				if(selPageType >= (int)SelShopPage.ITEM_HAT && selPageType <= (int)SelShopPage.ITEM_SHOES)
				{
					// Adds the new item to the local inventory under the server's sid, with level
					// 0 and the catalogue's p1 to p3. It then asks the server to put that item on
					// the selected dog (operation 1).
					int itemSid = (int)CurCmd.data["itemSid"];
					ItemBaseInfo iteminfo = new ItemBaseInfo();
					iteminfo.sid = itemSid;
					iteminfo.id = selItem.id;
					iteminfo.lv = 0;
					iteminfo.p1 = selItem.p1;
					iteminfo.p2 = selItem.p2;
					iteminfo.p3 = selItem.p3;
					
					DogDatabase.Instance().addItem(iteminfo);
    				WWWForm form = new WWWForm();
    				form.AddField("petId", DogDatabase.Instance().mainUser.dogs[selectPet]);
    				form.AddField("itemSid", itemSid);
    				form.AddField("operation", 1);
    				form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
    				WebNetwork.Instance().Request("/Pet/changeClothes", form,
    					   new ProtoCallback(GetUseCloth));
					UIManager.Instance().setSendWait(true);
				}
				else if(selItem.type == (long)ItemType.IT_VIP)
				{
					// Stores the new VIP level and days. The main UI label is updated only when
					// MainUIHdl exists.
					DogDatabase.Instance().mainUser.vipLevel = (int)CurCmd.data["vipLevel"];
					DogDatabase.Instance().mainUser.vipday = (int)CurCmd.data["vipDays"];
					if(MainUIHdl.Instance() != null)
					{
						MainUIHdl.Instance().vipLab.text = "VIP" + DogDatabase.Instance().mainUser.vipLevel;
					}
					UIManager.Instance().setDialogMessage(CurCmd.info);
				}
				else
				{
					UIManager.Instance().setDialogMessage("购买成功");
				}
				//任务相关
				DogDatabase.Instance().setTaskOver(CurCmd.data["compMission"]);
				DogDatabase.Instance().setGift(CurCmd.data["activeGift"]);
			}
			else
			{
				//弹出错误消息
				UIManager.Instance().MsgBoxOK(CurCmd.info);
				UIManager.Instance().setSendWait(false);
			}
		}
		else
		{
			//弹出错误消息
			UIManager.Instance().MsgBoxOK(text);
			UIManager.Instance().setSendWait(false);
		}
	}
	
	/// <summary>
	/// Applies the server's result of dressing a dog. It updates the stats and marks the put-on
	/// item with the pet id in p5 while resetting p5 of the removed item. It then records the new
	/// slot content on the dog.
	/// </summary>
	private	void	GetUseCloth(bool ok, string text)
	{
		if(ok == true)
		{
			CmdBase CurCmd = DogProtocol.GetCommand(text);
			
			if(CurCmd.status == 0)
			{
				DogDatabase.Instance().setUserLevel(CurCmd.data["userLv"]);
				int petID = (int)CurCmd.data["petId"];
				DogInfo dog = DogDatabase.Instance().GetDog(petID);
				if(dog == null)
					return;
				dog.strength = (int)CurCmd.data["strength"];
				dog.speed = (int)CurCmd.data["speed"];
				dog.charm = (int)CurCmd.data["charm"];
				int putOnSid = (int)CurCmd.data["putOnId"];
				int getOffSid = (int)CurCmd.data["getOffId"];
				
				ItemBaseInfo putOnInfo = DogDatabase.Instance().getItem(putOnSid);
				ItemBaseInfo getOffInfo = DogDatabase.Instance().getItem(getOffSid);
				
				ItemBase putOnBase = null;
				ItemBase getOffBase = null;
				
				int putOnID = 0;
				int putOnLv = 0;
				
				if(putOnInfo != null)
				{
					putOnInfo.p5 = petID;
					putOnBase = DogDatabase.Instance().getItemBase(putOnInfo.id);
					putOnID = putOnInfo.id;
					putOnLv = putOnInfo.lv;
				}
				if(getOffInfo != null)
				{
					getOffInfo.p5 = 0;
					getOffBase = DogDatabase.Instance().getItemBase(getOffInfo.id);
				}
				
				// The slot comes from the put-on item, or from the removed item when nothing was
				// put on. In that case putOnID and putOnLv stay 0 and the slot is cleared.
				int type = 0;
				
				if(putOnBase != null)
				{
					type = (int)putOnBase.type;
				}
				else if(getOffBase != null)
				{
					type = (int)getOffBase.type;
				}
				if(type == (int)ItemType.IT_CLOTH_HEAD)
				{
					dog.head_decoration = putOnID;
					dog.head_Lv = putOnLv;
				}
				if(type == (int)ItemType.IT_CLOTH_EYES)
				{
					dog.eye_decoration = putOnID;
					dog.eye_Lv = putOnLv;
				}
				if(type == (int)ItemType.IT_CLOTH_NECK)
				{
					dog.neck_decoration = putOnID;
					dog.neck_Lv = putOnLv;
				}
				if(type == (int)ItemType.IT_CLOTH_BODY)
				{
					dog.body_decoration = putOnID;
					dog.body_Lv = putOnLv;
				}
				if(type == (int)ItemType.IT_CLOTH_FOOT)
				{
					dog.foot_decoration = putOnID;
					dog.foot_Lv = putOnLv;
				}
				// Reloads the real dog and reselects the same slot, so the preview is rebuilt from
				// the updated decorations.
				DogMgr.Instance().ReloadDog(dog);
				if(selectPet == 0)
				{
					SelDog1();
				}
				else if(selectPet == 1)
				{
					SelDog2();
				}
				else if(selectPet == 2)
				{
					SelDog3();
				}
				
				//新手引导
				if(DogDatabase.Instance().mainUser.GuideID == 6 && DogDatabase.Instance().mainUser.GuideStep == 9)
				{
					UserGuide.Instance().SetGuide();
					UserGuide.Instance().RunGuide();
				}
				
				//任务相关
				DogDatabase.Instance().setTaskOver(CurCmd.data["compMission"]);
				DogDatabase.Instance().setGift(CurCmd.data["activeGift"]);
			}
			else
			{
				//弹出错误消息
				UIManager.Instance().MsgBoxOK(CurCmd.info);
			}
		}
		else
		{
			//弹出错误消息
			UIManager.Instance().MsgBoxOK(text);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Sets up the same layout as the "shipin" branch of OnCheckMainMenu, but checks the shipin
	/// button field directly and leaves the pending outfit as it is.
	/// </summary>
	public	void	OpenShiPingForShow()
	{
		menuUcg.Checked(shipin);
		shipin.SetCheck(true);
		FurUcg.transform.localPosition = new Vector3(2000,0,0);
		ItemUcg.transform.localPosition = new Vector3(2000,0,0);
		headUcg.Checked(headUcg.buttonList[0]);
		headUcg.buttonList[0].SetCheck(true);
		headUcg.transform.localPosition = new Vector3(0,0,-3);
		ClothUcg.Checked(ClothUcg.buttonList[0]);
		ClothUcg.buttonList[0].SetCheck(true);
		ClothUcg.transform.localPosition = PagePos;
	}
}
