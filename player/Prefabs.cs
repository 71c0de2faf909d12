// The start: the prefab table — the Resources prefab paths that carry the game's scripts (other paths are blank art from the engine stand-in).
using UnityEngine;

public static class Prefabs
{
	public const string Head = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head";

	public static void Register()
	{
		Host.RegisterPrefab("Prefabs/dogAgent", root =>
		{
			root.AddComponent<PetCtrl>();
			root.AddComponent<PetFeel>();
			STBinder bind = root.AddComponent<STBinder>();
			bind.textTree = Resources.Load("SmartTree/dogAgent", typeof(TextAsset)) as TextAsset;
			bind.txtFile = Resources.Load("SmartTree/dogAgentNew", typeof(TextAsset)) as TextAsset;
			bind.useNew = true;
			bind.animAgent = new Animation[3];
			root.AddComponent<BoxCollider>();
		});
		Host.RegisterPrefab("Prefabs/dogAgentNoAI", root =>
		{
			root.AddComponent<petNoAiCtrl>();
			root.AddComponent<BoxCollider>();
		});
		// A dog's body: the animated model with its skinned mesh and the joints DogMgr hangs clothes on.
		for (int race = 1; race <= 3; race++)
			Host.RegisterPrefab("Prefabs/Body/body_" + race, root =>
			{
				root.AddComponent<Animation>();
				foreach (string path in new string[] { Head, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 R Thigh/Bip001 R Calf",
					"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm" })
				{
					Transform t = root.transform;
					foreach (string joint in path.Split('/'))
					{
						Transform j = t.Find(joint);
						if (j == null)
						{
							j = new GameObject(joint).transform;
							j.parent = t;
						}
						t = j;
					}
				}
				GameObject mesh = new GameObject("mesh");
				mesh.AddComponent<SkinnedMeshRenderer>();
				mesh.transform.parent = root.transform;
			});
		// The stand a dog shows on in Create: its floor "xg" with two materials.
		Host.RegisterPrefab("Prefabs/Room/xuangou_1", root =>
		{
			GameObject xg = new GameObject("xg");
			xg.AddComponent<MeshRenderer>().materials = new Material[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
			xg.transform.parent = root.transform;
		});
		// A foam bubble of the wash, with its mesh that the rinse tints.
		Host.RegisterPrefab("Prefabs/PaoPao", root =>
		{
			root.AddComponent<Animation>();
			GameObject mesh = new GameObject("mesh");
			mesh.AddComponent<SkinnedMeshRenderer>();
			mesh.transform.parent = root.transform;
		});
		// the star that plays on a finished mission, a prize, a day's login reward
		Host.RegisterPrefab("Prefabs/UIPre/Star", root => root.AddComponent<UISpriteAnimation>());
		// the "+" rising over a dog that eats or drinks (DogNeed.addFeed/addDrink)
		foreach (string add in new string[] { "Prefabs/UIPre/AddFeed", "Prefabs/UIPre/AddDrink" })
			Host.RegisterPrefab(add, root => root.AddComponent<SprMove>().obj = root);
		Host.RegisterPrefab("GameWindow/SetFurTime", root => root.AddComponent<SetFurTime>());
		Host.RegisterPrefab("GameWindow/SetFurRepair", root => root.AddComponent<SetFurRepair>());
		Scenes.Prefabs_Shop();
		Scenes.Prefabs_Love();
		Scenes.Prefabs_Home();
		Unfill("Prefabs/dogAgent");
		Unfill("Prefabs/dogAgentNoAI");
		Unfill("Prefabs/UIPre/AddFeed");
		Unfill("Prefabs/UIPre/AddDrink");
	}

	// The prefab's references that its file left empty stay empty (the blank fill is for scenes): the scripts set them when they make the dog.
	static void Unfill(string path)
	{
		GameObject root = Resources.Load(path) as GameObject;
		foreach (MonoBehaviour m in System.Linq.Enumerable.Where(root.GetComponentsInChildren<MonoBehaviour>(), x => x.gameObject == root))
			foreach (System.Reflection.FieldInfo f in m.GetType().GetFields())
			{
				object v = f.GetValue(m);
				if (v is Object[])
				{
					Object[] a = (Object[])v;
					for (int i = 0; i < a.Length; i++)
						if (Placeholder(root, a[i], f.Name + i))
							a[i] = null;
				}
				else if (v is Object && Placeholder(root, (Object)v, f.Name))
					f.SetValue(m, null);
			}
	}

	static bool Placeholder(GameObject root, Object v, string name)
	{
		GameObject go = v is Component ? ((Component)v).gameObject : v as GameObject;
		if (go == null || go.transform.parent != root.transform || go.name != name)
			return false;
		Object.Destroy(go);
		return true;
	}
}
