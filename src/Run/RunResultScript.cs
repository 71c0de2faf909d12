/*
 * Drives the race result screen and the reward draw that follows it. openResultWindows fills up to
 * four rows from RunMatchScript's times, names and heads, starts the first row's tween, and Update
 * then starts the next row's tween every 0.3 seconds. OpenChouJIang switches either to the draw
 * panel and starts the experience bar animation, or, for other match types, to the PVP result
 * panel. The draw moves through cjState: a select button reveals the picked card, Update reveals
 * the other two a second later, and after that a select or return button loads SelMatch or Room
 * through the Loading scene. StateStartTime is shared by the row timing and the draw timing, and
 * the showTeach methods and closeTeach toggle tutorial overlays on Panel_teach.
 */
using UnityEngine;
/// <summary>
/// One draw prize: an item id looked up through DogDatabase.getItemBase and a count shown as "X"
/// followed by the number.
/// </summary>
public class getItem
{
    public int itemID;
    public int itemNum;
}
public class RunResultScript : MonoBehaviour {
    
    /// <summary>
    /// Draw stages held in the int cjState: a select in CJStart reveals a card and moves to CJShow,
    /// Update moves CJShow to CJOver after one second, and only in CJOver do the buttons leave the
    /// scene.
    /// </summary>
    private enum CJState
    { 
        CJStart = 0,
        CJShow = 1,
        CJOver = 2,
    }
    
    public UILabel GetExp;
    
    /// <summary>
    /// Indexed by finishing row; openResultWindows walks four rows, and Start copies materials for
    /// four ResultHead and two bossHead entries.
    /// </summary>
    public UILabel[] ResultTime;
    public UILabel[] ResultName;
    public UITexture[] ResultHead;
    public UITexture[] bossHead;
    public GameObject[] ResultObj;

    /// <summary>
    /// Parallel arrays for three draw cards: ChouJIangSpr is the face-down sprite, the others are
    /// the revealed back, icon, name and count.
    /// </summary>
    public UISlicedSprite[] ChouJIangTex;
    public UISprite[] ChouJIangSpr;
    public UISprite[] ChouJIangBackSpr;
    public UILabel[] ChouJIangLab;
    public UILabel[] ChouJIangNum;
    //抽奖数据
    public  getItem[] getItemInfo = new getItem[3] { new getItem(), new getItem(), new getItem() };
    /// <summary>
    /// Enabled only when all three cards have been revealed.
    /// </summary>
    public  BoxCollider back;
    //记录界面开启时间
    public float StateStartTime;
    //记录新手界面开启时间
    public float StateTeachTime;
    public UITexture TeachTex;
    public UISprite[] TeachSpr;
    
    /// <summary>
    /// During the animation the bar's x scale equals nowExp, so experience is measured in bar units
    /// and a level is gained at 94.
    /// </summary>
    public UISlicedSprite expBar;
    public UILabel LabLv;
    /// <summary>
    /// nowExp and nowLv are the animated values; the animation raises nowLv to newLv first, then
    /// counts nowExp up to newExp.
    /// </summary>
    public bool bLevelUp = false;
    public float nowExp;
    public float newExp;
    public int nowLv;
    public int newLv;
    public UISpriteAnimation LvUpAni;
    public SprMove LvUpSpr;
    public AudioSource AudioLvUp;
    /// <summary>
    /// Reused scale vector; y 22 is the bar height while animating, whereas openResultWindows sets
    /// 20.
    /// </summary>
    private Vector3 tempScale = new Vector3(0, 22, 1);
    
    private bool bShowAddExp = false;
    /// <summary>
    /// Holds a CJState value as an int so the select methods and Update can advance it with ++.
    /// </summary>
    public int cjState = 0;
    public GameObject leftObj;
    //PVP结果
    public UILabel PVPResultLab;
    public UILabel PVPRankLab;
    
    /// <summary>
    /// Picked card index, -1 until a select runs; Update skips this index when revealing the
    /// others.
    /// </summary>
    private int cjSelect = -1;
    public TweenPosition[] tp;
    /// <summary>
    /// Row slide-in: tp[0] starts in openResultWindows, then Update starts tp[1] to tp[3] one every
    /// 0.3 seconds and stops once showResultID reaches 4.
    /// </summary>
    private bool showResult = false;
    private int showResultID = 1;
    public UILabel PVLabel;
    
    public static RunResultScript g_RunResultScript = null;
    
    void Awake()
    {
        g_RunResultScript = this;
    }
    
    
    // Use this for initialization
    void Start () {
        if (leftObj != null && DogDatabase.Instance() != null)
        {
            // Shifts the left panel by DogDatabase.widthChange from a base x of -200.
            leftObj.transform.localPosition = new Vector3(-200 + DogDatabase.Instance().widthChange, 0, 0);
        }
        
        for (int i = 0; i < 4; i++)
        {
            // Each head gets its own material copy, so setting _MainTex for one row does not
            // change the shared material seen by the other rows.
            Material t_mat = Instantiate(ResultHead[i].material) as Material;
            ResultHead[i].material = t_mat;
            if (i < 2)
            {
                Material s_mat = Instantiate(bossHead[i].material) as Material;
                bossHead[i].material = s_mat;
            }
        }
        
        for (int i = 0; i < 3; i++)
        {
            // Card icons stay hidden until a card is revealed.
            ChouJIangTex[i].enabled = false;
        }
        
        // Tutorial animations 0 and 2 stay stopped until showTeach1 or showTeach3 plays them.
        TeachSpr[0].animation.Stop();
        TeachSpr[2].animation.Stop();
    }
	
	// Update is called once per frame
	void Update () {
        
        if(showResult)
        {
            if(showResultID >= 4)
            {
                showResult = false;
            }
            else if (GetRunTime() > 0.3f)
            {
                tp[showResultID].enabled = true;
                tp[showResultID].Reset();
                showResultID ++;
                SetRunTime();
            }
        }
        
        // One second after a pick (the select methods call SetRunTime), the two unpicked cards are
        // revealed and cjState reaches CJOver.
        if (cjState == (int)CJState.CJShow && GetRunTime() > 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (cjSelect != i)
                {
                    ChouJIangBackSpr[i].enabled = true;
                    ChouJIangNum[i].enabled = true;
                    ChouJIangTex[i].enabled = true;
                    ChouJIangLab[i].enabled = true;
                    ChouJIangSpr[i].enabled = false;
                }
            }
            cjState++;
            back.enabled = true;
        }
        if (bShowAddExp)
        {
            // Bar grows 60 units per second. While nowLv is below newLv it wraps at 94: e.g.
            // nowExp 95 becomes 1, nowLv rises, and the label, animation, sprite move and sound
            // fire. Once the levels match it stops at the first frame where nowExp reaches newExp,
            // keeping whatever value that frame produced.
            nowExp += Time.deltaTime*60;
            if (nowLv < newLv)
            {
                if (nowExp >= 94)
                {
                    nowExp -= 94;
                    nowLv++;
                    
                    LabLv.text = nowLv.ToString();
                    LvUpAni.enabled = true;
                    LvUpSpr.startMove();
                    AudioLvUp.Play(); 
                }
            }
            else
            {
                if (nowExp >= newExp)
                {
                    bShowAddExp = false;
                }
            }
            tempScale.x = nowExp;
            expBar.transform.localScale = tempScale;
        }
        
    }
    
    public static RunResultScript Instance() { return g_RunResultScript;}
    
    private float GetRunTime()
    {
        return ( Time.time - StateStartTime );
    }
    
    private void SetRunTime()
    {
        StateStartTime = Time.time;
    }
    
    private float GetTeachTime()
    {
        return ( Time.time - StateTeachTime );
    }
    
    private void SetTeachTime()
    {
        StateTeachTime = Time.time;
    }
    /// <summary>
    /// Needs RunMatchScript.Instance() with matchNum rows of resultTime, rankList and resultObj;
    /// rows past matchNum are blanked.
    /// </summary>
    public void openResultWindows()
    {
        int num = RunMatchScript.Instance().matchNum;
        for (int i = 0; i < 4; i++)
        {
            if (i < num)
            {
                float tempTime = RunMatchScript.Instance().resultTime[i];
                // Time is shown as m:ss:cc, e.g. 75.5 seconds gives 1:15:50.
                string tempTimeStr = ((int)tempTime / 60) + ":" + ((int)tempTime % 60).ToString("d2") + ":"
                     + ((int)(tempTime * 100) % 100).ToString("d2");
            
                ResultTime[i].text = tempTimeStr;
                // Consecutive rows with equal or reversed hundredths are forced apart: this row
                // becomes the previous time plus 0.01 (62.40 and 62.40 give 62.41) and is written
                // back into RunMatchScript.resultTime, so the next row compares against the
                // adjusted value.
                if (i > 0 && ((int)(RunMatchScript.Instance().resultTime[i-1]*100)) >=(int)(RunMatchScript.Instance().resultTime[i]*100))
                {
                    RunMatchScript.Instance().resultTime[i] = RunMatchScript.Instance().resultTime[i-1] + 0.01f;
                    tempTime = RunMatchScript.Instance().resultTime[i];
                    tempTimeStr = ((int)tempTime / 60) + ":" + ((int)tempTime % 60).ToString("d2") + ":"
                     + ((int)(tempTime * 100) % 100).ToString("d2");
                
                    ResultTime[i].text = tempTimeStr;
                }
                ResultName[i].text = RunMatchScript.Instance().rankList[i].name;
                int petId = DogDatabase.Instance().matchDog;
                DogInfo myDog = DogDatabase.Instance().GetDog(petId);
                // A row uses the boss head when a boss exists and the row's name is non-empty and
                // differs from the player's matched dog; otherwise its head texture comes from
                // rankList[i].veins.
                if (RunMatchScript.Instance().boss != null && RunMatchScript.Instance().rankList[i].name != string.Empty && RunMatchScript.Instance().rankList[i].name != myDog.name)
                {
                    Texture headTexture = Resources.Load("Texture/MainHead/mainhead_"+RunMatchScript.Instance().boss.headId, typeof(Texture2D)) as Texture;
                    ResultHead[i].enabled = false;
                    bossHead[i].material.SetTexture("_MainTex",headTexture);
                }
                else
                {
                    Texture headTexture = Resources.Load("Texture/MainHead/mainhead_"+RunMatchScript.Instance().rankList[i].veins, typeof(Texture2D)) as Texture;
                    ResultHead[i].material.SetTexture("_MainTex",headTexture);
                    if (i < 2)
                    {
                       bossHead[i].enabled = false;
                    }
                }
                // The player's own row is drawn larger than the others.
                if (RunMatchScript.Instance().myDog == RunMatchScript.Instance().resultObj[i])
                {
                    // 1.2f - 0.15f + 0.1f
                    ResultObj[i].transform.localScale = new Vector3(1.15f, 1.2f, 1);
                }
            }
            else
            {
                ResultName[i].text = string.Empty;
                ResultHead[i].enabled = false;
                ResultTime[i].text = "-:--:--";
                // With a single racer, row 1's boss head is hidden as well.
                if (num == 1 && bossHead[1] != null)
                {
                    bossHead[1].enabled = false;
                }
            }
        }
        // Bar starts at nowExp with height 20 before the draw animation grows it.
        expBar.transform.localScale = new Vector3(nowExp, 20, 1);
        UIManager.Instance().Switch("Panel_result");
        // Starts the first row's slide-in; SetRunTime begins the 0.3-second spacing that Update
        // uses for the rest.
        tp[0].enabled = true;
        tp[0].Reset();
        showResult = true;
        SetRunTime();
    }
    
    private void OpenJIangLi()
    {
        UIManager.Instance().Switch("Panel_jiangli");
    }
    
    /// <summary>
    /// Only same-type matches get the draw and the experience animation; other types get the PVP
    /// result panel, whose heading is set from one of two fixed strings for PVF and PVP and left
    /// unchanged for any other type.
    /// </summary>
    public void OpenChouJIang()
    {
        if (DogDatabase.Instance().matchType == MatchType.MATCHTYPE_SAME)
        {
            UIManager.Instance().Switch("Panel_choujiang");
            bShowAddExp = true;
        }
        else
        {
            UIManager.Instance().Switch("Panel_PVPResult");
            if (DogDatabase.Instance().matchType == MatchType.MATCHTYPE_PVF)
            {
                PVLabel.text = "\u597d\u53cbPK\u7ed3\u679c";
            }
            else if( DogDatabase.Instance().matchType == MatchType.MATCHTYPE_PVP)
            {
                PVLabel.text = "\u6311\u6218\u7ed3\u679c";
            }
        }
        
        
    }
    
    
    /// <summary>
    /// First card button. In CJStart it fills all three cards so the picked one shows
    /// getItemInfo[0] and the others the remaining prizes, reveals only the picked card, and
    /// advances to CJShow; in CJOver it returns to SelMatch, and in CJShow it does nothing.
    /// </summary>
    private void select1()//第一个抽奖按钮
    {
        if (cjState == (int)CJState.CJStart)
        {
             //抽奖选择序号
            cjSelect = 0;
            ItemBase itemBase = DogDatabase.Instance().getItemBase(getItemInfo[0].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[0].spriteName = "item_" + itemBase.id;
                ChouJIangLab[0].text = itemBase.name;
                ChouJIangNum[0].text = "X" + getItemInfo[0].itemNum.ToString(); 
                // Item 90003 shows only its icon, with name and count cleared.
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[0].text = string.Empty;
                    ChouJIangNum[0].text = string.Empty; ;
                }
            }
            itemBase = DogDatabase.Instance().getItemBase(getItemInfo[1].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[1].spriteName = "item_" + itemBase.id;
                ChouJIangLab[1].text = itemBase.name;
                ChouJIangNum[1].text = "X" + getItemInfo[1].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[1].text = string.Empty;
                    ChouJIangNum[1].text = string.Empty; ;
                }
            }
            itemBase = DogDatabase.Instance().getItemBase(getItemInfo[2].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[2].spriteName = "item_" + itemBase.id;
                ChouJIangLab[2].text = itemBase.name;
                ChouJIangNum[2].text = "X" + getItemInfo[2].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[2].text = string.Empty;
                    ChouJIangNum[2].text = string.Empty; ;
                }
                
            }
           
            ChouJIangBackSpr[0].enabled = true;
            ChouJIangLab[0].enabled = true;
            ChouJIangTex[0].enabled = true;
            ChouJIangNum[0].enabled = true;
            ChouJIangSpr[0].enabled = false;
            // Restarting the shared timer here is what times the one-second reveal in Update.
            SetRunTime();
            cjState++;
              
        }
        if (cjState == (int)CJState.CJOver)
        {
            if (DogDatabase.Instance() != null)
            {
                DogDatabase.Instance().matchBack = true;
                DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
            }
            DogDatabase.Instance().LoadingScene = "SelMatch";
            Application.LoadLevel("Loading");  
        }
    }
    /// <summary>
    /// Second card button, same flow as select1: getItemInfo[0] goes to card 1 and getItemInfo[1]
    /// to card 0, so the picked card always shows the first prize.
    /// </summary>
    private void select2()//第二个抽奖按钮
    {
        if (cjState == (int)CJState.CJStart)
        {
            //抽奖选择序号
            cjSelect = 1;
            ItemBase itemBase = DogDatabase.Instance().getItemBase(getItemInfo[0].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[1].spriteName = "item_" + itemBase.id;
                ChouJIangLab[1].text = itemBase.name;
                ChouJIangNum[1].text = "X" + getItemInfo[0].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[1].text = string.Empty;
                    ChouJIangNum[1].text = string.Empty; ;
                }
            }
            itemBase = DogDatabase.Instance().getItemBase(getItemInfo[1].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[0].spriteName = "item_" + itemBase.id;
                ChouJIangLab[0].text = itemBase.name;
                ChouJIangNum[0].text = "X" + getItemInfo[1].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[0].text = string.Empty;
                    ChouJIangNum[0].text = string.Empty; ;
                }
            }
            itemBase = DogDatabase.Instance().getItemBase(getItemInfo[2].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[2].spriteName = "item_" + itemBase.id;
                ChouJIangLab[2].text = itemBase.name;
                ChouJIangNum[2].text = "X" + getItemInfo[2].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[2].text = string.Empty;
                    ChouJIangNum[2].text = string.Empty; ;
                }
            }
             
            
            ChouJIangBackSpr[1].enabled = true;
            ChouJIangLab[1].enabled = true;
            ChouJIangTex[1].enabled = true;
            ChouJIangNum[1].enabled = true;
            ChouJIangSpr[1].enabled = false;
            SetRunTime();
            cjState++;
        }
        if (cjState == (int)CJState.CJOver)
        {
            if (DogDatabase.Instance() != null)
            {
                DogDatabase.Instance().matchBack = true;
                DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
            }
            DogDatabase.Instance().LoadingScene = "SelMatch";
            Application.LoadLevel("Loading");  
        }
    }
    
    /// <summary>
    /// Third card button, same flow as select1: getItemInfo[0] goes to card 2 and getItemInfo[2] to
    /// card 0, while card 1 keeps getItemInfo[1].
    /// </summary>
    private void select3()//第三个抽奖按钮
    {
        if (cjState == (int)CJState.CJStart)
        {
            //抽奖选择序号
            cjSelect = 2;
            ItemBase itemBase = DogDatabase.Instance().getItemBase(getItemInfo[0].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[2].spriteName = "item_" + itemBase.id;
                ChouJIangLab[2].text = itemBase.name;
                ChouJIangNum[2].text = "X" + getItemInfo[0].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[2].text = string.Empty;
                    ChouJIangNum[2].text = string.Empty; ;
                }
            }
            itemBase = DogDatabase.Instance().getItemBase(getItemInfo[1].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[1].spriteName = "item_" + itemBase.id;
                ChouJIangLab[1].text = itemBase.name;
                ChouJIangNum[1].text = "X" + getItemInfo[1].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[1].text = string.Empty;
                    ChouJIangNum[1].text = string.Empty; ;
                }
            }
            itemBase = DogDatabase.Instance().getItemBase(getItemInfo[2].itemID);
            if (itemBase != null)
            {
                ChouJIangTex[0].spriteName = "item_" + itemBase.id;
                ChouJIangLab[0].text = itemBase.name;
                ChouJIangNum[0].text = "X" + getItemInfo[2].itemNum.ToString();
                if (itemBase.id == 90003)
                {
                    ChouJIangLab[0].text = string.Empty;
                    ChouJIangNum[0].text = string.Empty;
                }
                
            }
            
            ChouJIangBackSpr[2].enabled = true;
            ChouJIangLab[2].enabled = true;
            ChouJIangTex[2].enabled = true;
            ChouJIangNum[2].enabled = true;
            ChouJIangSpr[2].enabled = false;
            SetRunTime();
            cjState++;
        }
        if (cjState == (int)CJState.CJOver)
        {
            if (DogDatabase.Instance() != null)
            {
                DogDatabase.Instance().matchBack = true;
                DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
            }
            DogDatabase.Instance().LoadingScene = "SelMatch";
            Application.LoadLevel("Loading");  
        }
    }
    /// <summary>
    /// Acts only in CJOver. Friend matches (PVF) return to Room with matchBack cleared; every other
    /// type goes to SelMatch with matchBack set.
    /// </summary>
    private void returnRoom()//退出，返回大厅按钮
    {
        if (cjState == (int)CJState.CJOver)
        {
            if (DogDatabase.Instance() != null)
            {
                DogDatabase.Instance().matchBack = true;
                DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
            }
            if (DogDatabase.Instance().matchType == MatchType.MATCHTYPE_PVF)
            {
                DogDatabase.Instance().LoadingScene = "Room";
                DogDatabase.Instance().matchBack = false;
            }
            else
            {
                DogDatabase.Instance().LoadingScene = "SelMatch";
            }
            Application.LoadLevel("Loading");  
        }
    }
    
    /// <summary>
    /// Each showTeach method does nothing while its sprite is already enabled, so a running
    /// animation is not restarted; this one plays guide1Animation ping-pong at speed 0.12.
    /// </summary>
    public void showTeach1()//显示第一个新手界面
    {
        if (TeachSpr[0].enabled == true)
        {
            return;
        }
        TeachSpr[0].enabled = true;
        UIManager.Instance().Switch("Panel_teach");
        TeachSpr[0].animation.wrapMode = WrapMode.PingPong;
        TeachSpr[0].animation.Play("guide1Animation");
        TeachSpr[0].animation["guide1Animation"].speed = 0.12f;
    }
    public void showTeach2()//显示第二个新手界面
    {
        if (TeachSpr[1].enabled == true)
        {
            return;
        }
        TeachSpr[1].enabled = true;
        UIManager.Instance().Switch("Panel_teach");
    }
    public void showTeach3()//显示第三个新手界面
    {
        if (TeachSpr[2].enabled == true)
        {
            return;
        }
        TeachSpr[2].enabled = true;
        UIManager.Instance().Switch("Panel_teach");
        TeachSpr[2].animation.wrapMode = WrapMode.PingPong;
        // Plays at the clip's default speed, unlike showTeach1.
        TeachSpr[2].animation.Play("guideAnimation");
    }
    public void showTeach4()//显示第四个新手界面
    {
        if (TeachSpr[3].enabled == true)
        {
            return;
        }
        TeachSpr[3].enabled = true;
        UIManager.Instance().Switch("Panel_teach");
    }
    /// <summary>
    /// Hides all four overlays, switches UIManager to an empty panel name, and stops the two
    /// animations so the next showTeach1 or showTeach3 starts them again.
    /// </summary>
    public void closeTeach()//关闭新手界面
    {
        for (int i = 0; i < 4; i++)
        {
            TeachSpr[i].enabled = false;
        }
        UIManager.Instance().Switch(string.Empty);
        TeachSpr[0].animation.Stop();
        TeachSpr[2].animation.Stop();
    }
    
}
