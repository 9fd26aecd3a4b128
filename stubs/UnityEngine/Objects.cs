// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour. The life cycle and the frame loop that drive them live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0 }

    public class Object
    {
        private static int _next_id;
        [NonSerialized] internal string _name = "";
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal readonly int _id = ++_next_id;

        public virtual string name { get { return _name; } set { _name = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : (o == null && _destroyed); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Engine.DestroyLater(obj, 0f); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies this only to root objects or their components and warns for any other,
            // while this stub marks the root of whatever object it is given.
            if (go != null) go.transform.root.gameObject._dont_destroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _active_self = true;
        [NonSerialized] internal bool _template;
        [NonSerialized] internal bool _dont_destroy;
        [NonSerialized] private Transform _transform;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, whereas Unity logs an error and rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _transform = new Transform();
            Engine.Register(this);
            Engine.AttachComponent(this, _transform);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _active_self; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_active_self || _destroyed) return false;
                Transform p = _transform._parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (_active_self == value) return;
            _active_self = value;
            Engine.SyncTree(this);
        }

        public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in _components) if (c is T t) return t;
            return default(T);
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T t = GetComponent<T>();
            if (t != null) return t;
            foreach (Transform child in _transform._children.ToArray())
            {
                t = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (t != null) return t;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            CollectInChildren(l, includeInactive);
            return l.ToArray();
        }
        private void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in _components) if (c is T t) l.Add(t);
            foreach (Transform child in _transform._children) child.gameObject.CollectInChildren(l, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && Engine.SendTo(mb, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            int slash = name.IndexOf('/');
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0)
                {
                    if (go.name == name) return go;
                }
                else if (go.transform._parent == null && go.name == name.Substring(0, slash))
                {
                    Transform t = go.transform.Find(name.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject go in Engine.Objects) if (go.tag == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _game_object;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _enabled_state;

        public GameObject gameObject { get { return _game_object; } }
        public Transform transform { get { return _game_object == null ? null : _game_object.transform; } }
        public override string name
        {
            get { return _game_object == null ? _name : _game_object.name; }
            set { if (_game_object == null) _name = value; else _game_object.name = value; }
        }

        public T GetComponent<T>() { return _game_object.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _game_object.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return _game_object.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _game_object.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _game_object.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { _game_object.SendMessage(methodName); }

        // Whether callbacks treat the component as switched on (Behaviour.enabled); others always are.
        internal virtual bool IsSwitchedOn { get { return true; } }
        // Called when the component starts or stops being active and enabled (play on awake, etc.).
        internal virtual void OnSwitched(bool on) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.Sync(this);
            }
        }
        internal override bool IsSwitchedOn { get { return _enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _started;

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0f); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Vector3 _local_position;
        [NonSerialized] internal Quaternion _local_rotation = Quaternion.identity;
        [NonSerialized] internal Vector3 _local_scale = Vector3.one;
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return _local_position; } set { _local_position = value; } }
        public Vector3 localScale { get { return _local_scale; } set { _local_scale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _local_position : _parent.TransformPoint(_local_position); }
            set { _local_position = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _local_rotation : _parent.rotation * _local_rotation; }
            set { _local_rotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return _parent == null ? _local_scale : Vector3.Scale(_parent.lossyScale, _local_scale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _local_position + _local_rotation * Vector3.Scale(_local_scale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
            q = Quaternion.Inverse(_local_rotation) * (q - _local_position);
            return new Vector3(Div(q.x, _local_scale.x), Div(q.y, _local_scale.y), Div(q.z, _local_scale.z));
        }
        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { _local_rotation = _local_rotation * Quaternion.Euler(eulers); }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (Transform t = p; t != null; t = t._parent) if (t == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _local_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.SyncTree(gameObject);
        }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return _children.Count; } }
        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws its own UnityException.
        /// </summary>
        public Transform GetChild(int index) { return _children[index]; }
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in current._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }
}
