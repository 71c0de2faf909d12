using UnityEngine;
using SmartTree;

/// <summary>
/// To sit.
/// </summary>
public class BevToSit : STBehavior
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

        // It is feasible whenever PetFeel exists, whatever the tiredness or the current mode.
        return true;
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
        PetFeel feeling = agent.GetComponent<PetFeel>();

        if( feeling == null )
        {
            return EBehaviorState.BS_IDLE;
        }

        // Only standing and lying have a transition clip. Sitting or any other mode returns idle
        // and leaves the mode unchanged.
        if( feeling.petMode == EPetMode.PETMODE_STAND )
        {
            agent.animation.CrossFade("stand2sit01");
        }
        else if( feeling.petMode == EPetMode.PETMODE_LIE )
        {
            agent.animation.CrossFade("lie012sit01");
        }
        else
        {
            return EBehaviorState.BS_IDLE;
        }

        // The mode becomes sit as soon as the clip starts, not when it finishes.
        feeling.petMode = EPetMode.PETMODE_SIT;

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
        // It waits for any animation on the agent to stop, not only the transition clip.
        if( agent.animation.isPlaying == true )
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
        return EBehaviorState.BS_IDLE;
    }
}
