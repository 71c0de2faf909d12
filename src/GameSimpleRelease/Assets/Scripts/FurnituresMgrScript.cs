/*
 * Keeps a list of instantiated furniture prefabs, each named by its item id, and mirrors those ids
 * in the main user's furns list when a DogDatabase exists. addFur creates an instance only if none
 * with that name exists and appends the id only if it is absent. delFur and clearFur destroy
 * instances and drop the ids.
 */
using UnityEngine;
using System.Collections;

	
public class FurnituresMgrScript : MonoBehaviour
{
	public static FurnituresMgrScript g_FurnituresMgr=null;
	
	public ArrayList  FurnituresList = new ArrayList();
	
    // Use this for initialization
    void Start()
    {
    	if(DogDatabase.Instance() != null) {
    	}
    }
    
    // Update is called once per frame
    void Update()
    {
     
    }
    void Awake()
    {
    	g_FurnituresMgr = this;
    }
    public static FurnituresMgrScript Instance()
    {
    	return g_FurnituresMgr;
    }
    
    public	void addFur(int FurId)
    {
    	// Because returnFur matches by name, at most one instance per id is created.
    	if(returnFur(FurId) == null) {
    		GameObject go = Resources.Load("Prefabs/Furnitures/Furnitures_"+FurId) as GameObject;
			if(go)
			{
				GameObject _go = Instantiate(go) as GameObject;
				_go.name = FurId.ToString();
				FurnituresList.Add(_go);
			}
    	}
    	
    	// for database
    	if(DogDatabase.Instance() != null) {
    		foreach(int fid in DogDatabase.Instance().mainUser.furns) {
	    		if(FurId == fid) return;
	    	}
	    	DogDatabase.Instance().mainUser.furns.Add(FurId);
    	}
    }
    
    public	void delFur(int FurId)
    {
    	GameObject go;
    	go = returnFur(FurId);
    	if(go != null) {
    		Destroy(go);
    		FurnituresList.Remove(go);
    	}
   		
   		// for database
   		if(DogDatabase.Instance() != null) {
    		// Breaking right after Remove is required, since continuing a foreach over a modified
    		// ArrayList throws.
    		foreach(int fid in DogDatabase.Instance().mainUser.furns) {
    			if(FurId == fid) {
    				DogDatabase.Instance().mainUser.furns.Remove(fid);
	    			break;
	    		}
	    	}
    	}
    }
    
    GameObject returnFur(int FurId)
    {
    	// Linear search comparing each GameObject name with the id's string form.
    	foreach (GameObject go in FurnituresList) {
			if(FurId.ToString()==go.name)
			{
				return go;
			}	
    	}
    	return null;
    }
    
    public	void clearFur()
    {
    	foreach(GameObject go in FurnituresList) {
    		Destroy(go);
    	}
    	FurnituresList.Clear();
    	
   		// for database
   		if(DogDatabase.Instance() != null) {
    		DogDatabase.Instance().mainUser.furns.Clear();
    	}
    }
}
