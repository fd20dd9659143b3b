// Stand-in for the Unity engine's built-in components: camera, renderers, text, audio, particles,
// animation, 3D ray picking and 2D boxes with triggers. Blank art; the plain work only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>An orthographic camera may have a negative near plane: rays start there.</summary>
        public float nearClipPlane = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Unity gives null when no active camera has the MainCamera tag; this stub falls back to
        /// the object named Main Camera and gives it that tag.
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject go = Engine.AllObjects().FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    ?? GameObject.Find("Main Camera");
                go.tag = "MainCamera";
                return go.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// Every camera is treated as orthographic, unrotated and facing +z, whatever its settings;
        /// Unity also allows for perspective and rotation.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 v) => ViewportToWorldPoint(new Vector3(v.x / Screen.width, v.y / Screen.height, v.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 v)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(p, Vector3.forward);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        Material own;
        public Material material { get => own ?? (own = new Material()); set => own = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
        public int fontSize;
        public Material material { get => GetComponent<Renderer>().material; }
    }

    public class CanvasRenderer : Component { }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    /// <summary>No sound is made: a source plays from Play until Stop.</summary>
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public int layer;
        public float length, time;
        internal bool playing;
    }

    /// <summary>Clips are blank: a played clip ends after a frame unless its state has a length.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string lastPlayed = "Default";

        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : states[name] = new AnimationState();
        public bool isPlaying => states.Values.Any(s => s.playing);
        public bool IsPlaying(string name) => states.TryGetValue(name, out AnimationState s) && s.playing;

        public bool Play() => Play(lastPlayed);

        /// <summary>
        /// Unity returns false when no clip has the name; here any name gets a state and plays.
        /// </summary>
        public bool Play(string name)
        {
            foreach (AnimationState s in states.Values) s.playing = false;
            lastPlayed = name;
            AnimationState state = this[name];
            state.time = 0;
            state.playing = true;
            return true;
        }

        public void Sample() { }

        internal void Advance(float dt)
        {
            foreach (AnimationState s in states.Values.Where(s => s.playing))
            {
                s.time += dt;
                if (s.time >= s.length) s.playing = false;
            }
        }
    }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>The state last asked for by Play, for the host to read.</summary>
        public string playing { get; private set; }

        /// <summary>
        /// This uses string.GetHashCode rather than Unity's own hash, so the numbers differ from
        /// those Unity gives for the same name.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void Play(string stateName) => playing = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Update(float deltaTime) { }
    }

    /// <summary>A box at the object's position, its size scaled by the object's scale.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 size = Vector3.one;
        internal Vector3 Half => Vector3.Scale(transform.lossyScale, size) * 0.5f;
    }

    /// <summary>Unity's built-in layers and the project's user layer "GUI" (31).</summary>
    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name) => name == "GUI" ? 31 : Array.IndexOf(layers, name);
    }

    public static class Physics
    {
        /// <summary>
        /// Unity skips colliders that contain the ray's origin; here such a box is hit at distance
        /// 0. The hit carries only the collider, with no point or distance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (Collider c in Engine.AllObjects().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components).OfType<Collider>().Where(c => c && c.enabled))
            {
                Vector3 p = c.transform.position, h = c.Half;
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = ray.origin[axis], d = ray.direction[axis], lo = p[axis] - Math.Abs(h[axis]), hi = p[axis] + Math.Abs(h[axis]);
                    if (d == 0) { if (o < lo || o > hi) near = far + 1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = near;
                    hit = new RaycastHit { collider = c };
                }
            }
            return hit.collider != null;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        internal Vector2 force;
        public void AddForce(Vector2 f) => force += f;
    }

    /// <summary>Moves bodies, then raises OnTriggerEnter2D for boxes that start to overlap, while both are still active.</summary>
    internal static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Unity sends OnTriggerEnter2D only when one of the pair is a trigger, and it also sends
        /// stay and exit messages; here any overlapping pair with a body counts. Gravity is a fixed
        /// 9.81 down, whatever the mass or gravity scale, and bodies never block each other.
        /// </summary>
        internal static void Simulate(float dt)
        {
            List<GameObject> live = Engine.AllObjects().Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody2D b in live.SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
            {
                b.velocity += (new Vector2(0, -9.81f) + b.force) * dt;
                b.force = new Vector2(0, 0);
                b.transform.position += (Vector3)(b.velocity * dt);
            }
            List<Collider2D> boxes = live.SelectMany(g => g.components).OfType<Collider2D>().Where(c => c && c.enabled).ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Collider2D a = boxes[i], b = boxes[j];
                    if ((HasBody(a) || HasBody(b)) && Overlap(a, b)) now.Add((a, b));
                }
            foreach ((Collider2D a, Collider2D b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (Live(a) && Live(b)) a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
                if (Live(a) && Live(b)) b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
            }
            touching = now;
        }

        static bool Live(Collider2D c) => c.gameObject.activeInHierarchy && c.enabled;

        static bool HasBody(Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.gameObject.components.OfType<Rigidbody2D>().Any()) return true;
            return false;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.lossyScale, sb = b.transform.lossyScale;
            return Math.Abs(pa.x - pb.x) * 2 < Math.Abs(sa.x * a.size.x) + Math.Abs(sb.x * b.size.x)
                && Math.Abs(pa.y - pb.y) * 2 < Math.Abs(sa.y * a.size.y) + Math.Abs(sb.y * b.size.y);
        }
    }
}
