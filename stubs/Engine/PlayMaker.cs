// Stand-in for PlayMaker, the state machines the game's logic runs in: named variables, states
// whose actions run on entering them, and transitions by event.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name;
        internal abstract object Boxed { get; set; }
    }

    public abstract class FsmVariable<T> : NamedVariable
    {
        public T Value { get; set; }
        internal override object Boxed { get => Value; set => Value = (T)value; }
    }

    public class FsmBool : FsmVariable<bool> { }
    public class FsmFloat : FsmVariable<float> { }
    public class FsmInt : FsmVariable<int> { }
    public class FsmString : FsmVariable<string> { }
    public class FsmGameObject : FsmVariable<GameObject> { }

    public class FsmVariables
    {
        internal readonly List<NamedVariable> all = new List<NamedVariable>();

        /// <summary>The game's global variables; PlayMakerGlobals.Instance.Variables is the same set.</summary>
        public static FsmVariables GlobalVariables { get; internal set; } = new FsmVariables();

        /// <summary>In the order they were declared.</summary>
        public FsmFloat[] FloatVariables => all.OfType<FsmFloat>().ToArray();

        internal T Add<T>(string name, object value) where T : NamedVariable, new()
        {
            var v = new T { Name = name };
            v.Boxed = value;
            all.Add(v);
            return v;
        }

        internal NamedVariable Find(string name) => all.FirstOrDefault(v => v.Name == name);
        internal FsmVariables Copy()
        {
            var copy = new FsmVariables();
            foreach (var v in all) { var c = (NamedVariable)Activator.CreateInstance(v.GetType()); c.Name = v.Name; c.Boxed = v.Boxed; copy.all.Add(c); }
            return copy;
        }

        public FsmBool GetFsmBool(string name) => Find(name) as FsmBool;
        public FsmFloat GetFsmFloat(string name) => Find(name) as FsmFloat;
        public FsmInt GetFsmInt(string name) => Find(name) as FsmInt;
        public FsmString GetFsmString(string name) => Find(name) as FsmString;
        public FsmGameObject GetFsmGameObject(string name) => Find(name) as FsmGameObject;
        public FsmBool FindFsmBool(string name) => GetFsmBool(name);
        public FsmFloat FindFsmFloat(string name) => GetFsmFloat(name);
        public FsmString FindFsmString(string name) => GetFsmString(name);
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public virtual void OnEnter() { }
        /// <summary>
        /// Does nothing here, where in PlayMaker it marks the action finished, and once every
        /// action of the state has finished, the state sends its FINISHED event.
        /// </summary>
        public void Finish() { }
    }

    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
        internal readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
    }

    public class Fsm
    {
        internal FsmVariables variables = new FsmVariables();
        internal FsmState[] states = new FsmState[0];
        /// <summary>Transitions taken from any state.</summary>
        internal Dictionary<string, string> global = new Dictionary<string, string>();
        internal FsmState active;

        public FsmBool GetFsmBool(string name) => variables.GetFsmBool(name);
        public FsmFloat GetFsmFloat(string name) => variables.GetFsmFloat(name);
        public FsmGameObject GetFsmGameObject(string name) => variables.GetFsmGameObject(name);

        internal void Event(string name)
        {
            if (active is null || !active.transitions.TryGetValue(name, out var target)) global.TryGetValue(name, out target);
            var next = states.FirstOrDefault(s => s.Name == target);
            if (next is null) return;
            active = next;
            foreach (var action in next.Actions.ToArray()) { action.Fsm = this; action.OnEnter(); }
        }

        internal Fsm Copy()
        {
            var copy = (Fsm)MemberwiseClone();
            copy.variables = variables.Copy();
            copy.states = states.Select(s => { var c = new FsmState { Name = s.Name, Actions = s.Actions.ToArray() }; foreach (var t in s.transitions) c.transitions[t.Key] = t.Value; return c; }).ToArray();
            copy.active = active is null ? null : copy.states.First(s => s.Name == active.Name);
            return copy;
        }
    }
}

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>The stand-in game's one action: it runs a delegate on the FSM that enters the state.</summary>
    public class RunDelegate : FsmStateAction
    {
        public Action<Fsm> action;

        public override void OnEnter()
        {
            action(Fsm);
            Finish();
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    public HutongGames.PlayMaker.Fsm Fsm = new HutongGames.PlayMaker.Fsm();
    public HutongGames.PlayMaker.FsmVariables FsmVariables => Fsm.variables;
    public HutongGames.PlayMaker.FsmState[] FsmStates => Fsm.states;
    public void SendEvent(string eventName) => Fsm.Event(eventName);
    internal override void OnCopied() { base.OnCopied(); Fsm = Fsm.Copy(); }
}

public class PlayMakerGlobals
{
    public static PlayMakerGlobals Instance { get; } = new PlayMakerGlobals();
    public HutongGames.PlayMaker.FsmVariables Variables => HutongGames.PlayMaker.FsmVariables.GlobalVariables;
}
