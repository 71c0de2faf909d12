/*
 * Runs the item bag screen shown while visiting another player's pets. It loads the bag from the
 * server, fills a scrolling grid with the current tab's items and shows a turning preview of the
 * chosen visited pet. It also sends food, drink, wash or medicine actions for that pet. OpenPack
 * starts the flow: it slides the panel in, checks the head and menu buttons, and calls
 * OpenPackage, whose reply (GetPackage) stores the items and rebuilds the grid. The grid, detail
 * labels and UseItem all read the shared fields selPageType, showList, selectPet, selItem and
 * iteminfo. Each server reply comes back as a callback that clears the wait indicator set when its
 * request was sent.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;

public class VisitPack : MonoBehaviour
{
	public GameObject MainSys;
	public GameObject MainCam;
	
	/// <summary>
	/// One head button per visited pet slot. setDogHead hides the buttons past the number of
	/// visited dogs, and their indexes match selPet_pk values 0 to 2.
	/// </summary>
	public GameObject []DogHead = new GameObject[3];

	public GameObject SelPage;
	public GameObject SelObj;
	public GameObject showDog;
	
	public UILabel ItemNameLab;
	public UILabel ItemLvLab;
	public UILabel ItemInfoLab;
	
	public UILabel MoneyLab;
	public UILabel GoldLab;
	
	public UICheckGroup headUcg;
	public UICheckGroup menuUcg;
	
	public ItemBaseInfo iteminfo;
	/// <summary>
	/// Item definition for the selected bag entry iteminfo. While it is null, UseItem and
	/// setItemInfo do nothing.
	/// </summary>
	private ItemBase selItem;
	
	/// <summary>
	/// Tab code: OnCheckMenu sets 1 for the articles list and 3 for the drugs list. SetPackItem
	/// also tests the ranges 5–9 and 10–12 to tint and mark rows.
	/// </summary>
	private int selPageType = 1;
	/// <summary>
	/// Index into visitInfo.dogs of the pet last previewed by SelDog1–3. The wash and drug actions
	/// act on this index.
	/// </summary>
	private int selectPet;
	private ArrayList showList;
	
	public GameObject showHide; // 显示和隐藏背包界面
	public GameObject rightObj;
	public GameObject leftObj;
	public UILabel ItemNumLab;
	/// <summary>
	/// True from OpenPack until the package reply arrives. While it is set, OnCheckMenu only swaps
	/// showList and leaves the grid rebuild to GetPackage.
	/// </summary>
	private bool bOpen = false;
	/// <summary>
	/// Set to 1 for food or 2 for drink before sendFeed. GetFeed reads it to pick the animation,
	/// then resets it to 0.
	/// </summary>
	private int FeedType = 0;
	/// <summary>
	/// Zero-based index of the checked head button, kept so a tab change can check the same head
	/// again.
	/// </summary>
	private int selPet_pk;
	
	public static VisitPack g_VisitPack = null;
	/// <summary>
	/// Stores the instance in the static field; Instance returns null until some VisitPack has run
	/// Awake.
	/// </summary>
	void Awake()
	{
		g_VisitPack = this;
	}
	
	void Start()
	{
		// Moves the two side panels in opposite directions by widthChange. For example, a
		// widthChange of 40 puts rightObj at x=-40 and leftObj at x=40.
		if(rightObj != null && DogDatabase.Instance() != null)
		{
			rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
		}
		
		if(leftObj != null && DogDatabase.Instance() != null)
		{
			leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
		}
		
		setDogHead();
	}
	
	void Update()
	{
	}
	
	public static VisitPack Instance()
	{
		return g_VisitPack;
	}
	
	/// <summary>
	/// Sends the session id to the package endpoint and turns on the wait indicator, which
	/// GetPackage turns off. Without a DogDatabase nothing is sent.
	/// </summary>
	public void OpenPackage()
	{
		if(DogDatabase.Instance() != null)
		{
			WWWForm testform = new WWWForm();
			testform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/User/package", testform, GetPackage);
			
			UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// On status 0 this stores the items and clears bOpen, so later tab changes rebuild the grid.
	/// It then rebuilds the grid and count label and passes on mission and gift data. A non-zero
	/// status shows the server's info text, and a failed request shows the raw text. The wait
	/// indicator is cleared in every case.
	/// </summary>
	private void GetPackage(bool ok, string text)
	{
		if(ok)
		{
			CmdBase tmpCmd = DogProtocol.GetCommand(text);
			if(tmpCmd.status == 0)
			{
				DogDatabase.Instance().AddPackItem(tmpCmd);
				
				bOpen = false;
				SetPackItem();
				setNum();

				DogDatabase.Instance().setTaskOver(tmpCmd.data["compMission"]);
				DogDatabase.Instance().setGift(tmpCmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(tmpCmd.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void TurnLeft()
	{
		if(showDog != null)
		{
			// Turns 100 degrees per second around the vertical axis, scaled by frame time; at 60
			// fps one call turns about 1.67 degrees.
			showDog.transform.Rotate(0, Time.deltaTime * 100, 0);
		}
	}
	
	private void TurnRight()
	{
		if(showDog != null)
		{
			showDog.transform.Rotate(0, -Time.deltaTime * 100, 0);
		}
	}
	
	void setNum()
	{
		// Shows used over capacity; for example, 12 items in a 30-slot bag gives "12/30".
		ItemNumLab.text = DogDatabase.Instance().getAllItemNum().ToString() + "/" + DogDatabase.Instance().mainUser.myPackNum;
	}
	
	/// <summary>
	/// SelPet values 1–3 map to head indexes 0–2; any other value keeps the previous selPet_pk. The
	/// first menu tab is checked before the bag is requested.
	/// </summary>
	public void OpenPack()
	{
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_Pack");
		VisitMain.Instance().clearSel();
		DogMgr.Instance().setDogLayer(10);
        bOpen = true;
		if(VisitMain.Instance().SelPet == 1 || VisitMain.Instance().SelPet == 2 || VisitMain.Instance().SelPet == 3)
		{
			selPet_pk = VisitMain.Instance().SelPet - 1;
			headUcg.Checked(headUcg.buttonList[selPet_pk]);
			headUcg.buttonList[selPet_pk].SetCheck(true);
		}
		menuUcg.Checked(menuUcg.buttonList[0]);
		menuUcg.buttonList[0].SetCheck(true);
		OpenPackage();
		// Parks the panel contents far off screen until InOver moves them back.
		showHide.transform.localPosition = new Vector3(2000,2000,0);
	}
	
	/// <summary>
	/// Moves showHide back to the origin, undoing OpenPack's offset, and refreshes the money
	/// display.
	/// </summary>
	void InOver()
	{
		VisitMain.Instance().openMoney();
		VisitMain.Instance().setMoney();
		showHide.transform.localPosition = new Vector3(0,0,0);
	}
	
	/// <summary>
	/// Empties and repositions the grid so a reopened bag starts blank. It also returns the camera
	/// focus and dog layer to the room, refreshes the dog info and destroys the preview pet.
	/// </summary>
	public void ClosePack()
	{
		UIManager.Instance().Switch(string.Empty);
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
		UITableEx tb = SelPage.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		UIGrid packgrid = tb.gameObject.GetComponent<UIGrid>();
		packgrid.Reposition();
		DogMgr.Instance().setDogLayer(0);
		
		VisitMain.Instance().UpdataDogInfo();
		Destroy(showDog);
	}
	
	/// <summary>
	/// Button names pick the tab, and any other name keeps the current one. The head button is
	/// checked again so the pet choice survives the tab change.
	/// </summary>
	void OnCheckMenu(UICheckButton button)
	{
		if(button.name == "huli")
		{
			selPageType = 1;
		}
		else if(button.name == "durgs")
		{
			selPageType = 3;
		}
		
		if(selPet_pk >= 0 && selPet_pk <= 2)
		{
			headUcg.Checked(headUcg.buttonList[selPet_pk]);
			headUcg.buttonList[selPet_pk].SetCheck(true);
		}
		setShowList();
		#region 因为一页为15个，有的背包未点基本页就打开需要刷新
		// While bOpen is set the package reply has not arrived yet, and GetPackage will rebuild
		// the grid itself.
		if(!bOpen)
		{
			SetPackItem();
		}
		#endregion
	}
	
	/// <summary>
	/// showList points at the database list itself, so changes there appear on the next rebuild.
	/// Tab codes other than 1 and 3 leave showList as it was.
	/// </summary>
	private void setShowList()
	{
		if(selPageType == 1)
		{
			showList = DogDatabase.Instance().articlesList;
		}
		else if(selPageType == 3)
		{
			showList = DogDatabase.Instance().drugsList;
		}
	}
	
	// Texture/MainHead/mainhead_1
	private void setDogHead()
	{
		#region dogs
		// Fills up to three head slots. For example, with two visited dogs, slots 0 and 1 are
		// shown and slot 2 is hidden. The head texture path is built from veins, so veins 2 loads
		// mainhead_2.
		if(DogDatabase.Instance() != null)
		{
			for(int i=0;i<3;i++)
			{
				if(i < DogDatabase.Instance().visitInfo.dogs.Count)
				{
					DogInfo dog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];
					DogHead[i].SetActiveRecursively(true);
					if(dog != null)
					{
						#region dog texture
						UITexture UIT = DogHead[i].GetComponentInChildren<UITexture>();
						Texture test;
						test = Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D)) as Texture;
						// The head gets its own copy of the material, so setting its texture does
						// not change other UITextures that share the original.
						Material tmpMaterial = Instantiate(UIT.material) as Material;
						tmpMaterial.SetTexture("_MainTex", test);
						UIT.material = tmpMaterial;
						#endregion
						
						#region picture ground
						UICheckButton UICB = DogHead[i].GetComponent<UICheckButton>();
						if(UICB != null)
						{
							// Sex 1 gets the "m" button sprites; any other value gets the "w"
							// ones.
							if(dog.sex == 1)
							{
								UICB.uncheckSprite = "btn_pethead_mnor";
								UICB.checkedSprite = "btn_pethead_mpre";
							}
							else
							{
								UICB.uncheckSprite = "btn_pethead_wnor";
								UICB.checkedSprite = "btn_pethead_wpre";
							}
						}
						#endregion
						
						#region sprite
						UISlicedSprite UISS = DogHead[i].GetComponentInChildren<UISlicedSprite>();
						if(UISS != null)
						{
							if(dog.sex == 1)
							{
								UISS.spriteName = "btn_pethead_mnor";
							}
							else
							{
								UISS.spriteName = "btn_pethead_wnor";
							}
						}
						#endregion
					}
				}
				else
				{
					DogHead[i].SetActiveRecursively(false);
				}
			}
		}
		#endregion
	}
	
	void OnCheckHead(UICheckButton button)
	{
		// Names Dog1 to Dog3 map to indexes 0 to 2 and rebuild the preview; any other name changes
		// nothing.
		if(button.name == "Dog1")
		{
			selPet_pk = 0;
			SelDog1();
		}
			
		if(button.name == "Dog2")
		{
			selPet_pk = 1;
			SelDog2();
		}
		
		if(button.name == "Dog3")
		{
			selPet_pk = 2;
			SelDog3();
		}
	}
	
	/// <summary>
	/// Builds the preview from a new DogInfo that holds copies of the first dog's look fields. If
	/// the slot is missing or null, the old preview stays.
	/// </summary>
	private void SelDog1()
	{
		if(DogDatabase.Instance() != null && DogDatabase.Instance().visitInfo.dogs.Count > 0)
		{
			DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[0];
			if(info == null)
			{
				return;
			}
			if(showDog != null)
			{
				Destroy(showDog);
			}
			DogInfo tmpDog = new DogInfo();
            tmpDog.race_id = info.race_id;
            tmpDog.veins = info.veins;
            tmpDog.body_decoration = info.body_decoration;
            tmpDog.head_decoration = info.head_decoration;
            tmpDog.eye_decoration = info.eye_decoration;
            tmpDog.neck_decoration = info.neck_decoration;
            tmpDog.foot_decoration = info.foot_decoration;
            tmpDog.level = info.level;
            tmpDog.half = info.half;

            tmpDog.HindVeinsId = info.HindVeinsId;
            tmpDog.ForeVeinsId = info.ForeVeinsId;
            tmpDog.BodyVeinsId = info.BodyVeinsId;

            tmpDog.ChangeColor = info.ChangeColor;
			
			showDog = DogMgr.CreateNoAIDog(tmpDog, 0);
			// Places the preview at MainSys's x and z at height 0.07, faces it toward the camera,
			// shifts it 0.3 to its own right and turns it 60 degrees back.
			Vector3 tmpPos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
			showDog.transform.position = tmpPos;
			showDog.transform.LookAt(MainCam.transform);
			showDog.transform.Translate(0.3f, 0, 0);
			showDog.transform.Rotate(0, -60, 0);
            // Keeps only the yaw, so the tilt that LookAt takes on toward a raised camera does not
            // leave the pet leaning.
            Vector3 tmpRotate = new Vector3(0, showDog.transform.eulerAngles.y, 0);
            showDog.transform.eulerAngles = tmpRotate;
			showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			petNoAiCtrl noAi = showDog.GetComponent<petNoAiCtrl>();
			noAi.SetAniMode(WrapMode.Loop);
			noAi.PlayAni("stand");
			selectPet = 0;
		}
	}
	
	/// <summary>
	/// Same preview build as SelDog1 but for the second dog; it needs at least two dogs.
	/// </summary>
	private void SelDog2()
	{
		if(DogDatabase.Instance() != null && DogDatabase.Instance().visitInfo.dogs.Count > 1)
		{
			DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[1];
			if(info == null)
			{
				return;
			}
			if(showDog != null)
			{
				Destroy(showDog);
			}
			DogInfo tmpDog = new DogInfo();
            tmpDog.race_id = info.race_id;
            tmpDog.veins = info.veins;
            tmpDog.body_decoration = info.body_decoration;
            tmpDog.head_decoration = info.head_decoration;
            tmpDog.eye_decoration = info.eye_decoration;
            tmpDog.neck_decoration = info.neck_decoration;
            tmpDog.foot_decoration = info.foot_decoration;
            tmpDog.level = info.level;
            tmpDog.half = info.half;

            tmpDog.HindVeinsId = info.HindVeinsId;
            tmpDog.ForeVeinsId = info.ForeVeinsId;
            tmpDog.BodyVeinsId = info.BodyVeinsId;

            tmpDog.ChangeColor = info.ChangeColor;
			
			showDog = DogMgr.CreateNoAIDog(tmpDog, 0);
			Vector3 tmpPos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
			showDog.transform.position = tmpPos;
			showDog.transform.LookAt(MainCam.transform);
			showDog.transform.Translate(0.3f, 0, 0);
			showDog.transform.Rotate(0, -60, 0);
            Vector3 tmpRotate = new Vector3(0, showDog.transform.eulerAngles.y, 0);
            showDog.transform.eulerAngles = tmpRotate;
			showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			petNoAiCtrl noAi = showDog.GetComponent<petNoAiCtrl>();
			noAi.SetAniMode(WrapMode.Loop);
			noAi.PlayAni("stand");
			selectPet = 1;
		}
	}
	
	/// <summary>
	/// Same preview build as SelDog1 but for the third dog; it needs at least three dogs.
	/// </summary>
	private void SelDog3()
	{
		if(DogDatabase.Instance() != null && DogDatabase.Instance().visitInfo.dogs.Count > 2)
		{
			DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[2];
			if(info == null)
			{
				return;
			}
			if(showDog != null)
			{
				Destroy(showDog);
			}
			DogInfo tmpDog = new DogInfo();
            tmpDog.race_id = info.race_id;
            tmpDog.veins = info.veins;
            tmpDog.body_decoration = info.body_decoration;
            tmpDog.head_decoration = info.head_decoration;
            tmpDog.eye_decoration = info.eye_decoration;
            tmpDog.neck_decoration = info.neck_decoration;
            tmpDog.foot_decoration = info.foot_decoration;
            tmpDog.level = info.level;
            tmpDog.half = info.half;

            tmpDog.HindVeinsId = info.HindVeinsId;
            tmpDog.ForeVeinsId = info.ForeVeinsId;
            tmpDog.BodyVeinsId = info.BodyVeinsId;

            tmpDog.ChangeColor = info.ChangeColor;
			showDog = DogMgr.CreateNoAIDog(tmpDog, 0);
			Vector3 tmpPos = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);
			showDog.transform.position = tmpPos;
			showDog.transform.LookAt(MainCam.transform);
			showDog.transform.Translate(0.3f, 0, 0);
			showDog.transform.Rotate(0, -60, 0);
            Vector3 tmpRotate = new Vector3(0, showDog.transform.eulerAngles.y, 0);
            showDog.transform.eulerAngles = tmpRotate;
			showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			petNoAiCtrl noAi = showDog.GetComponent<petNoAiCtrl>();
			noAi.SetAniMode(WrapMode.Loop);
			noAi.PlayAni("stand");
			selectPet = 2;
		}
	}
	
	/// <summary>
	/// Rebuilds the grid from showList. Entries with no item definition are skipped, and because i
	/// only counts added rows, the row names stay ShopItem0, ShopItem1 and so on without gaps.
	/// After the rebuild the selection and detail labels are cleared.
	/// </summary>
	private void SetPackItem()
	{
		if(showList == null)
		{
			return;
		}
		UITableEx tb = SelPage.GetComponentInChildren<UITableEx>();
		tb.ClearItem();
		UIGrid packgrid = tb.gameObject.GetComponent<UIGrid>();
		packgrid.Reposition();
		
		int i = 0;
		foreach(ItemBaseInfo tmpPackItem in showList)
		{
			ItemBase tmpItem = DogDatabase.Instance().getItemBase(tmpPackItem.id);
			
			if(tmpItem == null)
			{
				continue;
			}
			
			GameObject obj = tb.AddItem("ShopItem" + i.ToString());
			UILabel[] tmpLabel = obj.GetComponentsInChildren<UILabel>();
			UISlicedSprite[] tmpTex = obj.GetComponentsInChildren<UISlicedSprite>();
			foreach(UISlicedSprite tmpTexture in tmpTex)
			{
				if(tmpTexture.name == "TexItemPic")
				{
					tmpTexture.spriteName = "item_" + tmpItem.id.ToString();
				}
				if(tmpTexture.name == "TexItemBack")
				{
					tmpTexture.spriteName = "pic_itemback";
					// In the 5–9 range, the background turns red when p4 is before the server sync
					// time; for example, p4 1000 against a sync time of 1200 gives red. Otherwise
					// it turns grey when p5 is set and differs from the main user's dog at
					// selectPet.
					if(selPageType >= 5 && selPageType <= 9)
					{
                        if (tmpPackItem.p4 < RunMgr.Instance().GetSyncTime())
                        {
                            tmpTexture.color = new Color(0.9f, 0, 0, 1);
                        }
                        else if (tmpPackItem.p5 > 0 && tmpPackItem.p5 != DogDatabase.Instance().mainUser.dogs[selectPet])
						{
							tmpTexture.color = new Color(0.6f, 0.6f, 0.6f, 1);
						}
					}
					if(selPageType >= 10 && selPageType <= 12)
					{
						// In the 10–12 range, a p3 earlier than the sync time turns the background
						// red.
						if(tmpPackItem.p3 < RunMgr.Instance().GetSyncTime())
						{
							tmpTexture.color = new Color(0.9f, 0, 0, 1);
						}
					}
				}
			}
			foreach (UILabel tmpStr in tmpLabel)
			{
				if (tmpStr.name == "Label_num")
				{
					// A count of 3 shows as "X3".
					tmpStr.text = "X" + tmpPackItem.num;
				}
			}
			UISprite[] tmpSpr = obj.GetComponentsInChildren<UISprite>();
			foreach(UISprite tmpSprite in tmpSpr)
			{
				if(tmpSprite.name == "ItemSel")
				{
					tmpSprite.enabled = false;
				}
				
				if(tmpSprite.name == "ItemUse")
				{
					// The in-use mark follows p5 > 0 in the 5–9 range and p1 == 1 in the 10–12
					// range; on other tabs it keeps its prefab state.
					if(selPageType >= 5 && selPageType <= 9)
					{
						if(tmpPackItem.p5 > 0)
						{
							tmpSprite.enabled = true;
						}
						else
						{
							tmpSprite.enabled = false;
						}
					}
					
					if(selPageType >= 10 && selPageType <= 12)
					{
						if(tmpPackItem.p1 == 1)
						{
							tmpSprite.enabled = true;
						}
						else
						{
							tmpSprite.enabled = false;
						}
					}
				}
			}
			
			SelectPackScript spackObj = obj.GetComponent<SelectPackScript>();
			spackObj.packitem = tmpPackItem;
			// Each row points its script back at this object, which is how row clicks reach
			// selPackItem.
			spackObj.target = gameObject;
			
			i++;
		}
		
		packgrid.Reposition();
		UIDraggablePanel tp = SelPage.GetComponentInChildren<UIDraggablePanel>();
		// Refreshes the panel's transforms before resetting, so the scroll returns to the start of
		// the new rows.
		tp.gameObject.SendMessage("UpdateTransforms");
		tp.ResetPosition();
		
		SelObj = null;
		selItem = null;
		iteminfo = null;
		ItemNameLab.text = string.Empty;
		ItemLvLab.text = string.Empty;
		ItemInfoLab.text = string.Empty;
	}
	/// <summary>
	/// The level shows only when dressinglv is positive; for example, 3 gives "Lv3". For types 1–4,
	/// each positive p1 to p4 adds one indented line. Zero or negative values are left out, and
	/// other types give empty text.
	/// </summary>
	private void setItemInfo()
	{
		if(selItem == null)
		{
			return;
		}
		ItemNameLab.text = selItem.name;
		if(selItem.dressinglv > 0)
		{
			ItemLvLab.text = "Lv" + selItem.dressinglv;
		}
		else
		{
			ItemLvLab.text = string.Empty;
		}
		string tmpStr = string.Empty;
		if(selItem.type >= 1 && selItem.type <= 4)
		{
			if(selItem.p1 > 0)
			{
				tmpStr += "     饥饱+" + selItem.p1 + "\n";
			}
			if(selItem.p2 > 0)
			{
				tmpStr += "     口渴+" + selItem.p2 + "\n";
			}
			if(selItem.p3 > 0)
			{
				tmpStr += "     清洁+" + selItem.p3 + "\n";
			}
			if(selItem.p4 > 0)
			{
				tmpStr += "     开心+" + selItem.p4 + "\n";
			}
		}
		ItemInfoLab.text = tmpStr;
	}
	
	/// <summary>
	/// Moves the highlight from the previous row to this one, then reads the row's bag entry and
	/// looks up its definition to fill the labels.
	/// </summary>
	private void selPackItem(GameObject packitem)
	{
		if(SelObj != null)
		{
			UISprite[] tmpSpr = SelObj.GetComponentsInChildren<UISprite>();
			foreach(UISprite tmpSprite in tmpSpr)
			{
				if(tmpSprite.name == "ItemSel")
				{
					tmpSprite.enabled = false;
				}
			}
		}
		SelObj = packitem;
		UISprite[] tmpSpr2 = SelObj.GetComponentsInChildren<UISprite>();
		foreach(UISprite tmpSprite in tmpSpr2)
		{
			if(tmpSprite.name == "ItemSel")
			{
				tmpSprite.enabled = true;
			}
		}
		SelectPackScript spackObj = packitem.GetComponent<SelectPackScript>();
		iteminfo = spackObj.packitem;
		selItem = DogDatabase.Instance().getItemBase(iteminfo.id);
		setItemInfo();
	}
	
	/// <summary>
	/// Type 1 feeds and type 2 gives drink; both need a "DogMgr" object with its component before
	/// anything is sent. The feed text is set before the reply, and GetFeed clears it on failure.
	/// Type 3 washes. Any other type on the drugs tab gives medicine.
	/// </summary>
	private void UseItem()
	{
		if(selItem == null)
		{
			return;
		}
		if(selItem.type == 1)
		{
			GameObject goMgr1 = GameObject.Find("DogMgr");
			if(goMgr1 == null)
			{
				return;
			}
			DogMgr dogMgr1 = goMgr1.GetComponent<DogMgr>();
			if(dogMgr1 == null)
			{
				return;
			}
			FeedType = 1;
			sendFeed(iteminfo.sid);
			DogMgr.Instance().showFeedOver = "饥饱 + " + selItem.p1;
			// 喂食就关闭背包
			VisitRoom.Instance().closePack();
		}
		else if(selItem.type == 2)
		{
			GameObject goMgr2 = GameObject.Find("DogMgr");
			if(goMgr2 == null)
			{
				return;
			}
			DogMgr dogMgr2 = goMgr2.GetComponent<DogMgr>();
			if(dogMgr2 == null)
			{
				return;
			}
			FeedType = 2;
			sendFeed(iteminfo.sid);
			DogMgr.Instance().showFeedOver = "口渴 + " + selItem.p2;
			// 喂食就关闭背包
			VisitRoom.Instance().closePack();
		}
		else if(selItem.type == 3)//WASH ITEM
		{
			// Washing needs a friend level above zero and is declined at clean 100. Otherwise the
			// pet and item are recorded and the screen fades out, and EnterLoading then runs with
			// LoadingScene set to "wash".
			DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selectPet];
			if(selectPet >= 0 && DogDatabase.Instance().visitInfo.flevel > 0)
			{
				if(info != null && info.clean == 100)
				{
					UIManager.Instance().MsgBoxOK("这只狗狗不需要洗澡哦！", null);
				}
				else
				{
					if(DogDatabase.Instance() != null)
					{
						DogDatabase.Instance().bWashMine = false;
						DogDatabase.Instance().washDog = selectPet;
						DogDatabase.Instance().washItemID = iteminfo.sid;
					}
					DogDatabase.Instance().LoadingScene = "wash";
					ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
					ClipAlphaCtrl.Instance().FadeOut();
				}
			}
			else if(DogDatabase.Instance().visitInfo.flevel <= 0)
			{
				UIManager.Instance().MsgBoxOK("对方还不是您的好友！", null);
				// 直接关闭背包
				VisitRoom.Instance().closePack();
			}
		}
		else if(selPageType == 3)//DRUGS FOR HEALTH
		{
			if(selectPet >= 0 && DogDatabase.Instance().visitInfo.flevel > 0)
			{
				useDrugs();
			}
			else if(DogDatabase.Instance().visitInfo.flevel <= 0)
			{
				UIManager.Instance().MsgBoxOK("对方还不是您的好友！", null);
				// 直接关闭背包
				VisitRoom.Instance().closePack();
			}
		}
	}
	
	/// <summary>
	/// Sends the visited player's id, the bag entry's sid and the session id; GetFeed handles the
	/// reply.
	/// </summary>
	private void sendFeed(int itemID)
	{
		WWWForm testform = new WWWForm();
		testform.AddField("fid", DogDatabase.Instance().visitInfo.id);
		testform.AddField("itemSid", itemID);
		testform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		
		WebNetwork.Instance().Request("/FriendPet/feeding", testform, GetFeed);
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// Each returned petId is matched against up to three visited dogs, and its hunger, thirst and
	/// happiness are copied over; ids that match no dog are ignored. The needs, dog info and levels
	/// are then refreshed, and FeedType picks the eating or drinking animation.
	/// </summary>
	private void GetFeed(bool ok, string text)
	{
		if(ok)
		{
			CmdBase tmpCmd = DogProtocol.GetCommand(text);
			if(tmpCmd.status == 0)
			{
				JsonData tmpPetStatus = tmpCmd.data["petStatus"];
				for(int i=0;i<tmpPetStatus.Count;i++)
				{
					int tmpid = (int)tmpPetStatus[i]["petId"];
					for(int j=0;j<3;j++)
					{
						if(j < DogDatabase.Instance().visitInfo.dogs.Count)
						{
							DogInfo indog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[j];
							if(indog != null && indog.id == tmpid)
							{
								indog.hungry = (int)tmpPetStatus[i]["hungry"];
								indog.thirsty = (int)tmpPetStatus[i]["thirsty"];
								indog.happy = (int)tmpPetStatus[i]["happy"];
							}
						}
					}
				}
				DogNeed.Instance().checkDogNeed();
				VisitMain.Instance().UpdataDogInfo();
				DogDatabase.Instance().setFriendLevel(tmpCmd.data["flv"]);
				DogDatabase.Instance().setUserLevel(tmpCmd.data["userLv"]);
				if(FeedType == 1)
				{
					DogMgr.Instance().ToFeed();
				}
				else if(FeedType == 2)
				{
					DogMgr.Instance().ToDrink();
				}
				FeedType = 0;

				DogDatabase.Instance().setTaskOver(tmpCmd.data["compMission"]);
				DogDatabase.Instance().setGift(tmpCmd.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(tmpCmd.info, null);
				// 喂食报错就取消
				DogMgr.Instance().showFeedOver = string.Empty;
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
			// 喂食报错就取消
			DogMgr.Instance().showFeedOver = string.Empty;
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// Health 0 means the pet is well and a negative value means it is sick and gets treated. For
	/// example, -2 sends the request. A positive value means it is recovering and only shows a
	/// message.
	/// </summary>
	private void useDrugs()
	{
		DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selectPet];
		if(info.health == 0)
		{
			UIManager.Instance().MsgBoxOK("狗狗处于健康状态，不需要喂药哦！", null);
		}
		else if(info.health < 0)
		{
			WWWForm testform = new WWWForm();
			testform.AddField("fid", DogDatabase.Instance().visitInfo.id);
			testform.AddField("itemSid", iteminfo.sid);
			testform.AddField("pid", info.id);
			testform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/FriendPet/takePill", testform, GetDrugs);

			UIManager.Instance().setSendWait(true);
		}
		else
		{
			UIManager.Instance().MsgBoxOK("狗狗已经吃过药了正在康复中，不需要喂药哦！", null);
		}
	}
	
	/// <summary>
	/// The reply's pid is looked up, its health is taken from the reply and its four needs are set
	/// to 100. If health is now 0, the scene dog at selectPet gets its STBinder enabled and plays
	/// the stand-up animation in place of the weak one.
	/// </summary>
	private void GetDrugs(bool ok, string text)
	{
		if(ok)
		{
			CmdBase tmpCmd = DogProtocol.GetCommand(text);
			if(tmpCmd.status == 0)
			{
				int pid = (int)tmpCmd.data["pid"];
				DogInfo tmpinfo = DogDatabase.Instance().GetDog(pid);
				if(tmpinfo != null)
				{
					tmpinfo.health = (int)tmpCmd.data["health"];
					tmpinfo.hungry = 100;
					tmpinfo.thirsty = 100;
					tmpinfo.clean = 100;
					tmpinfo.happy = 100;
				}
				DogNeed.Instance().checkDogNeed();
				VisitMain.Instance().UpdataDogInfo();
				// 喂药就关闭背包
				VisitRoom.Instance().closePack();
				if(tmpinfo != null && tmpinfo.health == 0)
				{
					PetCtrl tmpctrl = DogMgr.Instance().Dog[selectPet].GetComponent<PetCtrl>();
					STBinder tmpCom = DogMgr.Instance().Dog[selectPet].GetComponent<STBinder>();
					tmpCom.enabled = true;
					tmpctrl.PlayAni("lie012stand");
					tmpctrl.StopWeakAni();
				}
			}
			else
			{
				UIManager.Instance().MsgBoxOK(tmpCmd.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
}
