/*
 * Runs a settings screen that shows four user options (background music, auto save, push
 * notifications, friend-request checks) on check buttons and sprites, and also handles logout and
 * binding a guest account. Start copies the stored values from DogDatabase into the widgets. Each
 * sendChange method updates its widget at once and posts "/User/modifyConfig", and GetChangeConfig
 * applies the server's answer for the option that answer names. Every request turns on UIManager's
 * wait state, and its response handler turns it off again. A test on account length and "Guest"
 * decides whether ZhuCe is shown.
 */
using UnityEngine;
using System;
using LitJson;

public class EditScript : MonoBehaviour {
    public enum ChangeState {
        ChangeNor,
        ChangeName,
        ChangeGender,
        ChangeSign
    }

    public GameObject ZhuCe;
    public UICheckButton cbBg_music;
    public UICheckButton cbAuto_save;
    public UICheckButton cbPush_notify;
    public UICheckButton cbAdd_friend_valid;
    public UISprite SprBg_music;
    public UISprite SprAuto_save;
    public UISprite SprPush_notify;
    public UISprite SprAdd_friend_valid;
	public GameObject       backObj;
    public AudioSource BackMusic;
    public int changeState;
    public GameObject bindObj;
    public GameObject rightObj;
    public GameObject Obj91;
    public GameObject ObjLoginOut;
    public GameObject ObjBaiDu;
    /// <summary>
    /// Set in Awake and returned by Instance(), so it holds whichever instance woke last.
    /// </summary>
    public static EditScript g_EditScript = null;

    void Awake()
    {
        g_EditScript = this;
    }

	// Use this for initialization
	void Start () {
        // Without the database none of the stored options can be read, so the widgets keep their
        // scene defaults and backObj is left as placed.
        if (DogDatabase.Instance() == null)
            return;

        if(rightObj != null && DogDatabase.Instance() != null)
        {
            // Shifts the panel left by the stored width adjustment: for widthChange 40 it sits at
            // x = -40.
            rightObj.transform.localPosition = new Vector3(-DogDatabase.Instance().widthChange, 0, 0);
        }

        // The music source is disabled if either the user's stored setting is 0 or the local
        // bg_music flag is false. Otherwise it is left as the scene set it.
        if (DogDatabase.Instance().mainUser.bg_music == 0 || !DogDatabase.Instance().bg_music)
            BackMusic.enabled = false;

        // The music check box follows the local flag rather than mainUser.bg_music. The other
        // three boxes follow the user record, where 1 means on.
        if (DogDatabase.Instance().bg_music)
        {
            cbBg_music.SetCheck(true);
            SprBg_music.spriteName = "pic_editlab3";
        }
            
        // "pic_editlab3" is the sprite used for a checked option here, and "pic_editlab4" for an
        // unchecked one.
        if (DogDatabase.Instance().mainUser.auto_save == 1)
        {
            cbAuto_save.SetCheck(true);
            SprAuto_save.spriteName = "pic_editlab3";
        } 
        if (DogDatabase.Instance().mainUser.push_notify == 1)
        {
            cbPush_notify.SetCheck(true);
            SprPush_notify.spriteName = "pic_editlab3";
        }
        if(DogDatabase.Instance().mainUser.add_friend_valid ==1)
        {
            cbAdd_friend_valid.SetCheck(true);
            SprAdd_friend_valid.spriteName = "pic_editlab3";
        }

        // The panel starts hidden, and OpenSet shows it.
        backObj.SetActiveRecursively(false);
	}

        
	// Update is called once per frame
	void Update () {
	
	}

    public static EditScript Instance()
    {
        return g_EditScript;
    }

    void OnCheckGenderMenu(UICheckButton button)
    {

    }

    private void InOver()
    {
    }

    private void LoginOut()
    {
        // Asks for confirmation first; LoginOutYes then runs with the user's answer.
        UIManager.Instance().MsgBoxYesNo("是否返回到登陆界面", LoginOutYes);
    }

    /// <summary>
    /// A "no" answer sends nothing and leaves the wait state untouched.
    /// </summary>
    private void LoginOutYes(bool yes) {
        if (yes)
        {
            WWWForm form = new WWWForm();
            form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
            WebNetwork.Instance().Request("/Account/logout", form, GetLoginOut);
            UIManager.Instance().setSendWait(true);
        }
    }

    /// <summary>
    /// Status 0 clears the database and fades to the "Logon" loading scene. Any other status, or a
    /// transport failure, shows the message and stays on this screen.
    /// </summary>
    private void GetLoginOut(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if (cb.status == 0)
            {
                UIManager.Instance().setSendWait(false);
                // The database is reset first and the target scene is set afterwards. The fade is
                // given EnterLoading as its callback before FadeOut starts it.
                DogDatabase.Instance().Reset();
                DogDatabase.Instance().LoadingScene = "Logon";
                ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
                ClipAlphaCtrl.Instance().FadeOut();
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cb.info, null);
                UIManager.Instance().setSendWait(false);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
            UIManager.Instance().setSendWait(false);
        }
    }

    /// <summary>
    /// Decides whether ZhuCe is visible and which login-related objects appear, then shows the
    /// settings panel.
    /// </summary>
    public void OpenSet()
    {
        if (DogDatabase.Instance() != null)
        {
            // An account counts as a guest only if it is exactly 25 characters long and contains
            // "Guest" anywhere. For example, "Guest" followed by 20 characters passes, but a
            // 24-character guest name does not.
            if (DogDatabase.Instance().accInfo.account.Length == 25
                && DogDatabase.Instance().accInfo.account.IndexOf("Guest") > -1)
            {
                ZhuCe.gameObject.SetActiveRecursively(true);
            }
            else
            {
                ZhuCe.gameObject.SetActiveRecursively(false);
            }
			
			// Only the logout object is shown; Obj91 and ObjBaiDu are hidden here.
			Obj91.SetActive(false);
            ObjBaiDu.SetActive(false);
            ObjLoginOut.SetActive(true);
        }

		// This runs even without the database, in which case ZhuCe and the login objects keep
		// their previous state.
		backObj.SetActiveRecursively(true);
    }

    #region 修改设置
    private void sendChangeMusic()
    {
        // The check state has already changed when this runs, so the value sent is 1 for checked
        // and 0 for unchecked.
        int nValue = cbBg_music.isChecked ? 1 : 0;

        // The local flag and the volume change before the request is sent, so muting takes effect
        // even if the server rejects the change.
        DogDatabase.Instance().bg_music = cbBg_music.isChecked;

        if (cbBg_music.isChecked) {
            SprBg_music.spriteName = "pic_editlab3";
            // This volume is global through AudioListener. GetChangeConfig separately enables or
            // disables the BackMusic source.
            AudioListener.volume = 1.0f;
        }
            
        else {
            SprBg_music.spriteName = "pic_editlab4";
            AudioListener.volume = 0f;
        }
           
        WWWForm form = new WWWForm();
        form.AddField("bg_music", nValue);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/User/modifyConfig", form, GetChangeConfig);
        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// Unlike music, only the sprite changes locally here; mainUser.push_notify is updated when the
    /// server answers.
    /// </summary>
    private void sendChangeNotify()
    {
        int nValue = cbPush_notify.isChecked ? 1 : 0;

        if(cbPush_notify.isChecked)
            SprPush_notify.spriteName = "pic_editlab3";
        else
            SprPush_notify.spriteName = "pic_editlab4";

        WWWForm form = new WWWForm();
        form.AddField("push_notify", nValue);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/User/modifyConfig", form, GetChangeConfig);
        UIManager.Instance().setSendWait(true);
    }

    private void sendChangeAddFriend()
    {
        int nValue = cbAdd_friend_valid.isChecked ? 1 : 0;

        if (cbAdd_friend_valid.isChecked)
            SprAdd_friend_valid.spriteName = "pic_editlab3";
        else
            SprAdd_friend_valid.spriteName = "pic_editlab4";

        WWWForm form = new WWWForm();
        form.AddField("add_friend_valid", nValue);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/User/modifyConfig", form, GetChangeConfig);
        UIManager.Instance().setSendWait(true);
    }

    private void sendChangeSave()
    {
        int nValue = cbAuto_save.isChecked ? 1 : 0;

        if (cbAuto_save.isChecked)
            SprAuto_save.spriteName = "pic_editlab3";
        else
            SprAuto_save.spriteName = "pic_editlab4";

        WWWForm form = new WWWForm();
        form.AddField("auto_save", nValue);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
        WebNetwork.Instance().Request("/User/modifyConfig", form, GetChangeConfig);
        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// A shared handler for all four option requests. The response names one option and its new
    /// value, and only the matching block runs.
    /// </summary>
    private void GetChangeConfig(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);
            if (cb.status == 0)
            {
                // Both keys are read before the option is tested, so every successful response
                // must carry "option" and "value".
                string option = (string)cb.data["option"];
                int nValue = (int)cb.data["value"];
                if (option == "bg_music")
                {
                    // For music the widget follows the local flag set in sendChangeMusic, not the
                    // returned value. The source is restarted when music is turned on.
                    if (DogDatabase.Instance().bg_music)
                    {
                        cbBg_music.SetCheck(true);
                        SprBg_music.spriteName = "pic_editlab3";
                        BackMusic.enabled = true;
                        BackMusic.audio.Play();
                    }
                    else
                    {
                        cbBg_music.SetCheck(false);
                        SprBg_music.spriteName = "pic_editlab4";
                        BackMusic.enabled = false;
                    }
                }
                // For the other options the returned value wins: 1 checks the box, anything else
                // unchecks it, and the value is written back to mainUser.
                if (option == "auto_save")
                {
                    if (nValue == 1)
                    {
                        cbAuto_save.SetCheck(true);
                        SprAuto_save.spriteName = "pic_editlab3";
                    }
                    else
                    {
                        cbAuto_save.SetCheck(false);
                        SprAuto_save.spriteName = "pic_editlab4";
                    }
                    DogDatabase.Instance().mainUser.auto_save = nValue;
                }
                if (option == "push_notify")
                {
                    if (nValue == 1)
                    {
                        cbPush_notify.SetCheck(true);
                        SprPush_notify.spriteName = "pic_editlab3";
                    }
                    else
                    {
                        cbPush_notify.SetCheck(false);
                        SprPush_notify.spriteName = "pic_editlab4";
                    }
                    DogDatabase.Instance().mainUser.push_notify = nValue;
                }
                if (option == "add_friend_valid")
                {
                    if (nValue == 1)
                    {
                        cbAdd_friend_valid.SetCheck(true);
                        SprAdd_friend_valid.spriteName = "pic_editlab3";
                    }
                    else
                    {
                        cbAdd_friend_valid.SetCheck(false);
                        SprAdd_friend_valid.spriteName = "pic_editlab4";
                    }
                    DogDatabase.Instance().mainUser.add_friend_valid = nValue;
                }
                // Each successful response also carries completed missions and active gifts, which
                // are passed to the database.
                DogDatabase.Instance().setTaskOver(cb.data["compMission"]);
                DogDatabase.Instance().setGift(cb.data["activeGift"]);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cb.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }

        // Cleared on every path, success or failure, matching the setSendWait(true) in the sender.
        UIManager.Instance().setSendWait(false);
    }
    #endregion

    #region 绑定账号
    private void OpenBindAcccount()
    {
        bindObj.SetActiveRecursively(true);
    }

    /// <summary>
    /// Hides the bind form and repeats the guest test from OpenSet, so ZhuCe matches the current
    /// account.
    /// </summary>
    private void BackToEdit()
    {
        bindObj.SetActiveRecursively(false);

        if (DogDatabase.Instance() != null)
        {
            if (DogDatabase.Instance().accInfo.account.Length == 25
                && DogDatabase.Instance().accInfo.account.IndexOf("Guest") > -1)
            {
                ZhuCe.gameObject.SetActiveRecursively(true);
            }
            else
            {
                ZhuCe.gameObject.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Collects the three bind fields by child object name. A field that is not found stays empty
    /// and is still sent.
    /// </summary>
    private void BindAcccount()
    {
        string account = string.Empty;
        string password = string.Empty;
        string conFirmPwd = string.Empty;

        // Account
        UIInput[] uiInput = bindObj.GetComponentsInChildren<UIInput>();
        // Inputs with other names are ignored; if two inputs share a name, the last one found
        // wins.
        foreach (UIInput input in uiInput)
        {
            if (input.name == "InputRegName")
            {
                account = input.text;
            }
            else if (input.name == "InputRegPwd")
            {
                password = input.text;
            }
            else if (input.name == "InputConPwd")
            {
                conFirmPwd = input.text;
            }
        }

        WWWForm form = new WWWForm();
        form.AddField("account", account);
        form.AddField("password", password);
        form.AddField("repassword", conFirmPwd);
        form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);

        WebNetwork.Instance().Request("/Account/binding", form, OnGetBind);
        UIManager.Instance().setSendWait(true);
    }

    /// <summary>
    /// On status 0 the account becomes bound: ZhuCe is hidden, the returned account name and login
    /// key replace the stored ones, and the form closes.
    /// </summary>
    private void OnGetBind(bool ok, string text)
    {
        if (ok)
        {
            CmdBase cb = DogProtocol.GetCommand(text);

            if (cb.status == 0)
            {
                ZhuCe.gameObject.SetActiveRecursively(false);

                AccountInfo info = DogDatabase.Instance().accInfo;
                info.account = (string)cb.data["account"];
                info.loginKey = (string)cb.data["loginKey"];
                // Saving both values to PlayerPrefs keeps the bound credentials across restarts.
                PlayerPrefs.SetString("account", info.account);
                PlayerPrefs.SetString("loginKey", info.loginKey);
                PlayerPrefs.Save();

                UIManager.Instance().MsgBoxOK("绑定成功", null);

                bindObj.SetActiveRecursively(false);
            }
            else
            {
                UIManager.Instance().MsgBoxOK(cb.info, null);
            }
        }
        else
        {
            UIManager.Instance().MsgBoxOK(text, null);
        }

        // Cleared after every outcome, including transport failures.
        UIManager.Instance().setSendWait(false);
    }
    #endregion
}
