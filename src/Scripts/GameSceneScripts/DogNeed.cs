/*
 * Keeps floating status markers over three dog slots: a need or sickness icon, a progress bar
 * toward a birth time, and a countdown for a weakened state. checkDogNeed reads each slot's dog
 * from DogDatabase and decides which markers show, recording that in the three bool arrays. Every
 * frame, while bshow is set, setNeed projects each shown marker from the dog's world position
 * through WorldCamera onto GuiCamera. It also hides plain needs after 20 seconds and ticks the
 * weak countdown until ChangDogHealth ends it. addFeed and addDrink spawn one-off floating effects
 * the same way.
 */
using UnityEngine;

public class DogNeed : MonoBehaviour 
{
    public Camera               WorldCamera;
    public Camera               GuiCamera;

    /// <summary>
    /// needSpr, needObj and the other per-slot arrays are indexed 0 to 2 in step with DogMgr's Dog
    /// list, and each must hold at least three entries because every loop here runs to 3.
    /// </summary>
    public UISprite[]           needSpr;
    public GameObject[]         needObj;
    /// <summary>
    /// bNeedShow, bBornShow and bWeakShow record which markers checkDogNeed turned on; setNeed
    /// positions only flagged markers.
    /// </summary>
    public bool[]               bNeedShow       = new bool[3];

    public GameObject[]         bornObj;
    public UISprite[]           bornHeart;
    public UISlicedSprite[]     bornSli;
    public UILabel[]            bornLab;
    public bool[]               bBornShow       = new bool[3];    

    public GameObject[]         weakObj;
    public UILabel[]            leftTime;
    public UISlicedSprite[]     weakSli;
    public bool[]               bWeakShow       = new bool[3];  

    /// <summary>
    /// Per-slot scratch scale reused by all three marker kinds; only x and y are overwritten, and z
    /// stays 1.
    /// </summary>
    private Vector3[]           NeedScale       = new Vector3[]{new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1)};
    /// <summary>
    /// While false, Update skips setNeed, so markers keep their last positions; setShow also moves
    /// the whole panel away.
    /// </summary>
    public bool                 bshow           = true;
    /// <summary>
    /// Time.time of the latest hungry, thirsty, clean or happy marker. One field serves all slots,
    /// so a new need in any slot restarts the 20-second window setNeed applies to every plain need
    /// marker.
    /// </summary>
    private float               getTime;

    /// <summary>
    /// Threshold for hungry, thirsty, clean and happy: a value below 60 counts as a need.
    /// </summary>
    private int needNum = 60;

    void Awake()
    {
        // Static handle read through Instance(); the most recent Awake wins, and Instance()
        // returns null until one runs.
        g_DogNeed = this;
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Repositioning runs every frame because dogs and camera move; which markers show only
        // changes when checkDogNeed is called.
        if (bshow)
            setNeed();
	}

    public static DogNeed g_DogNeed = null;
    public static DogNeed Instance()
    {
        return g_DogNeed;
    }

    /// <summary>
    /// Rebuilds marker state for all three slots, or does nothing if the database instance is null.
    /// A dog shows at most one need icon, chosen by priority: a birth time already passed, then
    /// nonzero health, then hungry, thirsty, clean and happy below needNum. The birth bar and weak
    /// marker are decided independently of that icon.
    /// </summary>
    public void checkDogNeed()
    {
        if (DogDatabase.Instance() != null)
        {
            for (int i = 0; i < 3; i++)
            {
                DogInfo d = null;
                if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
                {
                    // In room state the slot holds a dog id; 0 or less means an empty slot.
                    if (DogDatabase.Instance().mainUser.dogs[i] > 0)
                        d = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
                }
                else if (DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
                {
                    // In visit state slots map to the visited user's list by position, so slots
                    // past its Count stay empty.
                    if (i < DogDatabase.Instance().visitInfo.dogs.Count)
                        d = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];
                }

                if (d != null)
                {
                    // A birth time already passed outranks every other need.
                    if (d.bornTime > 0 && RunMgr.Instance().GetSyncTime() > d.bornTime)
                    {
                        needObj[i].SetActiveRecursively(true);
                        needSpr[i].spriteName = "pic_baby";
                        bNeedShow[i] = true;
                    }
                    else
                    {
                        // Any nonzero health, positive or negative, shows the sick icon.
                        if (d.health < 0 || d.health > 0)
                        {
                            needObj[i].SetActiveRecursively(true);
                            needSpr[i].spriteName = "pic_seak";
                            bNeedShow[i] = true;
                        }
                        else if (d.hungry < needNum)
                        {
                            needObj[i].SetActiveRecursively(true);
                            needSpr[i].spriteName = "pic_need1";
                            bNeedShow[i] = true;
                            // Only the four plain needs stamp getTime, so only they expire after
                            // 20 seconds in setNeed; sick and baby icons stay up.
                            getTime = Time.time;
                        }
                        else if (d.thirsty < needNum)
                        {
                            needObj[i].SetActiveRecursively(true);
                            needSpr[i].spriteName = "pic_need2";
                            bNeedShow[i] = true;
                            getTime = Time.time;
                        }
                        else if (d.clean < needNum)
                        {
                            needObj[i].SetActiveRecursively(true);
                            needSpr[i].spriteName = "pic_need3";
                            bNeedShow[i] = true;
                            getTime = Time.time;
                        }
                        else if (d.happy < needNum)
                        {
                            needObj[i].SetActiveRecursively(true);
                            needSpr[i].spriteName = "pic_need4";
                            bNeedShow[i] = true;
                            getTime = Time.time;
                        }
                        else
                        {
                            needObj[i].SetActiveRecursively(false);
                            bNeedShow[i] = false;
                        }
                    }                    

                    //设置怀孕状态
                    if (d.bornTime > 0)
                    {
                        bornObj[i].SetActive(true);
                        bBornShow[i] = true;
                        if (RunMgr.Instance().GetSyncTime() > d.bornTime)
                        {
                            bornLab[i].text = "怀孕完成";
                            bornHeart[i].transform.localPosition = new Vector3(80, 0, 0);
                            bornSli[i].transform.localScale = new Vector3(100, 22, 1);
                        }
                        else
                        {
                            bornLab[i].text = "怀孕中";
                            // dd is the filled fraction, 1 minus the seconds left divided by
                            // 259200. With 129600 seconds left, dd is 0.5, the heart sits at x =
                            // -10 + 45 = 35 and the bar scales to 50; at dd = 1 it reaches the
                            // finished values 80 and 100 used above.
                            float dd = (259200.0f - d.bornTime + RunMgr.Instance().GetSyncTime()) / 259200.0f; 
                            float xpos = -10 + 90 * dd;
                            bornHeart[i].transform.localPosition = new Vector3(xpos, 0, 0);
                            float xscale = 100 * dd;
                            bornSli[i].transform.localScale = new Vector3(xscale, 22, 1);
                        }
                    }
                    else
                    {                        
                        bornObj[i].SetActive(false);
                        bBornShow[i] = false;
                    }

                    //设置衰弱状态
                    if (d.health > 0)
                    {
                        bWeakShow[i] = true;
                        weakObj[i].SetActive(true);
                    }
                    else
                    {
                        bWeakShow[i] = false;
                        weakObj[i].SetActive(false);
                    }                    
                }
                else
                {                    
                    // Empty slot: all markers and flags go off so setNeed stops tracking it.
                    needObj[i].SetActiveRecursively(false);
                    bNeedShow[i] = false;
                    bornObj[i].SetActive(false);
                    bBornShow[i] = false;
                    weakObj[i].SetActive(false);
                    bWeakShow[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Called each frame from Update. For each slot it positions the flagged markers over DogMgr's
    /// dog for that slot, then ticks the weak countdown, looking the slot's dog up again the same
    /// way checkDogNeed does.
    /// </summary>
    private void setNeed()
    {
        if (DogDatabase.Instance() != null)
        {
            for (int i = 0; i < 3; i++)
            {
                //设置需求状态和位置
                if (bNeedShow[i])
                {
                    // Plain needs hide once 20 seconds pass since getTime; this frame's position
                    // is still written below.
                    if (needSpr[i].spriteName != "pic_seak" && needSpr[i].spriteName != "pic_baby" && Time.time - getTime > 20.0f)
                    {
                        needObj[i].SetActiveRecursively(false);
                        bNeedShow[i] = false;
                    }

                    Vector3 pos1 = DogMgr.Instance().Dog[i].transform.position;
                    // Lift the anchor 0.36 units above the dog's origin; the birth and weak
                    // markers use 0.48.
                    pos1.y += 0.36f;
                    Vector3 v1 = WorldCamera.WorldToViewportPoint(pos1);
                                        
                    // Viewport z is the distance in front of WorldCamera, so z >= 0 is the
                    // in-front case.
                    if (v1.z >= 0)
                    {
                        // Scale falls with distance and is capped at 1: z = 4 gives 0.25, anything
                        // nearer than 1 stays 1, and z = 0 gives infinity, which the cap also
                        // turns into 1. GUI depth 0.01 / scale then places farther markers deeper,
                        // 0.04 for z = 4.
                        float scale = 1.0f / v1.z;
                        if (scale > 1.0f) scale = 1.0f;
                        NeedScale[i].x = scale;
                        NeedScale[i].y = scale;
                        needObj[i].transform.localScale = NeedScale[i];                        
                        v1 = GuiCamera.ViewportToWorldPoint(v1);
                        v1.z = 0.01f / scale;
                        needObj[i].transform.position = v1;
                    }
                    else
                    {
                        v1 = GuiCamera.ViewportToWorldPoint(v1);                        
                        // Behind the camera, the marker is pushed to the GUI camera's far clip
                        // plane plus the slot index.
                        v1.z = GuiCamera.farClipPlane + 1 * i;
                        needObj[i].transform.position = v1;                        
                    }
                }

                //设置怀孕状态位置
                if (bBornShow[i])
                {
                    Vector3 pos1 = DogMgr.Instance().Dog[i].transform.position;
                    pos1.y += 0.48f;
                    Vector3 v1 = WorldCamera.WorldToViewportPoint(pos1);

                    if (v1.z >= 0)
                    {
                        float scale = 1.0f / v1.z;
                        // The extra 0.5 keeps these markers larger than need icons at range: z = 4
                        // gives 0.75, and anything at z = 2 or nearer stays at 1.
                        scale += 0.5f;
                        if (scale > 1.0f) scale = 1.0f;
                        NeedScale[i].x = scale;
                        NeedScale[i].y = scale;
                        bornObj[i].transform.localScale = NeedScale[i];
                        v1 = GuiCamera.ViewportToWorldPoint(v1);
                        v1.z = 0.01f / scale;
                        bornObj[i].transform.position = v1;
                    }
                    else
                    {
                        v1 = GuiCamera.ViewportToWorldPoint(v1);
                        v1.z = GuiCamera.farClipPlane + 1 * i;
                        bornObj[i].transform.position = v1;
                    }
                }

                //设置衰弱状态位置
                if (bWeakShow[i])
                {
                    Vector3 pos1 = DogMgr.Instance().Dog[i].transform.position;
                    pos1.y += 0.48f;
                    Vector3 v1 = WorldCamera.WorldToViewportPoint(pos1);

                    if (v1.z >= 0)
                    {
                        float scale = 1.0f / v1.z;
                        scale += 0.5f;
                        if (scale > 1.0f) scale = 1.0f;
                        NeedScale[i].x = scale;
                        NeedScale[i].y = scale;
                        weakObj[i].transform.localScale = NeedScale[i];
                        v1 = GuiCamera.ViewportToWorldPoint(v1);
                        v1.z = 0.01f / scale;
                        weakObj[i].transform.position = v1;
                    }
                    else
                    {
                        v1 = GuiCamera.ViewportToWorldPoint(v1);
                        v1.z = GuiCamera.farClipPlane + 1 * i;
                        weakObj[i].transform.position = v1;
                    }
                }

                //设置衰弱倒计时
                if (weakObj[i] != null && weakObj[i].activeSelf)
                {                    
                    DogInfo d = null;
                    if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
                    {
                        if (DogDatabase.Instance().mainUser.dogs[i] > 0)
                            d = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
                    }
                    else if (i < DogDatabase.Instance().visitInfo.dogs.Count)                        
                        d = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];

                    if (d != null && d.health > 0)
                    {
                        // Positive health is a sync time, and ll is the seconds left. With health
                        // 900 seconds ahead, sstr is 15:0 because seconds are not zero-padded, and
                        // dd = (3600 - 900) / 3600 = 0.75, so the bar scales to 75.
                        int ll = (d.health - RunMgr.Instance().GetSyncTime());
                        string sstr = (ll / 60) + ":" + (ll % 60);                        
                        if (ll > 0)
                        {
                            float dd = (3600.0f - d.health + RunMgr.Instance().GetSyncTime()) / 3600.0f;
                            float xscale = 100 * dd;
                            weakSli[i].transform.localScale = new Vector3(xscale, 22, 1);
                            leftTime[i].text = sstr;
                        }
                        else
                        {
                            // Once time runs out, the weak state is ended here on the client.
                            ChangDogHealth(i);
                        }
                    }                    
                }
            }
        }
    }

    /// <summary>
    /// Hidden means bshow is off and the panel is shifted to local (3000, 3000); shown puts it back
    /// at the origin.
    /// </summary>
    public void setShow(bool show)
    {
        bshow = show;
        if (!bshow)
            this.gameObject.transform.localPosition = new Vector3(3000, 3000, 0);
        else
            this.gameObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Loads and instantiates the AddFeed prefab on every call and parents it under this panel. It
    /// projects addPos like the markers, with a 0.2 lift, a 1.5 / z scale capped at 1 and depth
    /// 0.005 / scale, then starts its SprMove, so the prefab must carry a SprMove component.
    /// </summary>
    public void addFeed(Vector3 addPos)
    {
        GameObject fPre = Resources.Load("Prefabs/UIPre/AddFeed") as GameObject;
        GameObject fObj = (GameObject)GameObject.Instantiate(fPre);
        fObj.transform.parent = this.gameObject.transform;

        addPos.y += 0.2f;
        Vector3 v1 = WorldCamera.WorldToViewportPoint(addPos);
        if (v1.z >= 0)
        {
            float scale = 1.5f / v1.z;
            if (scale > 1.0f) scale = 1.0f;            
            fObj.transform.localScale = new Vector3(scale, scale, 1);
            v1 = GuiCamera.ViewportToWorldPoint(v1);
            v1.z = 0.005f / scale;
            fObj.transform.position = v1;
        }
        else
        {
            v1 = GuiCamera.ViewportToWorldPoint(v1);
            v1.z = GuiCamera.farClipPlane + 1;            
            fObj.transform.position = v1;
        }

        SprMove fsm = fObj.GetComponent<SprMove>();
        fsm.startMove();
    }

    /// <summary>
    /// Same path as addFeed, using the AddDrink prefab.
    /// </summary>
    public void addDrink(Vector3 addPos)
    {
        GameObject fPre = Resources.Load("Prefabs/UIPre/AddDrink") as GameObject;
        GameObject fObj = (GameObject)GameObject.Instantiate(fPre);
        fObj.transform.parent = this.gameObject.transform;

        addPos.y += 0.2f;
        Vector3 v1 = WorldCamera.WorldToViewportPoint(addPos);
        if (v1.z >= 0)
        {
            float scale = 1.5f / v1.z;
            if (scale > 1.0f) scale = 1.0f;            
            fObj.transform.localScale = new Vector3(scale, scale, 1);
            v1 = GuiCamera.ViewportToWorldPoint(v1);
            v1.z = 0.005f / scale;
            fObj.transform.position = v1;
        }
        else
        {
            v1 = GuiCamera.ViewportToWorldPoint(v1);
            v1.z = GuiCamera.farClipPlane + 1;            
            fObj.transform.position = v1;
        }

        SprMove fsm = fObj.GetComponent<SprMove>();
        fsm.startMove();
    }

    /// <summary>
    /// Handles slot 0, in room state only. A passed birth time stores the dog id as bornID and asks
    /// for confirmation; negative health opens the pack on the drug group; low hungry, thirsty or
    /// clean just opens the pack. happy is not checked here, and SelPet is 1-based, one more than
    /// the slot index.
    /// </summary>
    private void born1()
    {
        if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM && DogDatabase.Instance().mainUser.dogs[0] > 0)
        {
            DogInfo mainDog = null;
            mainDog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[0]);
            if (mainDog.bornTime > 0 && RunMgr.Instance().GetSyncTime() > mainDog.bornTime)
            {
                DogDatabase.Instance().bornID = mainDog.id;
                UIManager.Instance().MsgBoxYesNo("狗狗准备好生小宝宝了，现在去接生么？", enterBorn);
            }
            else if (mainDog.health < 0)
            {
                // The main menu is toggled only when menuState is 0, before the pack is opened.
                if (RoomUIHdl.Instance().menuState == 0)
                    RoomUIHdl.Instance().OnPressMainMenu();

                MainUIHdl.Instance().SelPet = 1;
                RoomUIHdl.Instance().OpenPack();
                NewPackScript.Instance().ToDrugGroup();
            }
            else if (mainDog.hungry < needNum || mainDog.thirsty < needNum || mainDog.clean < needNum)
            {
                if (RoomUIHdl.Instance().menuState == 0)
                    RoomUIHdl.Instance().OnPressMainMenu();

                MainUIHdl.Instance().SelPet = 1;
                RoomUIHdl.Instance().OpenPack();
            }
        }
    }

    /// <summary>
    /// Same as born1 for slot 1, with SelPet 2.
    /// </summary>
    private void born2()
    {
        if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM && DogDatabase.Instance().mainUser.dogs[1] > 0)
        {
            DogInfo mainDog = null;
            mainDog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[1]);
            if (mainDog.bornTime > 0 && RunMgr.Instance().GetSyncTime() > mainDog.bornTime)
            {
                DogDatabase.Instance().bornID = mainDog.id;
                UIManager.Instance().MsgBoxYesNo("狗狗准备好生小宝宝了，现在去接生么？", enterBorn);
            }
            else if (mainDog.health < 0)
            {
                if (RoomUIHdl.Instance().menuState == 0)
                    RoomUIHdl.Instance().OnPressMainMenu();

                MainUIHdl.Instance().SelPet = 2;
                RoomUIHdl.Instance().OpenPack();
                NewPackScript.Instance().ToDrugGroup();
            }
            else if (mainDog.hungry < needNum || mainDog.thirsty < needNum || mainDog.clean < needNum)
            {
                if (RoomUIHdl.Instance().menuState == 0)
                    RoomUIHdl.Instance().OnPressMainMenu();

                MainUIHdl.Instance().SelPet = 2;
                RoomUIHdl.Instance().OpenPack();
            }
        }
    }
    /// <summary>
    /// Same as born1 for slot 2, with SelPet 3.
    /// </summary>
    private void born3()
    {
        if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM && DogDatabase.Instance().mainUser.dogs[2] > 0)
        {
            DogInfo mainDog = null;
            mainDog = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[2]);
            if (mainDog.bornTime > 0 && RunMgr.Instance().GetSyncTime() > mainDog.bornTime)
            {
                DogDatabase.Instance().bornID = mainDog.id;
                UIManager.Instance().MsgBoxYesNo("狗狗准备好生小宝宝了，现在去接生么？", enterBorn);
            }
            else if (mainDog.health < 0)
            {
                if (RoomUIHdl.Instance().menuState == 0)
                    RoomUIHdl.Instance().OnPressMainMenu();

                MainUIHdl.Instance().SelPet = 3;
                RoomUIHdl.Instance().OpenPack();
                NewPackScript.Instance().ToDrugGroup();
            }
            else if (mainDog.hungry < needNum || mainDog.thirsty < needNum || mainDog.clean < needNum)
            {
                if (RoomUIHdl.Instance().menuState == 0)
                    RoomUIHdl.Instance().OnPressMainMenu();

                MainUIHdl.Instance().SelPet = 3;
                RoomUIHdl.Instance().OpenPack();
            }
        }
    }

    /// <summary>
    /// Confirmation callback for the birth prompt. LoadingScene and the fade callback are both set
    /// before FadeOut starts, so the fade already has EnterLoading to call back.
    /// </summary>
    private void enterBorn(bool yes)
    {
        if (yes)
        {
            DogDatabase.Instance().LoadingScene = "Born";
            ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
            ClipAlphaCtrl.Instance().FadeOut();
        }
    }

    /// <summary>
    /// Ends the weak state for a slot. It hides the slot's weak and need markers, stops the weak
    /// animation, plays the stand-up clip, turns STBinder back on and sets the dog's health to 0 in
    /// its database record. The record is found by PetCtrl's petId, not by slot, and both
    /// components are expected on the dog object.
    /// </summary>
    private void ChangDogHealth(int index)
    {
        if (DogDatabase.Instance() != null)
        {
            if (weakObj[index].activeSelf)
                weakObj[index].SetActive(false);
            if (needObj[index].activeSelf)
                needObj[index].SetActive(false);

            GameObject dogObj = DogMgr.Instance().Dog[index];
            if (dogObj != null)
            {
                STBinder srb = dogObj.GetComponent<STBinder>();
                PetCtrl pet = dogObj.GetComponent<PetCtrl>();
                pet.StopWeakAni();
                pet.PlayAni("lie012stand");
                if (!srb.enabled)
                    srb.enabled = true;

                DogInfo d = DogDatabase.Instance().GetDog(pet.petId);
                if (d.health != 0)                
                    d.health = 0;
            }
        }
    }
}
