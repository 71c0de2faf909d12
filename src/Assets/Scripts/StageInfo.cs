/*
 * Fills one contest stage slot's labels from a BeautyContestInfo and decides whether its cup
 * object shows. setBeautyContest stores the info in bci and draws it. Refreash and RefreshNumOnly
 * redraw from the stored bci, so they show nothing new until setBeautyContest has set it. Refreash
 * and setDog also give xuanmei_gz a randomly picked texture.
 */
using UnityEngine;

public class StageInfo : MonoBehaviour {

	public BeautyContestInfo bci;
	public GameObject dog;
	public UILabel NameLab;
	public UILabel VoteLab;
	public UILabel StageLab;
	public UISprite sex;
	public GameObject xuanmei_gz;
	public GameObject cup;
	
	private petNoAiCtrl dat;
	
	private Texture2D tex;

	// Use this for initialization
	void Awake () {
	
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void setBeautyContest(BeautyContestInfo info)
	{
		if (info != null) {
			bci = info;
			NameLab.text = bci.petName;
			VoteLab.text = bci.votes+" 票";
			// The stage number is stageId minus 9999, so a stageId of 10000 shows No.1.
			StageLab.text = "No."+(bci.stageId-9999);
			if (bci.userSex == 1) {
				sex.spriteName = "pic_man";
			}
			else {
				sex.spriteName = "pic_woman";
			}
			// The cup shows only for stage number 1 while the database's BeautyContestState is 2.
			// A null info hides it.
			if (DogDatabase.Instance().BeautyContestState == 2) {
				if (bci.stageId-9999 == 1) {
					cup.SetActive (true);
				}
				else {
					cup.SetActive (false);
				}
			}
			else {
				cup.SetActive (false);
			}
		} else {
			cup.SetActive (false);
		}
	}
	
	public void Refreash()
	{
		if (bci != null) {
			NameLab.text = bci.petName;
			VoteLab.text = bci.votes+" 票";
			StageLab.text = "No."+(bci.stageId-9999);
			if (bci.userSex == 1) {
				sex.spriteName = "pic_man";
			}
			else {
				sex.spriteName = "pic_woman";
			}
		}
		else {
			cup.SetActive (false);
		}	
		if (xuanmei_gz != null) {
			int rnd = 1;
			// Unity's integer Random.Range excludes the upper bound, so rnd is 1 to 5 and the
			// texture loaded is one of xm_gz_1 through xm_gz_5.
			rnd = Random.Range(1,6);	
			tex =  Resources.Load("Texture/Room/xm_gz_"+rnd, typeof(Texture2D) ) as Texture2D;
			xuanmei_gz.renderer.material.mainTexture = tex;
		}
		if (DogDatabase.Instance().BeautyContestState == 2) {
			if (bci != null && bci.stageId-9999 == 1) {
				cup.SetActive (true);
			}
			else {
				cup.SetActive (false);
			}
		}
		else {
			cup.SetActive (false);
		}
	}
	
	/// <summary>
	/// Redraws the labels and sex sprite only. Unlike Refreash, it leaves the cup and texture alone
	/// and does nothing when bci is null.
	/// </summary>
	public void RefreshNumOnly()
	{
		if (bci != null) {
			NameLab.text = bci.petName;
			VoteLab.text = bci.votes+" 票";
			StageLab.text = "No."+(bci.stageId-9999);
			if (bci.userSex == 1) {
				sex.spriteName = "pic_man";
			}
			else {
				sex.spriteName = "pic_woman";
			}
		}
	}
	
	public void setDog()
	{
		
		if (dog != null) {
			dat = dog.GetComponent<petNoAiCtrl>();
			if (xuanmei_gz != null) {
				int rnd = 1;
				rnd = Random.Range(1,6);	
				tex =  Resources.Load("Texture/Room/xm_gz_"+rnd, typeof(Texture2D) ) as Texture2D;
				xuanmei_gz.renderer.material.mainTexture = tex;
			}
		}	
	}
}
