using UnityEngine;
using SmartTree;

/// <summary>
/// Random mov.
/// </summary>
public class BevRandMov : STBehavior
{
    public PetCtrl ctrl;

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
        ctrl = agent.GetComponent<PetCtrl>();

        // Without PetCtrl it returns idle before any move is ordered.
        if( ctrl == null )
        {
            return EBehaviorState.BS_IDLE;
        }

        Vector3 target = new Vector3(0, 0, 0);

        // The target is random in a 3 by 3 square around the origin at y 0, e.g. (0.8, 0, -1.2).
        target.x = Random.Range(-1.5f, 1.5f);
        target.z = Random.Range(-1.5f, 1.5f);
        ctrl.MoveTo(target);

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
        // It ends as soon as the controller reports it has stopped moving.
        if( !ctrl.IsMoving() )
        {
            return EBehaviorState.BS_END;
        }

        return EBehaviorState.BS_DO;
    }
}
