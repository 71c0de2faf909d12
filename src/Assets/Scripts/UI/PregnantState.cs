/*
 * Runs a tap-to-fill pregnancy minigame screen in which each press fills a bar that drains over
 * time. Gold can be spent beforehand to raise a success percentage. The enum field preState moves
 * through Ready, Start and Over. Filling the bar to 363 plays a star effect and posts the number
 * of purchases to the server. GetSendSuc then applies the reply to the dog database and returns to
 * the room scene.
 */
using UnityEngine;
public class PregnantState : MonoBehaviour
{
    private int buyNum;
    private float state;
    public UISlicedSprite SliSuc;
    public UISlicedSprite SliState;
    public UISlicedSprite StateLab;
    public UILabel SucLab;
    public UISlicedSprite SliHeart;
    public UILabel NumLab;
    public GameObject leftObje;
    public UILabel goldNum;

    /// <summary>
    /// PressPregnant advances preState with ++, so these members must stay in this order.
    /// </summary>
    enum Pregnant
    {
        PregnantReady,
        PregnantStart,
        PregnantOver,
    }

    private Pregnant preState;
    /// <summary>
    /// Success percentage, starting at 10 and raised by 3 per purchase in Buy.
    /// </summary>
    private int PregnantSuc = 10;

    public static PregnantState g_PregnantState = null;

    private int totalGold;


    void Start()
    {
        totalGold = DogDatabase.Instance().mainUser.gold;
        goldNum.text = "x " + totalGold;

        setSuc();
		((UISlicedSprite)SliState).transform.localScale = new Vector3(0, 54, 1);
        if (DogDatabase.Instance() != null)
        {
            NumLab.text = DogDatabase.Instance().todayNum.ToString();
        }
        if (leftObje != null)
        {
            leftObje.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
        }
    }

    void Update()
    {
        if (preState == Pregnant.PregnantStart)
        {
            // The bar drains 10 units per second while the game runs and stops at 0, so presses
            // must outpace the drain.
            state -= Time.deltaTime * 10;
            if (state < 0)
            {
                state = 0;
            }
			((UISlicedSprite)SliState).transform.localScale = new Vector3(state, 54, 1);
        }
    }

    void Awake()
    {
        g_PregnantState = this;
    }

    public static PregnantState Instance()
    {
        return PregnantState.g_PregnantState;
    }

    /// <summary>
    /// The first press only starts the game. Later presses each add 10 units. Once preState reaches
    /// Over, presses do nothing, so sendOver runs once.
    /// </summary>
    void PressPregnant()
    {
        if (preState == Pregnant.PregnantReady)
        {
            preState++;
            StateLab.spriteName = "pic_pregnantlab2";
        }
        else if (preState == Pregnant.PregnantStart)
        {
            state += 10;
            if (state >= 363)
            {
                state = 363;
                preState++;

                // The Star prefab is parented under this object, and its sprite animation is
                // switched on to mark the finished bar.
                GameObject obj = Resources.Load("Prefabs/UIPre/Star") as GameObject;
                GameObject gobj = Instantiate(obj) as GameObject;
                gobj.transform.parent = gameObject.transform;
				gobj.transform.localPosition = new Vector3(0, 0, -10);
				gobj.transform.localScale = new Vector3(1, 1, 1);

                UISpriteAnimation anim = gobj.GetComponent<UISpriteAnimation>();
                anim.enabled = true;
                sendOver();
            }
			((UISlicedSprite)SliState).transform.localScale = new Vector3(state, 54, 1);
        }
    }

    void setSuc()
    {
        SucLab.text = PregnantSuc + "%";
        // Integer percentage of the 363 bar width, for example 10 * 363 / 100 = 36. At the cap of
        // 100 it fills the whole bar.
        int z = (PregnantSuc * 363) / 100;
		((UISlicedSprite)SliSuc).transform.localScale = new Vector3(z, 54, 1);
		((UISlicedSprite)SliHeart).transform.localPosition = new Vector3(-220 + z, 282, 0);
    }

    void Buy()
    {
        // Each purchase costs 10 gold and adds 3%, and at most 30 can be bought, so the success
        // rate tops out at 10 + 90 = 100.
        if (buyNum < 30)
        {
            if (totalGold >= 10)
            {
                // Only the local gold count changes here. The server receives the purchase count
                // as drugNum in sendOver.
                totalGold -= 10;

                buyNum++;
                PregnantSuc += 3;
                setSuc();

                if (goldNum != null)
                {
                    goldNum.text = "x " + totalGold;
                }
            }
            else
            {
                UIManager.Instance().MsgBoxOK("金币不足",null);
            }
        }
    }

    void sendOver()
    {
        WWWForm sendValue = new WWWForm();
        sendValue.AddField("roomId", DogDatabase.Instance().roomID);
        sendValue.AddField("drugNum", buyNum);
        sendValue.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Mate/sendSuccessRate", sendValue, GetSendSuc);

        // The wait indicator stays up until GetSendSuc clears it.
        UIManager.Instance().setSendWait(true);
    }

    void GetSendSuc(bool ok, string text)
    {
        if (ok)
        {

            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                if (cmd.info != string.Empty)
                {
                    UIManager.Instance().MsgBoxOK(cmd.info, BackRoom);
                }

                // The reply's data fields are cast straight to int. A success value of 1 updates
                // the bred dog's bornTime from haveBabyTime.
                int success = (int)cmd.data["success"];
                if (success == 1)
                {
                    int pid = (int)cmd.data["pid"];

                    DogInfo dog = DogDatabase.Instance().GetDog(pid);
                    if (dog != null)
                    {
                        dog.bornTime = (int)cmd.data["haveBabyTime"];
                    }
                }

                DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);

            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info, BackRoom);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, BackRoom);
        }
        UIManager.Instance().setSendWait(false);
    }

    void BackRoom()
    {
        DogDatabase.Instance().LoadingScene = "Room";
        // The scene name is set first, so that EnterLoading, called after the fade-out, loads the
        // Room scene.
        ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
        ClipAlphaCtrl.Instance().FadeOut();
    }
}
