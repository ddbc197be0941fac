// Stand-in for PlayMaker's runtime (HutongGames.PlayMaker and PlayMakerFSM): a small FSM whose
// states hold actions and transitions by event name. PlayMaker keeps the states in the scene; here
// the host declares them with State(...).On(...) and Global(...).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Runs a list of named states whose actions only receive OnEnter and may call Finish. Entering
    /// a state calls OnEnter on each of its actions in turn. Once every action has finished,
    /// FINISHED is sent and follows the state's own transition, or else a global one.
    /// </summary>
    public enum ActionCategory { Animator }

    [AttributeUsage(AttributeTargets.Class)] public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(ActionCategory category) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RequiredFieldAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }

    public class FsmEvent
    {
        public string Name { get; private set; }
        public FsmEvent(string name) { Name = name; }
        public static FsmEvent Finished = new FsmEvent("FINISHED");
    }

    public class FsmBool
    {
        public bool Value;
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    public class FsmInt
    {
        public int Value;
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    public class FsmObject
    {
        public UnityEngine.Object Value;
    }

    /// <summary>The FSM's owner, unless GameObject names another.</summary>
    public class FsmOwnerDefault
    {
        public GameObject GameObject;
    }

    public class FsmVariables
    {
        readonly Dictionary<string, FsmBool> bools = new Dictionary<string, FsmBool>();
        readonly Dictionary<string, FsmInt> ints = new Dictionary<string, FsmInt>();

        public FsmBool GetFsmBool(string name)
        {
            if (!bools.ContainsKey(name)) bools[name] = new FsmBool();
            return bools[name];
        }

        public FsmInt GetFsmInt(string name)
        {
            if (!ints.ContainsKey(name)) ints[name] = new FsmInt();
            return ints[name];
        }
    }

    /// <summary>
    /// This class offers only Reset, OnEnter and Finish, whereas PlayMaker's also offers OnUpdate
    /// and OnExit, so an action's per-frame or exit work never runs here.
    /// </summary>
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        internal FsmState state;
        internal bool finished;
        public virtual void Reset() { }
        public virtual void OnEnter() { }

        public void Finish()
        {
            finished = true;
            if (Fsm != null) Fsm.CheckFinished(state);
        }
    }

    public class FsmState
    {
        public readonly string Name;
        internal readonly List<FsmStateAction> actions = new List<FsmStateAction>();
        internal readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        public FsmState(string name) { Name = name; }

        /// <summary>Host side: the event leads from this state to the named one.</summary>
        public FsmState On(string eventName, string target)
        {
            transitions[eventName] = target;
            return this;
        }
    }

    public class Fsm
    {
        readonly PlayMakerFSM owner;
        readonly List<FsmState> states = new List<FsmState>();
        readonly Dictionary<string, string> globals = new Dictionary<string, string>();
        internal readonly FsmVariables variables = new FsmVariables();
        internal FsmState current;
        int entered;

        internal Fsm(PlayMakerFSM owner) { this.owner = owner; }

        /// <summary>Host side: a state holding these actions; the first one declared is the start state.</summary>
        public FsmState State(string name, params FsmStateAction[] actions)
        {
            FsmState s = new FsmState(name);
            foreach (FsmStateAction a in actions)
            {
                a.Fsm = this;
                a.state = s;
                s.actions.Add(a);
            }
            states.Add(s);
            return s;
        }

        /// <summary>Host side: the event leads from any state to the named one.</summary>
        public void Global(string eventName, string target) { globals[eventName] = target; }

        public string ActiveStateName { get { return current == null ? null : current.Name; } }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null || ownerDefault.GameObject == null) return owner.gameObject;
            return ownerDefault.GameObject;
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Event(fsmEvent.Name);
        }

        internal void Event(string name)
        {
            string target;
            if (current != null && current.transitions.TryGetValue(name, out target)) Enter(target);
            else if (globals.TryGetValue(name, out target)) Enter(target);
        }

        public void Reinitialize()
        {
            current = null;
            Start();
        }

        internal void Start()
        {
            if (current == null && states.Count > 0) Enter(states[0].Name);
        }

        void Enter(string name)
        {
            FsmState s = states.Find(k => k.Name == name);
            if (s == null) throw new InvalidOperationException("No state " + name);
            current = s;
            int mine = ++entered;
            foreach (FsmStateAction a in s.actions) a.finished = false;
            foreach (FsmStateAction a in s.actions)
            {
                if (entered != mine) return;
                a.OnEnter();
            }
            if (entered == mine) CheckFinished(s);
        }

        internal void CheckFinished(FsmState s)
        {
            if (current != s || s.actions.Exists(a => !a.finished)) return;
            Event(FsmEvent.Finished);
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    HutongGames.PlayMaker.Fsm fsm;

    public HutongGames.PlayMaker.Fsm Fsm
    {
        get
        {
            if (fsm == null) fsm = new HutongGames.PlayMaker.Fsm(this);
            return fsm;
        }
    }

    public HutongGames.PlayMaker.FsmVariables FsmVariables { get { return Fsm.variables; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }

    void Start() { Fsm.Start(); }

    public void SendEvent(string eventName)
    {
        Fsm.Start();
        Fsm.Event(eventName);
    }
}
