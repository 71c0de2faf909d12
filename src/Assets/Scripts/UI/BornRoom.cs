/*
 * Runs the breeding progress screen: after startBorn, Update widens a bar at 50 units per second
 * until it reaches 363, then sends a single deliver request for DogDatabase.bornID. A successful
 * reply clears the pet's bornTime and shows the server message; if the new pet belongs to the main
 * user, closing the box requests the baby room and loads that scene. In all other cases, including
 * errors, closing the box returns to the Room scene.
 */
using UnityEngine;

/// <summary>
/// 繁殖Loading
/// </summary>

public class BornRoom : MonoBehaviour
{
    /// <summary>
    /// The bar's x scale is the progress width; Start sets it to 0 and Update grows it.
    /// </summary>
    public UISlicedSprite SliState;
    private float state = 0.0f;
    /// <summary>
    /// Moves only forward, through ++ from Ready to Start to Over.
    /// </summary>
    enum Born
    {
        BornReady = 0,
        BornStart,
        BornOver
    }
    Born bornState = Born.BornReady;
    //初始化
    public static BornRoom g_BornRoom = null;
    void Awake()
    {
        g_BornRoom = this;
    }

    // Use this for initialization
    void Start()
    {
        SliState.transform.localScale = new Vector3(0.0f, 54.0f, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (bornState == Born.BornStart)
        {
            // At 50 per second the bar reaches 363 after about 7.26 seconds and is clamped there.
            state += Time.deltaTime * 50.0f;
            if (state >= 363.0f)
            {
                state = 363.0f;
                // Moving to BornOver ends the growth branch, so sendOver runs only once.
                bornState++;
                sendOver();
            }
            SliState.transform.localScale = new Vector3(state, 54.0f, 1.0f);
        }
    }

    public static BornRoom Instance()
    {
        return g_BornRoom;
    }

    //开始孵化
    void startBorn()
    {
        // Only a Ready state advances; repeated calls are ignored.
        if (bornState == Born.BornReady)
        {
            bornState++;
        }
    }
    //繁殖完成
    void sendOver()
    {
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("pid", DogDatabase.Instance().bornID);
        wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Mate/deliver", wwwform, new ProtoCallback(GetBorn));
        UIManager.Instance().setSendWait(true);
    }
    //接受完成信息
    void GetBorn(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            if (cmdBase.status == 0)
            {
                string msg = (string)cmdBase.data["msg"];
                int ownerId = (int)cmdBase.data["ownerId"];
                DogInfo dog = DogDatabase.Instance().GetDog(DogDatabase.Instance().bornID);
                if (dog != null)
                {
                    // Clears the local countdown on the bred pet if it is in the database.
                    dog.bornTime = 0;
                }
                // The reply's ownerId decides the next step: a match with the main user leads to
                // the baby room, and anything else leads back to the room.
                if (ownerId == DogDatabase.Instance().mainUser.id)
                {
                    UIManager.Instance().MsgBoxOK(msg, SendBabyRoom);
                }
                else
                {
                    UIManager.Instance().MsgBoxOK(msg, BackRoom);
                }
                DogDatabase.Instance().setTaskOver(cmdBase.data["compMission"]);
                DogDatabase.Instance().setGift(cmdBase.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, BackRoom);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, BackRoom);
        }
        UIManager.Instance().setSendWait(false);
    }

    //返回玩家房间页面
    void BackRoom()
    {
        // Sets the game state to the room before fading out, and EnterLoading loads "Room".
        DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
        DogDatabase.Instance().LoadingScene = "Room";
        ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
        ClipAlphaCtrl.Instance().FadeOut();
    }

    //进入宝宝房页面
    void SendBabyRoom()
    {
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Mate/babyRoom", wwwform, new ProtoCallback(GetBabyRoom));
        UIManager.Instance().setSendWait(true);
    }
    //收到进入宝宝房页面信息
    void GetBabyRoom(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmdBase = DogProtocol.GetCommand(text);
            if (cmdBase.status == 0)
            {
                // The babies are stored before the scene change, so the baby room loads with this
                // data.
                DogDatabase.Instance().addBaby(cmdBase.data["babies"]);
                DogDatabase.Instance().setTaskOver(cmdBase.data["compMission"]);
                DogDatabase.Instance().setGift(cmdBase.data["activeGift"]);
                GoToBabyRoom();
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmdBase.info, BackRoom);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, BackRoom);
        }
        UIManager.Instance().setSendWait(false);
    }

    //进入宝宝房
    void GoToBabyRoom()
    {
        DogDatabase.Instance().LoadingScene = "BabyRoom";
        ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
        ClipAlphaCtrl.Instance().FadeOut();
    }
}
