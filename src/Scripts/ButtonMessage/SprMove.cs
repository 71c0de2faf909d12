/*
 * Floats a UI object up from its start position while fading the sprites and labels under obj in
 * and then out. At the end it hides them, snaps back and sends the message named by next to
 * Target. startMove resets the fade and begins the motion, and Update advances it each frame until
 * the object has risen moveDist.
 */
using UnityEngine;

public class SprMove : MonoBehaviour 
{
	public float moveDist = 100f;
	public float moveSpeed = 100f;
	public GameObject Target;
	public GameObject obj;
	public string next;
	/// <summary>
	/// Local position captured in Start; every run restarts from here, and the distance risen is
	/// measured against it.
	/// </summary>
	private Vector3 savePos;
	
	private bool bMove;
	private bool bAddAlpha = true;
	private float alpha;
	
	// Use this for initialization
	void Start () 
	{
		savePos = gameObject.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (bMove)
		{
			Vector3 pos =gameObject.transform.localPosition; 
			pos.y += Time.deltaTime * moveSpeed;
			gameObject.transform.localPosition = pos;
			// With the defaults of 100 units at 100 per second, the move ends after about one
			// second.
			if (pos.y - savePos.y >= moveDist)
			{
				UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in sprites)
				{
					spr.enabled = false;
				}
				UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
				foreach (UILabel lab in labels)
				{
					lab.enabled = false;
				}
				
				gameObject.transform.localPosition = savePos;
				bMove = false;
				
				if (Target != null)
				{
					Target.SendMessage(next);
				}
			}
			
			
			//FadeIn and FadeOut
			if (bAddAlpha)
			{
				// Fades in at 6 per second, reaching full opacity in about a sixth of a second,
				// then fades out at 0.5 per second. With the defaults, alpha is roughly 0.6 when
				// the move ends and the parts are hidden.
				alpha += Time.deltaTime * 6.0f;
				UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in sprites)
				{
					spr.color = new Color(1.0f, 1.0f, 1.0f, alpha);
				}
				UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
				foreach (UILabel lab in labels)
				{
					// Labels keep their own colour and only their alpha changes, whereas sprites
					// are set to white.
					Color cc = lab.color;
					lab.color = new Color(cc.r, cc.g, cc.b, alpha);
				}
				if (alpha >= 1.0f)
				{
					bAddAlpha = false;
				}
			}
			else
			{
				alpha -= Time.deltaTime * 0.5f;

				if (alpha<0)
				{
					alpha = 0;
				}

				UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in sprites)
				{
					spr.color = new Color(1.0f, 1.0f, 1.0f, alpha);
				}
				
				UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
				foreach (UILabel lab in labels)
				{
					Color cc = lab.color;
					lab.color = new Color(cc.r, cc.g, cc.b, alpha);
				}
			}
			
		}
	}
	
	public void startMove()
	{
		UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
		bAddAlpha = true;
		// Starts from transparent and re-enables everything hidden at the end of the previous run.
		alpha = 0;
		foreach (UISprite spr in sprites)
		{
			spr.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			spr.enabled = true;
		}
		UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
		foreach (UILabel lab in labels)
		{
			Color cc = lab.color;
			lab.color = new Color(cc.r, cc.g, cc.b, alpha);
			lab.enabled = true;
		}
		
		bMove = true;
	}

    void DestoryMe()
    {
        Destroy(gameObject);
    }
}
