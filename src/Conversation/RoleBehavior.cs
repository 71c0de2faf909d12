/*
 * Holds the pet's behavior-tree leaves, each an STBehavior that reads the agent's PetFeel
 * component in IsFeasible and then runs through OnStart, OnDo and OnEnd, plus OnBreak where
 * overridden. The behaviors share state only through PetFeel fields: petStat, petMode, touchMode,
 * tired, coldTime, focusObject and abortTouch. Several feasibility checks also write those fields,
 * so testing a behavior can itself move the pet between stand, sit, lie and sleep. Most OnDo
 * methods keep running until the owning node's current state reports ES_SUCC; others stop when
 * coldTime passes 15, when movement stops, or not at all. End handlers write results back: they
 * change tired by elapsed time, return petStat to FREE, reset the camera, destroy the feed object
 * and advance the user guide at fixed steps.
 */
using System;
using UnityEngine;
using SmartTree;

//行为补集
public class BevDrinkMode : STBehavior
{
    public BevDrinkMode()
    {
    }
    /// <summary>
    /// Feasible only while petStat is PETSTAT_DRINK. A missing PetFeel makes the check fail rather
    /// than throw.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.petStat == EPetState.PETSTAT_DRINK)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        // The behavior keeps running while the node has a current state that is not ES_SUCC. A
        // null current state, or one that reached ES_SUCC, ends it.
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            if( DogMgr.Instance() != null && 
                DogMgr.Instance().FeedObj != null)
            {
                float dis = Vector3.Distance(agent.transform.position, DogMgr.Instance().FeedObj.transform.position);
                // A feed object closer than 0.2 units is pushed straight away from the pet to 0.21
                // units. At distance 0.15, dit = 0.2 - 0.15 + 0.01 = 0.06, so it moves 0.06 along
                // the pet-to-object direction. At zero distance Normalize yields a zero vector, so
                // the object stays where it is.
                if (dis < 0.2f)
                {
                    Vector3 v=DogMgr.Instance().FeedObj.transform.position - agent.transform.position;
                    float dit = 0.2f - v.magnitude + 0.01f;
                    v.Normalize();
                    v = v * dit;

                    DogMgr.Instance().FeedObj.transform.position += v;

                    // The push follows the full 3D direction and can lower the object, so its
                    // height is raised back to 0.07 when it falls below that.
                    if (DogMgr.Instance().FeedObj.transform.position.y < 0.07f)
                    {
                        Vector3 vp = DogMgr.Instance().FeedObj.transform.position;
                        vp.y = 0.07f;
                        DogMgr.Instance().FeedObj.transform.position = vp;
                    }
                }
            }

            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    /// <summary>
    /// Returns the pet to PETSTAT_FREE. If a focus object exists and carries a CamCtrl, that camera
    /// goes back to CAMSTAT_FREE; the focus is then cleared and coldTime restarts. With no focus
    /// object, coldTime is left as it is. The feed object is destroyed only when PetFeel was found.
    /// </summary>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.petStat = EPetState.PETSTAT_FREE;
            if (feel.focusObject != null)
            {
                CamCtrl cam = feel.focusObject.GetComponent<CamCtrl>();
                if (cam != null)
                {
                    cam.camState = ECamState.CAMSTAT_FREE;
                }

                feel.focusObject = null;
                feel.coldTime = 0.0f;
            }
            if (DogMgr.Instance() != null &&
                DogMgr.Instance().FeedObj != null)
            {
                GameObject.Destroy(DogMgr.Instance().FeedObj);
            }
        }
        return EBehaviorState.BS_IDLE;
    }

}

// BehExciteStat
public class BevExciteStat : STBehavior
{
    /// <summary>
    /// Time.time recorded at OnStart; OnEnd converts the seconds since then into a tired increase.
    /// </summary>
    private float saveTime;

    public BevExciteStat()
    {
    }
    /// <summary>
    /// At night the check passes at tired 40 or below, and by day at 50 or below. A value of 50 or
    /// less therefore makes this feasible in every case.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.inNight && feel.tired.Data <= 40)
            return true;
        if (feel.tired.Data <= 50)
            return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        // Taking the timestamp here means that only time from OnStart to OnEnd raises tired.
        saveTime = Time.time;
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            // Tired rises by elapsed seconds times feelSpeed, truncated to int. For example, 3.5 s
            // at feelSpeed 2 adds (int)7.0 = 7. A result above 100 is then set back to 100.
            float delt = Time.time - saveTime;
            feel.tired.Data = feel.tired.Real + (int)(delt * feel.feelSpeed);
            if (feel.tired.Real > 100)
            {
                feel.tired.Data = 100;
            }
        }
        return EBehaviorState.BS_IDLE;
    }
    /// <summary>
    /// An interrupted run returns BS_IDLE without passing through OnEnd's update, so a break adds
    /// no tiredness.
    /// </summary>
    public override EBehaviorState OnBreak()
    {
        return EBehaviorState.BS_IDLE;
    }
}

//行为补集
public class BevFeedMode : STBehavior
{
    public BevFeedMode()
    {
    }
    /// <summary>
    /// Feasible only while petStat is PETSTAT_FEED.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.petStat == EPetState.PETSTAT_FEED)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Uses the same push-away step as the drink behavior. On each OnDo call before the node
    /// succeeds, a feed object within 0.2 units is moved out to 0.21 units and held at height 0.07
    /// or above.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            if (DogMgr.Instance() != null &&
                DogMgr.Instance().FeedObj != null)
            {
                float dis = Vector3.Distance(agent.transform.position, DogMgr.Instance().FeedObj.transform.position);
                if (dis < 0.2f)
                {
                    Vector3 v = DogMgr.Instance().FeedObj.transform.position - agent.transform.position;
                    float dit = 0.2f - v.magnitude + 0.01f;
                    v.Normalize();
                    v = v * dit;

                    DogMgr.Instance().FeedObj.transform.position += v;

                    if (DogMgr.Instance().FeedObj.transform.position.y < 0.07f)
                    {
                        Vector3 vp = DogMgr.Instance().FeedObj.transform.position;
                        vp.y = 0.07f;
                        DogMgr.Instance().FeedObj.transform.position = vp;
                    }
                }
            }
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    /// <summary>
    /// Clears state in the same order as the drink end: petStat goes to FREE, the focus camera is
    /// released, and the focus and coldTime are reset. Before the feed object is destroyed, it also
    /// checks the user guide.
    /// </summary>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.petStat = EPetState.PETSTAT_FREE;
            if (feel.focusObject != null)
            {
                CamCtrl cam = feel.focusObject.GetComponent<CamCtrl>();
                if (cam != null)
                {
                    cam.camState = ECamState.CAMSTAT_FREE;
                }

                feel.focusObject = null;
                feel.coldTime = 0.0f;
            }

            //判断是否要开始用户指引
            if (DogDatabase.Instance().mainUser.GuideID == 2 && DogDatabase.Instance().mainUser.GuideStep == 6)//喂食
            {
                UserGuide.Instance().RunGuide();
            }

            if (DogMgr.Instance() != null &&
                DogMgr.Instance().FeedObj != null)
            {
                GameObject.Destroy(DogMgr.Instance().FeedObj);
            }
        }
        return EBehaviorState.BS_IDLE;
    }

}

// BehFreeState
public class BevFreeMode : STBehavior
{
    public BevFreeMode()
    {
    }
    /// <summary>
    /// Feasible only when the pet has no focus object and petStat is PETSTAT_FREE. Any focus or any
    /// other state blocks it.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.focusObject == null && feel.petStat == EPetState.PETSTAT_FREE)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Has no side effects and runs until the node reports ES_SUCC. Nothing is undone on end or
    /// break.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
    public override EBehaviorState OnBreak()
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BehLiedown
public class BevLiedown : STBehavior
{
    public BevLiedown()
    {
    }
    /// <summary>
    /// Feasible while petMode is PETMODE_SIT. Unlike BevSitdown and BevStandUp, this check leaves
    /// petMode unchanged.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.petMode == EPetMode.PETMODE_SIT)
            return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
}

// BehLookatCam
public class BevLookatCam : STBehavior
{
    private PetCtrl ctrl;
    public BevLookatCam()
    {
    }
    /// <summary>
    /// Always feasible. It ends when the node reports ES_SUCC and changes no state on the way.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        return true;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BehLookatNo
public class BevLookatNo : STBehavior
{
    private PetCtrl ctrl;
    public BevLookatNo()
    {
    }
    /// <summary>
    /// Always feasible. Its only effect comes in OnEnd, after the node succeeds.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        return true;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    /// <summary>
    /// Each completed run lowers tired by 5 from its Real value, so 42 becomes 37.
    /// </summary>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.tired.Data = feel.tired.Real - 5;
        }
        return EBehaviorState.BS_IDLE;
    }

}

//行为补集
public class BevPreMode : STBehavior
{
    public BevPreMode()
    {
    }
    /// <summary>
    /// A passing check also resets coldTime to 0, so every successful feasibility test restarts the
    /// 15-second window that OnDo measures.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.petStat == EPetState.PETSTAT_PRE)
        {
            feel.coldTime = 0.0f;
            return true;
        }

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Ends once coldTime exceeds 15, or at once if PetFeel is gone. This class never raises
    /// coldTime; it only reads it.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return EBehaviorState.BS_END;

        if (feel.coldTime > 15.0f)
            return EBehaviorState.BS_END;

        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// The only end action is handing off to PetFeel.PreStateEnd.
    /// </summary>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.PreStateEnd();
        }
        return EBehaviorState.BS_IDLE;
    }

}

// BehRestLie
public class BevRestLie : STBehavior
{
    public BevRestLie()
    {
    }
    /// <summary>
    /// BevRestLie needs tired above 80 and BevRestSit needs 80 or below. With a PetFeel present,
    /// exactly one of the two is feasible: 80 picks sit and 81 picks lie.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.tired.Data > 80)
            return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
}

// BehRestSit
public class BevRestSit : STBehavior
{
    public BevRestSit()
    {
    }
    /// <summary>
    /// Feasible at tired 80 or below, the exact complement of BevRestLie's range.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.tired.Data <= 80)
            return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        MonoBehaviour.print("rest sit end");
        return EBehaviorState.BS_IDLE;
    }
}

// BehRunTo
public class BevRunTo : STBehavior
{
    /// <summary>
    /// Both references are cached between calls. IsFeasible fills feel and OnStart reads it, so
    /// IsFeasible must have run on this instance before OnStart.
    /// </summary>
    private PetCtrl ctrl;
    private PetFeel feel;
    public BevRunTo()
    {
    }
    public override bool IsFeasible(float deltaTime)
    {
        feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        // Feasible only while the pet stands, and the check does not change petMode.
        if (feel.petMode == EPetMode.PETMODE_STAND)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        ctrl = agent.GetComponent<PetCtrl>();

        // When the controller or the cached PetFeel is missing, OnStart returns BS_IDLE instead of
        // BS_DO and issues no move.
        if (ctrl == null || feel == null)
        {
            return EBehaviorState.BS_IDLE;
        }

        Vector3 dest = new Vector3(0, 0, 0);

        // With no focus object, the target is a random point on the ground plane (y = 0) inside a
        // square centred on the world origin. For example, randomRadius 3 gives x and z each in
        // [-3, 3].
        if (feel.focusObject == null)
        {
            dest.x = UnityEngine.Random.Range(-feel.randomRadius, feel.randomRadius);
            dest.z = UnityEngine.Random.Range(-feel.randomRadius, feel.randomRadius);

            ctrl.RunTo(dest);
        }
        else
        {
            // With a focus object, the pet heads for that object's position as it stood at
            // OnStart. Later motion of the object does not update the target here.
            dest = (feel.focusObject.transform.position);
            ctrl.RunTo(dest, false);
             
        }

        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        // Finishing depends only on the controller: the behavior ends on the first call where
        // IsMoving reports false.
        if(!ctrl.IsMoving())
        {
            return EBehaviorState.BS_END;
        }
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
    /// <summary>
    /// On a break, the controller is fetched again rather than read from the cached field, and
    /// BreakToStand stops the run.
    /// </summary>
    public override EBehaviorState OnBreak()
    {
        ctrl = agent.GetComponent<PetCtrl>();

        if (ctrl != null)
        {
            ctrl.BreakToStand();
        }

        return EBehaviorState.BS_IDLE;
    }
}

//行为补集
public class BevScreenMode : STBehavior
{
    public BevScreenMode()
    {
    }
    /// <summary>
    /// Uses the same PETSTAT_SCREEN condition as BevScreenStat. It ends on node success and has no
    /// side effects.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.petStat == EPetState.PETSTAT_SCREEN)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BehScreenStat
public class BevScreenStat : STBehavior
{
    public BevScreenStat()
    {
    }
    /// <summary>
    /// Feasible while petStat is PETSTAT_SCREEN.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.petStat == EPetState.PETSTAT_SCREEN)
            return true;
        return false;
    }

    /// <summary>
    /// When the main user is exactly at guide 1, step 3, starting this behavior calls SetGuide.
    /// </summary>
    public override EBehaviorState OnStart(float deltaTime)
    {
        //判断在用户引导
        if (DogDatabase.Instance() != null && DogDatabase.Instance().mainUser.GuideID == 1 && DogDatabase.Instance().mainUser.GuideStep == 3)//摸宠物
        {
            UserGuide.Instance().SetGuide();
        }
            return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Runs until coldTime exceeds 15, or ends at once without a PetFeel.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return EBehaviorState.BS_END;

        if (feel.coldTime > 15.0f)
            return EBehaviorState.BS_END;

        return EBehaviorState.BS_DO;

    }
    /// <summary>
    /// abortTouch decides the outcome. When set, petStat returns to FREE and the camera on the
    /// object named "CameraSys" goes to CAMSTAT_FREE with the focus cleared. When clear, petStat
    /// moves on to PETSTAT_TOUCH and the camera to CAMSTAT_TOUCH, which makes BevTouchMode feasible
    /// next. coldTime restarts either way.
    /// </summary>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            if (feel.abortTouch)
            {
                feel.petStat = EPetState.PETSTAT_FREE;

            }
            else
            {
                feel.petStat = EPetState.PETSTAT_TOUCH;
            }
            feel.coldTime = 0.0f;
        }

        GameObject sys = GameObject.Find("CameraSys");
        if (sys != null)
        {
            CamCtrl cc = sys.GetComponent<CamCtrl>();
            if (cc != null)
            {
                if (feel.abortTouch)
                {
                    feel.focusObject = null;
                    cc.camState = ECamState.CAMSTAT_FREE;
                }
                else
                {
                    cc.camState = ECamState.CAMSTAT_TOUCH;
                }
            }
        }

        // abortTouch is cleared last, after both the PetFeel branch and the camera branch have
        // read it, so one set flag affects a single ending.
        if (feel != null && feel.abortTouch)
        {
            feel.abortTouch = false;
        }
        return EBehaviorState.BS_IDLE;
    }
}

// BehSitdown
public class BevSitdown : STBehavior
{
    public BevSitdown()
    {
    }
    /// <summary>
    /// A passing check itself switches petMode from STAND to SIT. The same PETMODE_STAND test is
    /// what makes BevRunTo feasible.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.petMode == EPetMode.PETMODE_STAND)
        {
            feel.petMode = EPetMode.PETMODE_SIT;

            return true;
        }
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Never returns BS_END, so this behavior does not finish on its own.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BehSitup
public class BevSitup : STBehavior
{
    public BevSitup()
    {
    }
    /// <summary>
    /// Feasible while lying; unlike BevSleepStat, this check leaves petMode as it is.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.petMode == EPetMode.PETMODE_LIE)
            return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BevSleepStat
public class BevSleepStat : STBehavior
{
    public BevSleepStat()
    {
    }
    /// <summary>
    /// A passing check turns LIE into SLEEP, and BevUnsleepStat's check turns SLEEP back into LIE.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.petMode == EPetMode.PETMODE_LIE)
        {
            feel.petMode = EPetMode.PETMODE_SLEEP;
            return true;
        }
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
}

// BehStandUp
public class BevStandUp : STBehavior
{
    public BevStandUp()
    {
    }
    /// <summary>
    /// A passing check turns SIT back into STAND, the reverse of BevSitdown.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.petMode == EPetMode.PETMODE_SIT)
        {
            feel.petMode = EPetMode.PETMODE_STAND;
            return true;
        }
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
   
}

// BevTiredStat
public class BevTiredStat : STBehavior
{
    /// <summary>
    /// Time.time recorded at OnStart; OnEnd converts the elapsed seconds into a tired decrease.
    /// </summary>
    private float saveTime;

    public BevTiredStat()
    {
    }
    /// <summary>
    /// At night, tired above 40 makes this feasible; by day it must be above 50. For example, 45
    /// passes at night only. At night, values from 41 to 50 pass both this check and
    /// BevExciteStat's.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.inNight && feel.tired.Data > 40)
            return true;
        if (feel.tired.Data > 50)
            return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        saveTime = Time.time;
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }


        return EBehaviorState.BS_END;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            float delt = Time.time - saveTime;

            // Elapsed time is raised to at least 1 second, so even a very short run lowers tired.
            // For example, 0.3 s at feelSpeed 4 counts as 1 s and subtracts 4. A result below 0 is
            // set to 0.
            if (delt < 1)
            {
                delt = 1;
            }
            feel.tired.Data = feel.tired.Real - (int)(delt * feel.feelSpeed);
            if (feel.tired.Real < 0)
            {
                feel.tired.Data = 0;
            }
        }
        return EBehaviorState.BS_IDLE;
    }
}

// BehTouchDown
public class BevTouchDown : STBehavior
{
    public BevTouchDown()
    {
    }
    /// <summary>
    /// Feasible while touchMode is TOUCHMODE_DOWN.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.touchMode == ETouchMode.TOUCHMODE_DOWN)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            // Setting touchMode to TOUCHMODE_NO at start consumes the touch, so this check fails
            // again until touchMode is set anew. OnDo never ends by itself.
            feel.touchMode = ETouchMode.TOUCHMODE_NO;
        }
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BehTouchLast
public class BevTouchLast : STBehavior
{
    /// <summary>
    /// Time.time at OnStart, used by OnDo's 10-second wait.
    /// </summary>
    private float lastTime;

    public BevTouchLast()
    {
    }
    public override bool IsFeasible(float deltaTime)
    {
        return true;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        lastTime = Time.time;
        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// There are two gates in order. Until the node reports ES_SUCC, the behavior runs regardless
    /// of time. After that it ends only once more than 10 seconds have passed since OnStart.
    /// Started at 100 with success at 104, it runs until Time.time passes 110; with success at 112,
    /// it ends on that call.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        if (node.curState != null && node.curState.state != EState.ES_SUCC)
        {
            return EBehaviorState.BS_DO;
        }
        if (Time.time - lastTime > 10.0f)
        {
            return EBehaviorState.BS_END;
        }
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        lastTime = 0.0f;
        return EBehaviorState.BS_IDLE;
    }

}

//行为补集
public class BevTouchMode : STBehavior
{
    public BevTouchMode()
    {
    }
    /// <summary>
    /// Feasible on PETSTAT_TOUCH, the state BevScreenStat sets when a touch is not aborted.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.petStat == EPetState.PETSTAT_TOUCH)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Runs until coldTime exceeds 15, or ends at once without a PetFeel.
    /// </summary>
    public override EBehaviorState OnDo(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return EBehaviorState.BS_END;

        if (feel.coldTime > 15.0f)
            return EBehaviorState.BS_END;

        return EBehaviorState.BS_DO;
    }
    /// <summary>
    /// Returns petStat to FREE, clears any focus and restarts coldTime only when a focus existed.
    /// The camera on the object named "CameraSys" is set to CAMSTAT_FREE in every case.
    /// </summary>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.petStat = EPetState.PETSTAT_FREE;
            if (feel.focusObject != null)
            {
                feel.focusObject = null;
                feel.coldTime = 0.0f;
            }
        }

        GameObject sys = GameObject.Find("CameraSys");
        if (sys != null)
        {
            CamCtrl cc = sys.GetComponent<CamCtrl>();
            if (cc != null)
            {
                cc.camState = ECamState.CAMSTAT_FREE;
            }
        }


        // A set abortTouch is only cleared. Otherwise, including when PetFeel is missing,
        // DogMgr.ExitTouch is called.
        if (feel != null && feel.abortTouch)
        {
            feel.abortTouch = false;
        }
        else
        {
            DogMgr.Instance().ExitTouch();
        }
        return EBehaviorState.BS_IDLE;
    }

}

// BevTouchPoint
public class BevTouchPoint : STBehavior
{
    public BevTouchPoint()
    {
    }
    /// <summary>
    /// Feasible on TOUCHMODE_POINT. OnStart consumes the touch in the same way as BevTouchDown.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.touchMode == ETouchMode.TOUCHMODE_POINT)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.touchMode = ETouchMode.TOUCHMODE_NO;
        }
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BevTouchUP
public class BevTouchUP : STBehavior
{
    public BevTouchUP()
    {
    }
    /// <summary>
    /// Feasible on TOUCHMODE_UP. OnStart resets touchMode to TOUCHMODE_NO, so each up event is
    /// handled once.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;

        if (feel.touchMode == ETouchMode.TOUCHMODE_UP)
            return true;

        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel != null)
        {
            feel.touchMode = ETouchMode.TOUCHMODE_NO;
        }
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }

}

// BehUnsleepStat
public class BevUnsleepStat : STBehavior
{
    public BevUnsleepStat()
    {
    }
    /// <summary>
    /// A passing check turns SLEEP back into LIE, which makes BevSitup feasible while BevSleepStat
    /// can turn LIE back into SLEEP.
    /// </summary>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feel = agent.GetComponent<PetFeel>();
        if (feel == null)
            return false;
        if (feel.petMode == EPetMode.PETMODE_SLEEP)
        {
            feel.petMode = EPetMode.PETMODE_LIE;
            return true;
        }
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnDo(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }
    public override EBehaviorState OnEnd(float deltaTime)
    {
        return EBehaviorState.BS_IDLE;
    }
}
