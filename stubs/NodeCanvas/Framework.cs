// Stand-in for NodeCanvas.Framework tasks and blackboard (ParadoxNotion NodeCanvas): Status, Variable, Blackboard, BBParameter, Task, ActionTask, ConditionTask.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public enum Status { Failure = 0, Success = 1, Running = 2, Resting = 3, Error = 4, Optional = 5 }

    public class Variable
    {
        public readonly string name;
        public readonly Type varType;
        public object value;

        public Variable(string name, Type varType, object value) { this.name = name; this.varType = varType; this.value = value; }
    }

    public interface IBlackboard
    {
        Dictionary<string, Variable> variables { get; }
        Variable AddVariable(string varName, Type type);
        Variable AddVariable(string varName, object value);
        Variable GetVariable(string varName, Type ofType = null);
        T GetValue<T>(string varName);
        Variable SetValue(string varName, object value);
    }

    public class Blackboard : MonoBehaviour, IBlackboard
    {
        Dictionary<string, Variable> vars = new Dictionary<string, Variable>();

        public Dictionary<string, Variable> variables { get { return vars; } }

        public Variable AddVariable(string varName, Type type)
        {
            var v = new Variable(varName, type, type.IsValueType ? Activator.CreateInstance(type) : null);
            vars[varName] = v;
            return v;
        }

        public Variable AddVariable(string varName, object value)
        {
            var v = new Variable(varName, value == null ? typeof(object) : value.GetType(), value);
            vars[varName] = v;
            return v;
        }

        public Variable GetVariable(string varName, Type ofType = null)
        {
            Variable v;
            if (varName == null || !vars.TryGetValue(varName, out v)) return null;
            return ofType == null || ofType.IsAssignableFrom(v.varType) ? v : null;
        }

        public T GetValue<T>(string varName)
        {
            var v = GetVariable(varName);
            if (v == null || v.value == null) return default(T);
            if (v.value is T) return (T)v.value;
            if (v.value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)Convert.ChangeType(v.value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            Debug.LogError("Blackboard variable '" + varName + "' is a " + v.varType.Name + ", not a " + typeof(T).Name);
            return default(T);
        }

        // Sets the variable, adding it when the blackboard does not have it yet.
        public Variable SetValue(string varName, object value)
        {
            var v = GetVariable(varName);
            if (v == null) return AddVariable(varName, value);
            if (value != null && !v.varType.IsInstanceOfType(value))
            {
                Debug.LogError("Can't set a " + value.GetType().Name + " to blackboard variable '" + varName + "' of type " + v.varType.Name);
                return v;
            }
            v.value = value;
            return v;
        }
    }

    // A task's parameter: a blackboard variable read and written by name, or a plain value.
    public abstract class BBParameter
    {
        public string name;
        public IBlackboard bb { get; set; }
        public bool useBlackboard { get { return !string.IsNullOrEmpty(name); } }
        internal abstract void SetText(string text);
    }

    public class BBParameter<T> : BBParameter
    {
        T plain;

        public BBParameter() { }
        public BBParameter(T value) { plain = value; }

        public T value
        {
            get
            {
                if (!useBlackboard) return plain;
                return bb == null ? default(T) : bb.GetValue<T>(name);
            }
            set
            {
                if (!useBlackboard) plain = value;
                else if (bb != null) bb.SetValue(name, value);
            }
        }

        // "$Var" binds to the blackboard variable Var; anything else is the plain value.
        internal override void SetText(string text)
        {
            if (text.StartsWith("$")) name = text.Substring(1);
            else { name = null; plain = (T)View.Convert(text, typeof(T), null); }
        }

        public static implicit operator BBParameter<T>(T value) { return new BBParameter<T>(value); }
    }

    public abstract class Task
    {
        static readonly Dictionary<Type, FieldInfo[]> paramFields = new Dictionary<Type, FieldInfo[]>();
        Component owner;
        Component resolvedAgent;

        public IBlackboard blackboard { get; set; }
        public Component agent { get { return resolvedAgent; } }
        public virtual string name { get { return GraphText.DisplayName(GetType()); } }
        public virtual Type agentType { get { return null; } }

        // Binds the task to the graph's agent and blackboard: resolves the agent component and its BBParameters' blackboard.
        internal bool Bind(Component ownerAgent, IBlackboard bb)
        {
            if (!ReferenceEquals(owner, ownerAgent) || !ReferenceEquals(blackboard, bb) || (agentType != null && resolvedAgent == null))
            {
                owner = ownerAgent;
                blackboard = bb;
                resolvedAgent = agentType == null || ownerAgent == null || agentType.IsInstanceOfType(ownerAgent)
                    ? ownerAgent : ownerAgent.gameObject.GetComponent(agentType);
                foreach (var f in ParamFields(GetType()))
                {
                    var p = f.GetValue(this) as BBParameter;
                    if (p != null) p.bb = bb;
                }
            }
            if (agentType != null && resolvedAgent == null)
            {
                Debug.LogError("Task " + name + ": the agent has no " + agentType.Name);
                return false;
            }
            return true;
        }

        static FieldInfo[] ParamFields(Type type)
        {
            FieldInfo[] found;
            if (paramFields.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Task); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(BBParameter).IsAssignableFrom(f.FieldType)) list.Add(f);
            return paramFields[type] = list.ToArray();
        }
    }

    public abstract class ActionTask : Task
    {
        Status result = Status.Resting;

        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }
        public float elapsedTime { get; private set; }

        // One tick of the action: OnExecute when it starts, OnUpdate on each later tick while it runs.
        internal Status ExecuteAction(Component ownerAgent, IBlackboard bb)
        {
            isPaused = false;
            if (!isRunning)
            {
                if (!Bind(ownerAgent, bb)) return Status.Failure;
                isRunning = true;
                elapsedTime = 0f;
                result = Status.Running;
                OnExecute();
            }
            else
            {
                elapsedTime += Time.deltaTime;
                OnUpdate();
            }
            return isRunning ? Status.Running : result;
        }

        public void EndAction() { EndAction(true); }

        // true: Success, false: Failure, null: interrupted.
        public void EndAction(bool? success)
        {
            if (!isRunning) return;
            isRunning = false;
            isPaused = false;
            result = success == true ? Status.Success : success == false ? Status.Failure : Status.Resting;
            OnStop();
        }

        internal void Pause()
        {
            if (!isRunning || isPaused) return;
            isPaused = true;
            OnPause();
        }

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnPause() { }
    }

    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public override Type agentType { get { return typeof(T); } }
        public new T agent { get { return base.agent as T; } }
    }

    public abstract class ConditionTask : Task
    {
        public bool invert;

        internal bool CheckCondition(Component ownerAgent, IBlackboard bb)
        {
            if (!Bind(ownerAgent, bb)) return false;
            return OnCheck() != invert;
        }

        protected virtual bool OnCheck() { return true; }
    }
}

namespace NodeCanvas.Tasks.Conditions
{
    // Named only by the game's AOTDummy (ahead-of-time compilation hints); no tree here uses them.
    public class CheckStaticCSharpEvent<T> : NodeCanvas.Framework.ConditionTask { }
    public class CheckVariable<T> : NodeCanvas.Framework.ConditionTask { }
    public class ListContainsElement<T> : NodeCanvas.Framework.ConditionTask { }
}
