/*
 * Fills the visited player's info panel from DogDatabase.visitInfo and slides it in from the
 * right. On close, it puts the room camera's focus back on DogMgr's object. Awake stores the
 * latest instance in a static field so other scripts can reach the panel.
 */
using UnityEngine;

// The visited player's info panel, written like NewUserInfo's.
public class VisitUserInfo : MonoBehaviour
{
	public UILabel UserName;
	public UILabel lv;
	public UILabel vip;
	public UILabel exp;
	public UILabel sign;
	public UISprite SprGender;
	public UITexture headTex;

	public static VisitUserInfo g_visitUserInfo = null;
	void Awake()
	{
		g_visitUserInfo = this;
	}

	public static VisitUserInfo Instance()
	{
		return g_visitUserInfo;
	}

	public void setHeadSpr()
	{
		// Gender 1 picks the male head icon, and every other value, including 0, picks the female
		// one.
		if (DogDatabase.Instance().visitInfo.gender == 1)
		{
			SprGender.spriteName = "pic_headman";
		}
		else
		{
			SprGender.spriteName = "pic_headwoman";
		}
	}

	public void setHead(Texture tex)
	{
		headTex.enabled = true;
		headTex.material.SetTexture("_MainTex", tex);
	}

	public void OpenUserInfo()
	{
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_userinfo");
		VisitInfo info = DogDatabase.Instance().visitInfo;
		UserName.text = info.name;
		lv.text = info.level.ToString();
		vip.text = info.Vip.ToString();
		exp.text = info.exp + "/" + info.lvupExp;
		sign.text = info.sign;
		setHeadSpr();
	}

	public void CloseUserInfo()
	{
		UIManager.Instance().Switch(string.Empty);
		CamCtrl.Instance().setFocus(DogMgr.Instance().gameObject);
	}
}
