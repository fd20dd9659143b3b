// Stand-in for the Unity engine's scene graph (Object, GameObject, Component, Transform): only the
// members the game's scripts call, doing the plain work. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keptAcrossScenes = true;
        }

        /// <summary>
        /// Only a new object with the source's name plus "(Clone)", its tag, local position and
        /// local scale is made; components and children are not copied, and any Object that is not
        /// a GameObject comes back as the same instance. Unity clones the whole object with its
        /// components and children.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (!(original is GameObject source)) return original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();

        public static Object FindObjectOfType(Type type) =>
            Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .FirstOrDefault(c => c && type.IsInstanceOfType(c));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptAcrossScenes;
        bool active = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            Engine.Register(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            List<Behaviour> before = value ? null : Engine.LiveBehaviours(this);
            active = value;
            if (value) Engine.Activated(this);
            else Engine.Deactivated(before);
        }

        /// <summary>
        /// Engine types that are missing are added blank (they stand for the scene's art); the
        /// game's own scripts are only there when a scene attached them.
        /// </summary>
        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
            if (found || type.Assembly != typeof(GameObject).Assembly || type.IsAbstract) return found;
            return AddComponent(type);
        }

        public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;

        public Component AddComponent(Type type) => Engine.AddComponent(this, type, null);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>
        /// Finds an active object by name or by a path of names; what is not there is made blank.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            GameObject first = Engine.AllObjects().FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy
                && (parts.Length == 1 || g.transform.Find(string.Join("/", parts.Skip(1)), false) != null));
            first = first ?? Engine.AllObjects().FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy)
                ?? new GameObject(parts[0]);
            return parts.Length == 1 ? first : first.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
        }

        /// <summary>
        /// When no active object carries the tag, a new object named and tagged with it is made and
        /// returned, unlike Unity, which returns null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy) ?? new GameObject(tag) { tag = tag };
    }

    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject go) => owner = go;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() where T : class => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            owner.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Transform root => parentTransform == null ? this : parentTransform.root;
        /// <summary>
        /// An index past the last live child adds blank children named "Child" plus their number
        /// until the index exists, unlike Unity, which throws for an index out of range.
        /// </summary>
        public Transform GetChild(int index)
        {
            List<Transform> live = children.Where(c => c).ToList();
            while (live.Count <= index) live.Add(Blank("Child" + live.Count));
            return live[index];
        }

        /// <summary>
        /// A path that is not found has its missing parts made as blank children and returned,
        /// unlike Unity, which returns null.
        /// </summary>
        public Transform Find(string path) => Find(path, true);
        public Transform FindChild(string path) => Find(path, true);

        internal Transform Find(string path, bool makeMissing)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c && c.name == part);
                if (next == null)
                {
                    if (!makeMissing) return null;
                    next = t.Blank(part);
                }
                t = next;
            }
            return t;
        }

        Transform Blank(string childName)
        {
            GameObject go = new GameObject(childName);
            go.transform.parentTransform = this;
            children.Add(go.transform);
            return go.transform;
        }

        internal IEnumerable<Transform> Children => children.Where(c => c).ToList();
    }

    /// <summary>
    /// This derives from Component, unlike Unity, whose RectTransform is a Transform.
    /// </summary>
    public class RectTransform : Component { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(params Type[] types) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
