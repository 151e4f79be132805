// Plain stand-in for Unity's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, the inspector attributes), written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The header text is dropped here, while Unity's HeaderAttribute keeps it in its header field;
    /// Scene.Fill reads it from the constructor argument instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string _header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string _tooltip) { } }

    /// <summary>
    /// A destroyed Object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }

        static bool Dead(Object _o) => (object)_o == null || _o.destroyed;

        public static bool operator ==(Object _a, Object _b) => Dead(_a) || Dead(_b) ? Dead(_a) && Dead(_b) : ReferenceEquals(_a, _b);
        public static bool operator !=(Object _a, Object _b) => !(_a == _b);
        public override bool Equals(object _o) => _o is Object o ? this == o : _o == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// Does nothing in this stub, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object _target) { }

        /// <summary>
        /// Takes effect at once: a GameObject goes with its children and components.
        /// </summary>
        public static void Destroy(Object _obj)
        {
            // Destroying a Transform is silently ignored here, while Unity refuses it with an
            // error.
            if (Dead(_obj)) return;
            if (_obj is GameObject go) go.DestroyTree();
            else if (_obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else if (!(_obj is Component)) _obj.destroyed = true;
        }

        public static T Instantiate<T>(T _original) where T : Object => Clone(_original, null, true);
        public static T Instantiate<T>(T _original, Transform _parent) where T : Object => Clone(_original, _parent, false);
        public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object => Clone(_original, _parent, _worldPositionStays);

        static T Clone<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object
        {
            GameObject root = _original as GameObject ?? (_original as Component)?.gameObject;
            // Unity can instantiate any Object, such as a ScriptableObject or a Material; here
            // only a GameObject or a Component is accepted, and anything else throws
            // ArgumentException.
            if (root == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(root, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            }
            copy.name = root.name + "(Clone)";
            Transform t = copy.transform, o = root.transform;
            if (_parent == null || _worldPositionStays)
            {
                t.Attach(_parent);
                t.position = o.position;
                t.rotation = o.rotation;
            }
            else
            {
                t.Attach(_parent);
            }
            copy.Refresh();
            return (T)map[_original];
        }

        static GameObject CloneTree(GameObject _go, Dictionary<object, object> _map)
        {
            var copy = new GameObject(_go.name) { tag = _go.tag, layer = _go.layer };
            copy.active = _go.active;
            _map[_go] = copy;
            if (_go.transform is RectTransform) copy.ReplaceTransform(new RectTransform());
            copy.transform.CopyLocal(_go.transform);
            _map[_go.transform] = copy.transform;
            foreach (Component c in _go.components.ToArray())
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)cc).on = b.on;
                copy.Attach(cc);
                _map[c] = cc;
            }
            foreach (Transform child in _go.transform.children.ToArray())
            {
                CloneTree(child.gameObject, _map).transform.Attach(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Every instance field below the engine's own base classes; [NonSerialized] ones keep the
        /// copy's fresh value.
        /// </summary>
        static void CopyFields(object _from, object _to, Type _type, Dictionary<object, object> _map)
        {
            for (Type t = _type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field without [NonSerialized] is copied here, private ones
                    // included. Unity's Instantiate copies only serialized fields (public or
                    // [SerializeField]) and leaves other private fields at their fresh values.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(_to, MapValue(f.GetValue(_from), _map));
                }
            }
        }

        static object MapValue(object _v, Dictionary<object, object> _map)
        {
            if (_v == null || _v is string || _v is Delegate || _v.GetType().IsValueType) return _v;
            if (_map.TryGetValue(_v, out object mapped)) return mapped;
            if (_v is Object) return _v;
            Type t = _v.GetType();
            if (_v is Array a && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(MapValue(a.GetValue(i), _map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)_v) nl.Add(MapValue(e, _map));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                _map[_v] = copy;
                CopyFields(_v, copy, t, _map);
                return copy;
            }
            return _v;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, dying;

        /// <summary>
        /// Any string is accepted here, unlike Unity, where assigning a tag not defined in the tag
        /// manager throws.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string _name)
        {
            name = _name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !dying && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool _value)
        {
            // On a destroyed object this simply returns here, whereas Unity throws
            // MissingReferenceException.
            if (active == _value || destroyed) return;
            active = _value;
            Refresh();
        }

        public bool CompareTag(string _tag) => tag == _tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// A RectTransform replaces the plain Transform, keeping its place and values.
        /// </summary>
        public Component AddComponent(Type _type)
        {
            var c = (Component)Activator.CreateInstance(_type, true);
            if (c is Transform t)
            {
                ReplaceTransform(t);
                return t;
            }
            Attach(c);
            if (c is Behaviour b) Engine.UpdateState(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        internal void Attach(Component _c)
        {
            _c.gameObject = this;
            components.Add(_c);
            Engine.components.Add(_c);
        }

        internal void ReplaceTransform(Transform _t)
        {
            Transform old = transform;
            _t.CopyLocal(old);
            Transform parent = old.parent;
            int index = parent == null ? -1 : parent.children.IndexOf(old);
            foreach (Transform child in old.children) child.parentT = _t;
            _t.children.AddRange(old.children);
            old.children.Clear();
            if (parent != null) parent.children[index] = _t;
            _t.parentT = parent;
            components[0] = _t;
            Engine.components.Remove(old);
            old.destroyed = true;
            _t.gameObject = this;
            Engine.components.Add(_t);
            transform = _t;
        }

        internal void RemoveComponent(Component _c)
        {
            if (_c is Behaviour b)
            {
                b.removed = true;
                Engine.UpdateState(b);
            }
            components.Remove(_c);
            _c.destroyed = true;
        }

        /// <summary>
        /// Awake/OnEnable/OnDisable for every behaviour of this object and its children whose state
        /// changed.
        /// </summary>
        internal void Refresh()
        {
            foreach (Component c in components.ToArray()) if (c is Behaviour b) Engine.UpdateState(b);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
        }

        internal void DestroyTree()
        {
            dying = true;
            Refresh();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            transform.Attach(null);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool on = true, awoken, live, started, removed;

        /// <summary>
        /// Turning it off calls OnDisable, on calls OnEnable (when the object is active).
        /// </summary>
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (gameObject != null) Engine.UpdateState(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, _routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.coroutines) if (co.owner == this) co.done = true;
        }
    }
}
