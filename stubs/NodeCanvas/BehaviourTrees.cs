// Stand-in for NodeCanvas.BehaviourTrees (ParadoxNotion NodeCanvas): BehaviourTree, its owner, and the built-in nodes a plain tree needs.
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTree : Graph
    {
        public Status rootStatus { get; private set; } = Status.Resting;

        // Executes the root once; when it ends (not Running) the tree is reset for the next cycle.
        internal override bool Tick()
        {
            if (primeNode == null) return false;
            rootStatus = primeNode.Execute(agent, blackboard);
            if (rootStatus == Status.Running) return false;
            primeNode.Reset(true);
            return true;
        }

        // Resources.Load<BehaviourTree>(path) reads <path>.txt or <path>.graph (format in GraphText.cs).
        public static BehaviourTree FromResourceText(string text) { return GraphText.LoadBehaviourTree(text); }
    }

    public class BehaviourTreeOwner : GraphOwner<BehaviourTree>
    {
        public bool repeat = true;
        internal override bool repeatGraph { get { return repeat; } }
    }

    public abstract class BTNode : Node
    {
        internal virtual int maxChildren { get { return 0; } }
    }

    public abstract class BTComposite : BTNode
    {
        internal override int maxChildren { get { return int.MaxValue; } }
    }

    public abstract class BTDecorator : BTNode
    {
        internal override int maxChildren { get { return 1; } }
        protected Connection decoratedConnection { get { return outConnections.Count > 0 ? outConnections[0] : null; } }
        protected Node decoratedNode { get { return outConnections.Count > 0 ? outConnections[0].targetNode : null; } }
    }

    // Runs its children in order: Failure at the first that fails, Running while one runs (resumed there next tick), else Success.
    public class Sequencer : BTComposite
    {
        int index;

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            for (var i = index; i < outConnections.Count; i++)
            {
                var s = outConnections[i].Execute(agent, blackboard);
                if (s == Status.Running) { index = i; return s; }
                if (s == Status.Failure) { index = 0; return s; }
            }
            index = 0;
            return Status.Success;
        }

        protected override void OnReset() { index = 0; }
    }

    // Runs its children in order: Success at the first that succeeds, Running while one runs (resumed there next tick), else Failure.
    public class Selector : BTComposite
    {
        int index;

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            for (var i = index; i < outConnections.Count; i++)
            {
                var s = outConnections[i].Execute(agent, blackboard);
                if (s == Status.Running) { index = i; return s; }
                if (s == Status.Success) { index = 0; return s; }
            }
            index = 0;
            return Status.Failure;
        }

        protected override void OnReset() { index = 0; }
    }

    // A leaf holding an ActionTask: Running while the action runs, then its result until the node is reset.
    public class ActionNode : BTNode
    {
        public ActionTask action;

        public override string name { get { return action == null ? base.name : action.name; } }

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            if (action == null) return Status.Optional;
            if (status == Status.Resting || status == Status.Running) return action.ExecuteAction(agent, blackboard);
            return status;
        }

        protected override void OnReset() { if (action != null) action.EndAction(null); }
        public override void OnGraphPaused() { if (action != null) action.Pause(); }
    }

    // A leaf holding a ConditionTask: Success when it checks true, else Failure.
    public class ConditionNode : BTNode
    {
        public ConditionTask condition;

        public override string name { get { return condition == null ? base.name : condition.name; } }

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            if (condition == null) return Status.Optional;
            return condition.CheckCondition(agent, blackboard) ? Status.Success : Status.Failure;
        }
    }
}
