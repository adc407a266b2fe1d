// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Transform and the
// behaviours, with the lifetimes and messages that the mods rely on, kept plain.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed, asset, keep;

        static bool Dead(Object o) => o is null || o.destroyed;
        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        internal Object CloneShallow() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original)
        {
            // Only a GameObject or a Component can be copied here, and any other Object, such as a
            // Material, throws at this cast, where Unity copies it.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Scene.CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            Scene.AddRoot(copy);
            if (copy.activeInHierarchy) Scene.Activated(copy, true);
            return map[original];
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>Takes effect at the end of the frame; assets from a bundle are refused.</summary>
        public static void Destroy(Object obj)
        {
            if (obj.asset) Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else Scene.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target) => target.keep = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        public int layer;

        internal bool rooted;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool root)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (root) Scene.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !destroyed
            && (transform.parent is null ? rooted : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Scene.Activated(this, !was);
        }

        /// <summary>
        /// Active objects only; a path matches an object whose own and parents' names end with it,
        /// the one nearest the root first.
        /// </summary>
        public static GameObject Find(string path) => Scene.Find(path, false);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is Behaviour b && activeInHierarchy) Scene.Wake(b, true);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Scene.Tree(this, includeInactive).Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Called on a copy made by Instantiate, to give it its own state.</summary>
        internal virtual void OnCopied() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            // Parents' localScale is ignored here, where Unity scales a child's local position by
            // it, so world poses match Unity only under parents of unit scale.
            get => parentValue is null ? localPosition : parentValue.position + parentValue.rotation * localPosition;
            set => localPosition = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position);
        }

        public Quaternion rotation
        {
            get => parentValue is null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>Keeps the world pose, as Unity's default does.</summary>
        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentValue is null) Scene.RemoveRoot(gameObject); else parentValue.children.Remove(this);
            parentValue = p;
            if (p is null) Scene.AddRoot(gameObject); else p.children.Add(this);
            position = pos;
            rotation = rot;
            if (was != gameObject.activeInHierarchy) Scene.Activated(gameObject, !was);
        }

        /// <summary>Finds inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
            return t;
        }

        public Transform FindChild(string name) => Find(name);
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true, awoken, started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject.activeInHierarchy) Scene.Enable(this, value);
            }
        }

        internal override void OnCopied() => awoken = started = false;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Returns nothing here, where Unity returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Scene.coroutines.RemoveAll(c => c.owner == this);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 here, where Unity gives the measured length of each frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }
}
