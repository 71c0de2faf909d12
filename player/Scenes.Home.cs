// The start: the home's parts of the Room and Visit scenes — furniture (FurnitureData, FurState, SetFurTime, SetFurRepair), the pet hotel (OpenHotelScript) — and the furniture and garbage prefabs.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void Room_Home()
	{
		Furniture();
		SetFurTime time = HomeScript<SetFurTime>();
		time.TimeList = Child(Host.Objects.First(o => o.name == "Panel_SetFurTime"), "TimeList");
		GameObject drag = Child(time.TimeList, "Scroll", typeof(UIDraggablePanel));
		Item(List(drag).instItem, "Lab_Time", "Lab_Money").AddComponent<FurTime>();
		Hotel(HomeScript<OpenHotelScript>());
	}

	static void Visit_Home()
	{
		Furniture();
	}

	// FurnitureData's menu (with its move button) and FurState's 20 marks over the pieces (output ready, set a time, repair).
	static void Furniture()
	{
		FurnitureData data = HomeScript<FurnitureData>();
		data.camCtrl = GameObject.Find("CameraSys"); // its turn picks the slot a piece goes to
		data.furniMenu = Child(data.gameObject, "furniMenu");
		Child(data.furniMenu, "FurniBtnMdf");
		GameObject marks = Obj("FurState", typeof(FurState));
		FurState state = marks.GetComponent<FurState>();
		state.stateObj = new GameObject[20];
		state.setObj = new GameObject[20];
		state.repairObj = new GameObject[20];
		for (int i = 0; i < 20; i++)
		{
			state.stateObj[i] = Child(marks, "stateObj" + i);
			state.setObj[i] = Child(marks, "setObj" + i);
			Child(state.setObj[i], "Icon", typeof(UISprite));
			state.repairObj[i] = Child(marks, "repairObj" + i);
		}
	}

	// The hotel's three places for each list (home dogs, hotel dogs, dogs to give up), its two locked places, and its tabs.
	static void Hotel(OpenHotelScript h)
	{
		GameObject go = h.gameObject;
		h.HotelMyDogLab = Widgets<UILabel>(go, "HotelMyDogLab", 3);
		h.HotelDogLab = Widgets<UILabel>(go, "HotelDogLab", 3);
		h.HotelMyDogNameLab = Widgets<UILabel>(go, "HotelMyDogNameLab", 3);
		h.HotelDogNameLab = Widgets<UILabel>(go, "HotelDogNameLab", 3);
		h.RemoveDogLab = Widgets<UILabel>(go, "RemoveDogLab", 3);
		h.RemoveDogNameLab = Widgets<UILabel>(go, "RemoveDogNameLab", 3);
		h.HotelLockLab = Widgets<UILabel>(go, "HotelLockLab", 2);
		h.DogLab = Widgets<UILabel>(go, "DogLab", 2);
		h.DogSpr = Widgets<UISprite>(go, "DogSpr", 2);
		h.GoldSpr = Widgets<UISprite>(go, "GoldSpr", 2);
		h.HotelDogSpr = Widgets<UISprite>(go, "HotelDogSpr", 2);
		h.HotelGoldSpr = Widgets<UISprite>(go, "HotelGoldSpr", 2);
		h.ModeGroup = Group(go, "ModeGroup", go, "OnCheckModeMenu", "lingyangButton", "jiyangButton", "yiqiButton");
		h.openButton = h.ModeGroup.buttonList[0];
	}

	static T HomeScript<T>() where T : Component
	{
		return Host.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);
	}

	static T[] Widgets<T>(GameObject parent, string name, int n) where T : Component
	{
		return Enumerable.Range(0, n).Select(i => Child(parent, name + i, typeof(T)).GetComponent<T>()).ToArray();
	}

	// Prefabs/Garb/Garb<n>: the garbage types the server sends (SelGrab, a collider for the tap, the animation it plays when swept);
	// Prefabs/Furnitures/Furnitures_<id> for the furniture pieces of the item table (type 20): FurniCtrl, a collider for the tap, the animation it plays.
	public static void Prefabs_Home()
	{
		for (int i = 1; i <= 5; i++)
			Host.RegisterPrefab("Prefabs/Garb/Garb" + i, root =>
			{
				root.AddComponent<SelGrab>();
				root.AddComponent<BoxCollider>();
				root.AddComponent<Animation>();
			});
		TextAsset table = Resources.Load("Text/database/itembase", typeof(TextAsset)) as TextAsset;
		foreach (string rec in table.text.Split(';'))
		{
			string[] f = rec.Trim().Split('-');
			if (f.Length < 4 || f[3] != "20")
				continue;
			Host.RegisterPrefab("Prefabs/Furnitures/Furnitures_" + f[1], root =>
			{
				root.AddComponent<FurniCtrl>();
				root.AddComponent<BoxCollider>();
				root.AddComponent<MeshRenderer>();
				root.AddComponent<Animation>();
			});
		}
	}
}
