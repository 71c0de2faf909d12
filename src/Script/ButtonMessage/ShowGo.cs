/*
 * Loads two start textures in Start and swaps the UITexture material's main texture between them
 * in changeGo1 and changeGo2, which therefore rely on Start having run.
 */
using UnityEngine;

public class ShowGo : MonoBehaviour {
	private UITexture Tex;
	private Texture TexGo1;
	private Texture TexGo2;
	
	void Start () 
	{
		Tex = gameObject.GetComponent<UITexture>();
		TexGo1 = Resources.Load("UI/FightUI/startgo1",typeof(Texture2D)) as Texture;
		TexGo2 = Resources.Load("UI/FightUI/startgo2",typeof(Texture2D)) as Texture;
	}

	void Update () {
	
	}
	
	void changeGo1()
	{
		Tex.material.SetTexture ("_MainTex", TexGo1);
	}
	
	void changeGo2()
	{
		Tex.material.SetTexture ("_MainTex", TexGo2);
	}

}
