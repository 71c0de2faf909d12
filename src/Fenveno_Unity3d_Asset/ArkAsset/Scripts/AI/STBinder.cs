/*
 * Per-frame driver that runs either the old STManager tree or the new STree, chosen by useNew;
 * pausing skips the update, and Break is forwarded to whichever tree is in use.
 */
using UnityEngine;

public class STBinder : MonoBehaviour
{
	public TextAsset textTree;
	
	public GameObject agent;
	
	public Animation[] animAgent;
	
	public bool pause = false;
	
	public SmartTree.STManager mgr = new SmartTree.STManager();
	
	public TextAsset txtFile;
	
	public SmartTree.STree tree = new SmartTree.STree();
	
	public bool useNew = false;
	
	/// <summary>
	/// The new tree is loaded from txtFile even when useNew is false.
	/// </summary>
	void Awake()
	{
		tree.Load(txtFile);
	}
	
	// Use this for initialization
	void Start () 
	{
		if (agent == null)
			agent = gameObject;
		
		if (useNew == false)
		{
			// The agent is set before Load because LoadXML hands mgr.agent to every behavior it
			// creates.
			mgr.agent = this.agent;
			mgr.Load(textTree);
		}
		else
		{
			tree.agent = agent;
		}
	}
	
	public void Pause()
	{
		pause = !pause;
	}
	
	public bool IsPaused()
	{
		return pause;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (pause == true)
			return;
		
		if (useNew == false)
			mgr.Execute();
		else
			tree.Update();
	}
	
	public bool Break()
	{
		if(useNew == false)
			return mgr.Break();
		return tree.Break();
	}
}
