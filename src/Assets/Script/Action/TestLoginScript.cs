/*
 * Drives the login flow by switching UIManager panels in response to button messages. On auto
 * logon it fills the pet selection list; setting up a pet then loads the Room scene through the
 * Loading scene.
 */
using UnityEngine;

public class TestLoginScript : MonoBehaviour 
{
	public BoxCollider maskPanel;
	public int selPetIndex;

	// Use this for initialization
	void Start () 
	{
		UIManager.Instance().Switch("Panel_intro");
		maskPanel.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnClickIntroLogon()
	{
		UIManager.Instance().Switch("Panel_logon");
	}

	void OnClickAutoLogon()
	{
		UIManager.Instance().Switch("Panel_selPet");
		GameObject panelSelPet = UIManager.Instance().GetCurPanel();
		if (panelSelPet == null) 
		{
			print("error: currunt panel not exist");
			return;
		}

		UITableEx table = panelSelPet.GetComponentInChildren<UITableEx>();
		// Adds six placeholder rows named Dog0 to Dog5, each priced 20000; each row's
		// UIDogTypeItem gets its index and this object as target, so a click reports back here.
		for (int i = 0; i < 6; i++)
		{
			string name = "Dog" + i;
			GameObject go = table.AddItem(name);
			UILabel[] labelList = go.GetComponentsInChildren<UILabel>();
			foreach (UILabel label in labelList)
			{
				if (label.name == "Label_name")
				{
					label.text = name;
				}
				else if (label.name == "Label_price")
				{
					label.text = "20000";
				}
			}

			UIDogTypeItem btn = go.GetComponent<UIDogTypeItem>();
			btn.index = i;
			btn.target = this.gameObject;
		}
		// Rows are laid out only after all six exist, by repositioning the grid once.
		UIGrid grid = table.gameObject.GetComponent<UIGrid>();
		grid.Reposition();

		UIDraggablePanel panel = panelSelPet.GetComponentInChildren<UIDraggablePanel>();
		panel.gameObject.SendMessage("UpdateTransforms");
	}

	void OnBtnSetupPet()
	{
        DogDatabase.Instance().LoadingScene = "Room";
        Application.LoadLevel("Loading");
	}

	void OnSelPetType(int index)
	{
		selPetIndex = index;
		UIManager.Instance().Switch("Panel_setupPet");
	}

	void OnBtnBackIntro()
	{
		UIManager.Instance().Switch("Panel_intro");
	}

	void OnLogonBtnRegist()
	{
		UIManager.Instance().Switch("Panel_regist");
	}

	void OnBtnBackLogon()
	{
		UIManager.Instance().Switch("Panel_logon");
	}
}
