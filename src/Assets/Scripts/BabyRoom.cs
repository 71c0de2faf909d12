/*
 * Runs the baby-dog room. Start fills up to three display slots from DogDatabase's showBabyList,
 * builds a dog model for each, and points the camera at the first slot. Clicking a head button
 * picks the selected baby and glides the camera to its slot in Update. The adopt, abandon and
 * give-away actions each post to "/Mate/operaBaby" with a different opera code. They store that
 * code in operaType so the shared callback GetOperaBaby knows which reply it is handling, and
 * every success ends in BackRoom.
 */
using UnityEngine;

public class BabyRoom : MonoBehaviour {
    public GameObject[] DogObj;
    public GameObject AdoptObj;
    public UIInput nameInput;
    public UISlicedSprite sexSli;
    BabyInfo selbaby;
    public GameObject CameraObj;
    public GameObject rightObj;
    public GameObject leftObj;
    public GameObject btn1;
    public GameObject btn2;
    public GameObject btn3;

    /// <summary>
    /// BabyObj, pc and the position arrays are indexed by slot 0 to 2, matching indices in
    /// showBabyList.
    /// </summary>
    public GameObject[] BabyObj = new GameObject[3];
    public petNoAiCtrl[] pc = new petNoAiCtrl[3];
    /// <summary>
    /// Slots sit 1 unit apart on x. The camera positions in camPos share y and z and differ only in
    /// x, so each camera stop lines up with one slot.
    /// </summary>
    private Vector3[] startPos = new Vector3[]{new Vector3(-1f,0f,3.453109f),new Vector3(0f,0f,3.453109f),new Vector3(1f,0f,3.453109f)};
    /// <summary>
    /// Holds the opera code of the last request sent, so GetOperaBaby can choose its success
    /// message.
    /// </summary>
    private int operaType = 1;
    private Vector3[] camPos = new Vector3[]{new Vector3(-1f,0.5f,2.8f),new Vector3(0f,0.5f,2.8f),new Vector3(1f,0.5f,2.8f)};
    private Vector3 camRot = new Vector3(22f,0,0);
    private float smooth = 5f;
    private Vector3 newCamPos;
    private bool bCamMove = false;

    public static BabyRoom g_BabyRoom = null;
	// Use this for initialization
    void Awake()
    {
        // Instance() returns this reference, so it stays null until Awake has run.
        g_BabyRoom = this;
    }
	void Start () 
    {
        //聚光灯
        #region spot
        for (int i = 0; i < 3; ++i)
        {
            // A slot with no baby in the list is hidden. A slot whose entry is null stays visible
            // but gets no model.
            if (i < DogDatabase.Instance().showBabyList.Count)
            {
                BabyInfo baby = (BabyInfo)DogDatabase.Instance().showBabyList[i];
                if (baby != null)
                {
                    UITexture unit = DogObj[i].GetComponentInChildren<UITexture>();
                    Texture smallIcon = Resources.Load("Texture/MainHead/mainhead_" + baby.veins, typeof(Texture2D)) as Texture;
                    //复制一个新材质
                    Material tmpMat = Instantiate(unit.material) as Material;
                    tmpMat.SetTexture("_MainTex", smallIcon);
                    //将复制好的材质赋值到unit上
                    unit.material = tmpMat;

                    GameObject spotPan = Resources.Load("Prefabs/yaolan") as GameObject;
                    spotPan = (GameObject)Instantiate(spotPan);
                    spotPan.transform.localPosition = startPos[i];

                    // Copies only the appearance fields from BabyInfo, which is all CreateNoAIDog
                    // needs to build a display model.
                    DogInfo dog = new DogInfo();
                    dog.race_id = baby.race_id;
                    dog.veins = baby.veins;
                    dog.BodyVeinsId = baby.BodyVeinsId;
                    dog.ForeVeinsId = baby.ForeVeinsId;
                    dog.HindVeinsId = baby.HindVeinsId;
                    dog.ChangeColor = baby.ChangeColor;
                    BabyObj[i] = DogMgr.CreateNoAIDog(dog, 0);
                    BabyObj[i].transform.position = startPos[i];
                    // Lifts the model 0.2 above its slot and turns it 258.1 degrees about world Y.
                    BabyObj[i].transform.Translate(0, 0.2f, 0,Space.World);
                    BabyObj[i].transform.Rotate(0, 258.1f, 0,Space.World);
                    pc[i] = BabyObj[i].GetComponent<petNoAiCtrl>();
                    pc[i].SetAniInBabyRoom();
                }
            }
            else
            {
                DogObj[i].SetActive(false);
            }
        }
        #endregion

        // Starts with the first baby selected, matching the camera placed at camPos[0] just below.
        selbaby = (BabyInfo)DogDatabase.Instance().showBabyList[0];

        CameraObj.transform.position = camPos[0];
        CameraObj.transform.eulerAngles = camRot;

        if (rightObj != null && DogDatabase.Instance() != null)
        {
            // The right and left objects are shifted by the same widthChange in opposite
            // directions.
            rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
        }
        if (leftObj != null && DogDatabase.Instance() != null)
        {
            leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
        }
        // The three action buttons show only when the room was entered from source 1. BackRoom
        // uses the same field to choose the scene to return to.
        if (DogDatabase.Instance().visitBabyFrom == 1)
        {
            if (btn1 != null && btn2 != null && btn3 != null)
            {
                btn1.SetActive(true);
                btn2.SetActive(true);
                btn3.SetActive(true);
            }
        }
        else
        {
            if (btn1 != null && btn2 != null && btn3 != null)
            {
                btn1.SetActive(false);
                btn2.SetActive(false);
                btn3.SetActive(false);
            }
        }
	}
	void Update()
    {
        if (bCamMove)
        {
            // Each frame covers the fraction deltaTime*smooth of the remaining distance. At 60 fps
            // that is about 0.0167*5 ≈ 0.083, so roughly 8% per frame, which eases the camera in.
            CameraObj.transform.position = Vector3.Lerp(CameraObj.transform.position, newCamPos, Time.deltaTime * smooth);
            // Only x is compared because the camPos entries differ only in x.
            if (CameraObj.transform.position.x == newCamPos.x)
            {
                bCamMove = false;
            }
        }
    }

    public static BabyRoom Instance()
    {
        return g_BabyRoom;
    }

    void OnCheckHead(UICheckButton button)
    {
        // Button names Dog1 to Dog3 map to list indices 0 to 2. Any other name leaves the
        // selection as it is, but the camera angle is still reset below.
        if (button.name == "Dog1")
        {
            selbaby = (BabyInfo)DogDatabase.Instance().showBabyList[0];
            newCamPos = camPos[0];
            bCamMove = true;
        }
        if (button.name == "Dog2")
        {
            selbaby = (BabyInfo)DogDatabase.Instance().showBabyList[1];
            newCamPos = camPos[1];
            bCamMove = true;
        }
        if (button.name == "Dog3")
        {
            selbaby = (BabyInfo)DogDatabase.Instance().showBabyList[2];
            newCamPos = camPos[2];
            bCamMove = true;
        }
        CameraObj.transform.eulerAngles = camRot;
    }
    void adoptDog()
    {
        AdoptObj.SetActive(true);
        // A sex value of 1 shows the male sprite; any other value shows the female one.
        if (selbaby.sex == 1)
        {
            sexSli.spriteName = "btn_man_nor";
        }
        else
        {
            sexSli.spriteName = "btn_woman_nor";
        }
    }
    void delDog()
    {
        // Asks for yes/no confirmation. The answer goes to sendDel, which sends only on yes.
        UIManager.Instance().MsgBoxYesNo("被遗弃的小狗会永远的离开主人，真的要遗弃么？", sendDel);       
    }
    void showAdoptNum()
    {
        WWWForm _wwwform = new WWWForm();
        _wwwform.AddField("adoptNum", selbaby.adoptNum);
        // Opera code 3 carries an empty name, the same as code 2. Only code 1 sends a name.
        _wwwform.AddField("opera", 3);
        _wwwform.AddField("name", string.Empty);
        _wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

        WebNetwork.Instance().Request("/Mate/operaBaby", _wwwform, GetOperaBaby);
        // The wait indicator is cleared at the end of GetOperaBaby on every path.
        UIManager.Instance().setSendWait(true);
        operaType = 3;
    }
    void CloseAdopt()
    {
        AdoptObj.SetActive(false);
    }
    void BackRoom()
    {
        // Game state and target scene are set before the fade and its EnterLoading callback begin.
        // A visitBabyFrom value other than 1 or 2 does nothing.
        if (DogDatabase.Instance().visitBabyFrom == 1)
        {
            DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
            DogDatabase.Instance().LoadingScene = "Room";
            ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
            ClipAlphaCtrl.Instance().FadeOut();
        }
        else if (DogDatabase.Instance().visitBabyFrom == 2)
        {
            DogDatabase.Instance().gameState = GameState.GAMESTATE_VISIT;
            DogDatabase.Instance().LoadingScene = "Visit";
            ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
            ClipAlphaCtrl.Instance().FadeOut();
        }
    }

    void sendDel(bool yes)
    {
        if (yes)
        {
            WWWForm _wwwform = new WWWForm();
            _wwwform.AddField("adoptNum", selbaby.adoptNum);
            _wwwform.AddField("opera", 2);
            _wwwform.AddField("name", string.Empty);
            _wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

            WebNetwork.Instance().Request("/Mate/operaBaby", _wwwform, GetOperaBaby);
            UIManager.Instance().setSendWait(true);
            operaType = 2;
        }
    }
    void sendAdopt()
    {
        string name = nameInput.text;
        // An empty name sends nothing and shows no message.
        if (name != string.Empty)
        {
            WWWForm _wwwform = new WWWForm();
            _wwwform.AddField("adoptNum", selbaby.adoptNum);
            _wwwform.AddField("opera", 1);
            _wwwform.AddField("name", name);
            _wwwform.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

            WebNetwork.Instance().Request("/Mate/operaBaby", _wwwform, GetOperaBaby);
            UIManager.Instance().setSendWait(true);
            operaType = 1;
        }
    }
    void GetOperaBaby(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);

            // Status 0 means success. Any other status shows cmd.info with no follow-up.
            if (cmd.status == 0)
            {
                if(operaType == 1)
	            {
                    DogDatabase.Instance().AddDog(DogDatabase.Instance().mainUser.id, cmd.data["pet"]);
                    UIManager.Instance().MsgBoxOK("领取成功", BackRoom);
	            }
                else if (operaType == 2)
                {
                    UIManager.Instance().MsgBoxOK("删除成功", BackRoom);
                }
                else if (operaType == 3)
                {
                    // The give-away message ends with the baby's adoptNum so the player can note
                    // it down.
                    UIManager.Instance().MsgBoxOK("您选择赠送这只狗宝宝，这只狗宝宝将会送至系统收养中心，收养期为3天，3天后没有人收养的话狗宝宝将会被遗弃。请牢记狗宝宝的编号:\n\n"+selbaby.adoptNum, BackRoom);  
                }
                // Finished-mission and gift data are read from every successful reply, whatever
                // operaType was.
                DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info, null);
            }
        }
        else
        {
            // When the request fails, text holds the error and is shown as is.
            UIManager.Instance().MsgBoxOK(text, null);
        }
        UIManager.Instance().setSendWait(false);
    }
}
