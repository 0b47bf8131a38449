// Stand-in for NodeCanvas.Framework graphs (ParadoxNotion NodeCanvas): Graph, Node, Connection and the GraphOwner components that run them.
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Graph : Object
    {
        internal string sourceText;
        public List<Node> allNodes = new List<Node>();
        public Node primeNode;

        public Component agent { get; private set; }
        public IBlackboard blackboard { get; private set; }
        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }

        // Starts the graph for the agent (or resumes it when paused): every node's OnGraphStarted.
        public void StartGraph(Component agent, IBlackboard blackboard)
        {
            if (isRunning)
            {
                isPaused = false;
                return;
            }
            this.agent = agent;
            this.blackboard = blackboard;
            isRunning = true;
            isPaused = false;
            foreach (var n in allNodes.ToArray()) n.OnGraphStarted();
        }

        // Stops it: running nodes are reset (their actions interrupted), then every node's OnGraphStoped.
        public void Stop()
        {
            if (!isRunning) return;
            if (primeNode != null) primeNode.Reset(true);
            isRunning = false;
            isPaused = false;
            foreach (var n in allNodes.ToArray()) n.OnGraphStoped();
        }

        public void Pause()
        {
            if (!isRunning || isPaused) return;
            isPaused = true;
            foreach (var n in allNodes.ToArray()) n.OnGraphPaused();
        }

        // One frame of the graph; true when a full cycle ended this frame.
        internal virtual bool Tick() { return false; }

        // A copy is the same graph built anew from its text, so that no node or task state is shared.
        internal override Object CloneAsset()
        {
            if (sourceText == null) return base.CloneAsset();
            GraphText.quiet = true;
            try { return this is FlowCanvas.FlowScript ? (Object)GraphText.LoadFlowScript(sourceText) : GraphText.LoadBehaviourTree(sourceText); }
            finally { GraphText.quiet = false; }
        }
    }

    public abstract class Node
    {
        string customName;

        public Graph graph { get; internal set; }
        public Status status { get; protected set; } = Status.Resting;
        public List<Connection> outConnections { get; protected set; } = new List<Connection>();
        public IBlackboard graphBlackboard { get { return graph == null ? null : graph.blackboard; } }

        public virtual string name
        {
            get { return customName ?? GraphText.DisplayName(GetType()); }
            set { customName = value; }
        }

        public Status Execute(Component agent, IBlackboard blackboard)
        {
            status = OnExecute(agent, blackboard);
            return status;
        }

        // Back to Resting (OnReset), and the children below it too when recursive.
        public void Reset(bool recursive = true)
        {
            if (status == Status.Resting) return;
            OnReset();
            status = Status.Resting;
            if (recursive) foreach (var c in outConnections.ToArray()) c.Reset(true);
        }

        protected virtual Status OnExecute(Component agent, IBlackboard blackboard) { return status; }
        protected virtual void OnReset() { }
        public virtual void OnGraphStarted() { }
        public virtual void OnGraphStoped() { }
        public virtual void OnGraphPaused() { }
        public virtual void OnChildDisconnected(int connectionIndex) { }
    }

    public class Connection
    {
        public Node sourceNode { get; private set; }
        public Node targetNode { get; private set; }
        public Status status { get; private set; } = Status.Resting;

        public Connection(Node source, Node target)
        {
            sourceNode = source;
            targetNode = target;
            source.outConnections.Add(this);
        }

        public Status Execute(Component agent, IBlackboard blackboard)
        {
            status = targetNode.Execute(agent, blackboard);
            return status;
        }

        public void Reset(bool recursive = true)
        {
            status = Status.Resting;
            if (recursive) targetNode.Reset(true);
        }
    }

    // A component running a graph on its GameObject: started before its first Update (and again when re-enabled),
    // ticked each Update while enabled, stopped when disabled or destroyed.
    public abstract class GraphOwner : MonoBehaviour
    {
        Graph current;
        bool begun;

        public IBlackboard blackboard { get; set; }
        public bool isRunning { get { return current != null && current.isRunning; } }
        public bool isPaused { get { return current != null && current.isPaused; } }

        public Graph graph
        {
            get { return current; }
            set
            {
                if (ReferenceEquals(current, value)) return;
                bool wasRunning = isRunning;
                if (wasRunning) current.Stop();
                current = value;
                if (wasRunning || (begun && isActiveAndEnabled)) StartBehaviour();
            }
        }

        internal virtual bool repeatGraph { get { return true; } }

        public void StartBehaviour() { if (current != null) current.StartGraph(this, blackboard); }
        public void StopBehaviour() { if (current != null) current.Stop(); }
        public void PauseBehaviour() { if (current != null) current.Pause(); }

        protected void Start()
        {
            begun = true;
            StartBehaviour();
        }

        protected void OnEnable() { if (begun) StartBehaviour(); }
        protected void OnDisable() { StopBehaviour(); }
        protected void OnDestroy() { StopBehaviour(); }

        protected void Update()
        {
            if (current == null || !current.isRunning || current.isPaused) return;
            if (current.Tick() && !repeatGraph) StopBehaviour();
        }
    }

    public abstract class GraphOwner<T> : GraphOwner where T : Graph
    {
        public T behaviour
        {
            get { return graph as T; }
            set { graph = value; }
        }
    }
}
