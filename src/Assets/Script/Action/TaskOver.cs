/*
 * Plays a short star animation over a full-screen texture to announce a finished task or a
 * level-up. Play picks the image from nShowPro, shows the texture and spawns the first of three
 * star prefabs. Update spawns the other two at 0.3 second intervals, then destroys each star once
 * its animation component has been disabled. After the third star is gone and a further second has
 * passed, the texture is hidden. If bShowLevelup is set, the sequence then starts again with the
 * level-up image. The instance registered in Awake is reached through Instance().
 */
using UnityEngine;

public class TaskOver : MonoBehaviour {

    private bool bShow=false;
        private int playNum=0;
        public UITexture tex;
        public bool bShowLevelup;
        public int nShowPro;
        /// <summary>
        /// One slot per star, filled in order by playNum and set back to null when that star is
        /// destroyed.
        /// </summary>
        private UISpriteAnimation[] StarAni=new UISpriteAnimation[3];
        private Vector3[] StarPos=new Vector3[3]{new Vector3(-119f, 12f, -10f),new Vector3(123f,32f,-10f),new Vector3(0f,-30f,-10f)};
        
        /// <summary>
        /// Set in Awake, so the most recently awakened instance is the one returned by Instance().
        /// </summary>
        public static TaskOver g_TaskOver=null;
        void Awake()
        {
            TaskOver.g_TaskOver = this;
        }
	void Start () {
            // The material is cloned so that swapping _MainTex in Play changes only this texture,
            // not every widget sharing the original material.
            Material mat = Instantiate(tex.material) as Material;
            tex.material = mat;
            tex.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        if (bShow)
        {
            // playNum counts the stars spawned so far; Play spawns star 0 at time 0, so stars 1
            // and 2 appear about 0.3 s and 0.6 s later and playNum ends at 3.
            if (playNum <= 2)
            {
                if (GetRunTime()>0.3f)
                {
                    GameObject prefab = Resources.Load("Prefabs/UIPre/Star") as GameObject;
                    GameObject obj = (GameObject)Instantiate(prefab);
                    obj.transform.parent=  this.gameObject.transform;
                    obj.transform.localPosition = StarPos[playNum];

                    obj.transform.localScale = new Vector3(1f, 1f, 1f);
                    StarAni[playNum] = obj.GetComponent<UISpriteAnimation>();
                    StarAni[playNum].enabled = true;
                    playNum++;
                    SetRunTime();
                }
                
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (StarAni[i] != null)
                    {
                        // A star is treated as finished when its animation component is no longer
                        // enabled.
                        if (StarAni[i].enabled == false)
                        {
                            Destroy(StarAni[i].gameObject);
                            StarAni[i] = null;
                            if (i == 2)
                            {
                                // Restarts the timer when the last star is removed, so the
                                // one-second hold below is counted from that moment.
                                SetRunTime();
                            }
                        }
                    }
                    else
                    {
                        if (i == 2)
                        {
                            if (GetRunTime() > 1f)
                            {
                                // bShow must be cleared before calling Play again, because Play
                                // does nothing while a sequence is showing.
                                bShow = false;
                                tex.enabled = false;
                                if (bShowLevelup)
                                {
                                    TaskOver.Instance().nShowPro = 2;
                                    TaskOver.Instance().Play();
                                    bShowLevelup = false;
                                }
                            }
                        }
                    }
                }
            }
        }
	}
    public static TaskOver Instance()
    {
        return TaskOver.g_TaskOver;
    }
    private float StateStartTime;
    private float GetRunTime() { return Time.time - StateStartTime; }
    private void SetRunTime() { StateStartTime = Time.time; }
    public void Play()
    {
        // Calls made while a sequence is already running are ignored, not queued.
        if (bShow == false)
        {
            bShow = true;
            tex.enabled = true;
            playNum=0;

            Texture texture;
            // Values other than 1 and 2 keep whatever texture the material already has.
            if (nShowPro == 1)
            {
                texture = Resources.Load("Texture/Background/TaskOver") as Texture;
                tex.material.SetTexture("_MainTex", texture);
            }
            else if (nShowPro == 2)
            {
                texture = Resources.Load("Texture/Background/leveup") as Texture;
                tex.material.SetTexture("_MainTex", texture);
                bShowLevelup = false;
            }

            GameObject prefab = Resources.Load("Prefabs/UIPre/Star") as GameObject;
            GameObject obj = (GameObject)Instantiate(prefab);
            obj.transform.parent = this.gameObject.transform;
            obj.transform.localPosition = StarPos[playNum];

            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            StarAni[playNum] = obj.GetComponent<UISpriteAnimation>();
            StarAni[playNum].enabled = true;
            playNum++;
            
            
            SetRunTime();
        }
    }
}
