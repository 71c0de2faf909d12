/*
 * Drives a profile panel that shows either the account's details or one of up to three pets. Awake
 * publishes the instance in a static field that Instance() returns. Start offsets the side panels,
 * gives each texture its own material and fills the pet head buttons. OpenUserInfo slides the
 * panel in on the user page, and check-group clicks go through OnCheckHead to the user page or to
 * a per-slot handler that fills the pet page and spawns a display model. That model, held in
 * showDog, is destroyed on each new selection, on returning to the user page and on close. A
 * divorce request goes from SelDivorce through a yes/no box and SendDivorce to the GetDivorce
 * response, all keyed by selDogID.
 */
using UnityEngine;

public class NewUserInfo : MonoBehaviour
{
    public GameObject MainSys;
    public GameObject MainCam;
	public GameObject userPage;
	public GameObject dogPage;
    /// <summary>
    /// One head button per pet slot, indexed 0 to 2 in step with mainUser.dogs, which setDogHead
    /// shows, hides and restyles.
    /// </summary>
    public GameObject[] DogHead=new GameObject[3];


	public UILabel UserName;
	public UILabel lv;
	public UILabel vip;
	public UILabel exp;
	
	public UILabel PetName;
	public UILabel PetType;
	public UILabel PetBirthDay;
	public UILabel PetEnergy;
	public UILabel PetEnergyTime;
	public UILabel PetSpeed;
	public UILabel PetSpell;
	public UILabel PetStrength;
	public UILabel PetExp;
	public UILabel PetFName;
	public UILabel PetMName;
	public UILabel PetSName;
	public UILabel PetHalf;
    public GameObject Divorce;

	public UISlicedSprite expBar;
	public UISlicedSprite petExpBar;
	public UISlicedSprite petFoodBar;
	public UISlicedSprite petWaterBar;
	public UISlicedSprite petCleanBar;
	public UISlicedSprite petHappyBar;
	public UISlicedSprite petEnergyBar;

	public UISprite sex;
	public UISprite petsex;

    public UITexture headTex;
    public UITexture headTex1;
    public UITexture petTex;

    public UICheckGroup headUcg;

    /// <summary>
    /// Display model of the currently selected pet, or null until a pet slot has been chosen; each
    /// selection destroys the previous model before making a new one.
    /// </summary>
    public GameObject showDog=null;
    /// <summary>
    /// Parked offscreen at (2000, 2000) when the panel opens and moved back to the origin by
    /// InOver.
    /// </summary>
    public GameObject showHide;

    /// <summary>
    /// VIP perk text, one entry per VIP level; setUserInfo reads entry vipLevel - 1, so level 1
    /// shows the first of the ten entries and level 10 the last.
    /// </summary>
    public string[] VipInfo = new string[] { "1、宠物竞技经验加成5%；" +
                                      "\n2、每天可以购买“能量胶囊”2个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到60人；" +
                                      "\n4、每天开启福利次数增加至3次；" +
                                      "\n5、VIP玩家上线播报；" +
                                      "\n6、每天免费抽奖2次；",

                                        "1、宠物竞技经验加成10%；" +
                                      "\n2、每天可以购买“能量胶囊”3个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到70人；" +
                                      "\n4、每天开启福利次数增加至5次；" +
                                      "\n5、VIP玩家上线播报；" +
                                      "\n6、每天免费抽奖2次；",

                                        "1、宠物竞技经验加成15%；" +
                                      "\n2、每天可以购买“能量胶囊”4个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到80人；" +
                                      "\n4、每天开启福利次数增加至7次；" +
                                      "\n5、宠物自动喂食、喂水（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖3次；",

                                        "1、宠物竞技经验加成20%；" +
                                      "\n2、每天可以购买“能量胶囊”5个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到90人；" +
                                      "\n4、每天开启福利次数增加至10次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖3次；",

                                        "1、宠物竞技经验加成25%；" +
                                      "\n2、每天可以购买“能量胶囊”6个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到100人；" +
                                      "\n4、每天开启福利次数增加至15次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡、玩耍（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖3次；",

                                        "1、宠物竞技经验加成30%；" +
                                      "\n2、每天可以购买“能量胶囊”7个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到100人；" +
                                      "\n4、每天开启福利次数增加至15次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡、玩耍（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖4次；",

                                        "1、宠物竞技经验加成35%；" +
                                      "\n2、每天可以购买“能量胶囊”8个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到100人；" +
                                      "\n4、每天开启福利次数增加至20次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡、玩耍（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖4次；",

                                        "1、宠物竞技经验加成40%；" +
                                      "\n2、每天可以购买“能量胶囊”9个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到100人；" +
                                      "\n4、每天开启福利次数增加至25次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡、玩耍（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖4次；",

                                         "1、宠物竞技经验加成45%；" +
                                      "\n2、每天可以购买“能量胶囊”10个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到100人；" +
                                      "\n4、每天开启福利次数增加至30次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡、玩耍（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖4次；",

                                         "1、宠物竞技经验加成50%；" +
                                      "\n2、每天可以购买“能量胶囊”15个（非VIP用户每天只能购买1个）；" +
                                      "\n3、提升好友上限到100人；" +
                                      "\n4、每天开启福利次数增加至40次；" +
                                      "\n5、宠物自动喂食、喂水、洗澡、玩耍（请保证背包中有相应消耗品）；" +
                                      "\n6、VIP玩家上线播报；" +
                                      "\n7、每天免费抽奖5次；",
    };

    /// <summary>
    /// Photo-source chooser, hidden again before either native call in OpenCamera or OpenPhoto is
    /// made.
    /// </summary>
    public GameObject CameraObj;
    public UISprite SprGender, SprGender1;
    /// <summary>
    /// rightObj and leftObj are moved in opposite directions by widthChange in Start.
    /// </summary>
    public GameObject rightObj;
    public GameObject leftObj;

    /// <summary>
    /// Id of the pet shown on the pet page, 0 until a slot is selected; SelDivorce only acts when
    /// it is above 0, and GetDivorce looks the pet up by it again.
    /// </summary>
    private int selDogID = 0;

    //////////////////////////////////////////////////
    //静态对象
    public static NewUserInfo g_NewUserInfo = null;
    /// <summary>
    /// Unity runs Awake for objects in a loaded scene before it runs any Start, so Instance()
    /// already returns this panel when other scripts' Start methods call it.
    /// </summary>
    void Awake()
    {
        g_NewUserInfo = this;
    }
    // Use this for initialization
    void Start()
    {
        // rightObj goes to x = -widthChange and leftObj to x = +widthChange; each is left where it
        // is if it is unassigned or DogDatabase is not ready.
        if(rightObj!=null&& DogDatabase.Instance()!=null)
        {
            rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0,0);
        }
        if(leftObj!=null&& DogDatabase.Instance() != null)
        {
            leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
        }

        // Cloning each material means the SetTexture calls in setHead change only this widget and
        // not a material shared with other widgets; both head textures stay hidden until setHead
        // supplies a picture.
        headTex.material = Instantiate(headTex.material) as Material;
        headTex.enabled=false;
        headTex1.material = Instantiate(headTex1.material) as Material;
        headTex1.enabled = false;

        // petTex gets its own material in the same way, because the pet handlers swap its main
        // texture on every selection.
        petTex.material = Instantiate(petTex.material) as Material;
        if (DogDatabase.Instance() != null)
        {
            // The heads are filled only when DogDatabase exists; setDogHead checks this again
            // itself.
            setDogHead();
        }
    }
	
	// Update is called once per frame
	void Update () {

	}
    //静态函数Instance
    public static NewUserInfo Instance()
    {
        // Returns whatever the latest Awake stored, which is null before any instance has woken.
        return g_NewUserInfo;
    }

    ///////////////////////////////////////////////////
    /// 用户信息界面
    /// 
    public void setHeadSpr()
    {
        // A gender of 1 picks the male head sprite; any other value, including 0, picks the female
        // one.
        if(DogDatabase.Instance().accInfo.gender==1)
        {
            SprGender.spriteName = "pic_headman";
            SprGender1.spriteName = "pic_headman";
        }else{
            SprGender.spriteName = "pic_headwoman";
            SprGender1.spriteName = "pic_headwoman";
        }
    }

    /// <summary>
    /// Enables both head textures and puts the same picture on both cloned materials; it depends on
    /// Start having cloned them first.
    /// </summary>
    public void setHead(Texture tex)
    {
        headTex.enabled = true;
        headTex1.enabled = true;
        headTex.material.SetTexture("_MainTex", tex);
        headTex1.material.SetTexture("_MainTex", tex);
    }

    public void OpenUserInfo()
    {
        // Slides the panel in from the right and clears the main UI selection; dogs are moved to
        // layer 10 here and set back to layer 0 in CloseUserInfo.
        UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_userinfo");
        MainUIHdl.Instance().clearSel();

        DogMgr.Instance().setDogLayer(10);

        // Checks button 3, the user head, so the check group matches the user page that is shown
        // next.
        headUcg.Checked(headUcg.buttonList[3]);
        headUcg.buttonList[3].SetCheck(true);
        userPage.SetActiveRecursively(true);
        dogPage.SetActiveRecursively(false);
        // Kept offscreen while the panel opens; InOver brings it back.
        showHide.transform.localPosition = new Vector3(2000, 2000, 0);
        setUserInfo();
    }

    /// <summary>
    /// Reopens the money display and puts showHide back at the origin.
    /// </summary>
    void InOver()
    {
        MainUIHdl.Instance().openMoney();
        showHide.transform.localPosition = new Vector3(0, 0, 0);
    }
    public void CloseUserInfo()
    {
        // Switching to an empty panel name closes this panel; the camera then refocuses on the dog
        // manager's object and the dogs return to layer 0.
        UIManager.Instance().Switch(string.Empty);

		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);

        DogMgr.Instance().setDogLayer(0);

        MainUIHdl.Instance().UpdataDogInfo();

		userPage.SetActiveRecursively(false);
		dogPage.SetActiveRecursively(false);
        // Removes the display model so it does not stay in the scene once the panel is closed.
        if (showDog != null)
        {
            Destroy(showDog);
        }
    }
    public void setUserInfo()
    {
		UserName.text = DogDatabase.Instance().mainUser.name;
		lv.text = DogDatabase.Instance().mainUser.level.ToString();
		exp.text = DogDatabase.Instance().mainUser.exp + "/" + DogDatabase.Instance().mainUser.lvupExp;
		MainUIHdl.Instance().setMoney();
        // Multiplying before dividing keeps the integer result usable: exp 40 of lvupExp 100 gives
        // 155 * 40 / 100 = 62, while dividing first would give 0 for any exp below lvupExp.
        int w = 155 * DogDatabase.Instance().mainUser.exp / DogDatabase.Instance().mainUser.lvupExp;
        // The bar's x scale is its width in pixels, with 155 as full and a fixed height of 22.
        expBar.transform.localScale = new Vector3(w, 22, 1);

        if (DogDatabase.Instance().accInfo.gender == 1)
        {
            sex.spriteName = "pic_man";
        }
        else
        {
            sex.spriteName = "pic_woman";
        }

        // Builds either a VIP greeting followed by that level's perk list, or a prompt to become
        // VIP when vipLevel is 0 or less.
        string nextvip = string.Empty;
        if (DogDatabase.Instance().mainUser.vipLevel > 0)
        {
            nextvip += "您是狗狗快跑的VIP" + DogDatabase.Instance().mainUser.vipLevel + "会员，您可以享受以下特权:\n";

            // The array is zero-based while VIP levels start at 1, hence the -1.
            nextvip += VipInfo[DogDatabase.Instance().mainUser.vipLevel-1];
        }
        else
        {
            nextvip += "您目前还不是狗狗快跑的VIP会员，请前往商城购买道具成为VIP享受更多特权";
        }
        vip.text = nextvip;
    }

    /// <summary>
    /// Dispatches on the clicked button's GameObject name: Dog1 to Dog3 select slots 0 to 2 and
    /// User shows the account page. Any other name does nothing.
    /// </summary>
    void OnCheckHead(UICheckButton button)
    {
        if (button.name == "Dog1")
            SelDog1();
        if (button.name == "Dog2")
			SelDog2();
        if (button.name == "Dog3")
            SelDog3();
        if (button.name == "User")
            selHead();
    }
    /// <summary>
    /// A slot counts as occupied when its id in mainUser.dogs is above 0; an occupied slot's head
    /// is shown with its face texture and sex-specific sprites, and an empty one is hidden. If
    /// GetDog returns null, the head stays active but keeps its previous look.
    /// </summary>
    void setDogHead()
    {
        if (DogDatabase.Instance() != null)
        {
            for (int i = 0; i < 3; i++)
            {
                if (DogDatabase.Instance().mainUser.dogs[i] > 0)
                {
                    DogHead[i].SetActiveRecursively(true);
                    DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
                    if (dog != null)
                    {
#region 狗头像
                        // The face picture is loaded from Resources by the pet's veins value, for
                        // example mainhead_3 when veins is 3.
                        UITexture nextTex = DogHead[i].GetComponentInChildren<UITexture>();
                        Texture2D tex = Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D)) as Texture2D;
                        // Each head gets a cloned material so that the three heads do not share
                        // one texture.
                        Material mat = Instantiate(nextTex.material) as Material;
                        mat.SetTexture("_MainTex", tex);
                        nextTex.material = mat;
                        UICheckButton nextChkBtn = DogHead[i].GetComponent<UICheckButton>();
                        if (nextChkBtn != null)
                        {
                            // Sex 1 selects the m-variant normal and pressed sprites, and any
                            // other value the w-variant.
                            if(dog.sex==1)
                            {
                                nextChkBtn.uncheckSprite = "btn_pethead_mnor";
                                nextChkBtn.checkedSprite = "btn_pethead_mpre";
                            }
                            else
                            {
                                nextChkBtn.uncheckSprite = "btn_pethead_wnor";
                                nextChkBtn.checkedSprite = "btn_pethead_wpre";
                            }
                        }
                        // Sets the sprite currently drawn to the unchecked look, so it matches the
                        // new sprite set before any click.
                        UISlicedSprite spr = DogHead[i].GetComponentInChildren<UISlicedSprite>();
                        if (spr != null)
                        {
                            if(dog.sex==1)
                                spr.spriteName = "btn_pethead_mnor";
                            else
                                spr.spriteName = "btn_pethead_wnor";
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
    }


	/// <summary>
	/// Returns to the account page and destroys any pet model still on display.
	/// </summary>
	void selHead()
	{
        if (showDog != null)
        {
            Destroy(showDog);
        }
		dogPage.SetActiveRecursively(false);
		userPage.SetActiveRecursively (true);
	}
    /// <summary>
    /// Checks the first pet head button and keeps the check group's state in step with it.
    /// </summary>
    void selDogHead1()
    {
        headUcg.Checked(headUcg.buttonList[0]);
        headUcg.buttonList[0].SetCheck(true);
    }

    /// <summary>
    /// Fills the pet page for slot 0. It returns early, changing nothing, for an empty slot or an
    /// unknown pet; if only the race type is missing, the old model has already been destroyed, so
    /// no model is shown.
    /// </summary>
    void SelDog1()
    {
        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().mainUser.dogs[0] > 0)
            {
                DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[0]);
                if (dog == null)
                {
                    return;
                }
                if (showDog != null)
                {
                    Destroy(showDog);
                }

                DogType type = DogDatabase.Instance().getDogType(dog.race_id);
                if (type == null)
                {
                    return;
                }

                // Uses the same veins-based face texture as the head button, put on petTex's
                // cloned material.
                Texture2D tex = Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D)) as Texture2D;
                petTex.material.SetTexture("_MainTex", tex);

                PetName.text = "Lv" + dog.level + " " + dog.name;
                PetType.text = type.typeName;
                PetBirthDay.text = dog.birthday + "(" + dog.age + ")";
                PetEnergy.text = dog.energy + "/" + dog.energyMax;
                if (dog.resumeTime > 0)
                {
                    // resumeTime is in seconds and is shown as minutes:seconds with two-digit
                    // padding, for example 125 becomes 2:05 and 60 becomes 1:00.
                    PetEnergyTime.text = (dog.resumeTime / 60) + ":" + (dog.resumeTime % 60).ToString("d2");
                }
                else
                {
                    PetEnergyTime.text = "0:00";
                }

                if (dog.sex == 1)
                {
                    petsex.spriteName = "pic_man";
                }
                else
                {
                    petsex.spriteName = "pic_woman";
                }
                
                PetSpeed.text = dog.speed.ToString();
                PetSpell.text = dog.charm.ToString();
                PetStrength.text = dog.strength.ToString();
                PetExp.text = dog.exp + "/" + dog.lvupExp;
                userPage.SetActiveRecursively(false);
                dogPage.SetActiveRecursively(true);
                PetFName.text = dog.fname;
                PetMName.text = dog.mname;
                PetSName.text = dog.sname;
                // A half value of 10000 or more marks a mixed line and the remainder is the
                // generation, so 10003 shows a mixed prefix with 3; below 10000 the value is shown
                // as a pure-line generation, so 2 shows a pure prefix with 2.
                if (dog.half >= 10000)
                {
                    PetHalf.text = "混" + dog.half % 10000 + "代";
                }
                else
                {
                    PetHalf.text = "纯" + dog.half + "代";
                }
                // The divorce button appears only when the pet has a spouse name; GetDivorce hides
                // it again after a divorce succeeds.
                if (dog.sname != string.Empty)
                {
                    Divorce.SetActive(true);
                }
                else
                {
                    Divorce.SetActive(false);
                }

                // Recorded so the divorce request targets this pet.
                selDogID = dog.id;

                // Each stat bar is 174 wide at 100; for example hungry 50 gives 174 * 50 / 100 =
                // 87.
                float w = (174) * dog.hungry / 100;
                petFoodBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.thirsty / 100;
                petWaterBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.clean / 100;
                petCleanBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.happy / 100;
                petHappyBar.transform.localScale = new Vector3(w, 22, 1);
                // Energy is scaled against energyMax and capped at full width: energy 120 of max
                // 100 gives 208, which is cut to 174.
                w = (174) * dog.energy / dog.energyMax;
                if (w > 174) w = 174;
                petEnergyBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.exp / dog.lvupExp;
                petExpBar.transform.localScale = new Vector3(w, 22, 1);


                // Only appearance fields are copied into a fresh DogInfo, so the display model is
                // built from a separate object rather than the stored pet record.
                DogInfo tmpdog = new DogInfo();
                tmpdog.race_id = dog.race_id;
                tmpdog.veins = dog.veins;
                tmpdog.body_decoration = dog.body_decoration;
                tmpdog.head_decoration = dog.head_decoration;
                tmpdog.eye_decoration = dog.eye_decoration;
                tmpdog.neck_decoration = dog.neck_decoration;
                tmpdog.foot_decoration = dog.foot_decoration;
                tmpdog.level = dog.level;
                tmpdog.half = dog.half;
                tmpdog.HindVeinsId = dog.HindVeinsId;
                tmpdog.ForeVeinsId = dog.ForeVeinsId;
                tmpdog.BodyVeinsId = dog.BodyVeinsId;
                tmpdog.ChangeColor = dog.ChangeColor;
                showDog = DogMgr.CreateNoAIDog(tmpdog, 0);
                // The model stands at MainSys's x and z, just above the ground at y 0.07.
                Vector3 tmp = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);

                showDog.transform.position = tmp;
                // It turns to face the camera, steps 0.3 sideways along its own right axis and
                // turns 60 degrees away. Keeping only the yaw then levels it, because LookAt
                // toward a camera placed higher would tilt the model.
                showDog.transform.LookAt(MainCam.transform);
                showDog.transform.Translate(0.3f, 0, 0);
                showDog.transform.Rotate(0, -60, 0);
                Vector3 tmpr = new Vector3(0, showDog.transform.eulerAngles.y, 0);
                showDog.transform.eulerAngles = tmpr;

                // Shown at 1.5 times size and looping the stand animation in place of any AI
                // behaviour.
                showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                petNoAiCtrl nextAi = showDog.GetComponent<petNoAiCtrl>();
                nextAi.SetAniMode(WrapMode.Loop);
                nextAi.PlayAni("stand");


            }
        }
    }
	
	/// <summary>
	/// Same flow as SelDog1, for slot 1.
	/// </summary>
	void SelDog2()
	{
		if (DogDatabase.Instance() != null) {
			if (DogDatabase.Instance().mainUser.dogs [1] > 0) {
				DogInfo dog = DogDatabase.Instance ().GetDog (DogDatabase.Instance ().mainUser.dogs [1]);
                if (dog == null)
                {
                    return;
                }
                if (showDog != null)
                {
                    Destroy(showDog);
                }
                DogType type = DogDatabase.Instance().getDogType(dog.race_id);

                if (type == null)
                {
                    return;
                }

                Texture2D tex = Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D)) as Texture2D;
                petTex.material.SetTexture("_MainTex", tex);

                PetName.text = "Lv" + dog.level + " " + dog.name;
                PetType.text = type.typeName;
                PetBirthDay.text = dog.birthday + "(" + dog.age + ")";
                PetEnergy.text = dog.energy + "/" + dog.energyMax;
                if (dog.resumeTime > 0)
                {
                    PetEnergyTime.text = (dog.resumeTime / 60) + ":" + (dog.resumeTime % 60).ToString("d2");
                }
                else
                {
                    PetEnergyTime.text = "0:00";
                }

                if (dog.sex == 1)
                {
                    petsex.spriteName = "pic_man";
                }
                else
                {
                    petsex.spriteName = "pic_woman";
                }
				
				PetSpeed.text = dog.speed.ToString ();
				PetSpell.text = dog.charm.ToString ();
				PetStrength.text = dog.strength.ToString ();
				PetExp.text = dog.exp+ "/" + dog.lvupExp;
				userPage.SetActiveRecursively(false);
				dogPage.SetActiveRecursively(true);
				PetFName.text = dog.fname;
				PetMName.text = dog.mname;
				PetSName.text = dog.sname;
				if(dog.half>=10000)
				{
					PetHalf.text="混"+dog.half%10000+"代";
				}
				else
				{
					PetHalf.text="纯"+dog.half+"代";
				}

                if (dog.sname != string.Empty)
                {
                    Divorce.SetActive(true);
                }
                else
                {
                    Divorce.SetActive(false);
                }

                selDogID = dog.id;

                float w = (174) * dog.hungry / 100;
                petFoodBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.thirsty / 100;
                petWaterBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.clean / 100;
                petCleanBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.happy / 100;
                petHappyBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.energy / dog.energyMax;
                if (w > 174) w = 174;
                petEnergyBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.exp / dog.lvupExp;
                petExpBar.transform.localScale = new Vector3(w, 22, 1);

                #region 新狗

                DogInfo tmpdog = new DogInfo();
                tmpdog.race_id = dog.race_id;
                tmpdog.veins = dog.veins;
                tmpdog.body_decoration = dog.body_decoration;
                tmpdog.head_decoration = dog.head_decoration;
                tmpdog.eye_decoration = dog.eye_decoration;
                tmpdog.neck_decoration = dog.neck_decoration;
                tmpdog.foot_decoration = dog.foot_decoration;
                tmpdog.level = dog.level;
                tmpdog.half = dog.half;
                tmpdog.HindVeinsId = dog.HindVeinsId;
                tmpdog.ForeVeinsId = dog.ForeVeinsId;
                tmpdog.BodyVeinsId = dog.BodyVeinsId;
                tmpdog.ChangeColor = dog.ChangeColor;
                showDog = DogMgr.CreateNoAIDog(tmpdog, 0);
                Vector3 tmp = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);

                showDog.transform.position = tmp;
                showDog.transform.LookAt(MainCam.transform);
                showDog.transform.Translate(0.3f,0,0);
                showDog.transform.Rotate(0, -60, 0);
                Vector3 tmpr = new Vector3(0, showDog.transform.eulerAngles.y, 0);
                showDog.transform.eulerAngles = tmpr;

                showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                petNoAiCtrl nextAi = showDog.GetComponent<petNoAiCtrl>();
                nextAi.SetAniMode(WrapMode.Loop);
                nextAi.PlayAni("stand");

                #endregion
			}
		}
	}
	
	
	/// <summary>
	/// Same flow as SelDog1, for slot 2; the stat bars are filled before the page switch, which
	/// gives the same end result.
	/// </summary>
	void SelDog3()
	{
		if (DogDatabase.Instance() != null) {
			if (DogDatabase.Instance().mainUser.dogs [2] > 0) {
				DogInfo dog = DogDatabase.Instance ().GetDog (DogDatabase.Instance ().mainUser.dogs [2]);
                if (dog == null)
                {
                    return;
                }
                if (showDog != null)
                {
                    Destroy(showDog);
                }
                DogType type = DogDatabase.Instance().getDogType(dog.race_id);
                if (type == null)
                {
                    return;
                }

                Texture2D tex = Resources.Load("Texture/MainHead/mainhead_" + dog.veins, typeof(Texture2D)) as Texture2D;
                petTex.material.SetTexture("_MainTex", tex);

                PetName.text = "Lv" + dog.level + " " + dog.name;
                PetType.text = type.typeName;
                PetBirthDay.text = dog.birthday + "(" + dog.age + ")";
                PetEnergy.text = dog.energy + "/" + dog.energyMax;
                if (dog.resumeTime > 0)
                {
                    PetEnergyTime.text = (dog.resumeTime / 60) + ":" + (dog.resumeTime % 60).ToString("d2");
                }
                else
                {
                    PetEnergyTime.text = "0:00";
                }

                if (dog.sex == 1)
                {
                    petsex.spriteName = "pic_man";
                }
                else
                {
                    petsex.spriteName = "pic_woman";
                }

				PetSpeed.text = dog.speed.ToString ();
				PetSpell.text = dog.charm.ToString ();
				PetStrength.text = dog.strength.ToString ();
				PetExp.text = dog.exp+ "/" + dog.lvupExp;
                float w = (174) * dog.hungry / 100;
                petFoodBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.thirsty / 100;
                petWaterBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.clean / 100;
                petCleanBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.happy / 100;
                petHappyBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.energy / dog.energyMax;
                if (w > 174) w = 174;
                petEnergyBar.transform.localScale = new Vector3(w, 22, 1);
                w = (174) * dog.exp / dog.lvupExp;
                petExpBar.transform.localScale = new Vector3(w, 22, 1);
				userPage.SetActiveRecursively(false);
				dogPage.SetActiveRecursively(true);
				PetFName.text = dog.fname;
				PetMName.text = dog.mname;
				PetSName.text = dog.sname;
				if(dog.half>=10000)
				{
					PetHalf.text="混"+dog.half%10000+"代";
				}
				else
				{
					PetHalf.text="纯"+dog.half+"代";
				}
                if (dog.sname != string.Empty)
                {
                    Divorce.SetActive(true);
                }
                else
                {
                    Divorce.SetActive(false);
                }

                selDogID = dog.id;

                #region 新狗
                DogInfo tmpdog = new DogInfo();
                tmpdog.race_id = dog.race_id;
                tmpdog.veins = dog.veins;
                tmpdog.body_decoration = dog.body_decoration;
                tmpdog.head_decoration = dog.head_decoration;
                tmpdog.eye_decoration = dog.eye_decoration;
                tmpdog.neck_decoration = dog.neck_decoration;
                tmpdog.foot_decoration = dog.foot_decoration;
                tmpdog.level = dog.level;
                tmpdog.half = dog.half;
                tmpdog.HindVeinsId = dog.HindVeinsId;
                tmpdog.ForeVeinsId = dog.ForeVeinsId;
                tmpdog.BodyVeinsId = dog.BodyVeinsId;
                tmpdog.ChangeColor = dog.ChangeColor;
                showDog = DogMgr.CreateNoAIDog(tmpdog, 0);
                Vector3 tmp = new Vector3(MainSys.transform.position.x, 0.07f, MainSys.transform.position.z);

                showDog.transform.position = tmp;
                showDog.transform.LookAt(MainCam.transform);
                showDog.transform.Translate(0.3f, 0, 0);
                showDog.transform.Rotate(0, -60, 0);
                Vector3 tmpr = new Vector3(0, showDog.transform.eulerAngles.y, 0);
                showDog.transform.eulerAngles = tmpr;

                showDog.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                petNoAiCtrl nextAi = showDog.GetComponent<petNoAiCtrl>();
                nextAi.SetAniMode(WrapMode.Loop);
                nextAi.PlayAni("stand");

                #endregion
			}
		}
	}

    /// <summary>
    /// Asks for confirmation only when a pet has been selected and is still in the database; a yes
    /// answer reaches SendDivorce.
    /// </summary>
    void SelDivorce()
    {
        if (selDogID > 0)
        {
            DogInfo dog = DogDatabase.Instance().GetDog(selDogID);
            if (dog != null)
                UIManager.Instance().MsgBoxYesNo("离婚后双方会解除婚姻关系，确定要离婚么？", SendDivorce);
        }
    }

    /// <summary>
    /// Posts the selected pet id and the session id to the divorce endpoint and turns on the
    /// send-wait state, which GetDivorce turns off whether the request succeeds or fails.
    /// </summary>
    void SendDivorce(bool yes)
    {
        if (yes)
        {
            WWWForm nextform = new WWWForm();
            nextform.AddField("pid", selDogID);
            nextform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Mate/divorce", nextform, GetDivorce);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// When ok is false, text holds the error and is shown as is. A parsed status of 0 means
    /// success; any other status shows the server's info message.
    /// </summary>
    void GetDivorce(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdbase = DogProtocol.GetCommand(text);
            if (cmdbase.status == 0)
            {
                // Clears the spouse locally so the pet page and the record agree without
                // reloading.
                DogInfo dog = DogDatabase.Instance().GetDog(selDogID);
                if (dog != null)
                {
                    Divorce.SetActive(false);
                    dog.sname = string.Empty;
                    PetSName.text = string.Empty;
                    UIManager.Instance().setDialogMessage("已成功和对方离婚");
                }

                // Mission and gift updates from the response are applied even if the pet is no
                // longer found locally.
                DogDatabase.Instance().setTaskOver((cmdbase.data["compMission"]));
                DogDatabase.Instance().setGift((cmdbase.data["activeGift"]));
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdbase.info,null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }
        UIManager.Instance().setSendWait(false);
    }

    public void OpenCameraObj()
    {
        CameraObj.SetActive(true);
    }

    public void CloseCameraObj()
    {
        CameraObj.SetActive(false);
    }

    void OpenCamera()
    {
        CameraObj.SetActive(false);
        // Asks the Android activity class to open the camera through its static TakePhoto method;
        // this relies on running in the Android player.
        AndroidJavaClass jc = new AndroidJavaClass("com.weltalia.DogRun.MainActivity");
        jc.CallStatic("TakePhoto", "takePhoto");
    }

    void OpenPhoto()
    {
        CameraObj.SetActive(false);
        AndroidJavaClass jc = new AndroidJavaClass("com.weltalia.DogRun.MainActivity");
        // Same native call, with the argument that picks a saved photo instead of the camera.
        jc.CallStatic("TakePhoto", "takeSave");
    }
}
