/*
 * Keeps the client in step with the server while the game is in the room, match or visit state.
 * Update sends a /Sync/ request once at least 30 seconds have passed since StateStartTime was last
 * reset. GetRun applies the reply to DogDatabase's user, pets, message lists and notices, then
 * refreshes whichever UI singletons exist. The reqNext flag allows only one request in flight:
 * sending clears it, and any reply that arrives sets it again along with a timer reset. A failed
 * request shows a message box whose OK callback resets the database and loads the login flow,
 * while a separate pair of fields pairs a server clock reading with the local clock so times can
 * be translated both ways.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Single instance registered in Awake; Instance() returns null until Awake has run.
/// </summary>
public class RunMgr : MonoBehaviour {
    /// <summary>
    /// Time.time at the last SetRunTime call; GetRunTime measures the 30-second sync interval from
    /// it.
    /// </summary>
    private float StateStartTime;
    /// <summary>
    /// Server time and local clock in whole seconds, captured together by SetSyncTime; their
    /// difference is the offset used by GetSyncTime, ToServerTime and ToClientTime.
    /// </summary>
    private int serverSyncTime;
    private long clientSyncTime;
    /// <summary>
    /// True while no sync request is outstanding; starts true so the first request can go out once
    /// the first 30 seconds after Start have passed.
    /// </summary>
    private bool reqNext = true;
    
    /// <summary>
    /// Counts successful sync replies; every tenth one triggers a periodic dog need check.
    /// </summary>
    private int RunCount;
    
    public int CurruntVersion = 0;
    public static RunMgr g_runMgr;

    void Awake()
    {
        g_runMgr = this;
    }
    
    public static RunMgr Instance() { return g_runMgr; }
    // Use this for initialization
    void Start () {
        // Starting the interval here makes the first sync wait 30 seconds instead of firing on the
        // first frame.
        SetRunTime();
    }

    // Update is called once per frame
    void Update () {
        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM 
                || DogDatabase.Instance().gameState == GameState.GAMESTATE_MATCH
                || DogDatabase.Instance().gameState == GameState.GAMESTATE_VISIT)
            {
                float time = GetRunTime();
                // Elapsed time keeps growing while a reply is pending, so reqNext, not the timer,
                // is what stops a second request going out every frame.
                if (time > 30) // 30秒一次通讯
                {
                    if (reqNext == true)
                    {
                        WWWForm form = new WWWForm();
                        // The session id is the only field sent; the outcome arrives in GetRun
                        // through the callback.
                        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

                        WebNetwork.Instance().Request("/Sync/", form, GetRun);
                        reqNext = false;
                    }
                }
            }
        }
        
        if (Input.GetKey(KeyCode.Escape))
            CmBillingAndroid.Instance.ExitWithUI();
    }

    void ExitGame(bool yes)
    {
        if (yes)
        {
            CmBillingAndroid.Instance.Exit();
        }
    }
    
    /// <summary>
    /// Callback for /Sync/: ok false means the request failed and the player is sent back to login;
    /// otherwise status 0 means the data can be applied and any other status shows cmd.info.
    /// </summary>
    void GetRun(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                RunCount++;
                
                JsonData user = cmd.data["user"];
                JsonData gars = user["gars"];
                
                // Only garbs beyond those already stored are added, and the list is capped at
                // five: with 2 stored and 7 sent, indices 2, 3 and 4 are added.
                if (gars.Count > DogDatabase.Instance().mainUser.garbs.Count)
                {
                    for (int i = DogDatabase.Instance().mainUser.garbs.Count; i < gars.Count && i < 5; i++)
                    {
                        int g = (int)gars[i];
                        DogDatabase.Instance().mainUser.garbs.Add(g);
                        // A garb object is spawned only when the room UI exists; otherwise the id
                        // is just recorded.
                        if (RoomUIHdl.Instance() != null) 
                        {
                            // Prefab path is built from the id, e.g. id 3 loads
                            // Prefabs/Garb/Garb3; a missing prefab is skipped but the id stays in
                            // the list.
                            GameObject g_object = Resources.Load("Prefabs/Garb/Garb"+g) as GameObject;
                            if (g_object)
                            {
                                GameObject garbObject = Instantiate(g_object) as GameObject;
                                SelGrab selGrab = garbObject.GetComponent<SelGrab>();
                                selGrab.GrabType = g;
                                
                                float x =  UnityEngine.Random.Range(-2.5f,2.5f);
                                float z =  UnityEngine.Random.Range(-2.5f,2.5f);
                                // Random spot within ±2.5 on x and z at a fixed height of 0.06.
                                garbObject.transform.position = new Vector3(x,0.06f,z);
                            }
                        }
                    }
                }
                
                DogDatabase.Instance().mainUser.newSysMsgs = (int)user["newSysMsgs"];
                DogDatabase.Instance().mainUser.newChatMsgs = (int)user["newChatMsgs"];
                DogDatabase.Instance().mainUser.AlertMsgNum = (int)user["newAlertMsgs"];
                DogDatabase.Instance().babyNum = (int)user["babyNum"];
                DogDatabase.Instance().mainUser.gold = (int)user["gold"];
                DogDatabase.Instance().mainUser.money = (int)user["money"];
                
                int vip = (int)user["vip"];
                // The VIP label is rewritten only when the level actually changes.
                if (vip != DogDatabase.Instance().mainUser.vipLevel)
                {
                    DogDatabase.Instance().mainUser.vipLevel = vip;
                    if (MainUIHdl.Instance() != null)
                    {
                        MainUIHdl.Instance().vipLab.text = "VIP"+ DogDatabase.Instance().mainUser.vipLevel;
                    }
                }    
                    
                if (MainUIHdl.Instance() != null)
                {
                    MainUIHdl.Instance().UpdataMessage();
                    MainUIHdl.Instance().UpdataChat();
                }
                    
                // Pets that DogDatabase does not know are ignored; stats for known pets are
                // overwritten with the server values.
                JsonData jdPet = cmd.data["pets"];
                for (int i = 0; i < jdPet.Count; i++)
                {
                    int pid = (int)jdPet[i]["petId"];
                    DogInfo dog = DogDatabase.Instance().GetDog(pid);
                    if (dog != null)
                    {
                        dog.hungry = (int)jdPet[i]["hungry"];
                        dog.thirsty = (int)jdPet[i]["thirsty"];
                        dog.happy = (int)jdPet[i]["happy"];
                        dog.clean = (int)jdPet[i]["clean"];
                        dog.energy = (int)jdPet[i]["energy"];
                        dog.resumeTime = (int)jdPet[i]["resumeTime"];
                        int newHealth = (int)jdPet[i]["health"];
                        // On a health change the need check runs at once, after the other stats
                        // are stored but before dog.health is updated.
                        if (dog.health != newHealth)
                        {
                            if (DogNeed.Instance() != null)
                            {
                                DogNeed.Instance().checkDogNeed();//如果状态发生改变则立即发生更改
                            }
                        }
                        dog.health = newHealth;
                    }
                    
                }
                
                if (DogNeed.Instance() != null)
                {
                    // Separately from health changes, a check runs on every tenth successful sync
                    // (RunCount 10, 20, 30 ...).
                    if (RunCount % 10 == 0)//判断酷狗状态
                    {
                        DogNeed.Instance().checkDogNeed();
                    }
                }
                
                JsonData worldMsgs = cmd.data["worldMsgs"];
                if (worldMsgs.Count > 0)
                {
                    // World chat is kept to at most 20 entries by dropping the oldest first: 15
                    // stored plus 8 new gives del 3, leaving 12 old and 8 new. del is capped at
                    // the stored count, and at most 20 new entries are appended, so 10 stored plus
                    // 25 new clears the list and keeps 20.
                    if (worldMsgs.Count + DogDatabase.Instance().worldMsgList.Count > 20)
                    {
                        int del = (worldMsgs.Count + DogDatabase.Instance().worldMsgList.Count) - 20;
                        if (DogDatabase.Instance().worldMsgList.Count < del)
                            del = DogDatabase.Instance().worldMsgList.Count;
                        for (int i = 0; i < del; i++)
                        {
                            DogDatabase.Instance().worldMsgList.Remove(DogDatabase.Instance().worldMsgList[0]);
                        }
                    }
                    
                    for (int i = 0; i < worldMsgs.Count && i < 20; i++)
                    {
                        WorldMsgInfo worldMsg = new WorldMsgInfo();
                        worldMsg.id = (int)worldMsgs[i]["id"];
                        worldMsg.name = (string)worldMsgs[i]["name"];
                        worldMsg.wid = (int)worldMsgs[i]["wid"];
                        worldMsg.words = (string)worldMsgs[i]["words"];
                        worldMsg.time = (string)worldMsgs[i]["time"];
                        DogDatabase.Instance().worldMsgList.Add(worldMsg);
                    }
                }
                
                JsonData worldSysMsgs = cmd.data["worldSysMsgs"];
                if (worldSysMsgs.Count > 0)
                {
                    
                    // System broadcasts are appended with no cap.
                    for (int i = 0; i < worldSysMsgs.Count; i++)
                    {
                        WorldMsgInfo worldMsg = new WorldMsgInfo();
                        worldMsg.wid = (int)worldSysMsgs[i]["wid"];
                        worldMsg.words = (string)worldSysMsgs[i]["msg"];
                        DogDatabase.Instance().srvMsgList.Add(worldMsg);
                    }
                    
                    // The broadcast panel is shown and animated in only when it exists and is
                    // inactive; an already visible panel is left as it is.
                    if (AllSrvMsg.Instance() != null && 
                        AllSrvMsg.Instance().gameObject.activeSelf == false)
                    {
                        AllSrvMsg.Instance().showSrvMsg();
                        AllSrvMsg.Instance().SetMoveInAin();
                    }
                }
                
                string sysNotice = (string)cmd.data["sysNotice"];
                // A non-empty notice is shown at once if the SysMsg panel exists, otherwise stored
                // in DogDatabase.sysNotice.
                if (sysNotice != string.Empty)
                {
                    
                    if (SysMsg.Instance() != null)
                    {
                        
                        SysMsg.Instance().SysMsgIn((string)sysNotice);
                    }
                    else 
                    {
                        
                        DogDatabase.Instance().sysNotice = sysNotice;
                    }
                }
                DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);   
                // Restarting the timer here makes the 30-second interval run from the reply, not
                // from the request.
                SetRunTime();
                reqNext = true;
                
                DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);
                if (ShowAlertMsg.Instance() != null)
                {
                    ShowAlertMsg.Instance().checkMsg();
                }
            }
            else
            {
                // Server-reported error: the message is shown and the timer and flag are reset, so
                // the next sync is tried 30 seconds later.
                UIManager.Instance().MsgBoxOK(cmd.info,null);
                SetRunTime();
                reqNext = true;
            }
        }
        else 
        {
            // Request failure: reqNext stays false, so no further sync is sent; the OK button runs
            // backToLogin.
            UIManager.Instance().MsgBoxOK("与服务器断开链接，将返回登录界面。",backToLogin);
        }
    }
    
    /// <summary>
    /// Clears DogDatabase and goes through the Loading scene with Logon as its target.
    /// </summary>
    private void backToLogin()  {
        DogDatabase.Instance().Reset();
        DogDatabase.Instance().LoadingScene = "Logon";
        Application.LoadLevel("Loading");
    }
    
    private float GetRunTime()
    {
        return ( Time.time - StateStartTime );
    }
    
    private void SetRunTime()
    {
        StateStartTime = Time.time;
    }
    
    /// <summary>
    /// Takes a server timestamp in seconds and records the local clock at the same moment; local
    /// seconds are DateTime.Now ticks minus a fixed tick offset, divided by 10,000,000 ticks per
    /// second.
    /// </summary>
    public void SetSyncTime(int serverTime)
    {
        serverSyncTime = serverTime;
        clientSyncTime = (DateTime.Now.Ticks - 621355968000000000) / 10000000;
    }
    
    /// <summary>
    /// Estimated server time: local seconds elapsed since SetSyncTime added to the stored server
    /// time, e.g. server 5000 recorded at local 4990, local now 5010, gives 5020.
    /// </summary>
    public int GetSyncTime()
    {
        return (int)((DateTime.Now.Ticks - 621355968000000000) / 10000000 - clientSyncTime + serverSyncTime);
    }
    /// <summary>
    /// Shifts a client-clock value by the stored offset; ToClientTime applies the inverse, so a
    /// round trip returns the input within float precision.
    /// </summary>
    public float ToServerTime(float clientTime)
    { 
        return clientTime - clientSyncTime + serverSyncTime;
    }
    
    public float ToClientTime(float serverTime)
    {
        return serverTime - serverSyncTime + clientSyncTime;
    }
}
