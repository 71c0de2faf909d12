// The start: the scene parts of the pet's jobs (create, fondle and call, feed and cure, bathe): the race list and sex buttons of Create, the dog heads of MainUIHdl and the need bubbles of DogNeed in the Room.
using UnityEngine;

public static partial class Scenes
{
	static void Create_Pet()
	{
		CreateNewPetScript create = GameObject.Find("CreateNewPetScript").GetComponent<CreateNewPetScript>();
		// a race item sends its race to OnSelPetType
		GameObject.Find("CreateNewPetScript/SelPet/Table").GetComponent<UITableEx>().instItem.GetComponent<UIDogTypeItem>().function = "OnSelPetType";
		// the sex buttons on the naming panel: setPet reads nanCheck, OnSelSex hears the group
		GameObject panel = GameObject.Find("UI Root/Panel_setPetName");
		create.sexCheckGrp = Group(panel, "sexCheckGrp", create.gameObject, "OnSelSex", "nanCheck", "nvCheck");
		create.sexCheckGrp.defaultButton = "nanCheck";
	}

	static void Room_Pet()
	{
		GameObject ui = GameObject.Find("UI Root");
		// DogMgr's dogs and bowl are made at run time: the scene leaves them empty
		DogMgr mgr = GameObject.Find("DogMgr").GetComponent<DogMgr>();
		mgr.FeedObj = Missing("FeedObj");
		mgr.Dog = new GameObject[] { Missing("Dog0"), Missing("Dog1"), Missing("Dog2") };
		MainUIHdl main = GameObject.Find("RoomUIHdl").GetComponent<MainUIHdl>();
		main.DogHead = new GameObject[3];
		main.DogCheck = new UICheckButton[3];
		main.petLevelLabel = new UILabel[3];
		main.petNameLabel = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			// the head button of dog i: its check button, picture, focus frame, level and name
			GameObject head = Child(ui, "DogHead" + (i + 1), typeof(UICheckButton));
			Item(head, "Tex:UITexture", "Focus:UISlicedSprite", "Level", "Name");
			main.DogHead[i] = head;
			main.DogCheck[i] = head.GetComponent<UICheckButton>();
			main.petLevelLabel[i] = head.transform.Find("Level").GetComponent<UILabel>();
			main.petNameLabel[i] = head.transform.Find("Name").GetComponent<UILabel>();
		}
		Bubbles(GameObject.Find("DogMgr").GetComponent<DogNeed>());
	}

	// The bubbles over each dog: its need, its pregnancy bar and its weakness countdown.
	public static void Bubbles(DogNeed need)
	{
		need.WorldCamera = GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>();
		need.needObj = new GameObject[3];
		need.needSpr = new UISprite[3];
		need.bornObj = new GameObject[3];
		need.bornHeart = new UISprite[3];
		need.bornSli = new UISlicedSprite[3];
		need.bornLab = new UILabel[3];
		need.weakObj = new GameObject[3];
		need.leftTime = new UILabel[3];
		need.weakSli = new UISlicedSprite[3];
		for (int i = 0; i < 3; i++)
		{
			need.needObj[i] = Item(Child(need.gameObject, "needObj" + (i + 1)), "needSpr:UISprite");
			need.needSpr[i] = need.needObj[i].GetComponentInChildren<UISprite>();
			need.bornObj[i] = Item(Child(need.gameObject, "bornObj" + (i + 1)), "bornHeart:UISprite", "bornSli:UISlicedSprite", "bornLab");
			need.bornHeart[i] = need.bornObj[i].transform.Find("bornHeart").GetComponent<UISprite>();
			need.bornSli[i] = need.bornObj[i].transform.Find("bornSli").GetComponent<UISlicedSprite>();
			need.bornLab[i] = need.bornObj[i].transform.Find("bornLab").GetComponent<UILabel>();
			need.weakObj[i] = Item(Child(need.gameObject, "weakObj" + (i + 1)), "leftTime", "weakSli:UISlicedSprite");
			need.leftTime[i] = need.weakObj[i].transform.Find("leftTime").GetComponent<UILabel>();
			need.weakSli[i] = need.weakObj[i].transform.Find("weakSli").GetComponent<UISlicedSprite>();
		}
	}
}
