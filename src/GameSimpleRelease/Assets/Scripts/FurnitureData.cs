/*
 * Manages the room's 20 furniture slots around its edge, sets the wallpaper, carpet and floor
 * textures, and runs the flow for placing, moving and removing furniture. Start builds the slot
 * layout and fills it from the database's furns list, where entries 0–19 are slots and 20–22 are
 * the wallpaper, carpet and floor. That list comes from the user's own room or from a visited one.
 * Begin* methods set editType and prepare a preview, and Update then snaps it each frame to the
 * slot the camera faces, swapping in an unableMaterial copy when the slot is occupied. Send*
 * methods post the choice to the server, and their callbacks update furns before EndPutFurni
 * rebuilds the real object.
 */
using UnityEngine;

	
public class FurnitureData: MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Awake; Instance returns null before that.
    /// </summary>
    public static 	FurnitureData  	g_FurniData = null;
    /// <summary>
    /// Object being positioned: a fresh prefab copy while putting, or the slot's own placed
    /// furniObj while modifying.
    /// </summary>
    private GameObject				testObj;
    public  GameObject				camCtrl;
    /// <summary>
    /// Width in slots of the item being edited. GetSlot applies an anchor offset only for widths 2
    /// and 3.
    /// </summary>
    private int						testType=0;
    /// <summary>
    /// Slot the preview currently sits on, after the width adjustment. The Send* methods and
    /// EndPutFurni use it as the target position.
    /// </summary>
    private int						testIndex=0;
    private int						testId=0;
	private ItemBaseInfo			testItem;
    public  Material				unableMaterial;
    /// <summary>
    /// Copy of testObj scaled by 1.03 and drawn with unableMaterial. It is shown in place of the
    /// preview while the slot is invalid.
    /// </summary>
    private GameObject				tmpObj;
    public  GameObject				helpObj;
    public  GameObject				arrowObj;
    /// <summary>
    /// Camera focus saved when editing starts and restored on end or abort.
    /// </summary>
    private GameObject				saveFocus;
    public  GameObject				mainUI;
    public  string					errInfo;
	/// <summary>
	/// Fixed at 20 entries, whose indices match furns entries 0–19 and the psnId sent to the
	/// server.
	/// </summary>
	public	FurniSlot[]				slotList= new FurniSlot[20];
    public  FurniEditType			editType=FurniEditType.FET_NONE;
    /// <summary>
    /// Slot, item id and item sid chosen in OpenFurniMenu. They are reset to -1 by CloseFurniMenu
    /// and SendRemoveFurni, which makes BeginModifFurni return early.
    /// </summary>
    private int						mdfPos;
    private int						mdfId;
    private int						mdfSid;
    public	GameObject				furniMenu;
    private Transform				editBtn;
    /// <summary>
    /// True while the furniture menu is open; Update repositions the menu only then.
    /// </summary>
    private bool					showMenu = false;
    public  Camera					guiCam;
    public	MeshRenderer			DitanMesh;
    public	MeshRenderer			DibanMesh;
    public	MeshRenderer			BizhiMesh;
    public	MeshRenderer			DitanMesh_UV;
    public static FurnitureData Instance()
    {
		return g_FurniData;
    }
        
    // Use this for initialization
    void Awake()
    {
        g_FurniData = this;
    }
    // Use this for initialization
    void Start()
    {
		// Slots 0–3 lie along y = 3.5, 5–8 along x = 3.5, 10–13 along y = -3.5 and 15–18 along x =
		// -3.5, each 1.2 apart. Slots 4, 9, 14 and 19 are corners at (±3.28, ±3.28) with rot 45,
		// 135, 225 and 315. pos.x and pos.y become world x and z.
		for(int i=0; i<20; ++i)
			slotList[i]	= new FurniSlot();

		// adjust2 and adjust3 shift a width-2 or width-3 item's anchor so it stays on one edge.
		// For example, width 3 aimed at slot 3 uses 3 + (-2) = 1 and fills slots 1–3, and width 2
		// aimed at corner 4 moves to 5.
		slotList[0].index			= 0;
		slotList[0].adjust2			= 0;
		slotList[0].adjust3			= 0;
		slotList[0].pos.x			= -1.8f;
		slotList[0].pos.y			= 3.5f;
		slotList[0].rot				= 0.0f;

		slotList[1].index			= 1;
		slotList[1].adjust2			= 0;
		slotList[1].adjust3			= 0;
		slotList[1].pos.x			= -0.6f;
		slotList[1].pos.y			= 3.5f;
		slotList[1].rot				= 0.0f;

		slotList[2].index			= 2;
		slotList[2].adjust2			= 0;
		slotList[2].adjust3			= -1;
		slotList[2].pos.x			= 0.6f;
		slotList[2].pos.y			= 3.5f;
		slotList[2].rot				= 0.0f;

		slotList[3].index			= 3;
		slotList[3].adjust2			= -1;
		slotList[3].adjust3			= -2;
		slotList[3].pos.x			= 1.8f;
		slotList[3].pos.y			= 3.5f;
		slotList[3].rot				= 0.0f;

		slotList[4].index			= 4;
		slotList[4].adjust2			= 1;
		slotList[4].adjust3			= 1;
		slotList[4].pos.x			= 3.28f;
		slotList[4].pos.y			= 3.28f;
		slotList[4].rot				= 45f;

		slotList[5].index			= 5;
		slotList[5].adjust2			= 0;
		slotList[5].adjust3			= 0;
		slotList[5].pos.x			= 3.5f;
		slotList[5].pos.y			= 1.8f;
		slotList[5].rot				= 90f;

		slotList[6].index			= 6;
		slotList[6].adjust2			= 0;
		slotList[6].adjust3			= 0;
		slotList[6].pos.x			= 3.5f;
		slotList[6].pos.y			= 0.6f;
		slotList[6].rot				= 90f;

		slotList[7].index			= 7;
		slotList[7].adjust2			= 0;
		slotList[7].adjust3			= -1;
		slotList[7].pos.x			= 3.5f;
		slotList[7].pos.y			= -0.6f;
		slotList[7].rot				= 90f;

		slotList[8].index			= 8;
		slotList[8].adjust2			= -1;
		slotList[8].adjust3			= -2;
		slotList[8].pos.x			= 3.5f;
		slotList[8].pos.y			= -1.8f;
		slotList[8].rot				= 90f;

		slotList[9].index			= 9;
		slotList[9].adjust2			= 1;
		slotList[9].adjust3			= 1;
		slotList[9].pos.x			= 3.28f;
		slotList[9].pos.y			= -3.28f;
		slotList[9].rot				= 135f;

		slotList[10].index			= 10;
		slotList[10].adjust2		= 0;
		slotList[10].adjust3		= 0;
		slotList[10].pos.x			= 1.8f;
		slotList[10].pos.y			= -3.5f;
		slotList[10].rot			= 180f;

		slotList[11].index			= 11;
		slotList[11].adjust2		= 0;
		slotList[11].adjust3		= 0;
		slotList[11].pos.x			= 0.6f;
		slotList[11].pos.y			= -3.5f;
		slotList[11].rot			= 180f;

		slotList[12].index			= 12;
		slotList[12].adjust2		= 0;
		slotList[12].adjust3		= -1;
		slotList[12].pos.x			= -0.6f;
		slotList[12].pos.y			= -3.5f;
		slotList[12].rot			= 180f;

		slotList[13].index			= 13;
		slotList[13].adjust2		= -1;
		slotList[13].adjust3		= -2;
		slotList[13].pos.x			= -1.8f;
		slotList[13].pos.y			= -3.5f;
		slotList[13].rot			= 180f;

		slotList[14].index			= 14;
		slotList[14].adjust2		= 1;
		slotList[14].adjust3		= 1;
		slotList[14].pos.x			= -3.28f;
		slotList[14].pos.y			= -3.28f;
		slotList[14].rot			= 225f;

		slotList[15].index			= 15;
		slotList[15].adjust2		= 0;
		slotList[15].adjust3		= 0;
		slotList[15].pos.x			= -3.5f;
		slotList[15].pos.y			= -1.8f;
		slotList[15].rot			= 270f;

		slotList[16].index			= 16;
		slotList[16].adjust2		= 0;
		slotList[16].adjust3		= 0;
		slotList[16].pos.x			= -3.5f;
		slotList[16].pos.y			= -0.6f;
		slotList[16].rot			= 270f;

		slotList[17].index			= 17;
		slotList[17].adjust2		= 0;
		slotList[17].adjust3		= -1;
		slotList[17].pos.x			= -3.5f;
		slotList[17].pos.y			= 0.6f;
		slotList[17].rot			= 270f;

		slotList[18].index			= 18;
		slotList[18].adjust2		= -1;
		slotList[18].adjust3		= -2;
		slotList[18].pos.x			= -3.5f;
		slotList[18].pos.y			= 1.8f;
		slotList[18].rot			= 270f;

		slotList[19].index			= 19;
		// The -19 offset wraps a wide item aimed at the last corner to slot 0: 19 + (-19) = 0.
		slotList[19].adjust2		= -19;
		slotList[19].adjust3		= -19;
		slotList[19].pos.x			= -3.28f;
		slotList[19].pos.y			= 3.28f;
		slotList[19].rot			= 315f;

		// Each slot gets its own instance of the helpObj template, kept hidden until editing
		// starts.
		for(int i=0; i<20; ++i) {
			slotList[i].helpObj	= Instantiate(helpObj) as GameObject;
			slotList[i].SetupHelp();
		}
		ShowHelps(false);

		// editBtn stays null when no menu is assigned.
		if(furniMenu != null) {
			editBtn	= furniMenu.transform.FindChild("FurniBtnMdf");
		}
		
		// Initialize
		if(DogDatabase.Instance() == null) return;
		// The own room passes each slot's RepairTime and hides the menu. A visited room omits
		// RepairTime, so AddFurni stores 0.
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM) {
			furniMenu.SetActiveRecursively(false);
			for(int i=0; i<20; ++i) {
				furnsInfo fi	= (furnsInfo)DogDatabase.Instance().mainUser.furns[i];
				AddFurni(i, fi.itemId, fi.sid, fi.remTime, fi.RepairTime);
			}
			// Entries 20, 21 and 22 hold wallpaper, carpet and floorboard ids, not slot furniture.
			furnsInfo fi1	= (furnsInfo)DogDatabase.Instance().mainUser.furns[20];
			setWallpaper(fi1.itemId);
			fi1	= (furnsInfo)DogDatabase.Instance().mainUser.furns[21];
			setCarpet(fi1.itemId);
			fi1	= (furnsInfo)DogDatabase.Instance().mainUser.furns[22];
			setFloorboard(fi1.itemId);
		}
		else {
			for(int i=0; i<20; ++i) {
				furnsInfo fi	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[i];
				AddFurni(i, fi.itemId, fi.sid, fi.remTime);
			}
			furnsInfo fi1	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[20];
			setWallpaper(fi1.itemId);
			fi1	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[21];
			setCarpet(fi1.itemId);
			fi1	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[22];
			setFloorboard(fi1.itemId);
		}
		// FurState
		FurState.Instance().UpdateState();
    }
    
    // Update is called once per frame
    void Update () {
    	// Nothing to do outside editing. FET_SEL skips the snapping block and reaches only the
    	// menu-follow block below.
    	if(editType == FurniEditType.FET_NONE)
    		return;
    	
    	if(testObj != null && camCtrl != null && arrowObj != null)
    	{
    		if(editType==FurniEditType.FET_PUT || editType==FurniEditType.FET_MDF)
    		{
        		float camAngle = camCtrl.transform.eulerAngles.y;
    	    	// Each slot covers 360 / 20 = 18° of camera yaw, and +2 shifts the mapping by two
    	    	// slots. For example, yaw 90° gives 5 + 2 = 7, and yaw 350° gives 19 + 2 = 21,
    	    	// wrapped to 1.
    	    	int idx = (int)(camAngle/18);
        		idx += 2;
        		if(idx > 19)
        			idx -= 20;
        		
        		// GetSlot may move a wide item to another anchor, so testIndex is taken from the
        		// returned slot rather than idx.
        		FurniSlot slot	= GetSlot(idx, testType);
        		testIndex	= slot.index;
        		
        		Vector3 vPos = testObj.transform.position;
        		// Only x and z move and the preview keeps its own height. Its facing is the slot's
        		// rot plus 180°.
        		testObj.transform.position = new Vector3(slot.pos.x, vPos.y, slot.pos.y);
        		
        		Vector3 vRot = testObj.transform.eulerAngles;
        		testObj.transform.eulerAngles = new Vector3(vRot.x, slot.rot+180, vRot.z);

        		// tmpObj follows the preview so the swap below shows no jump.
        		tmpObj.transform.position = testObj.transform.position;
        		tmpObj.transform.eulerAngles = testObj.transform.eulerAngles;
        		
        		arrowObj.transform.position = new Vector3(slot.pos.x, 1.5f, slot.pos.y);
        		
        		MeshRenderer mr1 = tmpObj.GetComponentInChildren<MeshRenderer>();
        		MeshRenderer mr2 = testObj.GetComponentInChildren<MeshRenderer>();
        		if (mr1 == null) return;
        		// Renderers are toggled only when validity changes. An invalid slot shows the
        		// unableMaterial copy and hides the real mesh, and a valid slot does the reverse.
        		bool bValid = IsSlotValid(testIndex, testId);
        		if (!bValid && mr2.gameObject.renderer.enabled) {
        			mr1.enabled = true;
        			mr2.gameObject.renderer.enabled = false;        		
        		}
        		else if (bValid && !mr2.gameObject.renderer.enabled) {
        			mr1.enabled = false;
        			mr2.gameObject.renderer.enabled = true;
        		}
    		}
        }
		// Keeps the menu over the selected furniture by projecting its position into the main
		// camera's viewport and then into the GUI camera's world space.
		if(editType == FurniEditType.FET_SEL && showMenu) {
   			Vector3 vPos = slotList[mdfPos].furniObj.transform.position;
   			vPos	= CamCtrl.Instance().mainCamera.WorldToViewportPoint(vPos);
			// Viewport z is negative when the point is behind the main camera. The menu is then
			// pushed past the GUI camera's far clip plane so it is not drawn; otherwise it sits at
			// z = -1.
			if(vPos.z >= 0f) {
    			vPos = guiCam.ViewportToWorldPoint(vPos);
    			vPos.z = -1f;
   			}
   			else {
   				vPos = guiCam.ViewportToWorldPoint(vPos);
   				vPos.z = guiCam.farClipPlane + 10f;
   			}
   			furniMenu.transform.position = vPos;
		}
    }
    
    public bool IsOnPut() {
    	return editType != FurniEditType.FET_NONE;
    }
    
    /// <summary>
    /// Returns the anchor slot for an item of the given width aimed at index; any type other than 2
    /// or 3 keeps index. Example: index 8 with type 2 gives 8 + (-1) = 7.
    /// </summary>
    public FurniSlot GetSlot(int index, int type) {
    	int idx	= index;
    	if(type == 2) {
    		idx	= index + slotList[index].adjust2;
    	}
    	else if(type == 3) {
    		idx	= index + slotList[index].adjust3;
    	}
    	
    	return slotList[idx];
    }
    
    /// <summary>
    /// Reapplies only entries 20–22, from the own or visited room by gameState; slot furniture is
    /// untouched.
    /// </summary>
    public void UpdateFur() {
		// Initialize
		if(DogDatabase.Instance().gameState == GameState.GAMESTATE_ROOM) {
			furnsInfo fi	= (furnsInfo)DogDatabase.Instance().mainUser.furns[20];
			setWallpaper(fi.itemId);
			fi	= (furnsInfo)DogDatabase.Instance().mainUser.furns[21];
			setCarpet(fi.itemId);
			fi	= (furnsInfo)DogDatabase.Instance().mainUser.furns[22];
			setFloorboard(fi.itemId);
		}
		else {
			furnsInfo fi	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[20];
			setWallpaper(fi.itemId);
			fi	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[21];
			setCarpet(fi.itemId);
			fi	= (furnsInfo)DogDatabase.Instance().visitInfo.furns[22];
			setFloorboard(fi.itemId);
		}   	
    }
    
    /// <summary>
    /// Also toggles the arrow, which OpenFurniMenu and CloseFurniMenu switch as well.
    /// </summary>
    public void ShowHelps(bool show) {
    	for(int i=0; i<20; ++i) {
    		slotList[i].helpObj.renderer.enabled = show;
    	}
    	arrowObj.SetActiveRecursively(show);
    }
    
	public void setCarpet(int id) {
		// A missing texture falls back to the _0 variant of the same kind; setFloorboard and
		// setWallpaper do the same.
		Texture tex = Resources.Load("Texture/Room/carpet_"+id, typeof(Texture2D)) as Texture;
        if(tex == null)
			tex = Resources.Load("Texture/Room/carpet_0", typeof(Texture2D)) as Texture;
        // Ids above 18100 use DitanMesh_UV and hide DitanMesh, and lower ids do the opposite, so
        // exactly one carpet renderer is enabled.
        if(id>18100) // 判断是否为垫毯
        {
            DitanMesh_UV.material.SetTexture ("_MainTex", tex);
            DitanMesh_UV.enabled = true;
            DitanMesh.enabled = false;
        }
        else
        {
            DitanMesh.material.SetTexture ("_MainTex", tex);
            DitanMesh.enabled = true;
            DitanMesh_UV.enabled = false;
        }
	}

	public void setFloorboard(int id) {
		Texture tex = Resources.Load("Texture/Room/floorboard_"+id, typeof(Texture2D)) as Texture;
		if(tex == null)
			tex = Resources.Load("Texture/Room/floorboard_0", typeof(Texture2D)) as Texture;
		DibanMesh.material.SetTexture ("_MainTex", tex);
	}

	public void setWallpaper(int id) {
		Texture tex = Resources.Load("Texture/Room/wallpaper_"+id, typeof(Texture2D)) as Texture;
		if(tex == null)
			tex = Resources.Load("Texture/Room/wallpaper_0", typeof(Texture2D)) as Texture;
		BizhiMesh.material.SetTexture ("_MainTex", tex);
	}
	
	/// <summary>
	/// The record is stored on the slot GetSlot picks for the item's width, not necessarily on idx,
	/// and width consecutive slots from that anchor are marked used. Example: idx 3 with width 2
	/// stores on slot 2 and marks slots 2 and 3. Zero ids and indices outside 0–19 are ignored.
	/// </summary>
	public void AddFurni(int idx, int fid, int sid, int remTime, int repairTime = 0) {
		if(fid==0 || sid==0 || idx<0 || idx>19) return;
		ItemBase ib	= DogDatabase.Instance().getItemBase(fid);
		FurniSlot fs	= GetSlot(idx, ib.width);
		fs.furniId	= fid;
		fs.sId	= sid;
		fs.remTime	= remTime;
		fs.RepairTime	= repairTime;
		fs.SetupFurni();
		for(int i=0; i<ib.width; ++i) {
			slotList[fs.index+i].used	= true;
		}
	}
	
	/// <summary>
	/// Returns true when none of the width slots starting at idx is used; callers pass the already
	/// adjusted anchor. A zero fid or an idx outside 0–19 gives false.
	/// </summary>
	public bool IsSlotValid(int idx, int fid) {
		if(fid==0 || idx<0 || idx>19) return false;
		ItemBase ib	= DogDatabase.Instance().getItemBase(fid);
		bool ret	= true;
		for(int i=0; i<ib.width; ++i) {
			if(slotList[idx+i].used) {
				ret	= false;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Clears only furniId and the object and leaves the used flags as they are.
	/// </summary>
	public void RemoveFurni(int idx) {
		if(idx<0 || idx>19) return;
		slotList[idx].furniId	= 0;
		Destroy(slotList[idx].furniObj);
		slotList[idx].furniObj	= null;
	}
	
	/// <summary>
	/// Instantiates the prefab as the preview, saves the camera focus and moves it to this object.
	/// A 1.03-scaled copy gets unableMaterial in five material slots and starts hidden. Setting
	/// FET_PUT last is what starts Update's snapping; if the copy has no MeshRenderer the method
	/// returns before that.
	/// </summary>
	public void BeginPutFurni(ItemBaseInfo item) {
		ItemBase ib = DogDatabase.Instance().getItemBase(item.id);
		if(ib == null)
			return;
		GameObject tmp = Resources.Load("Prefabs/Furnitures/Furnitures_"+item.id) as GameObject;
		if(tmp == null) return;
		testObj = Instantiate(tmp) as GameObject;
		testObj.name = item.id.ToString();
		
		saveFocus = CamCtrl.Instance().focusObject;
		CamCtrl.Instance().setFocus(gameObject);

		testId		= item.id;
		testItem	= item;
		testType	= ib.width;

		tmpObj = Instantiate(testObj) as GameObject;
		tmpObj.transform.localScale = new Vector3(1.03f, 1.03f, 1.03f);
		MeshRenderer mr = tmpObj.GetComponentInChildren<MeshRenderer>();
		if (mr == null)
			return;
		mr.materials = new Material[5]{unableMaterial,unableMaterial,unableMaterial,unableMaterial,unableMaterial};
		mr.enabled = false;
		ShowHelps(true);
		editType	= FurniEditType.FET_PUT;
	}
	
	public void EndPutFurni() {
		// Validity is checked again, and on failure edit mode stays active with errInfo shown.
		if(!IsSlotValid(testIndex, testId)) {
        	UIManager.Instance().MsgBoxOK(errInfo, null);
        	return;
		}
        // This is the shared end of put and move. Callers must fill furns[testIndex] first, since
        // remTime and RepairTime are read from it, and testItem must hold the item whose id and
        // sid AddFurni records.
        CamCtrl.Instance().setFocus(saveFocus);
        saveFocus = null;
        ShowHelps(false);
		Destroy(testObj);
		Destroy(tmpObj);
        testObj = null;
        tmpObj = null;
        UIManager.Instance().Switch("Panel_NewPack");
        mainUI.transform.localPosition = new Vector3(0f, 0f, 0f);
        
        // add furniture
        furnsInfo fi	= (furnsInfo)DogDatabase.Instance().mainUser.furns[testIndex];
        AddFurni(testIndex, testItem.id, testItem.sid, fi.remTime, fi.RepairTime);

        testItem = null;
        editType	= FurniEditType.FET_NONE;
        FurState.Instance().UpdateState();
	}
	
	/// <summary>
	/// Cancels a put or a move. In FET_MDF testObj is the slot's own placed object, so the original
	/// slot is rebuilt through SetupFurni instead of destroying it.
	/// </summary>
	public void AbortPutFurni() {
		if(showMenu) {
			CloseFurniMenu();
		}
		
        CamCtrl.Instance().setFocus(saveFocus);
        saveFocus = null;
        ShowHelps(false);
        if(editType == FurniEditType.FET_MDF) {
        	slotList[mdfPos].SetupFurni();
        }
        else {
        	Destroy(testObj);
        }
        Destroy(tmpObj);
        
        testObj = null;
        tmpObj = null;
        editType	= FurniEditType.FET_NONE;
	}
	
	/// <summary>
	/// Requests placement of testItem at testIndex with operation 1. The reply goes to OnPutFurni,
	/// and the wait indicator stays on until then.
	/// </summary>
	public void SendPutFurni() {
		if(!IsSlotValid(testIndex, testId)) {
        	UIManager.Instance().MsgBoxOK(errInfo, null);
        	return;
		}
		
		WWWForm wf = new WWWForm();
		wf.AddField("itemSid", testItem.sid);
		wf.AddField("psnId", testIndex);
		wf.AddField("operation", 1);
		wf.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		
		WebNetwork.Instance().Request("/Home/changeFurniture", wf, new ProtoCallback(OnPutFurni));
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// Handles both placement (operation 1) and removal (operation 0) replies. A placement counts
	/// only when the echoed item id, position, operation and sid all match the pending put. A reply
	/// that doesn't match changes no slots but still applies the mission and gift data.
	/// </summary>
	void OnPutFurni(bool ok, string text) {
		UIManager.Instance().setSendWait(false);
		if(ok) {
       		CmdBase recv = DogProtocol.GetCommand(text);
       		if(recv.status == 0) {
       			int sid	= (int)recv.data["itemSid"];
				int fid	= (int)recv.data["itemId"];
				int psn	= (int)recv.data["psnId"];
				int opr	= (int)recv.data["operation"];
				if(fid == testId && psn == testIndex && opr == 1 && sid == testItem.sid) {
        			// success
					testItem.p1	= 1;
					testItem.p2	= psn;
					
					// furns[psn] is written before EndPutFurni, which reads remTime and RepairTime
					// back from the same entry, since psn equals testIndex here.
					furnsInfo fi = (furnsInfo)DogDatabase.Instance().mainUser.furns[psn];
					fi.itemId	= fid;
					fi.sid		= sid;
					fi.RepairTime	= testItem.p3;
					
					EndPutFurni();
					NewPackScript.Instance().setFurUse();
					NewPackScript.Instance().resetCam();
					
					// UserGuide
					if(DogDatabase.Instance().mainUser.GuideID==9 && DogDatabase.Instance().mainUser.GuideStep==7) {
						UserGuide.Instance().SetGuide();
						UserGuide.Instance().RunGuide();
					}
				}
				else if(opr == 0) {
					// remove 
					slotList[psn].ClearFurni();
					
					ItemBaseInfo item = DogDatabase.Instance().getItem(sid);
					ItemBase ib	= item != null ? DogDatabase.Instance().getItemBase(item.id) : null;
					// For wide items, slots after the anchor are freed here. For example, width 3
					// at psn 5 frees slots 6 and 7.
					if(ib != null && ib.width >= 2) {
						for(int i=1; i<ib.width; ++i)
							slotList[psn+i].used	= false;
					}
					
					if(item != null) {
						item.p1	= 0;
						item.p2	= 0;
					}
					
					furnsInfo fi = (furnsInfo)DogDatabase.Instance().mainUser.furns[psn];
					fi.itemId	= 0;
					fi.sid		= 0;
					fi.remTime	= 0;
					// RepairTime becomes -1 while the other fields go to 0.
					fi.RepairTime	= -1;
					FurState.Instance().UpdateState();
					NewPackScript.Instance().setFurUse();
				}
				// Mission and gift data are applied for every zero status, whichever operation
				// branch ran.
				DogDatabase.Instance().setTaskOver(recv.data["compMission"]);
				DogDatabase.Instance().setGift(recv.data["activeGift"]);
			}
			else {
				// A non-zero status shows the server's message, and a failed request shows the raw
				// text instead.
				UIManager.Instance().MsgBoxOK(recv.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
	}
	
	/// <summary>
	/// Saves the camera focus and shows every slot helper but not the arrow, which OpenFurniMenu
	/// places over the picked slot.
	/// </summary>
	public void BeginSelectFurni() {
	 	saveFocus = CamCtrl.Instance().focusObject;
        CamCtrl.Instance().setFocus(gameObject);

        for(int i=0; i<20; ++i) {
        	slotList[i].helpObj.renderer.enabled = true;
        }
    
        editType	= FurniEditType.FET_SEL;
	}
	
	/// <summary>
	/// Needs a slot chosen through OpenFurniMenu, and the placed object itself becomes testObj so
	/// Update moves the real furniture. Its original slots stay marked used until the server
	/// confirms, so IsSlotValid reports them as occupied during the move.
	/// </summary>
	public void BeginModifFurni() {
		if(mdfPos<0 || mdfPos>19)
			return;
		showMenu = false;
		furniMenu.SetActiveRecursively(false);
		editType	= FurniEditType.FET_MDF;
		testObj		= slotList[mdfPos].furniObj;
		
		if(testObj != null) {
			testId		= mdfId;
			testType	= DogDatabase.Instance().getItemBase(mdfId).width;
			tmpObj = Instantiate(testObj) as GameObject;
			tmpObj.transform.localScale = new Vector3(1.03f, 1.03f, 1.03f);
			MeshRenderer mr = tmpObj.GetComponentInChildren<MeshRenderer>();
			if (mr == null)
				return;
			mr.materials = new Material[5]{unableMaterial,unableMaterial,unableMaterial,unableMaterial,unableMaterial};
			mr.enabled = false;
		}
	}
	
	/// <summary>
	/// OnModifiFurni reads mdfPos, so it must stay set until the reply arrives.
	/// </summary>
	public void SendModifFurni() {
		if(!IsSlotValid(testIndex, testId)) {
        	UIManager.Instance().MsgBoxOK(errInfo, null);
        	return;
		}
		
		WWWForm wf = new WWWForm();
		wf.AddField("oldPsn", mdfPos);
		wf.AddField("newPsn", testIndex);
		wf.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		
		WebNetwork.Instance().Request("/Home/moveFurniture", wf, new ProtoCallback(OnModifiFurni));
		UIManager.Instance().setSendWait(true);
	}
	
	/// <summary>
	/// The modify button is hidden once the slot's RepairTime is at or before RunMgr's sync time,
	/// and shown otherwise.
	/// </summary>
	public void OpenFurniMenu(int pos) {
		if(pos>=0 && pos<20) {
			arrowObj.SetActiveRecursively(true);
			FurniSlot slot= slotList[pos];
			arrowObj.transform.position = new Vector3(slot.pos.x, 1.5f, slot.pos.y);
			showMenu = true;
			furniMenu.SetActiveRecursively(true);
			if(slotList[pos].RepairTime <= RunMgr.Instance().GetSyncTime() && editBtn != null) {
				editBtn.gameObject.SetActive(false);
			}
			else {
				editBtn.gameObject.SetActive(true);
			}
			mdfPos	= pos;
			mdfId	= slot.furniId;
			mdfSid	= slot.sId;
		}
	}
	
	/// <summary>
	/// Resetting mdfPos to -1 makes BeginModifFurni a no-op until the menu is opened again.
	/// </summary>
	public void CloseFurniMenu() {
		showMenu = false;
		furniMenu.SetActiveRecursively(false);
		mdfPos	= -1;
		mdfId	= -1;
		mdfSid	= -1;
		arrowObj.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Removal uses the placement endpoint with operation 0 and is handled by OnPutFurni. That
	/// callback takes the position from the reply, so the mdf fields can be cleared once the form
	/// is built.
	/// </summary>
	public void SendRemoveFurni() {
		showMenu = false;
		furniMenu.SetActiveRecursively(false);
		arrowObj.SetActiveRecursively(false);
		WWWForm wf = new WWWForm();
		wf.AddField("itemSid", mdfSid);
		wf.AddField("psnId", mdfPos);
		wf.AddField("operation", 0);
		wf.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		
		WebNetwork.Instance().Request("/Home/changeFurniture", wf, new ProtoCallback(OnPutFurni));
		UIManager.Instance().setSendWait(true);
		mdfPos	= -1;
		mdfId	= -1;
		mdfSid	= -1;		
	}
	
	/// <summary>
	/// Completes a move: it frees the old anchor and the slots after it, copies the old furns entry
	/// into the new position and clears the old entry and object. It then calls EndPutFurni with
	/// testItem set to the moved item, so AddFurni rebuilds it at testIndex. If the sid matches no
	/// item, it returns after only freeing the old slots.
	/// </summary>
	void OnModifiFurni(bool ok, string text) {
    	UIManager.Instance().setSendWait(false);
        if (ok) {
        	CmdBase recv = DogProtocol.GetCommand(text);
        	if(recv.status == 0) {
        		// remove old
        		slotList[mdfPos].used = false;
        		
        		int sid = (int)recv.data["sid"];
        		int fid = (int)recv.data["itemId"];
        		
        		ItemBase ib	= DogDatabase.Instance().getItemBase(fid);
        		if(ib != null && ib.width >= 2) {
					for(int i=1; i<ib.width; ++i)
						slotList[mdfPos+i].used	= false;
				}
				
				ItemBaseInfo item = DogDatabase.Instance().getItem(sid);
				if(item != null) {
					item.p2	= testIndex;
				}
				else {
					return;
				}
				
				furnsInfo fi1 = (furnsInfo)DogDatabase.Instance().mainUser.furns[mdfPos];
				// put new
				furnsInfo fi2 = (furnsInfo)DogDatabase.Instance().mainUser.furns[testIndex];
				fi2.itemId	= fid;
				fi2.sid		= sid;
				// remTime, money, exp, petExp and RepairTime carry over, and the target slot's
				// timers are updated too.
				fi2.remTime	= fi1.remTime;
				fi2.money	= fi1.money;
				fi2.exp		= fi1.exp;
				fi2.petExp	= fi1.petExp;
				fi2.RepairTime	= fi1.RepairTime;
				
				slotList[testIndex].remTime	= fi1.remTime;
				slotList[testIndex].RepairTime	= fi1.RepairTime;
				
				// clear old
				fi1.itemId	= 0;
				fi1.sid		= 0;
				fi1.remTime	= -1;
				fi1.RepairTime	= -1;
				
				// destroy object
				slotList[mdfPos].ClearFurni();
				testItem	= item;
				EndPutFurni();
				testItem	= null;
				// testIndex goes back to 0 once EndPutFurni has used it.
				testIndex	= 0;
				DogDatabase.Instance().setTaskOver(recv.data["compMission"]);
				DogDatabase.Instance().setGift(recv.data["activeGift"]);
			}
			else {
				UIManager.Instance().MsgBoxOK(recv.info, null);
			}
		}
		else {
			UIManager.Instance().MsgBoxOK(text, null);
		}
	}	
}
