// Stand-in for the game's world: the player, the global variables, and the helpers with which each
// mod's part of the world and its placeholder bundle (blank art) are built.
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using MSCLoader;
using UnityEngine;

namespace StandIn
{
    static class World
    {
        internal static GameObject Player;

        internal static void Globals()
        {
            var g = FsmVariables.GlobalVariables;
            g.Add<FsmBool>("GUIuse", false);
            g.Add<FsmBool>("GUIbuy", false);
            g.Add<FsmString>("GUIinteraction", "");
            g.Add<FsmString>("GUIsubtitle", "");
            g.Add<FsmFloat>("PlayerMoney", 0f);
            g.Add<FsmInt>("GlobalDay", 1);
            g.Add<FsmFloat>("PlayerFatigue", 0f);
            g.Add<FsmBool>("RallyDay", false);
        }

        internal static void Build()
        {
            Player = Node("PLAYER", V(10, 1, 0));
            Player.AddComponent<BoxCollider>().size = V(0.5f, 1.6f, 0.5f);
            Node("PLAYER/Pivot/AnimPivot/Camera/FPSCamera/FPSCamera").AddComponent<Camera>();
            DatsunWorld.Build();
            MokiaWorld.Build();
            RentWorld.Build();
            HitchesWorld.Build();
        }

        internal static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

        /// <summary>Finds or makes each object of path from the scene's roots; a new last one stands at the world position given, if any.</summary>
        internal static GameObject Node(string path, Vector3? position = null, bool active = true)
        {
            Transform t = null;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                var next = t is null ? Scene.roots.FirstOrDefault(r => r.name == part)?.transform : t.Find(part);
                if (next is null)
                {
                    next = (t is null ? new GameObject(part) : t.gameObject.Child(part)).transform;
                    if (i == parts.Length - 1) { next.position = position ?? next.position; next.gameObject.SetActive(active); }
                }
                t = next;
            }
            return t.gameObject;
        }

        /// <summary>A child of a prefab or of a world object, at a local position.</summary>
        internal static GameObject Child(this GameObject parent, string name, Vector3 local = default, bool active = true)
        {
            var go = new GameObject(name, false);
            go.transform.parentValue = parent.transform;
            parent.transform.children.Add(go.transform);
            go.transform.localPosition = local;
            go.SetActive(active);
            return go;
        }

        /// <summary>A prefab: outside the scene until the bundle holds it.</summary>
        internal static GameObject Prefab(string name) => new GameObject(name, false);

        internal static GameObject With<T>(this GameObject go, Action<T> set = null) where T : Component, new()
        {
            var c = go.AddComponent<T>();
            set?.Invoke(c);
            return go;
        }

        internal static GameObject Box(this GameObject go, float size, bool trigger = false) =>
            go.With<BoxCollider>(c => { c.size = V(size, size, size); c.isTrigger = trigger; });

        internal static GameObject Mesh(this GameObject go, params string[] materials) =>
            go.With<MeshRenderer>(r => r.shared = materials.Select(m => new Material(m)).ToArray());

        /// <summary>An FSM with variables; a null value makes a GameObject variable.</summary>
        internal static PlayMakerFSM Fsm(this GameObject go, params (string name, object value)[] variables)
        {
            var fsm = go.AddComponent<PlayMakerFSM>();
            foreach (var (name, value) in variables)
                _ = value switch
                {
                    bool _ => fsm.FsmVariables.Add<FsmBool>(name, value),
                    float _ => fsm.FsmVariables.Add<FsmFloat>(name, value),
                    string _ => fsm.FsmVariables.Add<FsmString>(name, value),
                    _ => (NamedVariable)fsm.FsmVariables.Add<FsmGameObject>(name, value),
                };
            return fsm;
        }

        /// <summary>A state entered from any state by the events given, running action on entry.</summary>
        internal static PlayMakerFSM State(this PlayMakerFSM fsm, string name, Action<Fsm> action, params string[] events)
        {
            var state = new FsmState { Name = name, Actions = action is null ? new FsmStateAction[0] : new FsmStateAction[] { new RunDelegate { action = action } } };
            fsm.Fsm.states = fsm.Fsm.states.Append(state).ToArray();
            fsm.Fsm.active ??= state;
            foreach (string e in events) fsm.Fsm.global[e] = name;
            return fsm;
        }

        /// <summary>Registers a bundle for LoadAssets.LoadBundle: each load builds its assets anew.</summary>
        internal static void Bundle(string file, Func<IEnumerable<UnityEngine.Object>> assets) =>
            LoadAssets.bundles[file] = () => new AssetBundle(file, assets().Select(a => new KeyValuePair<string, UnityEngine.Object>(a is GameObject ? a.name + ".prefab" : a.name, a)));

        internal static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };
    }
}
