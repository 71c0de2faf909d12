/*
 * Creates list rows by cloning instItem under this object and keeps them in itemList, so they can
 * be found, removed or cleared by name.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Dog Game/GUI/GUI TableEx")]
[ExecuteInEditMode]
public class UITableEx : MonoBehaviour 
{
	public GameObject instItem;

	private ArrayList itemList = new ArrayList();

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
	}

	public GameObject AddItem(string name)
	{
		GameObject newItem = (GameObject)Instantiate(instItem);
		itemList.Add(newItem);
		newItem.name = name;
		newItem.transform.parent = this.gameObject.transform;
		newItem.transform.localScale = new Vector3(1f, 1f, 1f);
		return newItem;
	}

	public void DelItem(string name)
	{
		GameObject item = GetItem(name);
		if (item != null)
		{
            // Destroy takes effect at the end of the frame, so the item is detached first to drop
            // it from this object's children at once.
            item.transform.parent = null;
			Destroy(item);
            itemList.Remove(item);
		}
	}

	public void ClearItem()
	{
		object[] arr = itemList.ToArray();
		foreach (object obj in arr)
		{
			GameObject item = obj as GameObject;
			item.transform.parent = null;
			Destroy(item);
		}
		itemList.Clear();
	}

	public GameObject GetItem(string name)
	{
		// Names are not checked for uniqueness; the first match wins.
		foreach (GameObject item in itemList)
		{
			if (item.name == name)
			{
				return item;
			}
		}
		return null;
	}

	public ArrayList GetList()
	{
		return itemList;
	}
}
