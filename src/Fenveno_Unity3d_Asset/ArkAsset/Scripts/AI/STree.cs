/*
 * Holds a new-format tree: a root Node, an id counter, and three name-to-ValData lists that
 * operands resolve against (user variables, system values and enums). The constructor prepares the
 * operation table and registers the time, elapsed and frame values. Update refreshes those values
 * and then updates the root, starting it first if it is inactive. Load and Save round-trip a
 * "SmartTree" document with vars, enums and root children.
 */
using System.Xml;
using System.Collections;
using System.IO;

using UnityEngine;

namespace SmartTree
{	
	public class STree
	{
		public GameObject agent;
		
		public string name = "no name";
		
		public Node root = new Node();
		
		public ValList valVars = new ValList();
		
		public ValList sysVars = new ValList();
		
		public ValList valEnums = new ValList();
		
		/// <summary>
		/// Registered by reference in sysVars; Update writes into these objects instead of
		/// replacing them, so every Value bound to them sees the current frame's numbers.
		/// </summary>
		public ValData sysTime = new ValData();
		public ValData sysElapsed = new ValData();
		public ValData sysFrame = new ValData();
		
		public int usedId;
		
		/// <summary>
		/// OpCode.Init runs here so any Operation loaded into this tree can execute.
		/// </summary>
		public STree()
		{
			OpCode.Init();
			sysVars.Set("time", sysTime);
			sysVars.Set("elapsed", sysElapsed);
			sysVars.Set("frame", sysFrame);
			
			root.childs = new ArrayList();
		}
		
		/// <summary>
		/// System values are refreshed before any node runs; for example, frameCount 120 becomes
		/// the "frame" value 120 seen by every operation this frame.
		/// </summary>
		public bool Update()
		{
			sysTime.FltVal = Time.time;
			sysElapsed.FltVal = Time.deltaTime;
			sysFrame.IntVal = Time.frameCount;
			
			if (root.IsActive() == false)
			{
				root.DoStart(agent);
			}
			
			return root.Update(agent);
		}
		
		public Node AddNode()
		{
			return AddNode(root);
		}
		
		/// <summary>
		/// A null parent logs an error and returns null. Otherwise the node gets id ++usedId and
		/// name "node"+id, for example "node5" when usedId was 4.
		/// </summary>
		public Node AddNode(Node parent)
		{
			if(parent == null)
			{
				Debug.LogError("SmartTree Add Node error");
				return null;
			}
			
			Node node = new Node();
			
			usedId ++;
			
			node.id = usedId;
				
			node.name = "node" + usedId;
			
			node.parent = parent;
			
			parent.AddNode(node);
			
			return node;
		}
		
		/// <summary>
		/// Unlike AddNode, this sets no id or name and leaves usedId unchanged; parent must not be
		/// null.
		/// </summary>
		public Node CreateNode(Node parent)
		{
			Node node = new Node();
			node.parent = parent;
			
			parent.AddNode(node);
			
			return node;
		}
		
		/// <summary>
		/// The root or a node without a parent is ignored; the parent link is cleared before the
		/// node is removed from its parent.
		/// </summary>
		public void RemoveNode(Node node)
		{
			if (node == null || node.parent == null)
			{
				return;
			}
			
			Node parent = node.parent;
			node.parent = null;
			parent.RemoveNode(node);
		}
		
		//find a node by name or by index
		public Node FindNode(int id)
		{
			// Id 0 always means the root, whatever root.id holds.
			if(id == 0)
				return root;
			
			return root.FindChild(id);
		}
		
		public Node FindNode(string name)
		{
			// "root" always returns the root, so a child named "root" can't be reached by name
			// here.
			if(name=="root")
				return root;
			
			return root.FindChild(name);
		}
		
		public bool Break()
		{
			return root.Break(agent);
		}
		
		public bool Switch(int id)
		{
			return false;
		}
		
		public bool Switch(string name)
		{
			return false;
		}
		
		/// <summary>
		/// The id and a name such as "walk(copy7)" (src "walk", usedId 6) are set before
		/// Node.CopyFrom runs. With child true, descendants are copied recursively, each taking the
		/// next id, parent before children.
		/// </summary>
		public Node Copy(Node src, bool child)
		{
			if (src == null)
			{
				return null;
			}
			
			Node dst = new Node();
			
			usedId ++;
			
			dst.id = usedId;
				
			dst.name = src.name + "(copy" + usedId + ")";
			
			dst.CopyFrom(src);
			
			if(child == true && src.childs != null)
			{
				foreach(Node c in src.childs)
				{
					Node t = Copy(c, child);
					t.parent = dst;
					dst.AddNode(t);
				}
			}
			
			return dst;
		}
		
		/// <summary>
		/// Variables and enums load before the root, so any Value.Setup run during the root's load
		/// can find them by name. Null or empty text, or a missing SmartTree element, returns
		/// false; a missing usedId attribute makes int.Parse throw.
		/// </summary>
		public bool Load(TextAsset txt)
		{
			if(txt!=null && txt.text.Length > 0)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(txt.ToString());
			
				XmlElement root = doc.SelectSingleNode("SmartTree") as XmlElement;
				
				if(root == null)
					return false;
				
				usedId = int.Parse(root.GetAttribute("usedId"));
				
				name = root.GetAttribute("name");
				
				XmlElement xvar = root.SelectSingleNode("vars") as XmlElement;
				valVars.Load(xvar);
				
				XmlElement xenm = root.SelectSingleNode("enums") as XmlElement;
				valEnums.Load(xenm);
				
				XmlElement xrt = root.SelectSingleNode("root") as XmlElement;

				this.root.Load(xrt, this);
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Overwrites Application.dataPath/SmartTree/Resources/&lt;filename&gt;.txt and always
		/// returns false. System values are not written because the constructor rebuilds them.
		/// </summary>
		public bool Save(string filename)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlElement root = doc.CreateElement("SmartTree");
			doc.AppendChild(root);
			
			root.SetAttribute("usedId", usedId.ToString());
			
			root.SetAttribute("name", name);
			
			XmlElement xvar = doc.CreateElement("vars");
			valVars.Save(xvar, doc);
			root.AppendChild(xvar);
			
			XmlElement xenm = doc.CreateElement("enums");
			valEnums.Save(xenm, doc);
			root.AppendChild(xenm);
			
			XmlElement xrt = doc.CreateElement("root");
			this.root.Save(xrt, doc);
			root.AppendChild(xrt);
			
			string pat = Application.dataPath + "/SmartTree/Resources/" + filename + ".txt";
			
			FileStream fos = new FileStream(pat, FileMode.Create);
			
			doc.Save(fos);
			
			fos.Flush();
			
			fos.Close();
			
			return false;
		}
	}
}
