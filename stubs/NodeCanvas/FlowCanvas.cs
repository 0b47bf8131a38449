// Stand-in for FlowCanvas (ParadoxNotion FlowCanvas): flow scripts, their controller, flow nodes and their ports.
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace FlowCanvas
{
    public struct Flow
    {
        public float ticks;
        public Flow(float ticks) { this.ticks = ticks; }
    }

    public delegate void FlowHandler(Flow f);

    public abstract class Port
    {
        public FlowNode parent { get; internal set; }
        public string name { get; internal set; }
        public string ID { get; internal set; }
    }

    public class FlowInput : Port
    {
        public FlowHandler pointer { get; internal set; }
    }

    public class FlowOutput : Port
    {
        internal FlowInput target;

        // Calls the input this output is connected to (nothing when unconnected).
        public void Call(Flow f) { if (target != null && target.pointer != null) target.pointer(f); }
    }

    public abstract class ValueInput : Port
    {
        internal abstract void SetText(string text);
    }

    // A value input; with no value-output nodes here its value is the one the flow script's text gives it.
    public class ValueInput<T> : ValueInput
    {
        public T serializedValue { get; set; }
        /// <summary>
        /// value always returns serializedValue in this stub; in FlowCanvas a value input that is
        /// connected reads its value from the output it is linked to.
        /// </summary>
        public T value { get { return serializedValue; } }
        internal override void SetText(string text) { serializedValue = (T)View.Convert(text, typeof(T), null); }
    }

    public abstract class FlowNode : Node
    {
        internal readonly Dictionary<string, Port> inputPorts = new Dictionary<string, Port>();
        internal readonly Dictionary<string, Port> outputPorts = new Dictionary<string, Port>();

        internal void GatherPorts()
        {
            inputPorts.Clear();
            outputPorts.Clear();
            RegisterPorts();
        }

        protected virtual void RegisterPorts() { }

        public FlowInput AddFlowInput(string name, FlowHandler pointer, string ID = "")
        {
            return AddPort(inputPorts, new FlowInput { pointer = pointer }, name, ID);
        }

        public FlowOutput AddFlowOutput(string name, string ID = "")
        {
            return AddPort(outputPorts, new FlowOutput(), name, ID);
        }

        public ValueInput<T> AddValueInput<T>(string name, string ID = "")
        {
            return AddPort(inputPorts, new ValueInput<T>(), name, ID);
        }

        P AddPort<P>(Dictionary<string, Port> ports, P port, string name, string ID) where P : Port
        {
            port.parent = this;
            port.name = name;
            port.ID = string.IsNullOrEmpty(ID) ? name : ID;
            ports[port.ID] = port;
            return port;
        }
    }

    public class FlowScript : Graph
    {
        // Resources.Load<FlowScript>(path) reads <path>.txt or <path>.graph (format in GraphText.cs).
        public static FlowScript FromResourceText(string text) { return GraphText.LoadFlowScript(text); }
    }

    public class FlowScriptController : GraphOwner<FlowScript> { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContextDefinedInputsAttribute : Attribute
    {
        public readonly Type[] types;
        public ContextDefinedInputsAttribute(params Type[] types) { this.types = types; }
    }
}

namespace FlowCanvas.Nodes
{
    public abstract class EventNode : FlowNode { }

    public abstract class FlowControlNode : FlowNode { }
}
