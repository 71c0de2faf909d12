/*
 * Holds the layout and timer data for one room slot and places its helper and furniture objects in
 * the world. The 2D pos maps to world x and z, and rot is the yaw. SetupFurni creates the
 * furniture only once per slot and copies the index and timers into its FurniCtrl at that point;
 * ClearFurni destroys the object and resets the identity and timers.
 */
using System;
using UnityEngine;

public class FurniSlot
{
    public int index;
    public Vector2 pos = new Vector2(0, 0);
    public int adjust2;
    public int adjust3;
    public float rot;
    public int furniId;
    public int sId;
    public bool used;
    public int remTime = -1;
	public int RepairTime = -1;

    public GameObject helpObj;
    public GameObject furniObj;

    public void SetupHelp() {
        if (helpObj == null) {
            return;
        }
        helpObj.transform.position = new Vector3(pos.x, 0.1f, pos.y);
        Vector3 v = helpObj.transform.eulerAngles;
        helpObj.transform.eulerAngles = new Vector3(v.x, rot, v.z);
    }

    public void SetupFurni() {

        // furniId 0 marks an empty slot. A prefab missing from Resources also leaves furniObj
        // null.
        if (furniId == 0) {
            return;
        }

        if (furniObj == null) {

            GameObject curPrefab = Resources.Load("Prefabs/Furnitures/Furnitures_" + furniId) as GameObject;

            if (curPrefab == null) {
                return;
            }

            furniObj = (GameObject)GameObject.Instantiate(curPrefab);
            furniObj.name = furniId.ToString();

            FurniCtrl furniCtrl = furniObj.GetComponentInChildren<FurniCtrl>();
            if (furniCtrl != null) {
                furniCtrl.slotPosition = index;
                // Timers are copied only at creation; later changes to this slot must be written
                // to the FurniCtrl separately.
                furniCtrl.remTime = remTime;
				furniCtrl.RepairTime = RepairTime;
            }
        }

        furniObj.transform.position = new Vector3(pos.x, 0, pos.y);
        Vector3 v = furniObj.transform.eulerAngles;
        // Adds 180 degrees to rot when turning the furniture, unlike the helper object.
        furniObj.transform.eulerAngles = new Vector3(v.x, rot + 180, v.z);
        MeshRenderer renderer = furniObj.GetComponentInChildren<MeshRenderer>();
        if (renderer != null && (!renderer.enabled)) {
            renderer.enabled = true;
        }
    }

    /// <summary>
    /// pos, rot and index are kept, so the slot can be reused in place.
    /// </summary>
    public void ClearFurni() {

        UnityEngine.Object.Destroy(furniObj);
        furniId = 0;
        sId =0;
        remTime = -1;
        used = false;
        RepairTime = -1;
    }

}
