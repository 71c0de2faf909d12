/*
 * Holds editor state for both tree formats. New builds a fresh XML skeleton for the new STree
 * format. The remaining members are public fields for layout, selection, the old-format STManager
 * and animation preview.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

using SmartTree;

public class STEditor : MonoBehaviour 
{
	public List<Color> colorMap;
	
	public string m_strTreeName;
	
	//useing new tree data
	public STree tree = new STree();
	
	public bool useNew = false;
	
	//useing old tree data
	public STManager mgr = new STManager();
	
	public XmlDocument doc = new XmlDocument();

	public XmlElement root;

	public XmlElement rootNode;

	private int id;

	private int _UsedId;
	
	/// <summary>
	/// Renames the tree and its root, then replaces doc with a new document: a declaration, a
	/// SmartTree element with usedId "0" and the given name, and one empty State element that
	/// rootNode points to. The tree's existing children are left as they are.
	/// </summary>
	public void New(string name)
	{
		tree.name = name;
		
		tree.root.name = "root";
		
		doc = new XmlDocument();
		
		XmlDeclaration decl = doc.CreateXmlDeclaration("1.0","UTF-8","yes");
		doc.AppendChild(decl);
		
		root = doc.CreateElement("SmartTree");
		doc.AppendChild(root);
		
		root.SetAttribute("usedId","0");
		root.SetAttribute("name",name);
		
		XmlElement CodeEl = doc.CreateElement("State");
		
		rootNode = CodeEl;
		
		root.AppendChild(CodeEl);
	}
	
	//for old 
	public Vector2 positionInspector;
	
	public Vector2 positionPane;
	
	public Vector2 sizePane;
	
	public Vector2 positionTool;
	
	public Vector2 sizeTool;
	
	public int showPane = 0;
	
	public Vector2 off;
	
	public int curStIdx = 0;
	
	public bool dirt = false;
	
	public List<Rect> rectList = new List<Rect>();
	
	/// <summary>
	/// The root's rectangle defaults to 100 by 40 at the origin.
	/// </summary>
	public Rect rectRoot = new Rect(0,0,100,40);
	
	public Texture2D border;
	
	public bool show = true;
	
	public Vector2 posListAction;
	
	public Vector2 posPetAction;
	
	public Vector2 posPlanAction;
	
	public string editClipName;
	
	public AnimationClip editClip;
	
	public STState m_State;
	
	public STAction m_Action;
	
	public STStateNode lastNode;
	
	public TextAsset textTree;
	
	public int selectedKeyframe = 0;
	
	public int selectedCurve = 0;
	
	public float updateDelta = 0.02f;
	
	public float elapsed = 0.02f;
	
	public float playProgress = 0.02f;
	
	//for new
	public Value m_var;
	
	public Value m_enum;
	
	public Node m_node;
	
	public Operation m_ops;
}
