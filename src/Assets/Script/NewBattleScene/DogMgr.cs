/*
 * Builds, places and moderates up to three dog characters in the room or visit scene, and drives
 * the feeding sequence. Start fills the Dog array from the user's dog slots or the visited user's
 * dog list, assembling each dog through CreateDog. CreateDog also tints the skin via CreateTex and
 * attaches clothing and particle children to named bones. Every frame, Update centres this manager
 * on the dogs and runs CheckCrash, which keeps dogs inside the scene radius and pushes overlapping
 * pairs apart. Feeding is a fixed order: ToFeed or ToDrink fades out, then ToFeed(EPetFeed) places
 * a bowl and the dogs, and OnBeginFeed and OnEndFeed react as each dog's action enters and leaves
 * PetFeed.
 */
using UnityEngine;


public class DogMgr : MonoBehaviour {
	/// <summary>
	/// Bone paths are relative to the instantiated body model; Transform.Find returns null if a
	/// body prefab lacks the path, and attachments parented to that joint then end up at the scene
	/// root.
	/// </summary>
	private const string headJointName = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head";
	private const string neckJointName = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck";
	private const string beiJoinName = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1";
	/// <summary>
	/// Filled from index 0 upward with no gaps, so the first DogNum entries are the live dogs; size
	/// 3 caps how many can exist.
	/// </summary>
	public GameObject[] Dog = new GameObject[3];
	public int DogNum = 0;
	/// <summary>
	/// Spawn points indexed by the source slot, not by the packed Dog index: x = 0, 1 and -1 at
	/// height 0.07.
	/// </summary>
	private Vector3[] startPos = {
		new Vector3(0, 0.07f, 0),
		new Vector3(1, 0.07f, 0),
		new Vector3(-1, 0.07f, 0)
	};
	/// <summary>
	/// Two dogs closer than this, centre to centre, count as overlapping; collision resolution
	/// pushes them back out to this distance.
	/// </summary>
	public float hitRadius = 0.5f;
	public float sceneRadius = 2;
	
	/// <summary>
	/// Hidden by moving it to x = 2000 and shown again by moving it back to the origin; null
	/// disables all UI switching here.
	/// </summary>
	public GameObject mainUI;
	
	private Vector3 sceneOrigen = new Vector3(0, 0.07f, 0);
	/// <summary>
	/// Three points on a 1.5 radius circle around sceneOrigen, 120 degrees apart: sqrt(1.3² +
	/// 0.75²) ≈ 1.5.
	/// </summary>
	private Vector3[] feedPosList = {
		new Vector3(0, 0.07f, 1.5f),
		new Vector3(1.3f, 0.07f, -0.75f),
		new Vector3(-1.3f, 0.07f, -0.75f)				
	};
	/// <summary>
	/// The bowl instance for the current feeding; created in ToFeed, read by DropObj and
	/// OnBeginFeed, destroyed in OnEndFeed.
	/// </summary>
	public GameObject FeedObj;
	public bool useNew;
	
	/// <summary>
	/// Set in Awake, so Instance returns whichever DogMgr woke last and is null before any has
	/// woken.
	/// </summary>
	public static DogMgr g_DogMgr = null;
	void Awake()
	{
		g_DogMgr = this;
	}
	
	/// <summary>
	/// Pending dialog text; OnEndFeed shows it once when feeding ends and then clears it.
	/// </summary>
	public string showFeedOver = string.Empty;
	// Use this for initialization
	void Start () 
	{
		// Three branches: room mode reads the main user's slots, any other game state reads the
		// visited user's list, and a missing database spawns three placeholder dogs.
		if(DogDatabase.Instance() != null)
		{
			// get the resource
			if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM)
			{
				int i;
				// A slot value of 0 or less means empty; a filled slot still yields no dog if
				// GetDog returns null, and DogNum only counts created dogs.
				for(i = 0; i < 3; i++)	
				{
					if(DogDatabase.Instance().mainUser.dogs[i] > 0)
					{
						DogInfo info =  DogDatabase.Instance().GetDog(DogDatabase.Instance().mainUser.dogs[i]);
						if(info != null)
						{
							Dog[DogNum] = CreateDog(info);	
							Dog[DogNum].transform.Rotate (0,180,0);
							// Position comes from the slot index i while storage uses DogNum, so
							// with slot 1 empty the dog from slot 2 is Dog[1] but stands at
							// startPos[2].
							Dog[DogNum].transform.position = startPos[i];
							
							PetCtrl petCtrl = Dog[DogNum].GetComponent<PetCtrl>();
							petCtrl.PlayModelAnim("sleep", 0.01f);
							
							// Any non-zero health marks a weak dog: it gets the weak animation and
							// its STBinder is disabled until feeding re-enables it.
							if( info.health != 0 )
							{
								petCtrl.SetAniInWeak();
								STBinder bind = Dog[DogNum].GetComponent<STBinder>();
								bind.enabled = false;
							}
							
							DogNum ++;
						}
					}
				}
				// show main ui
				MainUIHdl.Instance().DogCheck[0].SetCheck(true);
				// Selects the first dog in the main UI; this runs even when no dog was created.
				MainUIHdl.Instance().SelectDog1();
			}
			else
			{
				for(int i = 0; i < 3; i++)	
				{
					// Only the first three entries of the visit list are used; shorter lists leave
					// the later slots empty.
					if(i < DogDatabase.Instance().visitInfo.dogs.Count)
					{
						DogInfo info = (DogInfo)(DogDatabase.Instance().visitInfo.dogs[i]);
						if(info != null)
						{
							Dog[DogNum] = CreateDog(info);	
							Dog[DogNum].transform.Rotate (0,180,0);
							Dog[DogNum].transform.position = startPos[i];
							
							PetCtrl petCtrl = Dog[DogNum].GetComponent<PetCtrl>();
							petCtrl.PlayModelAnim("sleep", 0.01f);
							
							if( info.health != 0 )
							{
								// Visited weak dogs play "lie01" instead of the weak animation
								// used in room mode.
								petCtrl.PlayAni("lie01");
								STBinder bind = Dog[DogNum].GetComponent<STBinder>();
								bind.enabled = false;
							}
							
							DogNum ++;
						}
					}
				}
				VisitMain.Instance().DogCheck[0].SetCheck(true);
				VisitMain.Instance().SelectDog1();
			}
			
			// Runs once after all dogs exist, in both database-backed branches.
			DogNeed.Instance().checkDogNeed();
			
		}
		else
		{	// just for test
			// Every placeholder dog gets race 1, veins 1 and id equal to its index, with no
			// decorations.
			for(int i = 0; i < 3; i++)	
			{
				DogInfo info = new DogInfo();
				info.id = i;
				info.race_id = 1;
				info.veins = 1;
				Dog[DogNum] = CreateDog(info);	
				Dog[DogNum].transform.Rotate (0,180,0);
				Dog[DogNum].transform.position = startPos[i];
				DogNum ++;

			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Centres the manager on the dogs' local positions, keeping its height at 0.1.
		if(DogNum >= 2)
		{
			// Midpoint of the first two dogs on the ground plane; the variable named y1 holds a z
			// coordinate.
			float x1 = (Dog[0].transform.localPosition.x + Dog[1].transform.localPosition.x) / 2;
			float y1 = (Dog[0].transform.localPosition.z + Dog[1].transform.localPosition.z) / 2;
			if (DogNum == 2)
			{
				tmpMgrPos.x = x1;
				tmpMgrPos.y = 0.1f;
				tmpMgrPos.z = y1;		
				gameObject.transform.localPosition = tmpMgrPos;	
			}
			else if(DogNum == 3)
			{
				// Moving two thirds of the way from dog 2 toward the midpoint gives the centroid
				// of all three: dogs at x 0, 1 and -1 give midpoint 0.5, then (0.5 + 1) * 2/3 - 1
				// = 0.
				float x2 = (x1 - Dog[2].transform.localPosition.x) * 2 / 3 + Dog[2].transform.localPosition.x;
				float y2 = (y1 - Dog[2].transform.localPosition.z) * 2 / 3 + Dog[2].transform.localPosition.z;
				tmpMgrPos.x = x2;
				tmpMgrPos.y = 0.1f;
				tmpMgrPos.z = y2;	
				gameObject.transform.localPosition = tmpMgrPos;		
			}
		}
		else if(Dog[0] != null)
		{
			// With one dog, the manager follows that dog's world position directly.
			gameObject.transform.position = Dog[0].transform.position;	
		}
		
		// Runs after repositioning every frame; it returns at once while the camera is in feed
		// mode.
		CheckCrash();
	}
	/// <summary>
	/// Static scratch vector shared by every DogMgr instance; only Update writes it.
	/// </summary>
	static Vector3 tmpMgrPos = new Vector3(0, 0, 0);
	
	
	/// <summary>
	/// Resources paths; the part prefixes are completed with a numeric id, so race_id 1 loads
	/// "Prefabs/Body/body_1".
	/// </summary>
	public static string dogAgentPath = "Prefabs/dogAgent";
	public static string dogAgentNoAIPath = "Prefabs/dogAgentNoAI";
	
	public static string dogBodyPath = "Prefabs/Body/body_";
	public static string dogClothPath = "Prefabs/Cloth/cloth_";
	public static string dogHatPath = "Prefabs/Hat/hat_";
	public static string dogGlassesPath = "Prefabs/Glasses/glasses_";
	public static string dogShoesPath = "Prefabs/Shoes/shoes_";
	public static string dogChainPath = "Prefabs/Chain/chain_";
	
	/// <summary>
	/// Skin textures are chosen by DogInfo.veins, for example "Texture/Skin/skin_1".
	/// </summary>
	public static string dogSkinPath = "Texture/Skin/skin_";
	
	public static DogMgr Instance()
	{
		return g_DogMgr;
	}
	
	/// <summary>
	/// Indexes beyond DogNum are ignored, so focusing an absent dog does nothing.
	/// </summary>
	public void setFocus(int index)
	{
		if(index < DogNum)
		{
			CamCtrl.Instance().setFocus(Dog[index]);	
		}
	}
	
	/// <summary>
	/// Layer 10 hides the DogNeed display and any other layer shows it, then the layer is applied
	/// to every part of each existing dog.
	/// </summary>
	public void setDogLayer(int newLayer = 0)
	{
		if(newLayer == 10)
		{
			if (DogNeed.Instance () != null) {
				DogNeed.Instance ().setShow (false);
			}
		}	
		else
		{
			if(DogNeed.Instance () != null) {
				DogNeed.Instance ().setShow (true);
			}
		}
		for(int i = 0; i < 3; i++)
		{
			if(Dog[i] != null)
			{
				setObjLayer (Dog[i], newLayer);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds every dog whose petId matches info.id, keeping its world position, local rotation
	/// and layer; scale is recomputed by CreateDog.
	/// </summary>
	public void ReloadDog(DogInfo info)
	{
		for(int i = 0; i < 3; i++)
		{
			if(Dog[i] != null)
			{
				PetCtrl ctrl = Dog[i].GetComponent<PetCtrl>();
				if(ctrl.petId == info.id)
				{
					Vector3 pos = Dog[i].transform.position;
					Vector3 rota = Dog[i].transform.localEulerAngles;
					int layer = Dog[i].layer;
					// Destroy is deferred by Unity to the end of the frame, so the old object
					// briefly coexists with its replacement.
					Destroy(Dog[i]);
					Dog[i] = CreateDog(info, layer);
					Dog[i].transform.position = pos;
					Dog[i].transform.localEulerAngles = rota;
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns one "Exp" drop at the bowl with a random yaw, relative to the bowl's yaw, at 0.4
	/// scale; OnBeginFeed calls it eight times.
	/// </summary>
	void DropObj()
	{
		GameObject res = Resources.Load("Prefabs/Drop/Exp") as GameObject;
		
		GameObject dropExp = Instantiate(res) as GameObject;
		
		float dist = Random.Range(0f, 360f);
		dist += FeedObj.transform.eulerAngles.y;
		dropExp.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		dropExp.transform.position = FeedObj.transform.position;
		dropExp.transform.localEulerAngles = new Vector3(0, dist, 0);
		dropExp.transform.Translate(0, 0, 0);
	}
	
	/// <summary>
	/// Sets the layer on obj and then recurses into each child, so the whole hierarchy ends on the
	/// same layer; a null obj is a no-op.
	/// </summary>
	public static void setObjLayer(GameObject obj, int newLayer)
	{
		if (null == obj)
        {
            return;
        }
		obj.layer = newLayer;
		// Iterating a Transform enumerates its direct children only; the recursion covers deeper
		// levels.
		foreach(Transform child in obj.transform)
		{
			if (null == child)
            {
                continue;
            }
			setObjLayer(child.gameObject, newLayer);
		}
	}
	
	/// <summary>
	/// Makes a freshly parented object sit exactly on its parent's pivot with no rotation and unit
	/// scale.
	/// </summary>
	public static void InitTrans(GameObject go)
	{
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Blends a over b using a's alpha, keeping b's alpha: a = (1,0,0,0.25) over b = (0,0,1,1)
	/// gives (0.25, 0, 0.75, 1).
	/// </summary>
	static Color setColor(Color a, Color b)
	{
		Color c = a * a.a + b * (1 - a.a);
		c.a = b.a;
		return c;
	}
	
	/// <summary>
	/// Uses a's alpha as a mask but replaces its colour with change, so a half-transparent pixel
	/// tinted black over white gives (0.5, 0.5, 0.5, 1).
	/// </summary>
	static Color setChangeColor(Color a, Color b, Color change)
	{
		a.r = change.r;
		a.g = change.g;
		a.b = change.b;
		Color c = a * a.a + b * (1 - a.a);
		c.a = b.a;
		return c;	
	}
	
	/// <summary>
	/// Same blend as setColor, but alpha comes from the blend itself and is forced to 0 where a is
	/// more than half opaque.
	/// </summary>
	static Color setColorMore(Color a, Color b)
	{
		
		Color c = a * a.a + b * (1 - a.a);
		
		if(a.a > 0.5f)
		{
			c.a = 0;	
		}
		return c;	
	}
	
	/// <summary>
	/// Returns a copy of the veins skin with up to three vein patterns painted in, or the loaded
	/// skin asset itself when no vein id is set and the body item is not type 2.
	/// </summary>
	public static Texture2D CreateTex(DogInfo info)
	{
		// GetPixels and SetPixels below need this texture and the tattoo textures to be readable,
		// or Unity throws.
		Texture2D skin = Resources.Load(dogSkinPath + info.veins.ToString(), typeof(Texture2D)) as Texture2D;
		int width = 0;
		int height = 0;
		bool hasTattoo = false;
		// Type 2 on the body item only forces a texture copy here; the cloth texture itself is
		// applied later in CreateDog.
		if(DogDatabase.Instance().getItemBase(info.body_decoration) != null)
		{
			hasTattoo = (DogDatabase.Instance().getItemBase(info.body_decoration).action_type == 2 ? true : false);
		}
		if(info.HindVeinsId > 0 || info.BodyVeinsId > 0 || info.ForeVeinsId > 0 || hasTattoo)//hind
		{
			// Painting happens on an instantiated copy so the shared skin asset loaded from
			// Resources is never modified.
			Texture2D newTex = (Texture2D)Instantiate((Object)skin);
			if(info.BodyVeinsId > 0)
			{
				// Each vein id packs two values: id / 1000 picks the pattern texture and id % 1000
				// picks the tint, so 3002 loads hw_3 tinted with colour 2.
				Texture2D tattoo = Resources.Load("Texture/Skin/tattoo/hw_" + info.BodyVeinsId / 1000, typeof(Texture2D)) as Texture2D;
				Texture2D sTex = (Texture2D)Instantiate((Object)tattoo);
				width = sTex.width;
				height = sTex.height;							
				Color colo = getChangeColor(info.BodyVeinsId % 1000);
				
				Color[] tAry = sTex.GetPixels(0, 0, width, height);
				
				// Ids above 8000 and up to 10005 paint at twice the pattern size, at (266, 221)
				// instead of (266, 251).
				if(info.BodyVeinsId > 8000 && info.BodyVeinsId <= 10005)
				{
					Color[] old = newTex.GetPixels(266, 221, width * 2, height * 2);
					for(int q = 0; q < width * 2; q ++)
					{
						for(int w = 0; w < height * 2; w ++)
						{
							// Each destination pixel samples the pattern at halved coordinates, so
							// every pattern pixel covers a 2×2 block.
							old[q * width * 2 + w] = setChangeColor(tAry[q / 2 * width + w/2], old[q * width * 2 + w], colo);
						}
					}
					newTex.SetPixels(266, 221, width * 2, height * 2, old);
				}
				else
				{
					// The region read has the pattern's size, so both flat arrays share one index;
					// every index from 0 to width*height-1 is visited once.
					Color[] old = newTex.GetPixels(266, 251, width, height);
					for(int q = 0; q < width; q ++)
					{
						for(int w = 0; w < height; w ++)
						{
							tAry[q * height + w] = setChangeColor(tAry[q * height + w], old[q * height + w], colo);
						}
					}
					newTex.SetPixels(266, 251, width, height, tAry);
				}
				
				// Apply uploads the changed pixels to the GPU; without it the material would keep
				// showing the unpainted skin.
				newTex.Apply();
			}
			// Fore vein pattern goes to the fixed region starting at (121, 108).
			if(info.ForeVeinsId > 0)//hind
			{
				Texture2D tattoo = Resources.Load("Texture/Skin/tattoo/hw_" + info.ForeVeinsId / 1000, typeof(Texture2D)) as Texture2D;
				Texture2D sTex = (Texture2D)Instantiate((Object)tattoo);
				width = sTex.width;
				height = sTex.height;							
				Color colo = getChangeColor(info.ForeVeinsId % 1000);
				
				Color[] tAry = sTex.GetPixels(0, 0, width, height);
				
				Color[] old = newTex.GetPixels(121, 108, width, height);
				for(int q = 0; q < width; q ++)
				{
					for(int w = 0; w < height; w ++)
					{
						tAry[q * height + w] = setChangeColor(tAry[q * height + w], old[q * height + w], colo);
					}
				}
				
				newTex.SetPixels(121, 108, width, height, tAry);
				newTex.Apply();
			}
			
			// Hind vein pattern goes to the fixed region starting at (336, 32).
			if(info.HindVeinsId > 0)//hind
			{
				Texture2D tattoo = Resources.Load("Texture/Skin/tattoo/hw_" + info.HindVeinsId / 1000, typeof(Texture2D)) as Texture2D;
				Texture2D sTex = (Texture2D)Instantiate((Object)tattoo);
				width = sTex.width;
				height = sTex.height;							
				Color colo = getChangeColor(info.HindVeinsId % 1000);
				
				Color[] tAry = sTex.GetPixels(0, 0, width, height);
				
				Color[] old = newTex.GetPixels(336, 32, width, height);
				for(int q = 0; q < width; q ++)
				{
					for(int w = 0; w < height; w ++)
					{
						tAry[q * height + w] = setChangeColor(tAry[q * height + w], old[q * height + w], colo);
					}
				}
				
				newTex.SetPixels(336, 32, width, height, tAry);
				newTex.Apply();
			}
			
			return newTex;
		}
		else
			return skin;
	}
	
	/// <summary>
	/// Maps tint codes 1 to 5 to white, gold, brown, grey and black; any other code, including 0,
	/// falls back to white.
	/// </summary>
	public static Color getChangeColor(int Type)
	{
		if(Type == 1)
		{
			return Color.white;	
		}
		else if(Type == 2)
		{
			return new Color(1, 0.823f, 0, 1);	
		}
		else if(Type == 3)
		{
			return new Color(0.329f, 0.16f, 0.02f);	
		}
		else if(Type == 4)
		{
			return Color.grey;	
		}
		else if(Type == 5)
		{
			return Color.black;	
		}
		return Color.white;
	}
 
	/// <summary>
	/// Cached on first use and shared by every CreateDog call.
	/// </summary>
	private static GameObject agentRes = null;
 	/// <summary>
 	/// Assembles one dog: agent prefab, body model, skin texture, decorations on bones,
 	/// state-dependent particles and shadow, then layer, scale and weak state; returns null only if
 	/// the agent prefab is missing.
 	/// </summary>
 	public static GameObject CreateDog(DogInfo info, int dogLayer = 0)
	{
		if(agentRes == null)
		{
			agentRes = Resources.Load(dogAgentPath) as GameObject;
			if(agentRes == null)
			{
				return null;	
			}
		}
		// Later code requires the agent prefab to carry PetCtrl; a missing body prefab makes
		// Instantiate fail.
		GameObject go = Instantiate(agentRes) as GameObject;
		
		PetCtrl petCtrl = go.GetComponent<PetCtrl> ();
		// ReloadDog and the feeding code find a dog's data through this id.
		petCtrl.petId = info.id;
		
		
		// body
		GameObject bodyRes = Resources.Load(dogBodyPath + info.race_id) as GameObject;
		GameObject petModel = Instantiate(bodyRes) as GameObject;
		petModel.transform.parent = go.transform;
		InitTrans(petModel);
		
		// Decorations below are parented to these joints, so they follow the bone animation.
		Transform headJoint = petModel.transform.Find (headJointName);
		Transform neckJoint = petModel.transform.Find (neckJointName);
		Transform beiJoint = petModel.transform.Find (beiJoinName);
		
		SkinnedMeshRenderer render = petModel.GetComponentInChildren<SkinnedMeshRenderer> ();
		
		// CreateTex may return the shared skin asset or a painted copy.
		Texture2D tex = CreateTex (info);
		render.material.SetTexture ("_MainTex", tex);
		
		// Body items of action type 2 also supply a cloth texture, loaded as
		// "Texture/Skin/tattoo/fs_yf_" plus the item id.
		if(DogDatabase.Instance().getItemBase(info.body_decoration) != null && DogDatabase.Instance().getItemBase(info.body_decoration).action_type == 2)
		{
			
			Texture2D tattoo = Resources.Load("Texture/Skin/tattoo/fs_yf_" + info.body_decoration, typeof(Texture2D)) as Texture2D;
			
			render.material.SetTexture ("_ClothTex", tattoo);
		}
		
		// A tint colour is applied only when it differs from white.
		if(info.ChangeColor != Color.white)
		{
			render.material.SetColor("_MyLightColor", info.ChangeColor);	
		}

		//cloth
		GameObject petCloth = null;
		// Action type 1 body items attach rigidly to the spine joint; other types become a sibling
		// of the body model, are recorded as petCloth and are animated through STBinder.
		if(info.body_decoration != 0)
		{
			GameObject clothRes = Resources.Load(dogClothPath+info.body_decoration.ToString()) as GameObject;
			if(clothRes)//true
			{
				// If the item lookup returns null while the cloth prefab exists, this line throws.
				if(DogDatabase.Instance().getItemBase(info.body_decoration).action_type == 1)
				{
					GameObject cloth = Instantiate(clothRes) as GameObject;
					cloth.transform.parent = beiJoint;
					InitTrans(cloth);
				}
				else
				{
					petCloth = Instantiate(clothRes) as GameObject;
					petCloth.transform.parent = go.transform;
					InitTrans(petCloth);
				}
			}
		}
		
		if(info.head_decoration != 0)
		{
			GameObject hatRes = Resources.Load(dogHatPath+info.head_decoration.ToString()) as GameObject;
			if(hatRes)//true
			{
				GameObject hat = Instantiate(hatRes) as GameObject;
				hat.transform.parent = headJoint;
				InitTrans(hat);
				if(DogDatabase.Instance() != null)
				{
					// The database's per-race placement overrides the zeroed local transform set
					// by InitTrans, so one hat prefab can fit different races.
					hat.transform.localPosition = DogDatabase.Instance().getPetClothPos(info.race_id, info.head_decoration);
					hat.transform.localEulerAngles = DogDatabase.Instance().getPetClothRota(info.race_id, info.head_decoration);
					hat.transform.localScale = DogDatabase.Instance().getPetClothScale(info.race_id, info.head_decoration);
				}
			}
		}
		if(info.eye_decoration != 0)
		{
			GameObject glassesRes = Resources.Load(dogGlassesPath+info.eye_decoration.ToString()) as GameObject;
			if(glassesRes)//true
			{
				GameObject glasses = Instantiate(glassesRes) as GameObject;
				glasses.transform.parent = headJoint;
				InitTrans(glasses);
				if(DogDatabase.Instance() != null)
				{
					glasses.transform.localPosition = DogDatabase.Instance().getPetClothPos(info.race_id, info.eye_decoration);
					glasses.transform.localEulerAngles = DogDatabase.Instance().getPetClothRota(info.race_id, info.eye_decoration);
					glasses.transform.localScale = DogDatabase.Instance().getPetClothScale(info.race_id, info.eye_decoration);
				}
			}
		}
		// Neck items load from the chain path and hang on the neck joint; the variable names are
		// reused from the glasses block.
		if(info.neck_decoration != 0)
		{
			GameObject glassesRes = Resources.Load(dogChainPath+info.neck_decoration.ToString()) as GameObject;
			if(glassesRes)//true
			{
				GameObject glasses = Instantiate(glassesRes) as GameObject;
				glasses.transform.parent = neckJoint;
				InitTrans(glasses);
				if(DogDatabase.Instance() != null)
				{
					glasses.transform.localPosition = DogDatabase.Instance().getPetClothPos(info.race_id, info.neck_decoration);
					glasses.transform.localEulerAngles = DogDatabase.Instance().getPetClothRota(info.race_id, info.neck_decoration);
					glasses.transform.localScale = DogDatabase.Instance().getPetClothScale(info.race_id, info.neck_decoration);
				}
			}
		}
		// Shoes are a sibling of the body model and are animated through STBinder slot 2.
		GameObject petShoes = null;
		if(info.foot_decoration != 0)
		{
			GameObject clothRes = Resources.Load(dogShoesPath+info.foot_decoration.ToString()) as GameObject;
			if(clothRes)//true
			{
				petShoes = Instantiate(clothRes) as GameObject;
				petShoes.transform.parent = go.transform;
				InitTrans(petShoes);
			}
		}
		if(DogDatabase.Instance() != null)
		{
			// Outside matches the dog gets the DogBug effect; in matches it gets the jiasu,
			// DogSmoke and DogStar effects instead, all hidden at first.
			if(DogDatabase.Instance().gameState != GameState.GAMESTATE_MATCH)
			{
				GameObject petBugRes = Resources.Load("Prefabs/Particle/DogBug") as GameObject;
				petCtrl.petBug = Instantiate(petBugRes) as GameObject;
				petCtrl.petBug.transform.parent = go.transform;
				InitTrans(petCtrl.petBug);
				petCtrl.petBug.transform.localPosition = new Vector3(0, 0.25f, 0f);
				// The bug effect is disabled at clean values of 60 or above, so only dogs below 60
				// show it.
				if(info.clean >= 60)
				{
					petCtrl.petBug.SetActiveRecursively(false);//如果脏度大于60的时候，就不需要这个特效了
				}
			}
			else
			{
				GameObject petAddSpeedRes = Resources.Load("Prefabs/jiasu") as GameObject;
		
				petCtrl.petAddSpeed = Instantiate(petAddSpeedRes) as GameObject;
				
				// Smoke and star follow the Bip001 root bone, while the jiasu effect stays fixed
				// on the agent, offset 0.4 behind.
				Transform BipBip001 = petModel.transform.Find ("Bip001");
				
				petCtrl.petAddSpeed.transform.parent = go.transform;
				InitTrans(petCtrl.petAddSpeed);
				petCtrl.petAddSpeed.transform.localPosition = new Vector3(0, 0.2f, -0.4f);
				petCtrl.petAddSpeed.transform.localScale = new Vector3(1, 1, 2);
				petCtrl.hideAddSpeed();
				
				GameObject pestSmokeRes = Resources.Load("Prefabs/Particle/DogSmoke") as GameObject;
				petCtrl.petSmoke = Instantiate(pestSmokeRes) as GameObject;
				petCtrl.petSmoke.transform.parent = BipBip001.transform;
				InitTrans(petCtrl.petSmoke);
				petCtrl.petSmoke.transform.localPosition = new Vector3(-0.15f, 0f, -0.15f);
				petCtrl.hideSmoke();
				
				GameObject petTarRes = Resources.Load("Prefabs/Particle/DogStar") as GameObject;
				petCtrl.petStar = Instantiate(petTarRes) as GameObject;
				petCtrl.petStar.transform.parent = BipBip001.transform;
				InitTrans(petCtrl.petStar);
				petCtrl.petStar.transform.localPosition = new Vector3(-0.05f, 0f, 0.05f);
				petCtrl.hideStar();
			}
		}
		// The YingZi child is parented to the body model with its prefab's local transform kept,
		// since InitTrans is not called on it.
		GameObject yingziRes = Resources.Load("Prefabs/YingZi") as GameObject;
		GameObject yingzi = Instantiate(yingziRes) as GameObject;
		yingzi.transform.parent = petModel.transform;
		
		petCtrl.petModel = petModel;
		petCtrl.petHead = headJoint.gameObject;
		// Looks up a scene object named "Main Camera" for each dog; the field is null if none
		// exists.
		petCtrl.trackItem = GameObject.Find ("Main Camera");
		petCtrl.petCloth = petCloth;
		petCtrl.petShoes = petShoes;
		
		// STBinder drives the body, cloth and shoe animations together; slots 1 and 2 stay
		// untouched when those parts are absent.
		STBinder stbd = go.GetComponent<STBinder> ();
		if(stbd != null)
		{
			stbd.animAgent[0] = petModel.animation;
			if(petCloth != null)
				stbd.animAgent[1] = petCloth.animation;
			if(petShoes != null)
				stbd.animAgent[2] = petShoes.animation;
		}
		
		// Runs after every child is attached, so all decorations and effects get the requested
		// layer too.
		setObjLayer(go, dogLayer);
		//-----------------------
		if(DogDatabase.Instance() != null && DogDatabase.Instance().gameState != GameState.GAMESTATE_MATCH && DogDatabase.Instance ().gameState != GameState.GAMESTATE_CREATE && info.level < 20) 
		{
			// Applies only outside match and create states and below level 20: a half value whose
			// remainder by 10000 is 1 gives 0.8 scale, anything else 0.6; 20001 gives 0.8, 5 gives
			// 0.6.
			if(info.half % 10000 != 1)
			{
			go.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);		
			}
			else
			{
				go.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);		
			}
		}
		
		// Weak dogs start with their binder disabled and the weak animation; ToFeed re-enables
		// them.
		if(info.health != 0)
		{
			STBinder bind = go.GetComponent<STBinder>();
			bind.enabled = false;
			petCtrl.SetAniInWeak();
		}
		return go;
	}
	
	/// <summary>
	/// Fixed bowl spot with the same coordinates as sceneOrigen, so the dogs on feedPosList face
	/// the bowl.
	/// </summary>
	Vector3 GetDogDist()
	{
		Vector3 tm = new Vector3(0,0.07f,0);
		return tm;
	}
	
	/// <summary>
	/// Starts feeding: places the food or water bowl at the centre, puts the dogs around it facing
	/// inward, wakes weak dogs, tells each dog about the bowl and hides the UI.
	/// </summary>
	public void ToFeed(EPetFeed feed)
	{
		CamCtrl camCtrl = CamCtrl.Instance ();

		// Guards against re-entry; CheckCrash also stops while this state holds, so dogs are not
		// pushed off their feeding spots.
		if(camCtrl.camState == ECamState.CAMSTAT_FEED)
		{
			return;	
		}
		
		camCtrl.camState = ECamState.CAMSTAT_FEED;
		camCtrl.tmpDest = GetDogDist();

		// FeedEat uses ShiPen, every other value uses ShuiPen.
		if(feed == EPetFeed.FeedEat)
		{
			GameObject Shipen = Resources.Load("Prefabs/ShiPen") as GameObject;
			FeedObj = Instantiate(Shipen) as GameObject;
		}
		else
		{
			GameObject Shuipen = Resources.Load("Prefabs/ShuiPen") as GameObject;
			FeedObj = Instantiate(Shuipen) as GameObject;
		}
		FeedObj.transform.position = camCtrl.tmpDest;
		// The bowl animation is held until OnBeginFeed finds every dog feeding.
		FeedObj.animation.Stop();
		
		// Dog i takes feedPosList[i], so feeding spots follow the packed Dog order.
		for(int i = 0; i < DogNum; i++)
		{
			Dog[i].transform.position = feedPosList[i];
			Dog[i].transform.LookAt(sceneOrigen);
			PetCtrl petCtrl = Dog[i].GetComponent<PetCtrl>();
			DogInfo info = DogDatabase.Instance().GetDog(petCtrl.petId);
			// GetDog must return data for every placed dog here; weak dogs get their binder back
			// and leave the weak animation so they can walk to the bowl.
			if( info.health != 0 )
			{
				STBinder bind = Dog[i].GetComponent<STBinder>();
				bind.enabled = true;
				petCtrl.StopWeakAni();
			}
			
			// The feed kind must be set before Hear so the dog reacts to the right bowl.
			petCtrl.feel.feed = feed;
			petCtrl.feel.Hear(FeedObj, EPetHear.HearFeed);
			petCtrl.StopMove();
			petCtrl.feel.UpdatePosDir();
			petCtrl.feel.CheckWall(sceneRadius);
			
			// Breaking the binder interrupts whatever behaviour the dog was running.
			petCtrl.bind.Break();
		}
		
		if(mainUI != null)
		{
			UIManager.Instance().Switch(string.Empty);
			mainUI.transform.localPosition = new Vector3(2000, 0, 0);	
		}
		
		// Unlike mainUI, DogNeed has no null check here.
		DogNeed.Instance().setShow(false);
	}
	
	/// <summary>
	/// Fade-out callback: runs the feeding setup while the screen is dark, then fades in with the
	/// camera moved to z = -1.37.
	/// </summary>
	public void FuncToFeed()
	{
		ToFeed(EPetFeed.FeedEat);
		ClipAlphaCtrl.Instance().FadeIn();
		Vector3 tm = CamCtrl.Instance().mainCamera.transform.localPosition;
		tm.z = -1.37f;
		CamCtrl.Instance().mainCamera.transform.localPosition = tm;
	}	
	
	public void FuncToDrink()
	{
		ToFeed(EPetFeed.FeedDrink);
		ClipAlphaCtrl.Instance().FadeIn();
		Vector3 tm = CamCtrl.Instance().mainCamera.transform.localPosition;
		tm.z = -1.37f;
		CamCtrl.Instance().mainCamera.transform.localPosition = tm;
	}	
	
	/// <summary>
	/// Entry point for food: registers FuncToFeed before starting the fade-out, so the fade that
	/// begins already has its callback.
	/// </summary>
	public void ToFeed()
	{
		ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(FuncToFeed));
		ClipAlphaCtrl.Instance().FadeOut();
	}
	
	
	public void ToDrink()
	{
		ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(FuncToDrink));
		ClipAlphaCtrl.Instance().FadeOut();
	}
	
	/// <summary>
	/// int.Parse throws FormatException on text that is not an integer.
	/// </summary>
	public void OnMapVisit(string info)
	{
		int userid = int.Parse (info);
		//访问朋友
		NewFriend.Instance().reqLook(userid);
	}
	
	/// <summary>
	/// Plain overlap test: true when the centres are closer than hitRadius.
	/// </summary>
	bool CheckHit1(GameObject go1, GameObject go2)
	{
		float dist = Vector3.Distance(go1.transform.position, go2.transform.position);
		if(dist < hitRadius)
		{
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// Look-ahead test on points delta ahead of each dog; two dogs 0.8 apart facing each other with
	/// delta 0.25 give points 0.3 apart, which is below 0.5.
	/// </summary>
	bool CheckHit2(GameObject go1, GameObject go2, float delta)
	{
		Vector3 pt1 = go1.transform.forward * delta + go1.transform.position;
		Vector3 pt2 = go2.transform.forward * delta + go2.transform.position;
		
 		float dist = Vector3.Distance(pt1, pt2);
		if(dist < hitRadius)
		{
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// Tests get stricter as motion rises: two moving dogs try overlap and look-ahead at half and
	/// full radius, one moving dog tries overlap and half-radius look-ahead, and two still dogs are
	/// skipped.
	/// </summary>
	void CheckHit(GameObject go1, GameObject go2)
	{
		STBinder bind1 = go1.GetComponent<STBinder>();	
		STBinder bind2 = go2.GetComponent<STBinder>();
		PetCtrl pet1 = go1.GetComponent<PetCtrl>();	
		PetCtrl pet2 = go2.GetComponent<PetCtrl>();	
		bool flag = false;	
		
		if(pet1.IsMoving() && pet2.IsMoving())
		{
			flag = CheckHit1(go1, go2);
			if(!flag)
			{
				flag = CheckHit2(go1, go2, hitRadius * 0.5f);
				if(!flag)
				{
					flag = CheckHit2(go1, go2, hitRadius);	
				}
			}
		}
		else if(pet1.IsMoving() || pet2.IsMoving())
		{
			flag = CheckHit1(go1, go2);
			if(!flag)
			{
				flag = CheckHit2(go1, go2, hitRadius * 0.5f);
			}
		}
		else
		{
			return;	
		}

		// The camera's focused dog is never moved or interrupted here; only the other dog reacts.
		if(flag)
		{
			int focusPetId = -1;
			
			if(CamCtrl.Instance().focusObject != null)
			{
				PetCtrl focusPetCtrl = CamCtrl.Instance().focusObject.GetComponent(typeof(PetCtrl)) as PetCtrl;
				if(focusPetCtrl != null)
				{
					focusPetId = focusPetCtrl.petId;
				}
			}
			
			if(pet1.petId != focusPetId)
			{
				// A moving dog is stopped first; IsMoving is checked again so a dog that halts on
				// Break can be pushed out in the same call.
				if(pet1.IsMoving())
				{
					bind1.Break();
				}
				if(!pet1.IsMoving())
				{
					if(CheckHit1(go1, go2))
					{
						Vector3 delta1 = go1.transform.position - go2.transform.position;
						
						// Pushes the dog to hitRadius plus 0.01 from the other: at 0.3 apart with
						// radius 0.5 the push is 0.21, leaving 0.51.
						float overSpace = hitRadius - delta1.magnitude + 0.01f;
						
						delta1.Normalize();
						delta1 *= overSpace;
						
						go1.transform.position = go1.transform.position + delta1;
					}
				}
			}
			if(pet2.petId != focusPetId)
			{
				if(pet2.IsMoving())
				{
					bind2.Break();	
				}
				if(!pet2.IsMoving())
				{
					if(CheckHit1(go1, go2))
					{
						Vector3 delta2 = go2.transform.position - go1.transform.position;
						
						float overSpace = hitRadius - delta2.magnitude + 0.01f;
						
						delta2.Normalize();
						delta2 *= overSpace;
						
						go2.transform.position = go2.transform.position + delta2;
					}
				}
			}

		}
	}
	
	/// <summary>
	/// Keeps go1 fixed and moves go2 along the line from go1 so they end exactly hitRadius apart:
	/// 0.3 apart becomes 0.5 after a 0.2 push; coincident dogs normalise to a zero vector and stay
	/// put.
	/// </summary>
	void MoveHitNew(GameObject go1, GameObject go2)
	{
		Vector3 delta2 = go2.transform.position - go1.transform.position;
		float overSpace = hitRadius - delta2.magnitude;
		delta2.Normalize();
		delta2 *= overSpace;
		go2.transform.position = go2.transform.position + delta2;
	}
	
	// two model, if their distance is lower than hitRadius , return true, else return false
	// if they are overlap, move model is not chage, and change another model position
	// free model is in priority : local pet, other, destination pet
	// if two model are both not active, and they are overlap, stop moving pet	
	public void CheckHitNew(GameObject go1, GameObject go2)
	{
		// Both objects must carry PetCtrl with a feel component.
		PetCtrl ctrl1 = go1.GetComponent<PetCtrl>();
		PetCtrl ctrl2 = go2.GetComponent<PetCtrl>();
		
		PetFeel feel1 = ctrl1.feel;
		PetFeel feel2 = ctrl2.feel;
		
		// Each dog is told about the other's position and heading within twice hitRadius before
		// overlap is checked, so blocking is noticed before they touch.
		feel1.CheckBlock(feel2.petPosition, feel2.petDirection, hitRadius * 2);
		feel2.CheckBlock(feel1.petPosition, feel1.petDirection, hitRadius * 2);
		
		// Precedence: a focused go1 stays, a focused go2 stays, a still go2 is pushed, and
		// otherwise go1 is pushed away from go2.
		if(CheckHit1(go1, go2))
		{
			if(CamCtrl.Instance().focusObject == go1)
			{
				MoveHitNew(go1, go2);
			}
			else if(CamCtrl.Instance().focusObject == go2)
			{
				MoveHitNew(go2, go1);
			}
			else if(ctrl2.IsMoving() == false)
			{
				MoveHitNew(go1, go2);
			}
			else
			{
				MoveHitNew(go2, go1);
			}
		}
	}
	
	/// <summary>
	/// Skips everything during feeding; otherwise keeps each dog inside sceneRadius and resolves
	/// overlaps pairwise.
	/// </summary>
	void CheckCrash()
	{
		if(CamCtrl.Instance().camState == ECamState.CAMSTAT_FEED)
		{
			return;	
		}
		
		// Assumes every dog among the first DogNum has a PetFeel component.
		for(int i = 0; i < DogNum; i++)
		{
			PetFeel feel = Dog[i].GetComponent<PetFeel>();
			feel.CheckWall(sceneRadius);
		}
		
		// Pairs run in the order 0-1, 0-2, 1-2, so each later pair sees positions moved by earlier
		// pushes in the same frame.
		if(DogNum > 1)
		{
			CheckHitNew(Dog[0], Dog[1]);
		}
		if(DogNum > 2)
		{
			CheckHitNew(Dog[0], Dog[2]);
			CheckHitNew(Dog[1], Dog[2]);
		}
	}
	
	
	/// <summary>
	/// Shows the touch mask panel and hides the main UI while a dog is touched.
	/// </summary>
	public void OnTouch()
	{
		if(mainUI != null)
		{
			UIManager.Instance().Switch("Panel_touchMask");
			mainUI.transform.localPosition = new Vector3(2000, 0, 0);	
		}
	}
	
	/// <summary>
	/// Needs a focused dog when mainUI is set: restores the UI, returns weak dogs to weak rest and
	/// advances guide 1 to step 4 when it has reached step 3.
	/// </summary>
	public void ExitTouch()
	{
		if(mainUI != null)
		{
			PetCtrl ctrl = (PetCtrl)CamCtrl.Instance().focusObject.GetComponent(typeof(PetCtrl));
			STBinder bind = (STBinder)CamCtrl.Instance().focusObject.GetComponent (typeof(STBinder));
			DogInfo info = DogDatabase.Instance().GetDog(ctrl.petId);
			UIManager.Instance().Switch(string.Empty);
			mainUI.transform.localPosition = new Vector3(0, 0, 0);	
			// Only positive health counts here, while the rest of this class treats any non-zero
			// value as weak.
			if( info.health > 0 )
			{
				ctrl.SetAniInWeak();
				ctrl.SetAction(EPetAction.PetRest);
				bind.enabled = false;
			}
			
			if( DogDatabase.Instance () != null && DogDatabase.Instance ().mainUser.GuideID == 1 && DogDatabase.Instance ().mainUser.GuideStep >= 3 )
			{
				DogDatabase.Instance().mainUser.GuideStep = 4;
				UserGuide.Instance().SetGuide();
				UserGuide.Instance().RunGuide();
			}
		}
	}
	
	
	/// <summary>
	/// Components are read from the focus object before the null checks, so a missing focus object
	/// throws.
	/// </summary>
	public void AbortTouch()
	{
		PetFeel feel = (PetFeel)CamCtrl.Instance().focusObject.GetComponent(typeof(PetFeel));	
		PetCtrl ctrl = (PetCtrl)CamCtrl.Instance().focusObject.GetComponent(typeof(PetCtrl));
		STBinder bind = (STBinder)CamCtrl.Instance().focusObject.GetComponent (typeof(STBinder));
		DogInfo info = DogDatabase.Instance().GetDog(ctrl.petId);

		if(feel != null && ctrl != null && mainUI != null)
		{
			ctrl.bind.Break();
			// A dog still in PetPrepare gets a Value of 0 passed to BreakFocus; other actions pass
			// null.
			if( ctrl.action == EPetAction.PetPrepare )
			{
				ctrl.BreakFocus(new SmartTree.Value(0));
			}
			else
			{
				ctrl.BreakFocus(null);
			}
			UIManager.Instance().Switch(string.Empty);
			mainUI.transform.localPosition = new Vector3(0, 0, 0);
		}
	}

	/// <summary>
	/// Starts the bowl sequence only when every placed dog is in PetFeed; with DogNum at 0 the
	/// check passes trivially and still needs FeedObj.
	/// </summary>
	public void OnBeginFeed()
	{
		bool doesFinish = true;
		
		for(int i = 0; i < DogNum; i++)
		{
			PetCtrl ctrl = Dog[i].GetComponent<PetCtrl>();
			if(ctrl.action != EPetAction.PetFeed)
			{
				doesFinish = false;	
			}
		}
		
		if(doesFinish)
		{
			// Eight drops per feeding, each with its own random direction from DropObj.
			for(int i = 0; i < 8; i++)
			{
				DropObj();
			}
			// The bowl clip "Take 001" plays at 0.7 speed, after being stopped in ToFeed.
			FeedObj.animation["Take 001"].speed = 0.7f;
			FeedObj.animation.Play("Take 001");
		}
	}
	
	/// <summary>
	/// Called as dogs leave PetFeed: each finished weak dog returns to weak rest at once, and
	/// teardown waits until no dog is feeding.
	/// </summary>
	public void OnEndFeed()
	{
		bool doesFinish = true;
		
		for(int i = 0; i < DogNum; i++)
		{
			PetCtrl ctrl = Dog[i].GetComponent<PetCtrl>();
			// A dog still in PetFeed delays teardown; others are handled in the else branch.
			if(ctrl.action == EPetAction.PetFeed)
			{
				doesFinish = false;	
			}
			else
			{
				DogInfo info = DogDatabase.Instance().GetDog(ctrl.petId);
				if( info.health != 0 )
				{
					STBinder bind = Dog[i].GetComponent<STBinder>();
					bind.enabled = false;
					ctrl.SetAniInWeak();
					ctrl.SetAction(EPetAction.PetRest);
				}
			}
		}
		
		if(doesFinish)
		{
			// The pending message is shown once and then cleared.
			if(showFeedOver != string.Empty)
			{
				UIManager.Instance().setDialogMessage(showFeedOver);
				showFeedOver = string.Empty;
			}
			
			DogNeed.Instance().setShow(true);
			if(FeedObj != null)
			{
				Destroy(FeedObj);
			}
			if(mainUI != null)
			{
				UIManager.Instance().Switch(string.Empty);
				mainUI.transform.localPosition = new Vector3(0, 0, 0);	
			}
		}
	}
	
	/// <summary>
	/// Cached separately from agentRes because it loads a different prefab.
	/// </summary>
	private static GameObject agentNoAIRes = null;
	
	/// <summary>
	/// Builds the same body, skin, decorations and scale as CreateDog on the no-AI agent, but sets
	/// no petId, adds no particle effects, sets no head or tracking target, skips STBinder and
	/// applies no weak state.
	/// </summary>
	public static GameObject CreateNoAIDog(DogInfo info, int dogLayer = 0)
	{
		if(agentNoAIRes == null)
		{
			agentNoAIRes = Resources.Load(dogAgentNoAIPath) as GameObject;
			if(agentNoAIRes == null)
			{
				return null;	
			}
		}
		GameObject go = Instantiate(agentNoAIRes) as GameObject;
		
		// Only model, cloth and shoes are assigned to this controller.
		petNoAiCtrl petCtrl = go.GetComponent<petNoAiCtrl> ();
		
		// body
		GameObject bodyRes = Resources.Load(dogBodyPath + info.race_id) as GameObject;
		GameObject petModel = Instantiate(bodyRes) as GameObject;
		petModel.transform.parent = go.transform;
		InitTrans(petModel);
		
		Transform headJoint = petModel.transform.Find (headJointName);
		Transform neckJoint = petModel.transform.Find (neckJointName);
		Transform beiJoint = petModel.transform.Find (beiJoinName);
		
		SkinnedMeshRenderer render = petModel.GetComponentInChildren<SkinnedMeshRenderer> ();
		
		Texture2D tex = CreateTex (info);
		render.material.SetTexture ("_MainTex", tex);
		
		if(DogDatabase.Instance().getItemBase(info.body_decoration) != null && DogDatabase.Instance().getItemBase(info.body_decoration).action_type == 2)
		{
			Texture2D tattoo = Resources.Load("Texture/Skin/tattoo/fs_yf_" + info.body_decoration, typeof(Texture2D)) as Texture2D;
			render.material.SetTexture ("_ClothTex", tattoo);
		}
		
		if(info.ChangeColor != Color.white)
		{
			render.material.SetColor("_MyLightColor", info.ChangeColor);	
		}

		//cloth
		GameObject petCloth = null;
		if(info.body_decoration != 0)
		{
			GameObject clothRes = Resources.Load(dogClothPath+info.body_decoration.ToString()) as GameObject;
			if(clothRes)//true
			{
				if(DogDatabase.Instance().getItemBase(info.body_decoration).action_type == 1)
				{
					GameObject cloth = Instantiate(clothRes) as GameObject;
					cloth.transform.parent = beiJoint;
					InitTrans(cloth);
				}
				else
				{
					petCloth = Instantiate(clothRes) as GameObject;
					petCloth.transform.parent = go.transform;
					InitTrans(petCloth);
				}
			}
		}
		
		if(info.head_decoration != 0)
		{
			GameObject hatRes = Resources.Load(dogHatPath+info.head_decoration.ToString()) as GameObject;
			if(hatRes)//true
			{
				GameObject hat = Instantiate(hatRes) as GameObject;
				hat.transform.parent = headJoint;
				InitTrans(hat);
				if(DogDatabase.Instance() != null)
				{
					hat.transform.localPosition = DogDatabase.Instance().getPetClothPos(info.race_id, info.head_decoration);
					hat.transform.localEulerAngles = DogDatabase.Instance().getPetClothRota(info.race_id, info.head_decoration);
					hat.transform.localScale = DogDatabase.Instance().getPetClothScale(info.race_id, info.head_decoration);
				}
			}
		}
		if(info.eye_decoration != 0)
		{
			GameObject glassesRes = Resources.Load(dogGlassesPath+info.eye_decoration.ToString()) as GameObject;
			if(glassesRes)//true
			{
				GameObject glasses = Instantiate(glassesRes) as GameObject;
				glasses.transform.parent = headJoint;
				InitTrans(glasses);
				if(DogDatabase.Instance() != null)
				{
					glasses.transform.localPosition = DogDatabase.Instance().getPetClothPos(info.race_id, info.eye_decoration);
					glasses.transform.localEulerAngles = DogDatabase.Instance().getPetClothRota(info.race_id, info.eye_decoration);
					glasses.transform.localScale = DogDatabase.Instance().getPetClothScale(info.race_id, info.eye_decoration);
				}
			}
		}
		if(info.neck_decoration != 0)
		{
			GameObject glassesRes = Resources.Load(dogChainPath+info.neck_decoration.ToString()) as GameObject;
			if(glassesRes)//true
			{
				GameObject glasses = Instantiate(glassesRes) as GameObject;
				glasses.transform.parent = neckJoint;
				InitTrans(glasses);
				if(DogDatabase.Instance() != null)
				{
					glasses.transform.localPosition = DogDatabase.Instance().getPetClothPos(info.race_id, info.neck_decoration);
					glasses.transform.localEulerAngles = DogDatabase.Instance().getPetClothRota(info.race_id, info.neck_decoration);
					glasses.transform.localScale = DogDatabase.Instance().getPetClothScale(info.race_id, info.neck_decoration);
				}
			}
		}
		GameObject petShoes = null;
		if(info.foot_decoration != 0)
		{
			GameObject clothRes = Resources.Load(dogShoesPath+info.foot_decoration.ToString()) as GameObject;
			if(clothRes)//true
			{
				petShoes = Instantiate(clothRes) as GameObject;
				petShoes.transform.parent = go.transform;
				InitTrans(petShoes);
			}
		}
		
		// As in CreateDog, the YingZi child keeps its prefab's local transform.
		GameObject yingziRes = Resources.Load("Prefabs/YingZi") as GameObject;
		GameObject yingzi = Instantiate(yingziRes) as GameObject;
		yingzi.transform.parent = petModel.transform;
		
		petCtrl.petModel = petModel;
		petCtrl.petCloth = petCloth;
		petCtrl.petShoes = petShoes;
		
		// Layer is applied after all children exist so every part shares it.
		setObjLayer(go, dogLayer);
		//-----------------------
		if(DogDatabase.Instance() != null && DogDatabase.Instance().gameState != GameState.GAMESTATE_MATCH && DogDatabase.Instance ().gameState != GameState.GAMESTATE_CREATE && info.level < 20) 
		{
			// Same level and half-based scale rule as CreateDog, applied outside match and create
			// states.
			if(info.half % 10000 != 1)
			{
				go.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);			
			}
			else
			{
				go.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);			
			}
		}
		
		return go;
	}
}
