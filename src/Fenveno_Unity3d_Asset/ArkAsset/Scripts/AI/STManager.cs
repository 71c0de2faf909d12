/*
 * Owns an old-format tree of STStateNode. It hands out ids as nodes are added, tracks the node
 * last added or removed around, and runs the tree once per Execute. Load and Save round-trip the
 * tree as XML under a top-level "root" element.
 */
using UnityEngine;
using System.Xml;

namespace SmartTree
{
	public class STStyle
	{
		
	}
	
	public class STManager
	{
		public STStateNode root = new STStateNode();

		public GameObject agent;
		
		public Animation[] animAgent;
		
		public STStyle style = new STStyle();
		
		/// <summary>
		/// Starts at 1, and AddNode increments before assigning, so the first added child gets id
		/// 2. Loading restores the saved value, but every child LoadXML creates also goes through
		/// AddNode, so usedId ends up at the saved value plus the number of children loaded.
		/// </summary>
		public int usedId = 1;
		
		public STManager()
		{
		}
		
		/// <summary>
		/// The new child is appended, given id ++usedId and name "state"+id, and becomes curNode.
		/// </summary>
		public STStateNode AddNode(STStateNode node)
		{
			STStateNode child = new STStateNode();
			node.AddChild(child);
			
			usedId ++;
			
			child.id = usedId;
			
			child.name = "state" + usedId;
			
			curNode = child;
			
			return child;
		}
		
		/// <summary>
		/// The root or a detached node is ignored; curNode moves to the parent, and the removed
		/// node keeps its parentNode link.
		/// </summary>
		public void RemoveNode(STStateNode node)
		{
			if(node == null || node.parentNode == null)
				return;
			
			curNode = node.parentNode;
			node.parentNode.RemoveChild(node);
		}
		
		/// <summary>
		/// States run first; the root's plan is then asked again in the same frame, so a root that
		/// went idle because its child ended can pick a new child at once.
		/// </summary>
		public void Execute()
		{
			root.RunState(Time.deltaTime);
			root.ExecutePlan();
		}
		
		//find a node by name or by index
		public STStateNode FindNode(int id)
		{
			if (root.id == id)
				return root;
			
			return root.FindChild(id);
		}
		
		public STStateNode FindNode(string name)
		{
			if (root.name == name)
				return root;
			
			return root.FindChild(name);
		}
		
		public STStateNode curNode;
		
		public bool Break()
		{
			return root.Break();
		}
		
		/// <summary>
		/// Null or empty text returns false, as does a document without a top-level "root"; LoadXml
		/// and int.Parse exceptions are not caught.
		/// </summary>
		public bool Load(TextAsset txt)
		{
			if(txt!=null && txt.text.Length > 0)
			{
				XmlDocument doc = new XmlDocument();
				
				doc.LoadXml(txt.ToString());
			
				XmlElement xmlRoot = doc.SelectSingleNode("root") as XmlElement;
				
				if(xmlRoot == null)
					return false;
				
				usedId = int.Parse(xmlRoot.GetAttribute("usedId"));
				
				root.LoadXML(xmlRoot, this);
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Overwrites Application.dataPath/Resources/&lt;filename&gt;.txt; returns false whether or
		/// not the write succeeded.
		/// </summary>
		public bool Save(string filename)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlElement root = doc.CreateElement("root");
			doc.AppendChild(root);
			
			root.SetAttribute("usedId", usedId.ToString());
			
			this.root.SaveXML(root, doc);
			
			string pat = Application.dataPath + "/Resources/" + filename + ".txt";
			
			System.IO.FileStream fos = new System.IO.FileStream(pat, System.IO.FileMode.Create);
			
			doc.Save(fos);
			
			fos.Flush();
			
			fos.Close();
			
			return false;
		}
	}
}
