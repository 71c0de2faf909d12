/*
 * Old-format state machine node. STState is a flat description that SetData turns into a live node
 * holding a behavior, an action list, a plan and child nodes. Each RunState call steps the node's
 * own behavior, plays its actions, then either runs the active child or asks the plan to pick one.
 * Behavior and plan types are created by reflection from type names, and LoadXML and SaveXML
 * round-trip nested "state" elements.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Globalization;

namespace SmartTree
{
	/// <summary>
	/// Flat settings carrier: SetData reads behavior and plan as type names to instantiate, and
	/// actions as a list name.
	/// </summary>
	public class STState
	{
		public int id;
		
		public string name = string.Empty;
		
		public string behavior = string.Empty;
		
		public string actions = string.Empty;
		
		public string plan = string.Empty;
		
		public bool enable = true;
		
		public int priority;
	}
	
	public class STStateNode
	{	
		public int id;
		
		public string name = string.Empty;
		
		public int priority;
		
		/// <summary>
		/// Set by AddChild; RemoveChild does not clear it.
		/// </summary>
		public STStateNode parentNode;
		
		/// <summary>
		/// The child being run; null means the plan chooses next time it is asked.
		/// </summary>
		public STStateNode curState;
		
		public STBehavior behavior;
		
		public STActionList actions;
		
		public STPlan plan;
		
		public bool enable = true;
		
		/// <summary>
		/// Drives RunState: START, DO and END step the behavior, and BS_IDLE means the node has
		/// finished.
		/// </summary>
		public EBehaviorState state;
		
		public ArrayList childs = new ArrayList();
		
		public STStateNode()
		{
		}
		
		/// <summary>
		/// Also sets the back link; duplicate additions aren't checked.
		/// </summary>
		public void AddChild(STStateNode node)
		{
			childs.Add(node);
			node.parentNode = this;
		}
		
		public void RemoveChild(STStateNode node)
		{
			childs.Remove(node);
		}
		
		/// <summary>
		/// Depth-first, pre-order: each child is checked and then its subtree before the next
		/// sibling, and the first match wins. The node itself is not checked, which is why
		/// STManager.FindNode tests the root first.
		/// </summary>
		public STStateNode FindChild(string name)
		{
			foreach (STStateNode node in childs)
			{
				if (node.name == name)
				{
					return node;
				}
				
				STStateNode child = node.FindChild(name);
				if (child != null)
				{
					return child;
				}
			}
		
			return null;
		}
		
		public STStateNode FindChild(int id)
		{
			foreach (STStateNode node in childs)
			{
				if (node.id == id)
				{
					return node;
				}
				
				STStateNode child = node.FindChild(id);
				if (child != null)
				{
					return child;
				}
			}
		
			return null;
		}
		
		public void ExecutePlan()
		{
			if (plan != null)
			{
				plan.ExecutePlan(this);
			}
		}
		
		public void RunState(float deltaTime)
		{
			//behaviors start or end execute
			if(behavior != null)
			{
				// Each call moves the behavior one step and takes the state it returns; BS_IDLE
				// and any other state leave the behavior untouched.
				switch(state)
				{
				case EBehaviorState.BS_START:
					state = behavior.Start(deltaTime);
					break;
				case EBehaviorState.BS_DO:
					state = behavior.Do(deltaTime);
					break;
				case EBehaviorState.BS_END:
					state = behavior.End(deltaTime);
					break;
				}
			}
			
			//actions execute
			if (actions != null && state != EBehaviorState.BS_IDLE)
			{
				// An action list that reports false ends the node.
				if (actions.Play(deltaTime) == false)
				{
					state = EBehaviorState.BS_IDLE;
				}
			}
			
			// A child that has gone idle isn't rerun; control falls to the plan branch instead.
			if (curState != null && curState.state != EBehaviorState.BS_IDLE)
			{
				curState.RunState(deltaTime);
			}
			else if(childs.Count > 0 && state != EBehaviorState.BS_IDLE)
			{
				if(plan != null)
				{ 
					plan.ExecutePlan(this);
				
					// Example: a root without a behavior using PlanPriority. When its child goes
					// idle, the plan only clears curState, so the root goes idle here;
					// STManager.Execute then calls the plan again, which picks a new child and
					// sets the root back to BS_START.
					if (curState == null && behavior == null)
					{
						//there is no child state and real behavior belongs to the state
						state = EBehaviorState.BS_IDLE;
					}
				}
				else
				{
					state = EBehaviorState.BS_IDLE;
				}
			}
			
			// An empty node ends at once.
			if (behavior == null && actions == null && childs.Count <= 0)
			{
				//the state node has none content
				state = EBehaviorState.BS_IDLE;
			}
		}
		
		public bool IsLeafNode()
		{
			return (childs.Count <= 0);
		}
		
		/// <summary>
		/// Breaks the active child first and drops it, then lets the node's own behavior decide the
		/// new state. With no behavior, the node goes idle only if the child's break left it idle.
		/// Returns whether this node is now idle.
		/// </summary>
		public bool Break()
		{
			bool ret = false;
			
			if (curState != null)
			{
				ret = curState.Break();
				curState = null;
			}
			
			if (behavior != null)
			{
				state = behavior.Break();
			}
			else if (ret == true)
			{
				state = EBehaviorState.BS_IDLE;
			}
			
			return (state == EBehaviorState.BS_IDLE);
		}
		
		/// <summary>
		/// Copies the name fields of the behavior, actions and plan, not their type names.
		/// </summary>
		public STState GetData()
		{
			STState data = new STState();
			
			data.id = this.id;
			
			data.name = this.name;
			
			if (behavior != null)
				data.behavior = behavior.name;
			
			if (actions != null)
				data.actions = actions.name;
			
			if(plan != null)
				data.plan = plan.name;
			
			data.enable = enable;
			
			data.priority = priority;
			
			return data;
		}
		
		/// <summary>
		/// Agent goes to the behavior and the animations to the action list; id and name come
		/// straight from st.
		/// </summary>
		public void SetData(STState st, GameObject agent, Animation[] anim)
		{
			id = st.id;
			
			name = st.name;
			
			SetBehavior(st.behavior, agent);
			
			SetAction(st.actions, anim);
			
			SetPlan(st.plan);
			
			priority = st.priority;
			
			enable = st.enable;
		}
		
		public void SetBehavior(string name, GameObject agent)
		{
			if (name.Length <= 0)
			{
				behavior = null;
				return;
			}
			
			// Example: "SmartTree.PlanPriority" is looked up as
			// "SmartTree.PlanPriority,Assembly-CSharp", so the type must live in that assembly.
			// Empty or unknown names leave behavior null.
			System.Type type = System.Type.GetType(name + ",Assembly-CSharp");
			
			if (type == null)
			{
				behavior = null;
				return;
			}
			
			STBehavior behaviorControl;
			behaviorControl = Activator.CreateInstance(type) as STBehavior;
			behavior = behaviorControl;
			behavior.node = this;
			
			if (agent != null)
			{
				behavior.agent = agent;
			}
		}
		
		/// <summary>
		/// An empty name keeps any existing action list, unlike SetBehavior and SetPlan, which
		/// reset to null.
		/// </summary>
		public void SetAction(string name, Animation[] agent)
		{
			if (name.Length <= 0)
			{
				return;
			}
			
			actions = new STActionList();
			
			actions.name = name;
			
			if (agent != null)
			{
				actions.agent = agent;
			}
		}
		
		/// <summary>
		/// Resolved the same way as SetBehavior; SaveXML writes GetType().FullName, which is the
		/// form this lookup expects.
		/// </summary>
		public void SetPlan(string name)
		{
			if (name.Length <= 0)
			{
				plan = null;
				return;
			}
			
			System.Type type = System.Type.GetType(name + ",Assembly-CSharp");
			
			if (type == null)
			{
				plan = null;
				return;
			}
			
			plan = Activator.CreateInstance(type) as STPlan;
		}
		
		/// <summary>
		/// Fills an STState from the attributes and calls SetData, then restores the behavior, plan
		/// and action names and the actions themselves. Missing id, priority or enable attributes
		/// make Parse throw. Children are created through mgr.AddNode and then load their own
		/// settings.
		/// </summary>
		public void LoadXML(XmlElement node, STManager mgr)
		{
			if (node == null)
				return;
			
			STState st = new STState();
			
			st.name = node.GetAttribute("name");
			
			st.id = int.Parse(node.GetAttribute("id"));
			
			st.priority = int.Parse(node.GetAttribute("priority"));
			
			string act = node.GetAttribute("enable");
			
			st.enable = bool.Parse(act);
			
			XmlElement xbh = node.SelectSingleNode("behavior") as XmlElement;
			
			XmlElement xac = node.SelectSingleNode("actions") as XmlElement;
			
			XmlElement xpl = node.SelectSingleNode("plan") as XmlElement;
			
			if (xbh != null)
			{
				st.behavior = xbh.GetAttribute("type");
			}
			
			if (xac != null)
			{
				st.actions = xac.GetAttribute("name");
			}
			
			if (xpl != null)
			{
				st.plan = xpl.GetAttribute("type");
			}
			
			SetData(st, mgr.agent, mgr.animAgent);
			
			if (xbh != null && behavior != null)
			{
				behavior.name = xbh.GetAttribute("name");
			}
			
			if (xac != null && actions != null)
			{
				XmlNodeList list = xac.SelectNodes("action");
				
				foreach (XmlNode chv in list)
				{
					XmlElement nach = chv as XmlElement;
					
					STAction sa = actions.AddAction(nach.GetAttribute("name"));
					
					// InvariantCulture matches SaveXML, so "0.3" reads the same whatever the
					// machine's locale.
					sa.fadeLength = float.Parse(nach.GetAttribute("fadeTime"), CultureInfo.InvariantCulture);
					
					sa.lastTime = float.Parse(nach.GetAttribute("lastTime"), CultureInfo.InvariantCulture);
					
					sa.playLoop = bool.Parse(nach.GetAttribute("loop"));
				}
			}
			
			if(xpl != null && plan != null)
			{
				plan.name = xpl.GetAttribute("name");
			}
			
			XmlNode xc = node.SelectSingleNode("childs");
			
			if(xc == null)
				return;
			
			XmlNodeList nd = xc.SelectNodes("state");
			
			foreach (XmlNode chd in nd)
			{
				XmlElement nh = chd as XmlElement;
				
				// AddNode gives a temporary id and name that the child's LoadXML then replaces,
				// but usedId still grows by one per child.
				STStateNode child = mgr.AddNode(this);
				
				child.LoadXML(nh, mgr);
			}
		}
		
		/// <summary>
		/// Writes the node's attributes, then optional behavior, actions and plan elements, then
		/// children as "state" elements under "childs".
		/// </summary>
		public void SaveXML(XmlElement node, XmlDocument doc)
		{
			if(node == null)
				return;
			
			node.SetAttribute("id", id.ToString());
			
			node.SetAttribute("name", name);
			
			node.SetAttribute("priority", priority.ToString());
			
			node.SetAttribute("enable", enable.ToString());
			
			if (behavior != null)
			{
				XmlElement xbh = doc.CreateElement("behavior");
				
				// FullName is the form SetBehavior resolves, after it adds the assembly suffix.
				xbh.SetAttribute("type", behavior.GetType().FullName);
				
				xbh.SetAttribute("name", behavior.name);
				
				node.AppendChild(xbh);
			}
			
			// Skipped for an empty action list, so such a node loads back with actions null.
			if (actions != null && actions.actionList.Count > 0)
			{
				XmlElement xac = doc.CreateElement("actions");
				
				xac.SetAttribute("name", actions.name);
				
				node.AppendChild(xac);
				
				foreach (STAction ac in actions.actionList)
				{
					XmlElement nac = doc.CreateElement("action");
					
					nac.SetAttribute("name", ac.animation);
					
					nac.SetAttribute("fadeTime", ac.fadeLength.ToString(CultureInfo.InvariantCulture));
					
					nac.SetAttribute("lastTime", ac.lastTime.ToString(CultureInfo.InvariantCulture));
					
					nac.SetAttribute("loop", ac.playLoop.ToString());
					
					xac.AppendChild(nac);
				}
			}
			
			if (plan != null)
			{
				XmlElement xpl = doc.CreateElement("plan");
				xpl.SetAttribute("type", plan.GetType().FullName);
				xpl.SetAttribute("name", plan.name);
				
				node.AppendChild(xpl);
			}
			
			if (childs.Count > 0)
			{
				XmlElement csps = doc.CreateElement("childs");
				
				foreach (STStateNode chd in childs)
				{
					XmlElement ncds = doc.CreateElement("state");
					
					chd.SaveXML(ncds, doc);
					
					csps.AppendChild(ncds);
				}
				
				node.AppendChild(csps);
			}
		}
	}
}
