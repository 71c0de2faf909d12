/*
 * Holds the callbacks and text setters of one dialog box; UIManager fills in the delegates, and
 * the OK and cancel buttons call them.
 */
using UnityEngine;

public class UIDialogEx : MonoBehaviour 
{
	public OnBtnMsg msgOK;
	public OnYesnoMsg msgYesno;
	public OnBtnMsg onBtn;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetDialogText(string text)
	{
		UILabel[] labelList = GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labelList)
		{
			if (label.name == "DlgLable")
			{
				label.text = text;
			}
		}
	}

    public void SetDialogItem(int ItemId, int num)
    {
        UILabel[] labelList = GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labelList)
        {
            if (label.name == "DlgLableNum")
            {
                // For example, num 3 gives X3 and ItemId 12 gives the sprite item_12.
                label.text = "X" + num;
            } 
        }


        UISlicedSprite[] spriteList = GetComponentsInChildren<UISlicedSprite>();
        foreach (UISlicedSprite sp in spriteList)
        {
            if (sp.name == "Item1")
            {
                sp.spriteName ="item_"+ ItemId;
            } 
        }
    }

    public void OnBtnOKYes()
    {
        // onBtn runs first; UIManager sets it to OnCloseDialog, so the dialog is moved away before
        // the caller's callback runs.
        if (onBtn != null) onBtn();
        if (msgOK != null) msgOK();
        if (msgYesno != null) msgYesno(true);
    }

    public void OnNoCancel()
    {
        // Here the order is reversed: the caller's callback runs before onBtn closes the dialog.
        if (msgYesno != null) msgYesno(false);
        if (onBtn != null) onBtn();
    }
}
