/*
 * Fills a user profile panel from DogDatabase.Instance().mainUser: name, sign, level, experience
 * text and bar, money, gender toggle and up to three pet rows. Start copies the head material and
 * calls setUserInfo only once the database exists, and setUserInfo rebuilds the pet list through
 * setDogInfo. Awake stores the component in a static field that Instance returns, so callers must
 * run after Awake.
 */
using UnityEngine;

public class UserInfoScript : MonoBehaviour {
	public UILabel UserName;
	public UILabel Sign;
	public UILabel lv;
	public UILabel exp;
	public UILabel gold;
	public UISlicedSprite expBar;
	public UICheckButton sex;
	public UITexture headTex;
	public GameObject UserDogList;
	/// <summary>
	/// Set in Awake, so it stays null until this component has woken.
	/// </summary>
	public static UserInfoScript g_UserInfoScript = null;
	void Awake()
	{
		g_UserInfoScript = this;
	}
	
	void Start () {
		// A per-instance copy of the material lets setHead swap the texture without changing the
		// material shared with other textures.
		headTex.material = Instantiate(headTex.material) as Material;		//instance material
		headTex.enabled = false;
		if(DogDatabase.Instance() != null)
		{
			setUserInfo();
		}
	}
	
	void Update () {
	}
	
	public static UserInfoScript Instance()
	{
		return g_UserInfoScript;
	}
	public void setName(string name)
	{
		UserName.text = name;
	}
	public void setSign(string sign)
	{
		Sign.text = sign;
	}
	public void setGender(int gender)
	{
		if(gender==1)		//男
		{
			sex.SetCheck(true);
		}
		else
		{
			sex.SetCheck(false);
		}
	}
	public void setUserExp()
	{
		lv.text = "Lv" + DogDatabase.Instance().mainUser.level;
		exp.text = DogDatabase.Instance().mainUser.exp+ "/" + DogDatabase.Instance().mainUser.lvupExp;
		gold.text = DogDatabase.Instance().mainUser.money.ToString();
		// Integer math maps experience to a bar width of up to 800. For example, exp 30 of lvupExp
		// 120 gives 24000/120 = 200. lvupExp must be non-zero.
		int x = 800 * DogDatabase.Instance().mainUser.exp / DogDatabase.Instance().mainUser.lvupExp;
		expBar.transform.localScale = new Vector3(x,16,1);	
	}
	public void setHead(Texture tex)
	{
		headTex.enabled = true;
		headTex.material.SetTexture("_MainTex",tex);
	}
	public void setUserInfo()
	{
		UserName.text = DogDatabase.Instance().mainUser.name;
		Sign.text = DogDatabase.Instance().mainUser.sign;
		
		lv.text = "Lv" + DogDatabase.Instance().mainUser.level;
		exp.text = DogDatabase.Instance().mainUser.exp+ "/" + DogDatabase.Instance().mainUser.lvupExp;
		gold.text = DogDatabase.Instance().mainUser.money.ToString();
		int x = 800 * DogDatabase.Instance().mainUser.exp / DogDatabase.Instance().mainUser.lvupExp;
		expBar.transform.localScale = new Vector3(x,16,1);	//resize
		if(DogDatabase.Instance().accInfo.gender==1)		//男
		{
			sex.SetCheck(true);
		}
		else
		{
			sex.SetCheck(false);
		}
		setDogInfo();
	}
	
	//List
	public void setDogInfo()
	{
		// Old rows are cleared and the grid is repositioned before refilling, so repeated calls do
		// not stack rows.
		UITableEx uiTable = UserDogList.GetComponentInChildren<UITableEx>();
		uiTable.ClearItem();
		
		UIGrid uiGrid = uiTable.gameObject.GetComponent<UIGrid>();
		uiGrid.Reposition();
		// Only the first three slots of mainUser.dogs are read. Ids of zero or below, and ids
		// GetDog cannot resolve, produce no row.
		for(int i=0;i<3;i++)
		{
			if(DogDatabase.Instance().mainUser.dogs[i]>0)
			{
				DogInfo dogInfo = DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
				if(dogInfo == null) {
					continue;
				}
				GameObject userObj =uiTable.AddItem("PetInfo" + i) as GameObject;
				UILabel[] labels = userObj.GetComponentsInChildren<UILabel>();
				UITexture tex = userObj.GetComponentInChildren<UITexture>();
				Texture albedo = Resources.Load("Texture/MainHead/mainhead_" + dogInfo.veins,typeof(Texture2D)) as Texture;
				// Each row gets its own material copy, so every pet shows its own veins texture.
				Material mat = (Instantiate(tex.material) as Material);
				mat.SetTexture("_MainTex",albedo);
				tex.material = mat;
				foreach(UILabel label in labels)
				{
				
					if(label.name=="PetName")
					{
						int sex = 1;
						string sexStr = dogInfo.sex==sex?"公":"母";
						// Labels are appended to with +=, so whatever text the item already holds
						// stays in front of each value.
						label.text += dogInfo.name + " " + sexStr;
					}
					if(label.name=="PetWeal")
					{
						label.text+= dogInfo.exp;
					}
					if(label.name =="PetType")
					{
						DogType type = DogDatabase.Instance().getDogType(dogInfo.race_id);
						if(type!=null)
						{
							label.text+= type.typeName;
						}
					}
					if(label.name =="PetAge")
					{
						label.text+= dogInfo.age;
					}
					if(label.name =="PetBrith")
					{
						label.text+= dogInfo.birthday;
					}
					if(label.name =="PetPow")
					{
						label.text+= dogInfo.strength;
					}
					if(label.name =="PetSpeed")
					{
						label.text+= dogInfo.speed;
					}
					if(label.name =="PetWeight")
					{
						label.text+= dogInfo.charm;
					}
				}
				
				
				
				
				
				UISlicedSprite[] textures =userObj.GetComponentsInChildren<UISlicedSprite>();
				foreach(UISlicedSprite texture in textures)
				{
					if(texture.name=="yellowSprite")
					{
						// Stats scale to a width out of 500, with 150 as full. For example,
						// strength 75 gives 500*75/150 = 250.
						int x = 500 * dogInfo.strength / 150;
						texture.transform.localScale = new Vector3(x,16,1);	//resize
					}
					if(texture.name=="greenSprite")
					{
						int x = 500 * dogInfo.speed / 150;
						texture.transform.localScale = new Vector3(x,16,1);	//resize
					}
					if(texture.name=="redSprite")
					{
						int x = 500 * dogInfo.charm / 150;
						texture.transform.localScale = new Vector3(x,16,1);	//resize
					}
				}
			}
		}
		// Repositioning again and sending UpdateTransforms lets the grid and the draggable panel
		// take the new rows into account.
		uiGrid.Reposition();
		UIDraggablePanel drag = UserDogList.GetComponentInChildren<UIDraggablePanel>();
		drag.gameObject.SendMessage("UpdateTransforms");
	}
}
