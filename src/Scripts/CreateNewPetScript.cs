/*
 * Drives a pet-creation screen. Start sizes panels by widthChange, lists up to 25 entries from
 * DogCreateTypeList and preselects race 1. OnSelPetType spawns a dog without AI and a stand for
 * each DogType of a race, 2 units apart along negative x. Swipes or ToLeftDog/ToRightDog set a
 * camera target that Update lerps toward, and the shown pet becomes the selection. setPet checks
 * the name and posts /Pet/create; OnWebDogCreate stores the returned data, and EnterRoom fades out
 * through ClipAlphaCtrl. showDogs, showRoom, dogsArray and xpos share indices.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class CreateNewPetScript : MonoBehaviour {
    public BoxCollider maskPanel;
    /// <summary>
    /// Starts at -1 so the first OnSelPetType(1) is not skipped by the same-index check.
    /// </summary>
    int selPetIndex = -1;
    int selPetVeins;
	public DogType selPetTypeInfo;
    public ArrayList dogsArray = new ArrayList();
    public ArrayList showDogs = new ArrayList();
    public GameObject ShowDog;
    public Camera UICam;
    public GameObject SelPet;
    public UILabel mygold;
    public UITexture CreateDogTex;
    public UIImageButton backButton;
    UISpriteAnimation StarAni;
    public UISlicedSprite BackSpr;
    public UIPanel PanelBack;
    public AudioSource BackMusic;
    /// <summary>
    /// Stand objects, one per entry of showDogs, destroyed together with them.
    /// </summary>
    ArrayList showRoom = new ArrayList();
    public GameObject rightObj;
    public GameObject leftObj;
    public GameObject SelObj;
    public GameObject toLeftAni;
    public GameObject toRightAni;
    bool bBack = false;
    bool bCreate = false;
    public GameObject leftDog;
    public GameObject rightDog;
	int showDogNum;
	public UILabel dogPrice;
	public UILabel dogName;
	public GameObject dogCam;
	Vector3 oriCamPos;
	/// <summary>
	/// Camera x for each pet, matching that pet's stand position.
	/// </summary>
	float[] xpos;
	public GameObject maskBtn;
	public GameObject maskTouch;
	public UICheckGroup sexCheckGrp;

	/// <summary>
	/// Camera target; Update lerps dogCam toward it.
	/// </summary>
	Vector3 end;
	Vector3 temPos;
	bool bMove = false;
	/// <summary>
	/// Lerp factor per second. At 60 fps, Time.deltaTime*30 is 0.5, so the camera closes half the
	/// remaining gap each frame.
	/// </summary>
	float speed = 30.0f;

    bool bPlayOpen = true;
    int petNum = 25;
    /// <summary>
    /// Spacing between pets: pet i stands at x = -2*i.
    /// </summary>
    float roomLenth = 2.0f;
	// Use this for initialization
	Vector2 touchPos = new Vector2(0,0);
	void Start () {
        if (PanelBack != null && DogDatabase.Instance() != null)
        {
            // With widthChange 40 the clip centre is x 160 and its width is 796, shrinking the
            // strip by 40 on each side.
            PanelBack.clipRange = new Vector4(200 - DogDatabase.Instance().widthChange, 0, 876 - 2 * DogDatabase.Instance().widthChange, 200);
        }
        if (BackSpr != null && DogDatabase.Instance() != null)
        {
            BackSpr.transform.localScale = new Vector3(960 - 2 * DogDatabase.Instance().widthChange, 200, 0);
        }
        if (rightObj != null && DogDatabase.Instance() != null)
        {
            rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
        }
        if (leftObj != null && DogDatabase.Instance() != null)
        {
            leftObj.transform.localPosition = new Vector3(DogDatabase.Instance().widthChange, 0, 0);
        }
        if (toLeftAni != null)
        {
            TweenPosition tween = toLeftAni.gameObject.GetComponent<TweenPosition>();
            // Arrow tweens sit inset by widthChange/10 and sway 8 units toward their side.
            tween.to.x = DogDatabase.Instance().widthChange / 10;
            tween.from.x = DogDatabase.Instance().widthChange / 10 + 8;
        }
        if (toRightAni != null)
        {
            TweenPosition tween = toRightAni.gameObject.GetComponent<TweenPosition>();
            tween.to.x = -DogDatabase.Instance().widthChange / 10;
            tween.from.x = -(DogDatabase.Instance().widthChange / 10 - 8);
        }
		leftDog.SetActive(false);
		oriCamPos = dogCam.transform.position;
		end = oriCamPos;
		// A copied material lets OnWebDogCreate set the head texture without touching the shared
		// material.
		Material newMat = Instantiate(CreateDogTex.material) as Material;
        CreateDogTex.material = newMat;
        if (DogDatabase.Instance() != null)
        {
            // Music stays off if either the user's setting is 0 or the database flag is false.
            if (DogDatabase.Instance().mainUser.bg_music == 0 || !DogDatabase.Instance().bg_music)
            {
                BackMusic.enabled = false;
            }
            if (DogDatabase.Instance().getDogCount() < 1)
            {
                // With no dogs yet the back button is hidden, so the user must create one.
                backButton.gameObject.SetActiveRecursively(false);
            }
            UITableEx tableEx = SelPet.GetComponentInChildren<UITableEx>();
            int j = 0;
            foreach (System.Collections.Generic.KeyValuePair<int, DogType> i in DogDatabase.Instance().DogCreateTypeList)
            {
                // Caps the list at petNum (25) items.
                if (j >= petNum)
                {
                    break;
                }
                GameObject iitem = tableEx.AddItem(j.ToString());

                Texture tex = Resources.Load("Texture/MainHead/mainhead_" + i.Value.veins, typeof(Texture2D)) as Texture;

                UITexture uiTex = iitem.GetComponentInChildren<UITexture>();
                // Each item gets its own material copy, so every head texture stays separate.
                Material newMat2 = Instantiate(uiTex.material) as Material;
                newMat2.SetTexture("_MainTex", tex);
                uiTex.material = newMat2;

                UILabel[] labels = iitem.GetComponentsInChildren<UILabel>();
                foreach (UILabel k in labels)
                {
                    if (k.name == "Label_name")
                    {
                        k.text = i.Value.typeName;
                    }
                }

                UIDogTypeItem id = iitem.GetComponent<UIDogTypeItem>();
                id.index = i.Value.race;
                id.target = this.gameObject;
                j++;
            }
            UIGrid grid = tableEx.gameObject.GetComponent<UIGrid>();
            grid.Reposition();

            UIDraggablePanel btPanel = SelPet.GetComponentInChildren<UIDraggablePanel>();
            btPanel.gameObject.SendMessage("UpdateTransforms");
            btPanel.ResetPosition();
            maskPanel.enabled = false;
            // Builds race 1 before the panel is shown; this call also sets maskBtn from the first
            // pet's price.
            OnSelPetType(1);
            UIManager.Instance().Switch("Panel_selType");
            // Overrides that maskBtn setting with a flat check of gold below 100.
            if (DogDatabase.Instance().mainUser.gold < 100)
            {
                maskBtn.SetActive(true);
            }
            else
            {
                maskBtn.SetActive(false);
            }
        }

	}
	
	// Update is called once per frame
	void Update () {
        // The star is dropped once its animation disables itself; nulling the field stops repeat
        // Destroy calls.
        if (StarAni != null && !(StarAni.enabled))
        {
            Destroy(StarAni.gameObject);
            StarAni = null;
        }
		temPos = dogCam.transform.position;
		// Unity's Vector3 inequality is approximate, so bMove clears once the camera gets within a
		// tiny distance of end.
		if(temPos !=end){
			dogCam.transform.position = Vector3.Lerp(temPos,end,Time.deltaTime*speed);
		}else{
			bMove = false;
		}
	}

	public void OnTouch(UICamera.MouseOrTouch mot){
		// Only drags on PressCollider count, and only while the camera is not moving. A drag of
		// more than 100 to the right moves left, and more than 100 to the left moves right.
		if(mot.current!=null && mot.current.collider.name == "PressCollider"){
			if(mot.totalDelta.x>100 && !bMove){
				ToLeftDog();
			}
			if(mot.totalDelta.x<-100 && !bMove){
				ToRightDog();
			}

		}
	}
	/// <summary>
	/// Message-box callback after any failed create. It unlocks the panel collider and touch mask
	/// so the user can retry.
	/// </summary>
	private void OnLoginError()
    {
        maskPanel.enabled = false;
		maskTouch.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the shown pets for a race and resets the view to the first one. Re-selecting the
    /// current race does nothing.
    /// </summary>
    void OnSelPetType(int index)
    {
        if (selPetIndex == index)
        {
            return;
        }
        if (dogsArray != null)
        {
            dogsArray.Clear();
        }
        if (showDogs != null)
        {
            for (int i = 0; i < showDogs.Count; i++)
            {
                // Destroys by the same index in both lists, which assumes showRoom has as many
                // entries as showDogs.
                Destroy((GameObject)showDogs[i]);
                Destroy((GameObject)showRoom[i]);
            }
            showDogs.Clear();
            showRoom.Clear();
        }

        xpos = null;
		
        selPetIndex = index;
        foreach (System.Collections.Generic.KeyValuePair<int, DogType> i in DogDatabase.Instance().DogTypeList)
        {
			if(i.Value.race == index){
				DogType dt = DogDatabase.Instance().getDogType(i.Value.id);
				dogsArray.Add(dt);
				// Overwritten on each match, so the label ends with the last matching type's name.
				dogName.text = dt.typeName;
			}
        }
		if(dogsArray.Count>0){
			int i = dogsArray.Count;
			xpos = new float[i];
		}
        for (int i = 0; i < dogsArray.Count; i++)
        {
			DogType dogType = (DogType)dogsArray[i];
            DogInfo dogInfo = new DogInfo();
            dogInfo.race_id = dogType.race;
            dogInfo.veins = dogType.veins;
            GameObject dog = DogMgr.CreateNoAIDog(dogInfo, 0);
			petNoAiCtrl smDog1 = dog.GetComponent<petNoAiCtrl>();
			if(smDog1 != null){
				smDog1.SetAniMode(WrapMode.PingPong);
				smDog1.SetAniInCreat();
			}
            Vector3 pos = Vector3.zero;
			// For example, i = 0 gives x 0 and i = 2 gives x -4. The stand uses pos, while the dog
			// is lifted and moved forward onto it.
			pos.x = -i * roomLenth;
			Vector3 pos1 = pos;
			pos1.z = 0.519f;
			pos1.y = 0.07f;
            dog.transform.position = pos1;
            dog.transform.Rotate(0.0f,0.0f, 0.0f);
			xpos[i] = pos.x;
            GameObject padInfo = (GameObject)Resources.Load("Prefabs/Room/xuangou_1");
            if (padInfo != null)
            {
                padInfo = (GameObject)Instantiate(padInfo);
                padInfo.transform.position = pos;
				int selSex = sexCheckGrp.GetCurSel();
				Texture2D roomRes;
				// Stand texture follows the sex group: selection 0 loads the female texture and
				// anything else the male.
				if(selSex == 0){
					roomRes = (Texture2D)Resources.Load("Texture/Room/xg_jz_female");
				}else{
					roomRes = (Texture2D)Resources.Load("Texture/Room/xg_jz_male");
				}
				Transform rt = padInfo.transform.FindChild("xg");
				rt.renderer.materials[0].SetTexture("_MainTex", roomRes);
				rt.renderer.materials[1].SetTexture("_MainTex", roomRes);
                showRoom.Add(padInfo);
            }
			// The first pet of the race becomes the selection, with its price and an affordability
			// mask.
			if(i==0){
				selPetTypeInfo = dogType;
				selPetVeins = dogType.veins;
				dogPrice.text = dogType.price.ToString();
				if(dogType.price>DogDatabase.Instance().mainUser.gold){
					maskBtn.SetActive(true);
				}else{
					maskBtn.SetActive(false);
				}
			}
            showDogs.Add(dog);
        }
		showDogNum = 0;
		// Camera snaps straight back to the first pet instead of lerping.
		dogCam.transform.position = oriCamPos;
		end = oriCamPos;
		leftDog.SetActive(false);
		// Right arrow only when there is a second pet; the left arrow was hidden above.
		if(dogsArray.Count>1){
			rightDog.SetActive(true);
		}else{
			rightDog.SetActive(false);
		}
		mygold.text = DogDatabase.Instance().mainUser.gold.ToString();
    }


    void selSkin()
    {
        UIManager.Instance().Switch("Panel_setPetName");
    }

    void backToSelPet()
    {
        UIManager.Instance().Switch("Panel_selType");
    }

    /// <summary>
    /// Reads the name from the current panel's UIInput. maskTouch goes on first and is cleared by
    /// OnLoginError if a check fails.
    /// </summary>
    void setPet()
    {
        GameObject obj = UIManager.Instance().GetCurPanel();
        int raceId = selPetTypeInfo.race;
        string name = string.Empty;
        int sex = 1;
        int veins = 0;
        UIInput uii = obj.GetComponentInChildren<UIInput>();
        name = uii.text;
		maskTouch.SetActive(true);
        // Over 10 by DogDatabase.getStringLen, an empty name or a forbidden word each stop the
        // request.
        if (DogDatabase.getStringLen(name) > 10)
        {
            UIManager.Instance().MsgBoxOK("名字过长，请控制在10个字以内", OnLoginError);
            return;
        }
        if (DogDatabase.getStringLen(name) == 0)
        {
            UIManager.Instance().MsgBoxOK("名字不能为空", OnLoginError);
            return;
        }
        if (DogDatabase.Instance().bCheckForbid(name))
        {
            UIManager.Instance().MsgBoxOK("名字中含有非法字符", OnLoginError);
            return;
        }

        UICheckButton[] uitbs = obj.GetComponentsInChildren<UICheckButton>();
        foreach (UICheckButton i in uitbs)
        {
            if (i.name == "nanCheck")
            {
                // Sex 1 when nanCheck is checked and 2 otherwise; it stays 1 if no nanCheck
                // exists.
                sex = i.isChecked ? 1 : 2;
                break;
            }
        }
        veins = selPetVeins;
        // Blocks the panel until OnWebDogCreate ends on success or via OnLoginError.
        maskPanel.enabled = true;
        WWWForm form = new WWWForm();
        form.AddField("raceId", raceId);
        form.AddField("name", name);
        form.AddField("sex", sex);
        form.AddField("veins", veins);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/Pet/create", form, OnWebDogCreate);
        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// On status 0 it stores the new gold and pet, then switches to the finish panel with the pet's
    /// head texture. It also stores draw rewards, world messages, the announcement, level, missions
    /// and gifts, then plays a star. Errors show a box whose close runs OnLoginError, and every
    /// path clears the send-wait.
    /// </summary>
    void OnWebDogCreate(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cmd = DogProtocol.GetCommand(text);
            if (cmd.status == 0)
            {
                UserInfo userInfo = DogDatabase.Instance().mainUser;
                userInfo.gold = (int)cmd.data["userGold"];
                DogInfo dogInfo = DogDatabase.Instance().AddDog(userInfo.id, cmd.data["pet"]);
                UIManager.Instance().Switch("Panel_CreateOver");
                Texture tex = Resources.Load("Texture/MainHead/mainhead_" + dogInfo.veins, typeof(Texture2D)) as Texture;
                CreateDogTex.material.SetTexture("_MainTex", tex);

                JsonData chouJiang = cmd.data["drawRewards"];
                DogDatabase.Instance().AddChouJiangList(chouJiang);
                DogDatabase.Instance().remRewardNum = (int)chouJiang["free"];
                DogDatabase.Instance().rewardCount = (int)chouJiang["count"];
                DogDatabase.Instance().bloginRewards = false;

                JsonData worldMssage = cmd.data["worldMsgBoard"];
                // The old world messages are replaced only when the reply has some; an empty list
                // keeps them.
                if (worldMssage.Count > 0)
                {
                    DogDatabase.Instance().worldMsgList.Clear();
                    for (int i = 0; i < worldMssage.Count; i++)
                    {
                        WorldMsgInfo worldMassage = new WorldMsgInfo();
                        worldMassage.id = (int)worldMssage[i]["id"];
                        worldMassage.name = (string)worldMssage[i]["name"];
                        worldMassage.wid = (int)worldMssage[i]["wid"];
                        worldMassage.words = (string)worldMssage[i]["words"];
                        worldMassage.time = (string)worldMssage[i]["time"];
                        DogDatabase.Instance().worldMsgList.Add(worldMassage);
                    }
                }

                DogDatabase.Instance().sUpdateInfo = (string)cmd.data["sysAnnouncement"];
                DogDatabase.Instance().setUserLevel(cmd.data["userLv"]);
                DogDatabase.Instance().setTaskOver(cmd.data["compMission"]);
                DogDatabase.Instance().setGift(cmd.data["activeGift"]);

                maskPanel.enabled = false;
                GameObject star = Resources.Load("Prefabs/UIPre/Star") as GameObject;
                GameObject newStar = (GameObject)Instantiate(star);
                newStar.transform.parent = SelObj.transform;
                newStar.transform.localPosition = new Vector3(0.0f, 0.0f, -15.0f);
                newStar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                StarAni = newStar.GetComponent<UISpriteAnimation>();
                StarAni.enabled = true;
                // Marks that a pet was made here, which EnterRoom checks.
                bCreate = true;
				maskTouch.SetActive(false);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cmd.info, OnLoginError);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, OnLoginError);
        }
        UIManager.Instance().setSendWait(false);
    }

    /// <summary>
    /// The fade runs once thanks to bBack. When ClipAlphaCtrl finishes sliding, it calls
    /// EnterLoading, with Room set as the scene to load.
    /// </summary>
    void EnterRoom()
    {
        if (DogDatabase.Instance().getDogCount() == 1 && bCreate && !bPlayOpen)
        {

            Handheld.PlayFullScreenMovie("gameopen.mp4", Color.black, FullScreenMovieControlMode.Hidden);
            bPlayOpen = true;
        }
        else
        {
            if (!bBack)
            {
                DogDatabase.Instance().gameState = GameState.GAMESTATE_ROOM;
                DogDatabase.Instance().LoadingScene = "Room";
                ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
                ClipAlphaCtrl.Instance().FadeOut();
                bBack = true;
            }
        }
    }

    /// <summary>
    /// For example, with 3 pets, going from 0 to 1 targets x -2 and shows both arrows. Going from 1
    /// to 2 targets x -4 and hides the right arrow.
    /// </summary>
    void ToRightDog()
    {
        if (showDogNum < showDogs.Count - 1)
        {
			bMove = true;
            showDogNum++;
            ShowDog = (GameObject)showDogs[showDogNum];
            Vector3 cam = dogCam.transform.position;
			cam.x = xpos[showDogNum];
			end = cam;
			DogType dt = (DogType)dogsArray[showDogNum];
			selPetVeins = dt.veins;
			selPetTypeInfo = dt;
			dogPrice.text = dt.price.ToString();
			if(dt.price>DogDatabase.Instance().mainUser.gold){
				maskBtn.SetActive(true);
			}else{
				maskBtn.SetActive(false);
			}
        }

		// The arrow checks run even when no move happened, so they also resync the arrows at the
		// ends.
		if(showDogNum == showDogs.Count - 1){
			if(rightDog.activeSelf){
				rightDog.SetActive(false);
			}
		}
		if(showDogNum>0){
			leftDog.SetActive(true);
		}
		if(showDogNum>0 && showDogNum<showDogs.Count-1){
			rightDog.SetActive(true);
			leftDog.SetActive(true);
		}
    }

    void ToLeftDog()
    {
        // Mirrors ToRightDog: at index 0 it does not move, and the left arrow is hidden.
        if (showDogNum > 0)
        {
			bMove = true;
            showDogNum--;
            ShowDog = (GameObject)showDogs[showDogNum];
            Vector3 cam = dogCam.transform.position;
			cam.x = xpos[showDogNum];
			end = cam;
			DogType dt = (DogType)dogsArray[showDogNum];
			selPetVeins = dt.veins;
			selPetTypeInfo = dt;
			dogPrice.text = dt.price.ToString();
			if(dt.price>DogDatabase.Instance().mainUser.gold){
				maskBtn.SetActive(true);
			}else{
				maskBtn.SetActive(false);
			}
        }
		if (showDogNum == 0)
        {
			if(leftDog.activeSelf){
				leftDog.SetActive(false);
			}
        }
		if(showDogNum<showDogs.Count-1){
			rightDog.SetActive(true);
		}
		if(showDogNum>0 && showDogNum<showDogs.Count-1){
			rightDog.SetActive(true);
			leftDog.SetActive(true);
		}
    }
	/// <summary>
	/// Retextures every existing stand right away. Button names other than nanCheck and nvCheck are
	/// ignored.
	/// </summary>
	private void OnSelSex(UICheckButton btn){
		Texture2D roomRes;
		int padNum = showRoom.Count;
		if(btn.name == "nanCheck"){
			roomRes = (Texture2D)Resources.Load("Texture/Room/xg_jz_male");
			for(int i=0;i<padNum;i++){
					GameObject go = (GameObject)showRoom[i];
					go = go.transform.FindChild("xg").gameObject;
					go.renderer.materials[0].SetTexture("_MainTex", roomRes);
					go.renderer.materials[1].SetTexture("_MainTex", roomRes);
			}
		}
		if(btn.name == "nvCheck"){
			roomRes = (Texture2D)Resources.Load("Texture/Room/xg_jz_female");
			for(int i=0;i<padNum;i++){
					GameObject go = (GameObject)showRoom[i];
					go = go.transform.FindChild("xg").gameObject;
					go.renderer.materials[0].SetTexture("_MainTex", roomRes);
					go.renderer.materials[1].SetTexture("_MainTex", roomRes);
			}
		}
	}
}
