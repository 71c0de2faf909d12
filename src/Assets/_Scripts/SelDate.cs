/*
 * Lets the player pick one of their up to three dogs and one of a visited friend's dogs, then
 * start a date, a marriage proposal or a mating request, chosen by the pair's friendship level.
 * ReqPetFriendly asks the server for the pets' relations, and GetFriendly fills FriendlyList
 * before OpenDate slides the panel in. The head-check handlers set selMyPet and selFriendPet, then
 * refresh the relationship labels and DateType through setFriendly and setDateType. StartDate must
 * run before sendYes, because it fills myInfo and friendInfo, which the confirmation box and the
 * request form read.
 */
using UnityEngine;
using System.Collections;

public class SelDate : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and returned by Instance(); if several instances wake, the last one to run
	/// Awake is kept.
	/// </summary>
	static public SelDate g_SelDate = null;
	
	public UICheckGroup myHeadUcg;
	public UICheckButton[] myCheckBack;
	public UITexture[] myDogTex;
	public UILabel[] myNameLab;
	public UICheckGroup friendHeadUcg;
	public UICheckButton[] friendCheckBack;
	public UITexture[] friendDogTex;
	public UILabel[ ] friendNameLab;
	public UILabel[] friendlyLab;
	
	/// <summary>
	/// Slot index 0 to 2 into mainUser.dogs, or -1 until a head button is checked; selFriendPet
	/// indexes visitInfo.dogs the same way.
	/// </summary>
	private int selMyPet=-1;
	private int selFriendPet=-1;
	/// <summary>
	/// Filled by StartDate and read afterwards by OpenSendMsg, sendYes and sendPropose.
	/// </summary>
	private DogInfo myInfo;
	private DogInfo friendInfo;	
	/// <summary>
	/// FriendlyInfo entries for this friend's pet pairs; cleared and rebuilt only when GetFriendly
	/// gets status 0.
	/// </summary>
	private ArrayList FriendlyList = new ArrayList();
	/// <summary>
	/// 0 means a date, 1 a proposal and 2 a mating request, as set by setDateType.
	/// </summary>
	private int DateType;
	public UISprite DateTypeId;
	
	public GameObject rightObj;
	public GameObject msgObj;
	public UILabel msgInfoLab;
	public GameObject DogGroup;
	public UILabel myDogLab;
	public UILabel friendDogLab;
	public UICheckButton myBtn;
	
	public GameObject introduceInfo;
	public UITexture introduceTexture;
	public UITexture selMyDogHead;
	public UITexture selFrdDogHead;
	/// <summary>
	/// Current guide page, kept between 1 and 6 by the arrow handlers.
	/// </summary>
	private int pageNum;
	
	void Awake()
	{
		g_SelDate = this;
	}
	// Use this for initialization
	void Start () {
		if(rightObj!=null && DogDatabase.Instance()!=null)
		{
			// Shifts the right-hand panel left by DogDatabase.widthChange.
			rightObj.transform.localPosition = new Vector3(-(DogDatabase.Instance().widthChange), 0, 0);
		}
		for(int i=0; i<3; i++)
		{
			// Each slot gets its own copy of its material, so setting one slot's head texture does
			// not change other widgets that share the original material.
			Material m = Instantiate(myDogTex[i].material) as Material;
			myDogTex[i].material = m;
			Material m1 = Instantiate(friendDogTex[i].material) as Material;
			friendDogTex[i].material = m1;

		}
		Material m2 = Instantiate(selFrdDogHead.material) as Material;
		selFrdDogHead.material = m2;
		Material m3 = Instantiate(selMyDogHead.material) as Material;
		selMyDogHead.material = m3;
		// Runs after the materials are copied, so the textures it sets land on the per-slot
		// copies.
		setPet();
		if(introduceInfo!=null)
		{
			introduceInfo.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	static public SelDate Instance(){
		return g_SelDate;
	}
	
	/// <summary>
	/// Fills the three own-dog slots and the three friend slots. An own slot shows when
	/// mainUser.dogs holds an id above 0; a friend slot shows only when visitInfo.dogs has an entry
	/// at that index.
	/// </summary>
	private void setPet()
	{
		if(DogDatabase.Instance()!=null)
		{
			for(int i=0; i<3; i++)
			{
				if(DogDatabase.Instance().mainUser.dogs[i]>0)
				{
					myCheckBack[i].gameObject.SetActiveRecursively(true);
					DogInfo info = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
					if(info!=null)
					{
						// The head texture path is built from the dog's veins value; for example,
						// veins 3 loads "Texture/MainHead/mainhead_3".
						Texture tex = Resources.Load("Texture/MainHead/mainhead_"+info.veins, typeof(Texture2D)) as Texture;
						myDogTex[i].material.SetTexture("_MainTex", tex);
						string sex = string.Empty;
						// A sex of 1 gets the male sign, and any other value gets the female sign.
						if(info.sex==1)
						{
							sex+="♂ ";
						}
						else
						{
							sex+="♀ ";
						}
						myNameLab[i].text = sex+info.name;
					}
					
					
				}
				else
				{
					myCheckBack[i].gameObject.SetActiveRecursively(false);
				}
				
				// The friend may own fewer than three dogs, so slots past the list's count are
				// hidden.
				if(i<DogDatabase.Instance().visitInfo.dogs.Count)
				{
					friendCheckBack[i].gameObject.SetActiveRecursively(true);
					DogInfo info = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];
					if(info!=null)
					{
						Texture tex = Resources.Load("Texture/MainHead/mainhead_"+info.veins, typeof(Texture2D)) as Texture;
						friendDogTex[i].material.SetTexture("_MainTex", tex);
						string sex = string.Empty;
						if(info.sex==1)
						{
							sex+="♂ ";
						}
						else
						{
							sex+="♀ ";
						}
						friendNameLab[i].text = sex+info.name;
					}
				}
				else
				{
					friendCheckBack[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the screen. The wait indicator turned on here is turned off at the end of
	/// GetFriendly.
	/// </summary>
	public void ReqPetFriendly()
	{
		WWWForm form = new WWWForm();
		form.AddField("fid", DogDatabase.Instance().visitInfo.id);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/Mate/petFriendly", form, new ProtoCallback(GetFriendly));
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// Whatever the outcome, it ends by opening the date panel and clearing the wait indicator.
	/// </summary>
	private void GetFriendly(bool ok, string text)
	{
		if(ok)
		{	
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				FriendlyList.Clear();
				LitJson.JsonData datas = cmd.data["relations"];
				if(datas.Count>0)
				{
					for(int i=0; i<datas.Count; i++)
					{
						FriendlyInfo fri = new FriendlyInfo();
						
						// The relation key holds both pet ids; for example, "12_34" gives myPetId
						// 12 and friendPetId 34. A key without "_" leaves both ids at their
						// defaults.
						string fid = (string)datas[i]["fid"];
						char[] chArray = "_".ToCharArray();
						string[] array = fid.Split(chArray);
						if(array.Length>=2)
						{
							fri.myPetId = int.Parse(array[0]);
							fri.friendPetId = int.Parse(array[1]);
						}
						
						fri.fLevel = (int)datas[i]["level"];
						fri.fExp = (int)datas[i]["exp"];
						fri.fUpExp = (int)datas[i]["upexp"];
						
						FriendlyList.Add(fri);
					}
				}
				// Mission and gift updates are applied only on status 0.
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
			UIManager.Instance().MsgBoxOK(text, null);
		}
		// Runs on failure too, so the panel opens with FriendlyList unchanged from before when the
		// status is non-zero.
		OpenDate();
		UIManager.Instance().setSendWait(false);
	}
	
	private void OpenDate()
	{
		UIManager.Instance().SlideIn(SlideType.SLIDE_RIGHT, "Panel_date");
		// Preselects the first own slot and the first friend slot.
		myHeadUcg.Checked(myCheckBack[0]);
		myCheckBack[0].SetCheck(true);
		friendHeadUcg.Checked(friendCheckBack[0]);
		friendCheckBack[0].SetCheck(true);
	}
	
	private void InOver()
	{
	}
	
	private void OnCheckMenu(UICheckButton button)
	{
		
	}
	
	/// <summary>
	/// Button names Dog1 to Dog3 map to slots 0 to 2, and any other name keeps the previous slot.
	/// setFriendly refreshes the labels, which depend on the own dog, and then the date type.
	/// </summary>
	private void OnCheckMyHead(UICheckButton button)
	{
		if(button.name=="Dog1")
		{
			selMyPet = 0;
		}
		if(button.name=="Dog2")
		{
			selMyPet = 1;
		}
		if(button.name=="Dog3")
		{
			selMyPet = 2;
		}
		setFriendly();
	}
	
	/// <summary>
	/// Only the date type depends on the friend's dog, so setDateType is called directly.
	/// </summary>
	private void OnCheckFriendHead(UICheckButton button)
	{
		
		if(button.name=="Dog1")
		{
			selFriendPet = 0;
		}
		if(button.name=="Dog2")
		{
			selFriendPet = 1;
		}
		if(button.name=="Dog3")
		{
			selFriendPet = 2;
		}
		setDateType();
	}
	
	/// <summary>
	/// Requires a friend level (visitInfo.flevel) of at least 10. It then resolves both selected
	/// dogs and returns without a message if either slot is empty or cannot be found.
	/// </summary>
	private void StartDate()
	{
		if(DogDatabase.Instance().visitInfo.flevel<10)
		{
			UIManager.Instance().MsgBoxOK("请先提升好友关系到10级", null);
			return;
		}
		if(DogDatabase.Instance().mainUser.dogs[selMyPet]>0)
		{
			myInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[selMyPet]);
			if(myInfo==null)
			{
				return;
			}
		}
		else
		{
			return;
		}
		
		if(selFriendPet<DogDatabase.Instance().visitInfo.dogs.Count)
		{
			friendInfo = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selFriendPet];
			if(friendInfo==null)
			{
				return;
			}
		}
		else
		{
			return;
		}
		// Dates need dogs of different sex. The chosen ids, plus the exp and level of the matching
		// relation, are stored in DogDatabase for the Date scene.
		if(DateType==0)
		{
			if(myInfo.sex==friendInfo.sex)
			{
				UIManager.Instance().MsgBoxOK("相同性别的狗狗不能约会", null);
				return;
			}
			DogDatabase.Instance().myDatePetID = myInfo.id;
			DogDatabase.Instance().friendDatePetID = friendInfo.id;
			//友好度
			foreach(FriendlyInfo Fri in FriendlyList)
			{
				if(DogDatabase.Instance().mainUser.dogs[selMyPet]==Fri.myPetId)
				{
					DogInfo dog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selFriendPet];
					if(dog!=null && dog.id==Fri.friendPetId)
					{
						DogDatabase.Instance().DateExp = Fri.fExp;
						DogDatabase.Instance().DateLevel = Fri.fLevel;
					}
				}
			}
			DogDatabase.Instance().LoadingScene = "Date";
			// EnterLoading is registered as the fade callback before the fade starts.
			ClipAlphaCtrl.Instance().SetCallback(DogDatabase.Instance().EnterLoading);
			ClipAlphaCtrl.Instance().FadeOut();
		}
		else if(DateType==1)
		{
			// A proposal needs both dogs at level 20 or above and at least 10000 money, and each
			// dog's sname must be empty.
			if(myInfo.level<20 || friendInfo.level<20)
			{
				UIManager.Instance().MsgBoxOK("狗狗成年后才能结婚哦，先把狗狗升到20级吧！", null);
				return;
			}
			if(DogDatabase.Instance().mainUser.money<10000)
			{
				UIManager.Instance().MsgBoxOK("银币不足，求婚需要花费10000银币", null);
				return;
			}
			if(myInfo.sname!=string.Empty)
			{
				UIManager.Instance().MsgBoxOK("你的狗狗已经结过婚了", null);
				return;
			}
			if(friendInfo.sname!=string.Empty)
			{
				UIManager.Instance().MsgBoxOK("对方的狗狗已经结过婚了", null);
				return;
			}
			string info = "向 "+DogDatabase.Instance().visitInfo.name+" 的 "
				+friendInfo.name;
			info += " 提出结婚申请，对方同意的话， "+ myInfo.name+" 和 "+ friendInfo.name+" 就会成为夫妻。"
				+"结婚需要花费10000银币，申请结婚么？";
			// No request is sent here; the box opened by OpenSendMsg sends it through sendYes.
			OpenSendMsg(info);
		}
		else if(DateType==2)
		{
			// Mating requests skip the level, money and sname checks done for proposals.
			string info = "向 "+DogDatabase.Instance().visitInfo.name+" 的 "
				+friendInfo.name;
			info += " 提出交配申请，对方同意的话，就会进入交配环节。同时请选择狗宝宝的优先选择权，要申请交配么？";
			OpenSendMsg(info);
		}
	}
	
	/// <summary>
	/// Opens the guide at page 1, but only when both the guide object and its texture exist.
	/// </summary>
	private void LookUsingInfo()
	{
		if(introduceInfo!=null)
		{
			introduceInfo.SetActive(true);
			if(introduceTexture!=null)
			{
				Texture tex = Resources.Load("Texture/Guide/date_guide_1") as Texture;
				introduceTexture.material.SetTexture("_MainTex", tex);
				pageNum =1;
			}
		}
	}
	
	private void CloseInfor()
	{
		if(introduceInfo!=null)
		{
			introduceInfo.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Moves back one page with a floor of 1; for example, page 1 goes to 0 and is reset to 1.
	/// </summary>
	private void ToLeftIntro()
	{
		pageNum--;
		if(pageNum>0)
		{
		}
		else
		{
			pageNum = 1;
		}
		if(introduceTexture!=null)
		{
			Texture tex = Resources.Load("Texture/Guide/date_guide_"+pageNum) as Texture;
			introduceTexture.material.SetTexture("_MainTex", tex);
		}
	}
	
	/// <summary>
	/// Moves forward one page with a cap of 6; for example, page 6 goes to 7 and is set back to 6,
	/// so date_guide_1 to date_guide_6 are the pages used.
	/// </summary>
	private void ToRightIntro()
	{
		pageNum++;
		if(pageNum<7)
		{
		}
		else
		{
			pageNum = 6;
		}
		if(introduceTexture!=null)
		{
			Texture tex = Resources.Load("Texture/Guide/date_guide_"+pageNum) as Texture;
			introduceTexture.material.SetTexture("_MainTex", tex);
		}
	}
	
	
	
	/// <summary>
	/// For a proposal it hides the baby-owner group and shows both dogs' heads. For mating it shows
	/// the owner choice, labelled with both user names, and hides the head pair's parent object.
	/// </summary>
	private void OpenSendMsg(string info)
	{
		msgObj.SetActive(true);
		msgInfoLab.text = info;
		if(DateType==1)
		{
			DogGroup.SetActive(false);
			if(selMyDogHead!=null && selFrdDogHead!=null)
			{
				Texture tex = Resources.Load("Texture/MainHead/mainhead_"+myInfo.veins, typeof(Texture2D)) as Texture;
				selMyDogHead.material.SetTexture("_MainTex", tex);
				Texture tex1 = Resources.Load("Texture/MainHead/mainhead_"+friendInfo.veins, typeof(Texture2D)) as Texture;
				selFrdDogHead.material.SetTexture("_MainTex", tex1);
				selFrdDogHead.transform.parent.gameObject.SetActive(true);
			}
		}
		else if(DateType==2)
		{
			myDogLab.text = DogDatabase.Instance().mainUser.name+"（自己）拥有狗宝宝";
			friendDogLab.text = DogDatabase.Instance().visitInfo.name+"（对方）拥有狗宝宝";
			DogGroup.SetActive(true);
			if(selMyDogHead!=null && selFrdDogHead!=null)
			{
				selMyDogHead.transform.parent.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Sends fid, pid and fpid to petPropose or to sendMatingReq. A mating request adds babyOwner
	/// as 0 when myBtn is checked and 1 otherwise. The box closes for every DateType.
	/// </summary>
	private void sendYes()
	{
		if(DateType==1)
		{
			WWWForm form = new WWWForm();
			form.AddField("fid", DogDatabase.Instance().visitInfo.id);
			form.AddField("pid", myInfo.id);
			form.AddField("fpid", friendInfo.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Mate/petPropose", form, new ProtoCallback(GetPropose));
			UIManager.Instance().setSendWait(true);
		}
		else if(DateType==2)
		{
			WWWForm form = new WWWForm();
			form.AddField("fid", DogDatabase.Instance().visitInfo.id);
			form.AddField("pid", myInfo.id);
			form.AddField("fpid", friendInfo.id);
			if(myBtn.isChecked)
			{
				form.AddField("babyOwner", 0);
			}
			else
			{
				form.AddField("babyOwner", 1);
			}
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Mate/sendMatingReq", form, new ProtoCallback(GetMating));
			UIManager.Instance().setSendWait(true);
		}
		msgObj.SetActive(false);
	}
	
	/// <summary>
	/// Shows a success message on status 0 and applies mission and gift updates; otherwise it shows
	/// the error. The wait indicator is cleared in all cases.
	/// </summary>
	private void GetMating(bool ok, string text)
	{
		if(ok)
		{	
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				UIManager.Instance().setDialogMessage("成功向对方发送请求");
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
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	private void sendNo()
	{
		msgObj.SetActive(false);
	}
	
	/// <summary>
	/// Sends the same petPropose request as sendYes when yes is true, and does nothing when it is
	/// false.
	/// </summary>
	private void sendPropose(bool yes)
	{
		if(yes)
		{
			WWWForm form = new WWWForm();
			form.AddField("fid", DogDatabase.Instance().visitInfo.id);
			form.AddField("pid", myInfo.id);
			form.AddField("fpid", friendInfo.id);
			form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Mate/petPropose", form, new ProtoCallback(GetPropose));
			UIManager.Instance().setSendWait(true);
		}
	}
	
	/// <summary>
	/// On success, the player's money is replaced by the server's curtMoney value.
	/// </summary>
	private void GetPropose(bool ok, string text)
	{
		if(ok)
		{	
			CmdBase cmd = DogProtocol.GetCommand(text);
			if(cmd.status==0)
			{
				DogDatabase.Instance().mainUser.money = (int)cmd.data["curtMoney"];
				UIManager.Instance().setDialogMessage("成功向对方发送请求");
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
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}
	
	/// <summary>
	/// For each relation whose myPetId equals the selected own dog's id, it writes the relation
	/// label into the friend slot whose dog id equals friendPetId. Slots with no matching relation
	/// keep their previous text.
	/// </summary>
	private void setFriendly()
	{
		foreach(FriendlyInfo Fri in FriendlyList)
		{
			if(DogDatabase.Instance().mainUser.dogs[selMyPet]==Fri.myPetId)
			{
				for(int i=0; i<3; i++)
				{
					if(i<DogDatabase.Instance().visitInfo.dogs.Count)
					{
						DogInfo dog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[i];
						if(dog!=null && dog.id==Fri.friendPetId)
						{
							friendlyLab[i].text = getFriendly(Fri.fLevel);
						}					
					}
				}
			}
		}
		setDateType();
	}
	
	/// <summary>
	/// Maps levels 0 to 5 to relationship labels, and any other level gets the level-0 label.
	/// </summary>
	private string getFriendly(int level)
	{
		if(level==0)
		{
			return string.Format("陌生关系");
		}
		else if(level==1)
		{
			return string.Format("普通关系");
		}
		else if(level==2)
		{
			return string.Format("亲密关系");
		}
		else if(level==3)
		{
			return string.Format("恋人关系");
		}
		else if(level==4)
		{
			return string.Format("爱人关系");
		}
		else if(level==5)
		{
			return string.Format("夫妻关系");
		}
		return string.Format("陌生关系");
	}
	
	#region 求婚 交配申请
	/// <summary>
	/// Resets to type 0 and sprite pic_date1, then uses the relation matching the selected pair:
	/// below level 4 gives 0, level 4 gives 1 (pic_date2) and level 5 gives 2 (pic_date3). A level
	/// above 5 leaves the earlier value in place.
	/// </summary>
	private void setDateType()
	{
		DateType = 0;
		DateTypeId.spriteName="pic_date1";
		foreach(FriendlyInfo Fri in FriendlyList)
		{
			if(DogDatabase.Instance().mainUser.dogs[selMyPet]==Fri.myPetId && selFriendPet>=0
				&& selFriendPet<DogDatabase.Instance().visitInfo.dogs.Count)
			{
				DogInfo dog = (DogInfo)DogDatabase.Instance().visitInfo.dogs[selFriendPet];
				if(dog!=null && dog.id==Fri.friendPetId)
				{
					if(Fri.fLevel<4)
					{
						DateType = 0;
						DateTypeId.spriteName="pic_date1";
					}
					else if(Fri.fLevel==4)
					{
						DateType=1;
						DateTypeId.spriteName="pic_date2";
					}
					else if(Fri.fLevel==5)
					{
						DateType=2;
						DateTypeId.spriteName="pic_date3";
					}
				}
			}
		}
	}
	#endregion
}
