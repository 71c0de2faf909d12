/*
 * Base class for a behaviour tied to a state node. The public Start, Do, End and Break methods
 * forward to virtual hooks that each return the next EBehaviorState. By default, a behaviour goes
 * from start to do, ends after one Do and then returns to idle. STBehIdle overrides OnDo so it
 * stays in the do state indefinitely. Only the name is read from or written to XML, because the
 * private load and save hooks do nothing.
 */
using UnityEngine;
using System;
using System.Xml;

namespace SmartTree
{
    // STBehavior
    [Serializable]
    public class STBehavior
    {
        // Inspector values
        public string name;
	
        // Run-time values
        public GameObject agent;
        public STStateNode node;

        public STBehavior()
        {
        }

        // Run-time check
        public virtual bool IsFeasible(float deltaTime)
        {
            // Always feasible unless a subclass overrides it.
            return true;
        }

        // Persistant functions
        public EBehaviorState  Start(float deltaTime)
        {
            return OnStart(deltaTime);
        }

        public EBehaviorState  Do(float deltaTime)
        {
            return OnDo(deltaTime);
        }

        public EBehaviorState  End(float deltaTime)
        {
            return OnEnd(deltaTime);
        }

        public EBehaviorState	Break()
        {
            return OnBreak();
        }

        // XML Interface
        public void LoadXML(XmlElement node, XmlDocument doc)
        {
            name = node.GetAttribute("name");
            OnLoadXML(node, doc);
        }

        public void SaveXML(XmlElement node, XmlDocument doc)
        {
            node.SetAttribute("name", name);
            OnSaveXML(node, doc);
        }

        // Virtual functions
        public virtual EBehaviorState OnStart(float deltaTime)
        {
            return EBehaviorState.BS_DO;
        }

        public virtual EBehaviorState OnDo(float deltaTime)
        {
            return EBehaviorState.BS_END;
        }

        public virtual EBehaviorState OnEnd(float deltaTime)
        {
            return EBehaviorState.BS_IDLE;
        }

        public virtual EBehaviorState OnBreak()
        {
            // Default break leaves the owning node's state unchanged by returning it; node must be
            // set before Break is called.
            return node.state;
        }

        // Private Functions
        private void OnLoadXML(XmlElement node, XmlDocument doc)
        {
        }

        private void OnSaveXML(XmlElement node, XmlDocument doc)
        {
        }
    }

    // STBehIdle
    public class STBehIdle : STBehavior
    {
        public STBehIdle()
        {
        }
        
        public override EBehaviorState OnDo(float deltaTime)
        {
            return EBehaviorState.BS_DO;
        }
    }
}
