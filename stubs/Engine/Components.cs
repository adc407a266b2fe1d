// Stand-in for the Unity engine's components, physics, input and assets: colliders are boxes
// aligned with the world at their object's position; art, sound and animation only keep state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 Extents => Vector3.zero;
        internal virtual Vector3 Center => transform.position;

        internal bool Overlaps(Collider o)
        {
            Vector3 d = Center - o.Center, e = Extents, f = o.Extents;
            return Math.Abs(d.x) <= e.x + f.x && Math.Abs(d.y) <= e.y + f.y && Math.Abs(d.z) <= e.z + f.z;
        }

        /// <summary>The distance along the ray to this box, or -1; a ray starting inside it misses.</summary>
        internal float Hit(Ray ray)
        {
            Vector3 c = Center, e = Extents;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - e.x, c.y - e.y, c.z - e.z }, hi = { c.x + e.x, c.y + e.y, c.z + e.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return -1; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return far >= near && near >= 0 ? near : -1;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float t = enabled && gameObject.activeInHierarchy ? Hit(ray) : -1;
            hitInfo = new RaycastHit { transform = transform, distance = t };
            return t >= 0 && t <= maxDistance;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Extents => size * 0.5f;
        internal override Vector3 Center => transform.position + center;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Extents => new Vector3(radius, radius, radius);
        internal override Vector3 Center => transform.position + center;
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Scene.All(false).SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled))
            {
                float t = c.Hit(ray);
                if (t >= 0 && t <= maxDistance && t < best) { best = t; hitInfo = new RaycastHit { transform = c.transform, distance = t }; }
            }
            return !(hitInfo.transform is null);
        }
    }

    public class Rigidbody : Component { public bool isKinematic; }

    public struct JointLimits { public float min; }

    public class HingeJoint : Component { public JointLimits limits; }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first enabled camera of any kind here, where Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Scene.All(false).SelectMany(go => go.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

        /// <summary>The game keeps the cursor at the screen's centre: the ray runs along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.rotation * Vector3.forward);
    }

    public enum KeyCode { Mouse0 = 323 }

    public static class Input
    {
        internal static bool click;
        internal static float scroll;
        internal static readonly HashSet<string> buttons = new HashSet<string>();

        internal static void Release() { click = false; scroll = 0; buttons.Clear(); }

        /// <summary>
        /// Always zero here, where Unity gives the cursor's position in pixels.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        /// <summary>
        /// Only the left button (0) can ever read as pressed here, where Unity reports every mouse
        /// button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && click;
        /// <summary>
        /// Only Mouse0 can ever read as pressed here, and any other key is never down, unlike
        /// Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && click;
        /// <summary>
        /// Only the mouse scroll wheel axis has a value here and any other name gives 0, where
        /// Unity reads the axis set up in the project and throws for a name that isn't set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
    }

    public static class LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0, ["Parts"] = 19 };
        /// <summary>
        /// Only Default and Parts are known here and any other name gives -1, where Unity knows
        /// every layer named in the project.
        /// </summary>
        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public static class Application
    {
        /// <summary>
        /// The current directory here, where Unity gives a writable folder that depends on the
        /// platform.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = ".";
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class Mesh : Object { }

    public class MeshFilter : Component { public Mesh mesh; }

    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class MovieTexture : Texture
    {
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(string name) => this.name = name;
        public Material(Material source) { name = source.name; properties = new Dictionary<string, object>(source.properties); }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string propertyName, Texture value) => properties[propertyName] = value;
        public Texture GetTexture(string propertyName) => properties.TryGetValue(propertyName, out var v) ? v as Texture : null;
        public void SetFloat(string propertyName, float value) => properties[propertyName] = value;
        public float GetFloat(string propertyName) => properties.TryGetValue(propertyName, out var v) && v is float f ? f : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;
        internal Material[] shared = new Material[0];
        bool own;

        /// <summary>Reading gives this renderer its own copies of its materials, as Unity does.</summary>
        public Material[] materials
        {
            get { if (!own) { shared = shared.Select(m => new Material(m)).ToArray(); own = true; } return shared; }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set { shared = shared.Length == 0 ? new[] { value } : shared.ToArray(); shared[0] = value; }
        }

        internal override void OnCopied() { shared = shared.ToArray(); own = false; }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        internal override void OnCopied() { base.OnCopied(); bools = new Dictionary<string, bool>(bools); }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The assets become bundle assets: they can't be destroyed.</summary>
        internal AssetBundle(string name, IEnumerable<KeyValuePair<string, Object>> content)
        {
            this.name = name;
            foreach (var (key, asset) in content)
            {
                assets[key] = asset;
                if (asset is GameObject go)
                {
                    if (go.rooted) Scene.RemoveRoot(go);
                    foreach (var o in Scene.Tree(go, true)) foreach (var c in o.components.Prepend<Object>(o)) c.asset = true;
                }
                asset.asset = true;
            }
        }

        /// <summary>Names match without regard to case, as in Unity.</summary>
        public Object LoadAsset(string name) => assets.TryGetValue(name, out var asset) ? asset : null;
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;
        /// <summary>
        /// Does nothing here, where Unity frees the bundle and, with true, also destroys every
        /// object loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage { Off, BlendProbes }
}
