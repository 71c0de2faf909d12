/*
 * One state of a hierarchical behaviour tree that runs against a Unity GameObject agent. Each
 * tick, Update first runs the node's own update and end operation lists. It then either ticks the
 * selected child (curNode) or picks a new one through SelectChild according to plan, and enters
 * any chosen child with DoStart. Start conditions gate which children may be chosen, and end
 * conditions or a timer clear selfActive. Break tears the active branch down from the deepest node
 * upward. Save, Load and CopyFrom move settings, operation lists and children to or from XML or
 * another node.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections;
using UnityEngine;

namespace SmartTree
{
    // Node: base state/sub-node for tree
    public class Node
    {
        // Inspector values
        public string name = "root";
        public Node parent = null;
        public OpList startConditions = null;
        public OpList updateConditions = null;
        public OpList endConditions = null;
        public OpList startActions = null;
        public OpList updateActions = null;
        public OpList endActions = null;
        public OpList breakActions = null;
		/// <summary>
		/// Child nodes held as an untyped list of Node; null for a leaf until AddNode or Load
		/// creates it.
		/// </summary>
		public ArrayList childs = null;
		/// <summary>
		/// The child currently being run; null when nothing has been selected since the last
		/// DoStart, or after selection ran out.
		/// </summary>
		public Node curNode = null;
        public PlanType plan;
        public int priority = 0;
        public int probability = 100;
		/// <summary>
		/// Scratch value for each child, owned by the parent's selection logic. Rand stores the
		/// child's cumulative weight offset, or -1 if it cannot start. Once uses 0 for unused and 1
		/// for used. DoStart resets it to 0 for all children.
		/// </summary>
		public int plan_tmp = 0;
        /// <summary>
        /// When true, IsActive stays true while a child is still running, so the parent waits for
        /// it before it counts as finished.
        /// </summary>
        public bool waitChild = true;
        public bool isTimed = false;
        public bool canBreak = true;
        public int id = 0;
        /// <summary>
        /// Duration in seconds for timed nodes, measured from savedTime, which DoStart sets to
        /// Time.time.
        /// </summary>
        public float lastTime = 0.0f;
        public Group grp = new Group();

        // Runtime values
        public bool selfActive = true;
        public bool childActive = true;
        public float savedTime = 0.0f;

        public Node()
        {
            // plan still has its default value here, so the group takes the title and colour for
            // plan value 0. It is placed at x = 160, y = 0 with a height of 60 for zero entries.
            grp.Reset(plan);
            grp.Reset(0, 0);
            grp.Resize(0);
        }

        // Run-time functions
        // Self-active Version
        public bool Update(GameObject agent)
        {
            // The result is the logical AND of the results from this tick's steps. Because &&
            // short-circuits, once res is false, the later Run, End and child calls written as res
            // && ... are skipped for this tick.
            bool res = true;
            // Run and end
            if( selfActive)
            {
                res = res && Run(agent);
                res = res && End(agent);
            }

            // Looked into childs
            // When self finished, selfActive = false, StateMachine will not go here to update child
            // If is leaf, (this.childs == null), skip.
            if (childs == null || !IsActive())
            {
                // A leaf, or a node that is no longer active, reports no running child, so from
                // here on its IsActive depends only on selfActive.
                childActive = false;
                return res;
            }

            if( childs != null && childActive )
            {
                if( curNode != null ) // selected before
                {
					// The child ticks before its activity is checked, so a child that finishes
					// during this tick is replaced in the same tick.
					res = res && curNode.Update(agent);
                    if( !curNode.IsActive() ) // it is sleeping now.
                    {
                        if( selfActive ) // and parent is not sleeping yet. select again.
                        {
                            // For Sequence, the next child follows the finished one, because
                            // curNode still points at it while SelectChild runs.
                            curNode = SelectChild(agent);
                            if (curNode != null)
                                res = res && curNode.DoStart(agent);  // start another child
                        }
                        else
                        {
                            // Once this node has finished itself, a finished child is not
                            // replaced.
                            curNode = null;
                        }
                    }
                }
                else // not selected before
                {
                    curNode = SelectChild(agent);
					if( curNode != null )
					    res = res && curNode.DoStart(agent);
                }

				// childActive mirrors whether a child is selected, so an exhausted Sequence or a
				// spent Only stops the waiting and IsActive falls back on selfActive.
				childActive = (curNode == null ? false : true);
            }

            return res;
        }

        // Calculate priority, return node will go.
        public Node SelectChild(GameObject agent)
        {
            Node node = null;
            // Unknown plan values fall through to default and return null, which Update treats as
            // no child to run.
            switch (plan)
            {
                case PlanType.Priority:
                    node = Priority(agent);
                    break;
                case PlanType.Sequence:
                    node = Sequence(agent);
                    break;
                case PlanType.SeqLoop:
                    node = SeqLoop(agent);
                    break;
                case PlanType.Rand:
                    node = Rand(agent);
                    break;
                case PlanType.Only:
                    node = Only(agent);
                    break;
                case PlanType.Once:
                    node = Once(agent);
                    break;
                default:
                    break;
            }
            return node;
        }

        public bool IsActive()
        {
            // With waitChild, the node counts as active while either it or its selected child is
            // active; without it, only its own state counts.
            if (waitChild)
                return selfActive || childActive;

            return selfActive;
        }

        // Check if allow to start
        public bool CanStart(GameObject agent)
        {
            // A node without start conditions can always be chosen.
            if (startConditions != null)
                return startConditions.Execute(agent);

            return true;
        }

        public bool DoStart(GameObject agent)
        {
            // init states
            selfActive = true;
            // Restarting clears the child selection and every child's plan_tmp, so Sequence begins
            // again at the first child and Once may pick each child again.
            if (childs != null)
            {
                childActive = true;
                curNode = null;
                foreach (Node nd in childs)
                    nd.plan_tmp = 0;
            }
            if (isTimed)
                savedTime = Time.time;

            // return conditions results
            if (startActions != null)
                return startActions.Execute(agent);

            // Without start actions this returns false, which makes the caller's res false for
            // that tick although the child did start.
            return false;
        }

        // Run
        public bool Run(GameObject agent)
        {
            // Update actions run only when the update conditions pass or are absent, and the
            // result is false if either list returns false.
            bool run = true;

            // update conditions and end last detected action
            if (updateConditions != null)
                run = updateConditions.Execute(agent);

            // update new action
            if (run && updateActions != null)
                run = run && updateActions.Execute(agent);

            return run;
        }


        // priority > end
        public bool End(GameObject agent)
        {
            // Without end conditions, a timed node stays active while less than lastTime seconds
            // have passed since savedTime. For example, lastTime 2 and savedTime 10 keep it active
            // until Time.time reaches 12. An untimed node copies childActive instead, so it ends
            // once its children stop.
            if (endConditions == null)
            {
                if (isTimed)
                    selfActive = (Time.time - savedTime < lastTime);
                else
                    selfActive = childActive;

                // End actions fire only on the tick selfActive turns false, because Update skips
                // Run and End while selfActive is false.
                if( !selfActive && endActions != null )
                    return endActions.Execute(agent);

                return true;
            }

            // End conditions are always evaluated. For a timed node, selfActive is cleared only if
            // they hold while still within lastTime; once the time has run out, this returns false
            // and selfActive is not cleared here.
            bool end = true;

            // 2008-1-20: sometime is not time-out to update.
            // Old value, but retvar = true, for end-event
            if( isTimed )
                end = ( Time.time - savedTime < lastTime );

            // run end conditions and actions
            if ( endConditions.Execute(agent) && end )
            {
                selfActive = false;
                if (endActions != null)
                    end = endActions.Execute(agent);
            }

            return end;
        }

        // Operate
        public Node FindChild(int id)
        {
            // Searches direct children first and only then recurses into each child in list order,
            // so a first-level match wins over a deeper one; this node's own id is not compared.
            if (childs == null || childs.Count < 1)
                return null;

            foreach (Node nd in childs)
            {
                if (nd.id == id)
                    return nd;
            }

            Node found = null;
            foreach (Node nd in childs)
            {
                found = nd.FindChild(id);
                if (found != null)
                    break;
            }

            return found;
        }

        // For find the node for add child from editor
        public Node FindChild(string name)
        {
            // Same search order as the id version, matching on name; with duplicate names, the
            // first match in that order is returned.
            if (childs == null || childs.Count < 0)
                return null;

            foreach (Node nd in childs)
            {
                if (nd.name == name)
                    return nd;
            }

            Node found = null;
            foreach (Node nd in childs)
            {
                found = nd.FindChild(name);
                if (found != null)
                    break;
            }

            return found;
        }

        public void AddNode(Node nd)
        {
            if (childs == null)
                childs = new ArrayList();
            childs.Add(nd);
            // Positions the new child's group one column to the right of this node's group.
            nd.grp.Reset(grp.rectGrp.x, grp.rectGrp.y);
        }

        public void RemoveNode(Node nd)
        {
			if(childs != null)
            	childs.Remove(nd);
        }

        public Node Priority(GameObject agent)
        {
            Node node = null;

            // Takes the first child that can start and replaces it only with a later startable
            // child of strictly higher priority. Ties therefore go to the earlier child: with
            // priorities 1, 3, 3 all startable, the second child wins. A later child's start
            // conditions run only when its priority is higher.
            foreach (Node nd in childs)
            {
                if (node == null)
                {
                    // Condition test
                    bool bRzb = nd.CanStart(agent);

                    if (bRzb)
                        node = nd;
                }
                else
                {
                    if (node.priority < nd.priority && nd.CanStart(agent))
                        node = nd;
                }
            }

            return node;
        }

        public Node Sequence(GameObject agent)
        {
            Node node = null;

            int idx = 0;
            // Resumes after the current child; IndexOf returns -1 for a node not in the list,
            // which makes the scan start at 0.
            if (curNode != null)
            {
                idx = childs.IndexOf(curNode);
                idx++;
            }

            // Returns null once no child from idx onward can start, which ends the sequence.
            for (int i = idx; i < childs.Count; i++)
            {
                Node nd = childs[i] as Node;
                if (nd.CanStart(agent))
                {
                    node = nd;
                    break;
                }
            }

            return node;
        }

        public Node SeqLoop(GameObject agent)
        {
            Node node = Sequence(agent);

            // When the sequence is exhausted, wraps around to the first startable child from the
            // start of the list.
            if (node == null)
            {
                for (int i = 0; i < childs.Count; i++)
                {
                    Node nd = childs[i] as Node;
                    if (nd.CanStart(agent))
                    {
                        node = nd;
                        break;
                    }
                }
            }

            return node;
        }

        public Node Rand(GameObject agent)
        {
            int count = 0;
            int ID = 0;

            // Each startable child gets the running total as plan_tmp and adds its probability to
            // it. Three startable children with probability 100 get 0, 100 and 200, for a count of
            // 300. Children that cannot start get -1 and add nothing.
            foreach (Node nd in childs)
            {
                if (nd.CanStart(agent))
                {
                    nd.plan_tmp = count;
                    count += nd.probability;
                    ID++;
                }
                else
                {
                    nd.plan_tmp = -1;
                }
            }

            // No startable child, or only zero weights, selects nothing.
            if (count == 0 || ID < 1)
                return null;

            // With a single candidate, the random draw is skipped and that candidate is returned.
            if (ID < 2)
            {
                foreach (Node nd in childs)
                {
                    if (nd.plan_tmp != -1)
                        return nd;
                }
                return null;
            }

            int rnd = UnityEngine.Random.Range(0, count);

            // Guesses a list index from the draw, with Math.Min keeping it within the list. With
            // count 300 and ID 3, step is 150, so rnd 170 gives n = 1; that child's range of 100
            // to 200 contains 170, so it is returned unchanged.
            int step = count / (ID - 1);
            int n = step > 0 ? Math.Min(rnd / step, childs.Count - 1) : 0;
            Node node = childs[n] as Node;
            // If the guessed child cannot start, the list is scanned for a candidate whose range
            // strictly contains rnd.
            if (node.plan_tmp == -1)
            {
                foreach (Node nd in childs)
                {
                    if (nd.plan_tmp != -1
                        && rnd > nd.plan_tmp
                        && rnd < nd.plan_tmp + nd.probability)
                    {
                        node = nd;
                        break;
                    }
                }
            }
            else
            {
                // A draw below the guessed child's range walks back toward the start, and a draw
                // above it walks forward; each walk stops at the first candidate on the matching
                // side of rnd.
                if (rnd < node.plan_tmp)
                {
                    for (int i = n - 1; i >= 0; i--)
                    {
                        node = childs[i] as Node;
                        if (node.plan_tmp != -1 && rnd > node.plan_tmp)
                            break;
                    }
                }
                else if (rnd > node.plan_tmp + node.probability)
                {
                    for (int i = n + 1; i < childs.Count; i++)
                    {
                        node = childs[i] as Node;
                        if (node.plan_tmp != -1
                            && rnd < node.plan_tmp + node.probability)
                            break;
                    }
                }
            }

            return node;
        }

        public Node Only(GameObject agent)
        {
            Node node = null;
            // Chooses only while nothing has been selected since DoStart, so one random child runs
            // and the node then has no further child.
            if( curNode == null)
                node = Rand(agent);

            return node;
        }

        public Node Once(GameObject agent)
        {
            Node node = null;

            // Starts at a random index and scans forward to the end, then from the start up to
            // that index. It takes the first child that can start and is unused (plan_tmp 0).
            int rnd = UnityEngine.Random.Range(0, childs.Count);

            node = childs[rnd] as Node;
            if (!node.CanStart(agent) || node.plan_tmp != 0)
            {
                node = null;
                for( int i = rnd + 1; i < childs.Count; i++ )
                {
                    node = childs[i] as Node;
                    if (node.CanStart(agent) && node.plan_tmp == 0)
                        break;
                    node = null;
                }

                if (node == null)
                {
                    for (int i = 0; i < rnd; i++)
                    {
                        node = childs[i] as Node;
                        if (node.CanStart(agent) && node.plan_tmp == 0)
                            break;
                        node = null;
                    }
                }
            }

			// Marks the chosen child as used until the next DoStart resets plan_tmp.
			if( node != null )
            	node.plan_tmp = 1;

            return node;
        }

        // Break
        // Return: break is okey
        public bool Break(GameObject agent)
        {
            // I can break
            if (canBreak)
            {
                // Breaks the running child first, so a branch breaks from the deepest node upward.
                // If any node below refuses, this node keeps its state and its break actions do
                // not run.
                bool bRet = true;

                if (curNode != null)
                    bRet &= curNode.Break(agent);

                if (bRet)
                {
                    if (isTimed)
                        savedTime = 0;
                    selfActive = false;
                    childActive = false;
                    curNode = null;
                }

                if (bRet && breakActions != null)
                    bRet &= breakActions.Execute(agent);

                return bRet;
            }

            // A node with canBreak false refuses, and its whole branch keeps running.
            return false;
        }

        // Save to XML Document
        public void Save(XmlElement elem, XmlDocument doc)
        {
            // Booleans are written by ToString as True or False, which Load's bool.Parse reads
            // back. lastTime uses the invariant culture, so it reloads the same on any locale.
            elem.SetAttribute("id", id.ToString());
            elem.SetAttribute("name", name);
            elem.SetAttribute("waitChild", waitChild.ToString());
            elem.SetAttribute("canBreak", canBreak.ToString());
            elem.SetAttribute("plan", plan.ToString());
            elem.SetAttribute("priority", priority.ToString());
            elem.SetAttribute("probability", probability.ToString());
            elem.SetAttribute("isTimed", isTimed.ToString());
            elem.SetAttribute("lastTime", lastTime.ToString(CultureInfo.InvariantCulture));

            XmlElement elemGrp = doc.CreateElement("group");
            grp.Save(elemGrp, doc);
            elem.AppendChild(elemGrp);

            // Operation lists are written only when they exist and hold at least one op; on Load,
            // an absent element leaves that list unset.
            if (startConditions != null && startConditions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("startConditions");
                startConditions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            if (updateConditions != null && updateConditions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("updateConditions");
                updateConditions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            if (endConditions != null && endConditions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("endConditions");
                endConditions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            if (startActions != null && startActions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("startActions");
                startActions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            if (updateActions != null && updateActions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("updateActions");
                updateActions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            if (endActions != null && endActions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("endActions");
                endActions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            if (breakActions != null && breakActions.ops.Count > 0)
            {
                XmlElement elemTemp = doc.CreateElement("breakActions");
                breakActions.Save(elemTemp, doc);
                elem.AppendChild(elemTemp);
            }

            // Children are written recursively as node elements in list order, and Load reads them
            // back in the same order.
            if (childs != null && childs.Count > 0)
            {
                XmlElement elemChilds = doc.CreateElement("childs");

                foreach (Node nd in childs)
                {
                    XmlElement elemNode = doc.CreateElement("node");
                    nd.Save(elemNode, doc);
                    elemChilds.AppendChild(elemNode);
                }

                elem.AppendChild(elemChilds);
            }
        }

        // Load from XML Document
        public void Load(XmlElement elem, STree tree)
        {
            // Each attribute written by Save must be present. int.Parse, bool.Parse and Enum.Parse
            // throw on a missing or malformed value, and plan must match a PlanType name exactly,
            // including case.
            id = int.Parse(elem.GetAttribute("id"));
            name = elem.GetAttribute("name");
            waitChild = bool.Parse(elem.GetAttribute("waitChild"));
            canBreak = bool.Parse(elem.GetAttribute("canBreak"));
            plan = (PlanType)Enum.Parse(typeof(PlanType), elem.GetAttribute("plan"));
            priority = int.Parse(elem.GetAttribute("priority"));
            probability = int.Parse(elem.GetAttribute("probability"));
            isTimed = bool.Parse(elem.GetAttribute("isTimed"));
            lastTime = float.Parse(elem.GetAttribute("lastTime"), CultureInfo.InvariantCulture);

            XmlElement elemGrp = elem.SelectSingleNode("group") as XmlElement;
            grp.Load(elemGrp);

            XmlElement elemStartConditions = elem.SelectSingleNode("startConditions") as XmlElement;
            if (elemStartConditions != null)
            {
                startConditions = new OpList();
                startConditions.Load(elemStartConditions, tree);
            }

            XmlElement elemUpdateConditions = elem.SelectSingleNode("updateConditions") as XmlElement;
            if (elemUpdateConditions != null)
            {
                updateConditions = new OpList();
                updateConditions.Load(elemUpdateConditions, tree);
            }

            XmlElement elemEndConditions = elem.SelectSingleNode("endConditions") as XmlElement;
            if (elemEndConditions != null)
            {
                endConditions = new OpList();
                endConditions.Load(elemEndConditions, tree);
            }

            XmlElement elemStartActions = elem.SelectSingleNode("startActions") as XmlElement;
            if (elemStartActions != null)
            {
                startActions = new OpList();
                startActions.Load(elemStartActions, tree);
            }

            XmlElement elemUpdateActions = elem.SelectSingleNode("updateActions") as XmlElement;
            if (elemUpdateActions != null)
            {
                updateActions = new OpList();
                updateActions.Load(elemUpdateActions, tree);
            }

            XmlElement elemEndActions = elem.SelectSingleNode("endActions") as XmlElement;
            if (elemEndActions != null)
            {
                endActions = new OpList();
                endActions.Load(elemEndActions, tree);
            }

            XmlElement elemBreakActions = elem.SelectSingleNode("breakActions") as XmlElement;
            if (elemBreakActions != null)
            {
                breakActions = new OpList();
                breakActions.Load(elemBreakActions, tree);
            }

            XmlElement elemChilds = elem.SelectSingleNode("childs") as XmlElement;
            if (elemChilds != null)
            {
                // Replaces any existing child list with a fresh one. Each node element becomes a
                // node through tree.CreateNode, called with this node as argument, and is then
                // loaded recursively.
                childs = new ArrayList();
                XmlNodeList nodes = elemChilds.SelectNodes("node");
                foreach (XmlNode node in nodes)
                {
                    XmlElement elemNode = node as XmlElement;
                    Node nd = tree.CreateNode(this);
                    nd.Load(elemNode, tree);
                }
            }
        }

        public void CopyFrom(Node src)
        {
            // Copies settings and operation lists, but not id, name, children or the group's
            // position.
            waitChild = src.waitChild;
            canBreak = src.canBreak;
            plan = src.plan;
            priority = src.priority;
            probability = src.probability;
            isTimed = src.isTimed;
            lastTime = src.lastTime;

            // The group's title and colour are re-derived from the copied plan.
            grp.Reset(plan);

            // Each list present in src gets a new OpList filled by OpList.CopyFrom; a list absent
            // in src leaves this node's current list as it is.
            if (src.startConditions != null)
            {
                startConditions = new OpList();
                startConditions.CopyFrom(src.startConditions);
            }

            if (src.updateConditions != null)
            {
                updateConditions = new OpList();
                updateConditions.CopyFrom(src.updateConditions);
            }

            if (src.endConditions != null)
            {
                endConditions = new OpList();
                endConditions.CopyFrom(src.endConditions);
            }

            if (src.startActions != null)
            {
                startActions = new OpList();
                startActions.CopyFrom(src.startActions);
            }

            if (src.updateActions != null)
            {
                updateActions = new OpList();
                updateActions.CopyFrom(src.updateActions);
            }

            if (src.endActions != null)
            {
                endActions = new OpList();
                endActions.CopyFrom(src.endActions);
            }

            if (src.breakActions != null)
            {
                breakActions = new OpList();
                breakActions.CopyFrom(src.breakActions);
            }
        }
    }
}
