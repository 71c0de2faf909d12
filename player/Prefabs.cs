// The start: the prefab table — the Resources prefab paths that carry the game's scripts (other paths are blank art from the engine stand-in).
using UnityEngine;

public static class Prefabs
{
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
			root.AddComponent<BoxCollider>();
		});
		Host.RegisterPrefab("Prefabs/dogAgentNoAI", root => root.AddComponent<petNoAiCtrl>());
		// a dog's body (blank art): the model's skinned mesh under the root, its animations on the root
		for (int race = 1; race <= 3; race++)
			Host.RegisterPrefab("Prefabs/Body/body_" + race, root =>
			{
				root.AddComponent<Animation>();
				Scenes.Child(root, "body", typeof(SkinnedMeshRenderer));
			});
		for (int i = 1; i <= 5; i++)
			Host.RegisterPrefab("Prefabs/Garb/Garb" + i, root =>
			{
				root.AddComponent<SelGrab>();
				root.AddComponent<BoxCollider>();
			});
		Host.RegisterPrefab("GameWindow/SetFurTime", root => root.AddComponent<SetFurTime>());
		Host.RegisterPrefab("GameWindow/SetFurRepair", root => root.AddComponent<SetFurRepair>());
	}
}
