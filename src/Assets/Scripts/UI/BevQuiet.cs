using UnityEngine;
using SmartTree;

/// <summary>
/// Quiet.
/// </summary>
public class BevQuiet : STBehavior
{
    /// <summary>
    /// IsFeasible.
    /// </summary>
    /// <param name='deltaTime'>
    /// Delta time.
    /// </param>
    public override bool IsFeasible(float deltaTime)
    {
        PetFeel feeling = agent.GetComponent<PetFeel>();

        if( feeling == null )
        {
            return false;
        }

        // Both ends are inclusive, so this range meets BevActive's below 50 and BevRest's above 80
        // with no gap or overlap.
        if( feeling.tired.Data <= 80 && feeling.tired.Data >= 50 )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// OnStart.
    /// </summary>
    /// <returns>
    /// The start.
    /// </returns>
    /// <param name='deltaTime'>
    /// Delta time.
    /// </param>
    public override EBehaviorState OnStart(float deltaTime)
    {
        return EBehaviorState.BS_DO;
    }

    /// <summary>
    /// OnDo.
    /// </summary>
    /// <returns>
    /// The do.
    /// </returns>
    /// <param name='deltaTime'>
    /// Delta time.
    /// </param>
    public override EBehaviorState OnDo(float deltaTime)
    {
        // It keeps running while the node has a current state other than STOP. A null state ends
        // it.
        if( node.curState != null && node.curState.state != EPetCtrl.PETCTRL_STOP )
        {
            return EBehaviorState.BS_DO;
        }

        return EBehaviorState.BS_END;
    }

    /// <summary>
    /// OnEnd.
    /// </summary>
    /// <returns>
    /// The end.
    /// </returns>
    /// <param name='deltaTime'>
    /// Delta time.
    /// </param>
    public override EBehaviorState OnEnd(float deltaTime)
    {
        PetFeel feeling = agent.GetComponent<PetFeel>();

        if( feeling != null )
        {
            // Subtracts 3 from the real value, e.g. 60 becomes 57.
            feeling.tired.Data = feeling.tired.Real - 3;
        }

        return EBehaviorState.BS_IDLE;
    }
}
