/*
 * Runs the item upgrade panel: OpenMake looks up the item's base data and its current and next
 * level rows, fills the current and next stat labels and the cost labels, then switches to the
 * panel. sendMake posts the level and the three checkbox choices to the server, and GetMake
 * applies the reply. That reply sets the new level, money, gold, gem count, pet stats and labels,
 * and spawns a success or failure animation. Update destroys that animation once it is disabled.
 * OpenMake has to run first, because sendMake and GetMake depend on ib, nilb and the make fields
 * it sets.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class MakeScript : MonoBehaviour 
{
	/// <summary>
	/// Holds the level last confirmed for the item. GetMake overwrites it with the server's itemLv,
	/// so the next request sends the current level.
	/// </summary>
	public int makeItemID;
	public int makeItemLv;
	/// <summary>
	/// Identifies the owned item instance. It is sent as itemSid and passed to getItem to update
	/// the stored copy.
	/// </summary>
	public int makeItemSID;
	public UISlicedSprite ItemTex;
	public UILabel ItemNameLab,ItemSpeedLab,ItemStrengthLab,ItemSpellLab;
	public UILabel ItemNextNameLab,ItemNextSpeedLab,ItemNextStrengthLab,ItemNextSpellLab;
	public UILabel MakeGemsLab,MakeMoneyLab,MakeGoldLab,MakeResult;
	public UILabel GemsGoldLab,MoneyGoldLab;
	public UICheckButton ProtectButton;
	public UICheckButton GemsGold,MoneyGold;
	public UISprite SprGems;
	public GameObject BackObj;
	
	/// <summary>
	/// Base data of the item being upgraded; GetMake reuses it for the item's type, name and base
	/// stats.
	/// </summary>
	ItemBase ib;
	/// <summary>
	/// Level row for the next level, holding its cost, gem and stat bonus. When it is null,
	/// setMakeInfo blanks the cost labels and sendMake sends nothing.
	/// </summary>
	ItemLvBase nilb;
	
	public float StateStartTime=0.0f;
	public GameObject rightObj;
	public GameObject MakeTab;
	/// <summary>
	/// The result animation currently shown. It is kept so a new result or Update can destroy the
	/// old object.
	/// </summary>
	UISpriteAnimation MakeAni;
	
	public static MakeScript g_MakeScript=null;
	void Awake() 
	{
		// Whichever instance ran Awake last is the one returned by Instance().
		g_MakeScript = this;
	}
	void Start () 
	{
		if(rightObj!=null&&DogDatabase.Instance()!=null)
		{
			// Shifts the right panel left by the database's widthChange.
			rightObj.transform.localPosition=new Vector3(-DogDatabase.Instance().widthChange,0,0);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(MakeAni!=null && !MakeAni.enabled)
		{
			// Clears the reference after destroying, so the null checks in GetMake and here stay
			// valid.
			GameObject.Destroy(MakeAni.gameObject);
			MakeAni=null;
		}
	}
	
	public static MakeScript Instance()
	{
		return g_MakeScript;
	}
	float GetRunTime()
	{
		return Time.time - StateStartTime;
	}
	
	void SetRunTime()
	{
		StateStartTime = Time.time;
	}
	
	
	/* Called By Other */
	public bool OpenMake(int itemId,int itemLv,int itemsid)
	{
		BackObj.SetActiveRecursively(true);
		MainUIHdl.Instance().setMoney();
		makeItemID=itemId;
		makeItemLv=itemLv;
		makeItemSID=itemsid;
		ib=DogDatabase.Instance().getItemBase(itemId);
		if(ib==null)
		{
			return false;
		}
		ItemLvBase ilb=DogDatabase.Instance().getItemLvBase(ib.type,itemLv);
		nilb=DogDatabase.Instance().getItemLvBase(ib.type,itemLv+1);
		// Level 0 needs no level row; its stats are the base values alone.
		if(itemLv!=0&&ilb==null)
		{
			return false;
		}	
		// Without a next-level row the item cannot be upgraded, so a message box is shown and the
		// panel is not switched to.
		if(nilb==null)
		{
			UIManager.Instance().MsgBoxOK("这件饰品不能强化",null);
			return false;
		}
		ItemTex.enabled=true;
		ItemTex.spriteName="item_"+ib.id;
		
		ItemNameLab.text=ib.name+"+"+itemLv;
		ItemNextNameLab.text=ib.name+"+"+(itemLv+1);
		if(itemLv!=0)
		{
			// Stats are base plus the level's bonus; p3 (spell) never changes with level.
			ItemStrengthLab.text="+"+(ib.p1+ilb.addStrength);
			ItemSpeedLab.text="+"+(ib.p2+ilb.addSpeed);
			ItemSpellLab.text="+"+(ib.p3);
		}
		else
		{
			ItemStrengthLab.text="+"+(ib.p1);
			ItemSpeedLab.text="+"+(ib.p2);	
			ItemSpellLab.text="+"+(ib.p3);
		}
		ItemNextStrengthLab.text="+"+(ib.p1+nilb.addStrength);
		ItemNextSpeedLab.text="+"+(ib.p2+nilb.addSpeed);
		ItemNextSpellLab.text="+"+(ib.p3);

		// All three options start unchecked each time the panel opens.
		ProtectButton.SetCheck(false);
		GemsGold.SetCheck(false);
		MoneyGold.SetCheck(false);
		
		// Gem IDs other than these three leave the previous sprite in place.
		if(nilb.needGemID==16001)
		{
			SprGems.spriteName="btn_stone1_nor";
		}
		if(nilb.needGemID==16002)
		{
			SprGems.spriteName="btn_stone2_nor";
		}
		if(nilb.needGemID==16003)
		{
			SprGems.spriteName="btn_stone3_nor";
		}
		setMakeInfo();
		UIManager.Instance().Switch("Panel_make");
		return true;	
	}
	void setMakeInfo()
	{
		addProb();
		if(nilb!=null)
		{
			// Shows required money against the money the user has.
			MakeMoneyLab.text=nilb.money+"/"+DogDatabase.Instance().mainUser.money;
			MakeGoldLab.text="x"+nilb.protectGold;
			
			// A null result means the user owns none of that gem, shown as 0.
			ItemBaseInfo md=DogDatabase.Instance().getGems(nilb.needGemID);
			if(md==null)
			{
				MakeGemsLab.text=nilb.needGemNum+"/0";	
			}
			else
			{
				MakeGemsLab.text=nilb.needGemNum+"/"+md.num;	
			}
			// Rounds up: money 1200 gives 2 with remainder 200, so 3 is shown.
			int MoneyGoldNum=nilb.money/500;
			if(nilb.money%500!=0)
			{
				MoneyGoldNum=MoneyGoldNum+1;
			}
			MoneyGoldLab.text="x"+MoneyGoldNum;
			
			
			
			// Example: gem ID 16002 with needGemNum 4 gives 100. Other gem IDs give 0.
			int GemsGoldNum=0;
			if(nilb.needGemID==16001)
			{
				GemsGoldNum=10*nilb.needGemNum;
			}
			else if(nilb.needGemID==16002)
			{
				GemsGoldNum=25*nilb.needGemNum;
			}	
			else if(nilb.needGemID==16003)
			{
				GemsGoldNum=50*nilb.needGemNum;
			}	
			GemsGoldLab.text="x"+GemsGoldNum;
			
		}
		else
		{
			MakeMoneyLab.text=string.Empty;
			MakeGoldLab.text=string.Empty;
			MakeGemsLab.text=string.Empty;
	
			GemsGoldLab.text=string.Empty;
			MoneyGoldLab.text=string.Empty;
		}
		
	}
	void addProb()
	{
		
		
	}
	
	void AddProb1()
	{
	}
	void AddProb2()
	{
	}
	void AddProb3()
	{
	}
	
	
	void returnCloth()
	{
		BackObj.SetActiveRecursively(false);
		ItemTex.enabled=false;
		NewPackScript.Instance().MakeBack();
	}
	void setProtect()
	{
		
	}
	public void closeBack()
	{
		BackObj.SetActiveRecursively(false);
		
		ItemTex.enabled=false;
	}
	void sendMake()
	{
		// Sends nothing unless a next level exists. The send-wait state set below is cleared in
		// GetMake.
		if(DogDatabase.Instance()!=null&&nilb!=null)
		{
			WWWForm form=new WWWForm();
			form.AddField("itemSid",makeItemSID);
			form.AddField("itemLv",makeItemLv);
			// Each checkbox is sent as 1 or 0.
			if(ProtectButton.isChecked)
			{
				form.AddField("protect",1);
			}
			else
			{
				form.AddField("protect",0);
			}
			if(GemsGold.isChecked)
			{
				form.AddField("goldConvGem",1);
			}
			else
			{
				form.AddField("goldConvGem",0);
			}
			if(MoneyGold.isChecked)
			{
				form.AddField("goldConvMoney",1);
			}
			else
			{
				form.AddField("goldConvMoney",0);
			}
			
			form.AddField("session_id",DogDatabase.Instance().accInfo.session_id);
			WebNetwork.Instance().Request("/Dress/strengthen",form,GetMake);
			UIManager.Instance().setSendWait(true);
		}	
	}
	void GetMake(bool ok,string text)
	{
		// A transport failure shows the raw text; a nonzero status shows the server's info
		// message.
		if(ok)
		{
			CmdBase Cb=DogProtocol.GetCommand(text);
			if(Cb.status==0)
			{
				
				// A result of 1 means success. Any other value is a failure, and toLv may then
				// equal or be below the old level.
				int result=(int)Cb.data["result"];		
				int toLv=(int)Cb.data["itemLv"];
				if(result==1)
				{
					UIManager.Instance().setDialogMessage("成功  等级+1");
					
					// Any animation still playing is destroyed before the new prefab is spawned
					// under MakeTab.
					if(MakeAni!=null)
					{
						GameObject.Destroy(MakeAni.gameObject);
						MakeAni=null;
					}
					
					GameObject Mobj=Resources.Load("Prefabs/UIPre/MakeSuc") as GameObject;
					GameObject MyMobj=(GameObject)GameObject.Instantiate(Mobj);
					MyMobj.transform.parent=MakeTab.transform;
					MyMobj.transform.localPosition=new Vector3(0,-25,0);
					MyMobj.transform.localScale=new Vector3(1,1,1);
					MakeAni=MyMobj.GetComponent<UISpriteAnimation>();
					MakeAni.enabled=true;
				
			
				}		
				else
				{
		
					if(makeItemLv==toLv)
					{
						UIManager.Instance().setDialogMessage("失败  等级不变");
					}
					else
					{
						// Example: old level 5 and toLv 3 shows the loss as 2.
						UIManager.Instance().setDialogMessage("失败  等级-"+(makeItemLv-toLv));
					}
					if(MakeAni!=null)
					{
						GameObject.Destroy(MakeAni.gameObject);
						MakeAni=null;
					}
					
					GameObject Mobj=Resources.Load("Prefabs/UIPre/MakeFail") as GameObject;
					GameObject MyMobj=(GameObject)GameObject.Instantiate(Mobj);
					MyMobj.transform.parent=MakeTab.transform;
					MyMobj.transform.localPosition=new Vector3(0,0,0);
					MyMobj.transform.localScale=new Vector3(1,1,1);
					MakeAni=MyMobj.GetComponent<UISpriteAnimation>();
					MakeAni.enabled=true;
				}
				// This must come after the messages above, which compare against the old level.
				makeItemLv=toLv;		
				DogDatabase.Instance().mainUser.money=(int)Cb.data["money"];
				DogDatabase.Instance().mainUser.gold=(int)Cb.data["gold"];
				MainUIHdl.Instance().setMoney();
				
				int gemSID=(int)Cb.data["gemSid"];
				ItemBaseInfo gems=DogDatabase.Instance().getItem(gemSID);
				if(gems!=null)
				{
					gems.num=(int)Cb.data["gemNum"];
					// A gem count of zero or less removes the gem from both the item store and
					// gemsList.
					if(gems.num<=0)
					{
						DogDatabase.Instance().removeItem(gemSID);
						DogDatabase.Instance().gemsList.Remove(gems);
					}
				}
				// The next-level row is looked up again before setMakeInfo runs below, so costs
				// reflect the new level. A null row blanks the next-level labels.
				nilb=DogDatabase.Instance().getItemLvBase(ib.type,toLv+1);
				if(nilb!=null)
				{
					if(nilb.needGemID==16001)
					{
						SprGems.spriteName="btn_stone1_nor";
					}
					if(nilb.needGemID==16002)
					{
						SprGems.spriteName="btn_stone2_nor";
					}
					if(nilb.needGemID==16003)
					{
						SprGems.spriteName="btn_stone3_nor";
					}
				}
				ItemNameLab.text=ib.name+"+"+toLv;
				
				ItemBaseInfo mlist=DogDatabase.Instance().getItem(makeItemSID);
				// If the item is missing, the wait is cleared and the method returns. The pet,
				// cost, user level, guide, task and gift updates are then skipped.
				if(mlist==null) 
				{
					UIManager.Instance().setSendWait(false);
					return;
				}		
				if(toLv!=0)
				{	
					
					ItemLvBase ilb=DogDatabase.Instance().getItemLvBase(ib.type,toLv);
					// Writes the same stat formula used in OpenMake into the stored item copy.
					mlist.p1=ib.p1+ilb.addStrength;
					mlist.p2=ib.p2+ilb.addSpeed;
					mlist.lv=toLv;
					ItemStrengthLab.text="+"+(ib.p1+ilb.addStrength);
					ItemSpeedLab.text="+"+(ib.p2+ilb.addSpeed);
					ItemSpellLab.text="+"+(ib.p3);
				}
				else
				{
					mlist.p1=ib.p1;
					mlist.p2=ib.p2;
					mlist.lv=toLv;
					ItemStrengthLab.text="+"+ib.p1;
					ItemSpeedLab.text="+"+ib.p2;	
					ItemSpellLab.text="+"+(ib.p3);
				}
				if(nilb!=null)
				{
					ItemNextNameLab.text=ib.name+"+"+(toLv+1).ToString();
					ItemNextStrengthLab.text="+"+(ib.p1+nilb.addStrength);
					ItemNextSpeedLab.text="+"+(ib.p2+nilb.addSpeed);
					ItemNextSpellLab.text="+"+(ib.p3);
				}
				else
				{
					ItemNextNameLab.text=string.Empty;
					ItemNextStrengthLab.text=string.Empty;
					ItemNextSpeedLab.text=string.Empty;
					ItemNextSpellLab.text=string.Empty;
				}
				
				JsonData pet=Cb.data["pet"];
				// The pet object may be empty; stats are applied only when it has entries and the
				// dog is found.
				if(pet.Count>0)
				{
					int petID=(int)pet["petId"];
					DogInfo Dog=DogDatabase.Instance().GetDog(petID);
					if(Dog!=null)
					{
						Dog.strength=(int)pet["strength"];
						Dog.speed=(int)pet["speed"];
						Dog.charm=(int)pet["charm"];
					}
				}

				setMakeInfo();
				DogDatabase.Instance().setUserLevel(Cb.data["userLv"]);
				
				// Advances the user guide only at guide 7, step 10.
				if(DogDatabase.Instance().mainUser.GuideID == 7 && DogDatabase.Instance().mainUser.GuideStep==10)
				{
					UserGuide.Instance().SetGuide();
				}
				DogDatabase.Instance().setTaskOver(Cb.data["compMission"]);
				DogDatabase.Instance().setGift(Cb.data["activeGift"]);
			}
			else
			{
				UIManager.Instance().MsgBoxOK(Cb.info,null);	
			}	
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text,null);
		}
	    // Reached on every path except the early return above, which clears the wait itself.
	    UIManager.Instance().setSendWait(false);
	}
}
