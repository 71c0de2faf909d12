/*
 * Makes a pet walk while its PetFeel is in Free mode. IsFeasible caches the PetFeel, OnStart sends
 * the pet either to its focus object or to a random point, and OnDo keeps the behavior running
 * until PetCtrl reports the pet has stopped moving.
 */
using UnityEngine;
using SmartTree;

public class BevWalkTo:STBehavior{
    private PetCtrl ctrl;
    private PetFeel feel;

    public BevWalkTo(){
    }

    public override bool IsFeasible(float deltaTime){
        feel = agent.GetComponent<PetFeel>();
        if(feel == null) return false;
        if(feel.petMode == PetMode.Free) return true;
        return false;
    }

    public override EBehaviorState OnStart(float deltaTime){
        ctrl = agent.GetComponent<PetCtrl>();
        // feel is set in IsFeasible, so OnStart expects IsFeasible to have run first.
        if(ctrl == null || feel == null)
            return EBehaviorState.BS_IDLE;
        Vector3 pos = new Vector3(0,0,0);
        if(feel.focusObject == null){
            // Picks a point in a square of side 2*randomRadius centred on (0,0,0), with y kept at
            // 0. For example, a radius of 3 gives x and z in -3 to 3.
            pos.x = Random.Range(-feel.randomRadius,feel.randomRadius);
            pos.z = Random.Range(-feel.randomRadius,feel.randomRadius);
        }
        else{
            pos = feel.focusObject.transform.position;
        }
        ctrl.WalkTo(pos);
        return EBehaviorState.BS_DO;
    }

    public override EBehaviorState OnDo(float deltaTime){
        if(!ctrl.IsMoving()){
            return EBehaviorState.BS_END;
        }
        return EBehaviorState.BS_DO;
    }

    public override EBehaviorState OnEnd(float deltaTime){
        return EBehaviorState.BS_IDLE; 
    }

    public override EBehaviorState OnBreak(){
        // ctrl is fetched again here because a break can come before OnStart has set it.
        ctrl = agent.GetComponent<PetCtrl>();
        if(ctrl != null)
            ctrl.BreakToStand();
        return EBehaviorState.BS_IDLE; 
    }

};
