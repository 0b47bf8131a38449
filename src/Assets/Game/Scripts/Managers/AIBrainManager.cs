/*
 * Spreads AI decisions over frames. Brains are queued once each, and each update dequeues up to
 * five of them and gives each one the highest-utility action it can take now. The hash set stops a
 * brain from being queued twice while it waits, and Initialize must run before queuing or
 * updating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIBrainManager : ManagerBase {

    #region constants

    private const int NUM_BRAINS_PER_FRAME = 5;

    #endregion

    #region variables

    private Queue<IAIBrainComponent> brainQueue;
    private HashSet<IAIBrainComponent> brainHash;

    #endregion


    #region constructors

    public AIBrainManager() {
    }

    public override void Initialize() {
        brainQueue = new Queue<IAIBrainComponent>();
        brainHash = new HashSet<IAIBrainComponent>();
    }
    #endregion

    #region methods

    public override void DoUpdate(float dt) {
        // The loop stops early once the queue is empty, so a frame handles between zero and five
        // brains.
        for (var i = 0; i < NUM_BRAINS_PER_FRAME; i++) {
            if (!TryProcessNextBrain()) {
                break;
            }
        }
    }

    public void QueueBrain(IAIBrainComponent brainComponent) {
        if (brainHash.Contains(brainComponent)) {
            return;
        }
        brainQueue.Enqueue(brainComponent);
        brainHash.Add(brainComponent);
    }

    private bool TryProcessNextBrain() {
        if (brainQueue.Count <= 0) {
            return false;
        }

        // Get the next brain off of the queue.
        var dequeued = brainQueue.Dequeue();
        // Removing the brain from the set as soon as it is dequeued lets it be queued again.
        brainHash.Remove(dequeued);

        // Fetch all the actions from the brain, and compute the one to select.
        AIActionBase argMaxAction = null;
        var utility = 0.0f;
        var utility1 = 0.0f;
        var f = 0f;
        var componentList = dequeued.GetComponents();
        for (int i = 0; i < componentList.Count; i++) {
            var action = componentList[i] as AIActionBase;

            if (action.IsInCooldown) {
                continue;
            }

            action.Evaluate(out utility1, out f);
            // Only a strictly higher utility with a positive f wins, and the best starts at 0.
            // Ties keep the earlier action, and an action scoring 0 or less is never chosen. For
            // example, utilities 0.4, 0.7, 0.7 select the second.
            if (utility1 <= utility || f <= 0f) {
                continue;
            }

            utility = utility1;
            argMaxAction = action;
        }

        if (argMaxAction != null) {
            dequeued.OnActionFound(argMaxAction);
        }

        return true;
    }

    #endregion

    #region ManagerBase implementation

    public override void Destroy() {
        brainQueue.Clear();
        brainHash.Clear();
    }

    #endregion
}
