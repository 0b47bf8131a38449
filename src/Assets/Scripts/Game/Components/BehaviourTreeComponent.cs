/*
 * Holds an entity's NodeCanvas BehaviourTreeOwner, set from outside; Initialize and Destroy are
 * empty overrides that do not call the base versions.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;

public class BehaviourTreeComponent : EntityComponentBase
{
    public BehaviourTreeComponent()
    {

    }

    public BehaviourTreeOwner BehaviourTreeOwner
    {
        get;
        set;
    }

    public override void Initialize()
    {
        
    }

    public override void Destroy()
    {
        
    }
}
