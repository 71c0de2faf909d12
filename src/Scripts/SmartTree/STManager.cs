/*
 * Owns a root STStateNode and the agent it drives, and adds and finds nodes beneath that root.
 * Execute ticks the tree once per call. Load and Save move the tree to and from XML under a
 * SmartTree element, which holds the name, saveId as usedId, and the root's state element.
 */
using UnityEngine;
using System.IO;
using System.Xml;

namespace SmartTree
{
	public class STManager 
	{
		public string		name = string.Empty;			
		public GameObject	agent;
		public Animation[] 	animAgent;
		public STStateNode	rootNode = new STStateNode();
		public int			saveId;

		public STManager()
		{
		}

		public STStateNode AddNode(STStateNode parent)
		{
			STStateNode nd = new STStateNode();
			// A null parent attaches the new node directly under the root.
			if (parent != null)
				parent.AddChild(nd);
			else
				rootNode.AddChild(nd);

			return nd;
		}

        public STStateNode AddNode()
        {
            return AddNode(null);
        }

		public STStateNode FindNode(string name)
		{
			return rootNode.FindChild(name);
		}

        public STStateNode FindNode(int id)
        {
            // Id 0 refers to the root itself; other ids are searched among its descendants.
            if (id == 0)
                return rootNode;

			return rootNode.FindChild(id);
		}

		public void Execute()
		{
			// An idle root is moved to BS_START before ticking, so the tree starts over each time
			// it goes idle.
			if (rootNode.state == EBehaviorState.BS_IDLE)
				rootNode.state = EBehaviorState.BS_START;

			rootNode.RunState(Time.deltaTime);
		}

        public void Load(TextAsset txt)
        {
            // Null or empty text leaves the manager unchanged; XML without a SmartTree element
            // returns after parsing and changes nothing.
            if (txt != null && txt.text.Length > 0)
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(txt.ToString());

                XmlElement elemBehav = xdoc.SelectSingleNode("SmartTree") as XmlElement;
                if (elemBehav == null)
                    return;

                saveId = int.Parse(elemBehav.GetAttribute("usedId"));
                name = elemBehav.GetAttribute("name");

                XmlElement elemState = elemBehav.SelectSingleNode("state") as XmlElement;
                rootNode.LoadXML(elemState, this);
            }
        }

		public void Save(string filename)
		{
			XmlDocument xdoc = new XmlDocument();
			XmlElement elemBehav = xdoc.CreateElement("SmartTree");
			xdoc.AppendChild(elemBehav);
            elemBehav.SetAttribute("usedId", saveId.ToString());
            elemBehav.SetAttribute("name", name);

			XmlElement elemState = xdoc.CreateElement("state");
			rootNode.SaveXML(elemState, xdoc);
			elemBehav.AppendChild(elemState);

            // write file
            string dir = Application.dataPath + "/SmartTree/Resources/" + filename + ".txt";
            // Writes to the file name plus .txt in SmartTree/Resources under Application.dataPath;
            // FileMode.Create overwrites an existing file.
            FileStream stm = new FileStream(dir, FileMode.Create);
            xdoc.Save(stm);
            stm.Flush();
            stm.Close();
		}

		public bool Break()
		{
			return rootNode.Break();
		}
	}
}
