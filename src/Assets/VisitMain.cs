/*
 * Drives the screen shown while visiting another player. It fills the header from
 * DogDatabase.Instance().visitInfo, builds up to three pet head buttons and switches a pet stat
 * panel as the player toggles them. SelPet holds the selection as 1 to 3, with 0 meaning none.
 * pressDog1-3, SelectDog1-3, UpdataDogInfo and clearSel read and write it, together with the
 * DogCheck toggles, the head positions and the camera focus in CamCtrl. It also fetches the
 * visited player's head image, plays level-up and friend-point feedback, and sends the baby room
 * request that leads to a faded scene change.
 */
using UnityEngine;

public class VisitMain : MonoBehaviour {
	public UILabel levelLabel;
	public UILabel NamelLabel;
	public UITexture headTex;
	public GameObject ShowDogInfo;
	public GameObject OpenDogInfo;
	public UICheckButton[] DogCheck;
	/// <summary>
	/// Three head button slots, indexed the same way as visitInfo.dogs and DogCheck.
	/// </summary>
	public GameObject[] DogHead = new GameObject[3];
	public UISlicedSprite SliFood;
	public UISlicedSprite SliWater;
	public UISlicedSprite SliClean;
	public UISlicedSprite SliHeart;
	public UISlicedSprite SliEnergy;
	
	public GameObject messageNew;
	
	public GameObject GuideGoHome;
	
	public UILabel[] petLevelLabel;
	public UILabel[] petNameLabel;
	public UITableEx LvUpTab;
	/// <summary>
	/// Set by LvUp and polled in Update. Null means no level-up animation is running.
	/// </summary>
	private UISpriteAnimation LvUpAni;
	public SprMove AddExpSpr;
	public UILabel AddExpLabel;
	public AudioSource AudioLvUp;
	public UILabel vipLab;
	
	public GameObject MoneyObj;
	public UILabel gold;
	public UILabel money;
	
	public int SelPet;
	
	public UISprite SprGender;
	
	public GameObject rightObj;
	public GameObject leftObj;
	
	public GameObject addFrdBtn;
	public GameObject babyRoom;
	
	/// <summary>
	/// Head positions by slot. leftPos and rightPos hold the same coordinates as shown, so the
	/// layout for the selected pet and the other pets only differs if these arrays are edited.
	/// </summary>
	Vector3[] leftPos = new Vector3[]{new Vector3(-280,260,0),
																 new Vector3(-180,260,0),
																 new Vector3(-80,260,0)
																};
	Vector3[] rightPos = new Vector3[]{new Vector3(-280,260,0),
																 new Vector3(-180,260,0),
																 new Vector3(-80,260,0)};
	/// <summary>
	/// Where OpenDogInfo or ShowDogInfo is placed for the selected slot. The code uses (0,1000,0)
	/// throughout as the parked position for these panels.
	/// </summary>
	Vector3[] infoPos = new Vector3[]{new Vector3(-280,110,2),
																	new Vector3(-180,110,2),
																	new Vector3(-80,110,2)};
	public static VisitMain g_VisitMain = null;
	void Awake()
	{
		g_VisitMain = this;
	}
	
	void Start () {
		if(DogDatabase.Instance() != null)
		{
			if(rightObj!=null && DogDatabase.Instance()!=null)
			{
				// The two side groups shift in opposite directions by widthChange.
				rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange,0,0);
			}
			if(leftObj !=null && DogDatabase.Instance()!=null)
			{
				leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange,0,0);
			}
			
			levelLabel.text = "Lv" + DogDatabase.Instance().visitInfo.level.ToString();
			NamelLabel.text = DogDatabase.Instance().visitInfo.name;
			
			setDogHead();
			
			headTex.material = Instantiate(headTex.material) as Material;
			
			UpdataMessage();
			
			// With no head id the texture stays hidden. Otherwise ReqHead hides it until GetHead
			// succeeds.
			if(DogDatabase.Instance().visitInfo.head!=string.Empty)
			{
				ReqHead();
			}
			else
			{
				headTex.enabled = false;
			}
			
			if(DogDatabase.Instance().mainUser.GuideID == 50260 && DogDatabase.Instance().mainUser.GuideStep == 1)
			{
				UserGuide.Instance().SetGuide();
			}
			
			setHeadGender();
			
			if(DogDatabase.Instance().visitInfo.Vip>0)
			{
				vipLab.text = "VIP" + DogDatabase.Instance().visitInfo.Vip;
			}
			else
			{
				vipLab.text = string.Empty;
			}
			
			// A positive flevel hides the add-friend button. closeMoney applies the same rule when
			// it restores the button.
			if(DogDatabase.Instance().visitInfo.flevel>0)
			{
				addFrdBtn.SetActive(false);
			}
			else
			{
				addFrdBtn.SetActive(true);
			}
			
			// The baby room button sits after the last pet head, so its x depends on the dog
			// count: 1 gives -178, 2 gives -77.5 and 3 gives 24. Any other count leaves its
			// position unchanged.
			if(DogDatabase.Instance().visitInfo.babyNum>0)
			{
				int dogNum = DogDatabase.Instance().visitInfo.dogs.Count;
				babyRoom.SetActive(true);
				if(dogNum == 1)
				{
					babyRoom.transform.localPosition = new Vector3(-178,256,0);
				}
				else if(dogNum == 2)
				{
					babyRoom.transform.localPosition = new Vector3(-77.5f,256,0);
				}
				else if(dogNum == 3)
				{
					babyRoom.transform.localPosition = new Vector3(24,256,0);
				}
			}
			else
			{
				babyRoom.SetActive(false);
			}
		}
	}
	
	void Update () {
		// Polls the level-up animation. Once the animation has disabled itself, the reference is
		// dropped and the item LvUp added is cleared.
		if(LvUpAni!=null)
		{
			if(!LvUpAni.enabled)
			{
				LvUpAni = null;
				LvUpTab.ClearItem();
			}
		}
	}
	
	public static VisitMain Instance()
	{
		return g_VisitMain;
	}
	
	public void UpdataMessage()
	{
		if(DogDatabase.Instance().mainUser.newSysMsgs>0)
		{
			messageNew.SetActiveRecursively(true);
		}
		else
		{
			messageNew.SetActiveRecursively(false);
		}
	}
	
	public void openMoney()
	{
		MoneyObj.SetActiveRecursively(true);
		addFrdBtn.SetActive(false);
	}
	public void closeMoney()
	{
		MoneyObj.SetActiveRecursively(false);
		if(DogDatabase.Instance().visitInfo.flevel <= 0)
		{
			addFrdBtn.SetActive(true);
		}
	}
	public void setMoney()
	{
		money.text = "x " + DogDatabase.Instance().mainUser.money.ToString();
		gold.text = "x " + DogDatabase.Instance().mainUser.gold.ToString();
	}
	
	public void AddFriendExp(int exp,bool levelup)
	{
		if(levelup)
		{
			// levelup only affects the sprite's Target, which is this object when true and null
			// otherwise.
			AddExpSpr.Target = gameObject;
		}
		else
		{
			AddExpSpr.Target = null;
		}
		AddExpLabel.text = "好友点数\n+" + exp;
		AddExpSpr.startMove();
	}
	
	public void LvUp()
	{
		// Each call adds a new item to LvUpTab, and Update removes it after playback.
		LvUpAni = LvUpTab.AddItem("add").GetComponent<UISpriteAnimation>();
		LvUpAni.transform.localPosition = Vector3.zero;
		LvUpAni.enabled = true;
		AudioLvUp.Play();
	}
	
	public void setHeadGender()
	{
		if(DogDatabase.Instance().visitInfo.gender==1)
		{
			SprGender.spriteName = "pic_headman";
		}
		else
		{
			SprGender.spriteName = "pic_headwoman";
		}
		// VisitUserInfo.Instance() must be non-null here, because its head sprite is refreshed
		// right after the gender sprite.
		VisitUserInfo.Instance().setHeadSpr();
	}
	
	public void ReqHead()
	{
		headTex.enabled = false;
		WebNetwork.Instance().RequestHead(DogDatabase.Instance().visitInfo.head,new ImageCallback(GetHead));
	}
	
	private void GetHead(bool ok,Texture tex)
	{
		if (ok) {
			headTex.enabled = true;
			// When ok is false nothing changes, so the texture stays hidden as ReqHead left it.
			headTex.material.SetTexture("_MainTex",tex);
			//同步设置好友中头像
			VisitUserInfo.Instance().setHead(tex);
		}
	}
	
	private void setDogHead()
	{
		if(DogDatabase.Instance()!=null)
		{
			for(int i=0;i<3;i++)
			{
				if(i<DogDatabase.Instance().visitInfo.dogs.Count)
				{
					// For each slot index below dogs.Count, the head is activated and given its
					// own material copy with the veins texture. Its button sprites are chosen as
					// male when sex is 1 and female otherwise. Slots past the count are hidden.
					DogInfo dog = DogDatabase.Instance().visitInfo.dogs[i] as DogInfo;
					if(dog!=null)
					{
						DogHead[i].SetActiveRecursively(true);
						UITexture headTex = DogHead[i].GetComponentInChildren<UITexture>();
						
						Texture albedo = Resources.Load("Texture/MainHead/mainhead_" + dog.veins,typeof(Texture2D)) as Texture;
						Material mat = (Instantiate(headTex.material) as Material);
						mat.SetTexture("_MainTex",albedo);
						headTex.material = mat;
						DogHead[i].transform.localPosition = leftPos[i];
						petLevelLabel[i].text = "Lv" + dog.level.ToString();
						petNameLabel[i].text = dog.name;
						UICheckButton check = DogHead[i].GetComponent<UICheckButton>();
						if(check!=null)
						{
							if(dog.sex == 1)
							{
								check.uncheckSprite = "btn_pethead_mnor";
								check.checkedSprite = "btn_pethead_mpre";
							}
							else
							{
								check.uncheckSprite = "btn_pethead_wnor";
								check.checkedSprite = "btn_pethead_wpre";
							}
						}
						UISlicedSprite s = DogHead[i].GetComponentInChildren<UISlicedSprite>();
						if(s!=null)
						{
							if(dog.sex == 1)
							{
								s.spriteName = "btn_pethead_mnor";
							}
							else
							{
								s.spriteName = "btn_pethead_wnor";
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
	
	public void SelectDog1()
	{
		// Selection needs the DogMgr pet count to cover this slot. After that, the head layout,
		// SelPet and the stat bars are updated for pet 1.
		if(DogMgr.Instance().DogNum>0)
		{
			DogMgr.Instance().setFocus(0);
			OpenDogInfo.transform.localPosition = infoPos[0];
			// Selecting shows the collapsed OpenDogInfo at the slot and parks the expanded
			// ShowDogInfo. OpenInfo and CloseInfo swap the two.
			ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
			DogHead[0].transform.localPosition = leftPos[0];
			if(DogMgr.Instance().DogNum >1)
			{
				DogHead[1].transform.localPosition = rightPos[1];
			}
		
			if(DogMgr.Instance().DogNum >2)
			{
				DogHead[2].transform.localPosition = rightPos[2];
			}
			
			SelPet = 1;
			if(DogDatabase.Instance()!=null)
			{
				DogInfo dog = DogDatabase.Instance().visitInfo.dogs[0] as DogInfo;
				
				if(dog!=null)
				{
					// Need bars are 60 wide at a value of 100. For example, hungry 50 gives
					// 60*50/100 = 30. Energy is measured against energyMax instead and is capped
					// at 60 when energy exceeds energyMax.
					float x = 60 * dog.hungry / 100;
					SliFood.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.thirsty / 100;
					SliWater.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.clean / 100;
					SliClean.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.happy / 100;
					SliHeart.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.energy / dog.energyMax;
					if(x>60)
						x = 60;
					SliEnergy.transform.localScale = new UnityEngine.Vector3(x,22,1);
				}
			}
		}
	}
	public void SelectDog2()
	{
		if(DogMgr.Instance().DogNum>1)
		{
			DogMgr.Instance().setFocus(1);
			OpenDogInfo.transform.localPosition = infoPos[1];
			ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
			DogHead[0].transform.localPosition = leftPos[0];
			DogHead[1].transform.localPosition = leftPos[1];
			if(DogMgr.Instance().DogNum >2)
			{
				DogHead[2].transform.localPosition = rightPos[2];
			}
			
			SelPet = 2;
			if(DogDatabase.Instance()!=null)
			{
				DogInfo dog = DogDatabase.Instance().visitInfo.dogs[1] as DogInfo;
				
				if(dog!=null)
				{
					float x = 60 * dog.hungry / 100;
					SliFood.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.thirsty / 100;
					SliWater.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.clean / 100;
					SliClean.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.happy / 100;
					SliHeart.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.energy / dog.energyMax;
					if(x>60)
						x = 60;
					SliEnergy.transform.localScale = new UnityEngine.Vector3(x,22,1);
				}
			}
		}
	}
	public void SelectDog3()
	{
		if(DogMgr.Instance().DogNum>2)
		{
			DogMgr.Instance().setFocus(2);
			OpenDogInfo.transform.localPosition = infoPos[2];
			ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
			DogHead[0].transform.localPosition = leftPos[0];
			DogHead[1].transform.localPosition = leftPos[1];
			DogHead[2].transform.localPosition = leftPos[2];
			SelPet = 3;
			if(DogDatabase.Instance()!=null)
			{
				DogInfo dog = DogDatabase.Instance().visitInfo.dogs[2] as DogInfo;
				
				if(dog!=null)
				{
					float x = 60 * dog.hungry / 100;
					SliFood.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.thirsty / 100;
					SliWater.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.clean / 100;
					SliClean.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.happy / 100;
					SliHeart.transform.localScale = new UnityEngine.Vector3(x,22,1);
					x = 60 * dog.energy / dog.energyMax;
					if(x>60)
						x = 60;
					SliEnergy.transform.localScale = new UnityEngine.Vector3(x,22,1);
				}
			}
		}
	}
	
	public void pressDog1()
	{
		// Reads DogCheck[0] as already toggled. If it is checked, the previously selected toggle
		// (index SelPet-1) is unchecked first, then this pet is selected. If it is unchecked while
		// this pet is the selection, the panels are parked and the camera returns to the whole pet
		// group.
		if(DogCheck[0].isChecked)
		{
			if(SelPet == 0)
			{
				SelectDog1();
			}
			else
			{
				DogCheck[SelPet-1].SetCheck(false);
				SelectDog1();
			}
		}
		else
		{
			if(SelPet == 1)
			{
				SelPet = 0;
				if(DogMgr.Instance().DogNum >1)
				{
					DogHead[1].transform.localPosition = leftPos[1];
				}
				
				if(DogMgr.Instance().DogNum >2)
				{
					DogHead[2].transform.localPosition = leftPos[2];
				}
				ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
				OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
				
				//显示所有狗狗,将镜头放归原位
				CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
			}
		}
	}
	public void pressDog2()
	{
		if(DogCheck[1].isChecked)
		{
			if(SelPet == 0)
			{
				SelectDog2();
			}
			else
			{
				DogCheck[SelPet-1].SetCheck(false);
				SelectDog2();
			}
		}
		else
		{
			if(SelPet == 2)
			{
				SelPet = 0;
				if(DogMgr.Instance().DogNum >2)
				{
					DogHead[2].transform.localPosition = leftPos[2];
				}
				ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
				OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
				
				//显示所有狗狗,将镜头放归原位
				CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
			}
		}
	}
	public void pressDog3()
	{
		if(DogCheck[2].isChecked)
		{
			if(SelPet == 0)
			{
				SelectDog3();
			}
			else
			{
				DogCheck[SelPet-1].SetCheck(false);
				SelectDog3();
			}
		}
		else
		{
			if(SelPet == 3)
			{
				SelPet = 0;
				ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
				OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
				
				//显示所有狗狗,将镜头放归原位
				CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
			}
		}
	}
	
	public void UpdataDogInfo()
	{
		// Reapplies the current selection, then leaves only the toggle at SelPet-1 checked, or
		// none when SelPet is 0.
		if(SelPet==0)
		{
			CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
		}
		else if(SelPet ==1)
		{
			SelectDog1();
		}
		else if(SelPet ==2)
		{
			SelectDog2();
		}
		else if(SelPet ==3)
		{
			SelectDog3();
		}
		
		for(int i=0;i<3;i++)
		{
			if(i+1==SelPet)
			{
				DogCheck[i].SetCheck(true);
			}
			else
			{
				DogCheck[i].SetCheck(false);
			}
		}
	}
	
	public void clearSel()
	{
		DogCheck[0].SetCheck(false);
		DogCheck[1].SetCheck(false);
		DogCheck[2].SetCheck(false);
		ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
		OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
		//显示所有狗狗,将镜头放归原位
		CamCtrl.Instance().setFocus(null);
		// Besides clearing the toggles and panels, this sets the camera focus to null and moves
		// the camera to z = -1.58.
		Vector3 v = CamCtrl.Instance().mainCamera.transform.localPosition;
		v.z = -1.58f;
		CamCtrl.Instance().mainCamera.transform.localPosition = v;
		
		DogHead[1].transform.localPosition = leftPos[1];
		if(DogMgr.Instance().DogNum >2)
		{
			DogHead[2].transform.localPosition = leftPos[2];
		}
	}
	
	private void OpenInfo()
	{
		// Expands the selected pet's panel by moving ShowDogInfo to the slot and parking
		// OpenDogInfo. CloseInfo does the reverse. When SelPet is 0, nothing moves.
		if(SelPet==1)
		{
			ShowDogInfo.transform.localPosition = infoPos[0];
			OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
		}
		else if(SelPet ==2)
		{
			ShowDogInfo.transform.localPosition = infoPos[1];
			OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
		}
		else if(SelPet ==3)
		{
			ShowDogInfo.transform.localPosition = infoPos[2];
			OpenDogInfo.transform.localPosition = new Vector3(0,1000,0);
		}
	}
	
	private void CloseInfo()
	{
		if(SelPet==1)
		{
			OpenDogInfo.transform.localPosition = infoPos[0];
			ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
		}
		else if(SelPet ==2)
		{
			OpenDogInfo.transform.localPosition = infoPos[1];
			ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
		}
		else if(SelPet ==3)
		{
			OpenDogInfo.transform.localPosition = infoPos[2];
			ShowDogInfo.transform.localPosition = new Vector3(0,1000,0);
		}
	}
	
	//发送看护室请求
	private void SendBabyRoom()
	{
		WWWForm form = new WWWForm();
		// The form carries the visited user's id together with the viewer's own session id. The
		// wait indicator set here is cleared in GetBabyRoom on every path.
		form.AddField("uid",DogDatabase.Instance().visitInfo.id);
		form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Mate/babyRoom",form,new ProtoCallback(GetBabyRoom));
		UIManager.Instance().setSendWait(true);
	}
	
	private void GetBabyRoom(bool ok,string text)
	{
		if(ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			// Status 0 means success: babies, completed missions and gifts are stored, and the
			// scene changes only if showBabyList is non-empty. Any other status shows cmd.info,
			// and a failed request shows the returned text.
			if(cmd.status == 0)
			{
				DogDatabase.Instance().addBaby(cmd.data["babies"]);
				DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
				DogDatabase.Instance().setGift(cmd.data["activeGift"]);
				if(DogDatabase.Instance().showBabyList.Count>0)
				{
					GoToBabyRoom();
				}
			}
			else
			{
				UIManager.Instance().MsgBoxOK(cmd.info,null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void GoToBabyRoom()
	{
		DogDatabase.Instance().LoadingScene = "BabyRoom";
		DogDatabase.Instance().visitBabyFrom = 2;	//从visiyMain进入
		// EnterLoading is handed to the fade controller before FadeOut starts, with LoadingScene
		// already set to the target scene.
		ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
		ClipAlphaCtrl.Instance().FadeOut();
	}

}
