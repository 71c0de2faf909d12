/*
 * STAction describes one animation clip to play on a Unity Animation component. STActionList plays
 * its actions one after another on every Animation in its agent array. Play is called with the
 * elapsed time and starts the first action when none is current. It advances when the current
 * action's lastTime has counted down, or, for an action without a positive lastTime, when the
 * first agent's animation stops playing.
 */
using UnityEngine;
using System;
using System.Collections;

namespace SmartTree
{
    // STAction
    [Serializable]
    public class STAction
    {
        public string animation = string.Empty;
        public string sound = string.Empty;
        public float lastTime = 0.0f;
        public bool playLoop = true;
        public float fadeLength = 0.0f;

        public STAction()
        {
        }

        public void Start(Animation anim)
        {
            if (anim == null)
                return;

            // Loop repeats the clip; Once plays it a single time, which lets an action without a
            // fixed time advance when playback stops.
            anim.wrapMode = playLoop ? WrapMode.Loop : WrapMode.Once;

            // A positive fadeLength blends from the current clip over that many seconds instead of
            // switching at once.
            if (fadeLength > 0.0f)
                anim.CrossFade(animation, fadeLength);
            else
                anim.Play(animation);
		}
    }

    // STActionList
    [Serializable]
    public class STActionList
    {
        public string	name;
        public ArrayList actionList = new ArrayList();
        public Animation[] agent;

        private STAction curAction = null;
        private float	 saveTime;
        private bool	 fixedTime = true;

        public STActionList()
        {
        }

        public STAction AddAction(string animName)
        {
            STAction act = new STAction();
            act.animation = animName;
            actionList.Add(act);
            return act;
        }

        public void RemoveAction(int index)
        {
            actionList.RemoveAt(index);
        }

        public void RemoveAction(STAction act)
        {
            actionList.Remove(act);
        }

        public bool Next()
        {
            int curIdx = 0;

            if (curAction != null)
            {
                curIdx = actionList.IndexOf(curAction);
                curIdx++;
                // Past the last action, this clears curAction so the next Play starts again from
                // the first action, and returns false.
                if (curIdx >= actionList.Count)
                {
                    curAction = null;
                    return false;
                }
            }

            if (curIdx >= actionList.Count)
                return false;

            curAction = actionList[curIdx] as STAction;
            if (curAction == null)
                return false;

            // A positive lastTime selects countdown timing; zero or less waits for the animation
            // to stop.
            saveTime = curAction.lastTime;
            if (saveTime > 0.0f)
                fixedTime = true;
            else
                fixedTime = false;

            foreach (Animation anim in agent)
                curAction.Start(anim);

            return true;
       }

        public bool Play(float deltaTime)
        {
            if (agent == null)
                return false;

            if (curAction == null)
                Next();

            if (fixedTime)
            {
                // With lastTime 2 and deltaTime 0.5, the fifth call drops saveTime to -0.5 and
                // moves on to the next action.
                saveTime -= deltaTime;
                if (saveTime < 0.0f)
                    return Next();
            }
            else
            {
                if (!agent[0].animation.isPlaying)
                    return Next();
            }

            return true;
        }
    }
}
