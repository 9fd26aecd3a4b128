// Stand-in for the Unity engine (UnityEngine): the host-facing Engine (scenes, prefabs, frame loop,
// input) and the engine's own work: life cycle messages, Instantiate, Destroy, Invoke, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested;

        private class Scene
        {
            public string name;
            public int index;
            public Action build;
        }

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        private static readonly Dictionary<string, Scene> _scenes = new Dictionary<string, Scene>();
        private static readonly Dictionary<string, Func<GameObject>> _prefab_builders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<GameObject> _templates = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> _colliders = new List<Collider2D>();
        internal static readonly List<Camera> _cameras = new List<Camera>();
        private static readonly List<Component> _pending_awake = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> _pending_destroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> _async_loads = new List<AsyncOperation>();
        private static Scene _pending_load;
        private static int _building;
        private static int _prefab_mode;

        // ---------------------------------------------------------------- host API

        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
                if (!go._destroyed && go.transform._parent == null) DestroyNow(go);
            foreach (GameObject go in _templates) MarkDestroyed(go);
            _objects.Clear();
            _templates.Clear();
            _behaviours.Clear();
            _colliders.Clear();
            _cameras.Clear();
            _pending_awake.Clear();
            _pending_destroy.Clear();
            _invokes.Clear();
            _coroutines.Clear();
            _async_loads.Clear();
            _scenes.Clear();
            _prefab_builders.Clear();
            _prefabs.Clear();
            _pending_load = null;
            _building = 0;
            _prefab_mode = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            Application.Reset();
            PlayerPrefs.Unload();
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            _scenes[name] = new Scene { name = name, index = buildIndex, build = build };
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            _prefab_builders[path] = build;
            _prefabs.Remove(path);
        }

        public static GameObject GetPrefab(string path)
        {
            GameObject go;
            if (path == null) return null;
            if (_prefabs.TryGetValue(path, out go)) return go;
            Func<GameObject> build;
            if (!_prefab_builders.TryGetValue(path, out build)) return null;
            _prefab_mode++;
            try { go = build(); }
            finally { _prefab_mode--; }
            _prefabs[path] = go;
            return go;
        }

        public static void LoadScene(string name)
        {
            Scene s;
            if (!_scenes.TryGetValue(name, out s)) throw new ArgumentException("Unknown scene " + name);
            DoLoad(s);
        }

        public static void Frame()
        {
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            while (Time._fixed_time + Time.fixedDeltaTime <= Time._time + 1e-7)
            {
                Time._fixed_time += Time.fixedDeltaTime;
                Time._in_fixed = true;
                try
                {
                    StartPass();
                    Dispatch("FixedUpdate");
                    Physics2D.Step();
                }
                finally { Time._in_fixed = false; }
            }
            StartPass();
            Dispatch("Update");
            RunCoroutines();
            RunInvokes();
            StartPass();
            Dispatch("LateUpdate");
            ProcessDestroys();
            ProcessLoad();
            Sweep();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return _objects.Where(o => !o._destroyed).ToArray(); }
        }

        public static GameObject Find(string name, bool includeInactive = false)
        {
            foreach (GameObject go in _objects)
                if (!go._destroyed && go.name == name && (includeInactive || go.activeInHierarchy)) return go;
            return null;
        }

        public static void SetMouse(Vector3 screenPosition, bool pressed) { Input.SetMouse(screenPosition, pressed); }
        public static void PressKey(KeyCode key) { Input.PressKey(key); }

        // ---------------------------------------------------------------- scenes

        internal static bool RequestLoad(string name, int index, AsyncOperation op)
        {
            Scene s = name != null ? (_scenes.ContainsKey(name) ? _scenes[name] : null) : _scenes.Values.FirstOrDefault(x => x.index == index);
            if (s == null)
            {
                Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            if (op == null) _pending_load = s;
            else
            {
                op._scene = s.name;
                _async_loads.Add(op);
            }
            return true;
        }

        private static void ProcessLoad()
        {
            if (_pending_load != null)
            {
                Scene s = _pending_load;
                _pending_load = null;
                DoLoad(s);
            }
            else if (_async_loads.Count > 0 && _async_loads[0].allowSceneActivation)
            {
                AsyncOperation op = _async_loads[0];
                _async_loads.RemoveAt(0);
                DoLoad(_scenes[op._scene]);
                op._done = true;
            }
        }

        private static void DoLoad(Scene s)
        {
            foreach (GameObject go in _objects.ToArray())
                if (!go._destroyed && go.transform._parent == null && !go._dont_destroy) DestroyNow(go);
            Sweep();
            Application._loaded_level = s.index;
            Application._loaded_level_name = s.name;
            Time._time_since_level_load = 0;
            _building++;
            try { if (s.build != null) s.build(); }
            finally { _building--; }
            if (_building > 0) return;
            Component[] pending = _pending_awake.ToArray();
            _pending_awake.Clear();
            foreach (Component c in pending) Sync(c);
        }

        // ---------------------------------------------------------------- objects and life cycle

        internal static void Register(GameObject go)
        {
            if (_prefab_mode > 0)
            {
                go._template = true;
                _templates.Add(go);
            }
            else _objects.Add(go);
        }

        internal static void AttachComponent(GameObject go, Component c)
        {
            c._game_object = go;
            go._components.Add(c);
            if (go._template) return;
            if (c is MonoBehaviour mb) _behaviours.Add(mb);
            if (c is Collider2D col) _colliders.Add(col);
            if (c is Camera cam) _cameras.Add(cam);
            if (_building > 0) _pending_awake.Add(c);
        }

        private static Component Create(Type type)
        {
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only m_Type0 is read, so a RequireComponent that names two or three types adds
                // just the first of them here, while Unity adds every type the attribute names.
                Type t = req.m_Type0;
                if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && go.GetComponent(t) == null)
                    AddComponent(go, t);
            }
            Component c = Create(type);
            AttachComponent(go, c);
            Sync(c);
            return c;
        }

        // Brings a component's Awake / OnEnable / OnDisable up to date with its object's state.
        internal static void Sync(Component c)
        {
            if (_building > 0 || c._destroyed) return;
            GameObject go = c._game_object;
            if (go == null || go._template || go._destroyed) return;
            bool active = go.activeInHierarchy;
            MonoBehaviour mb = c as MonoBehaviour;
            if (active && !c._awoken)
            {
                c._awoken = true;
                if (mb != null) Call(mb, "Awake", null);
                if (c._destroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && c._awoken && c.IsSwitchedOn;
            if (want == c._enabled_state) return;
            c._enabled_state = want;
            if (want)
            {
                c.OnSwitched(true);
                if (mb != null) Call(mb, "OnEnable", null);
            }
            else
            {
                if (mb != null) Call(mb, "OnDisable", null);
                c.OnSwitched(false);
                if (mb != null && !active) StopCoroutines(mb);
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (_building > 0 || go._template || go._destroyed) return;
            foreach (Component c in go._components.ToArray()) Sync(c);
            foreach (Transform child in go.transform._children.ToArray()) SyncTree(child.gameObject);
        }

        internal static void DestroyLater(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            _pending_destroy.Add(new KeyValuePair<Object, double>(obj, Time._time + Math.Max(0f, t)));
        }

        private static void ProcessDestroys()
        {
            if (_pending_destroy.Count == 0) return;
            double now = Time._time + 1e-9;
            List<KeyValuePair<Object, double>> due = _pending_destroy.Where(p => p.Value <= now).ToList();
            _pending_destroy.RemoveAll(p => p.Value <= now);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g._components.ToArray()) Disable(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g._components.ToArray())
                        if (c._awoken && c is MonoBehaviour mb && !mb._destroyed) Call(mb, "OnDestroy", null);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go.transform._parent = null;
                foreach (GameObject g in tree) MarkDestroyed(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                    return;
                }
                Disable(c);
                if (c._awoken && c is MonoBehaviour mb) Call(mb, "OnDestroy", null);
                c._destroyed = true;
                if (c._game_object != null) c._game_object._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        private static void Disable(Component c)
        {
            if (!c._enabled_state || c._destroyed) return;
            c._enabled_state = false;
            if (c is MonoBehaviour mb) Call(mb, "OnDisable", null);
            c.OnSwitched(false);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform._children) CollectTree(child.gameObject, tree);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components) c._destroyed = true;
            foreach (Transform child in go.transform._children) MarkDestroyed(child.gameObject);
        }

        private static void Sweep()
        {
            _objects.RemoveAll(o => o._destroyed);
            _behaviours.RemoveAll(o => o._destroyed);
            _colliders.RemoveAll(o => o._destroyed);
            _cameras.RemoveAll(o => o._destroyed);
        }

        // ---------------------------------------------------------------- messages

        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking exactly argc parameters, private ones and base
        // classes' included (a base's method hidden by a derived one is not called).
        private static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
                }
            }
            _methods[key] = found;
            return found;
        }

        // A method taking the argument if there is one, else one taking none (SendMessage, triggers).
        private static MethodInfo FindAny(Type type, string name, bool hasArg)
        {
            return FindMethod(type, name, hasArg ? 1 : 0) ?? FindMethod(type, name, hasArg ? 0 : 1);
        }

        private static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Calls a parameterless message; an IEnumerator result (e.g. IEnumerator Start) runs as a coroutine.
        private static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            // Any message whose method returns an IEnumerator is run as a coroutine here, Awake
            // included, whereas Unity runs Start this way but reports an error for an Awake
            // written as a coroutine.
            if (Invoke(mb, m, arg) is IEnumerator routine) StartCoroutine(mb, routine);
        }

        internal static bool SendTo(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindAny(mb.GetType(), name, arg != null);
            if (m == null) return false;
            if (Invoke(mb, m, arg) is IEnumerator routine) StartCoroutine(mb, routine);
            return true;
        }

        internal static void SendTrigger(GameObject go, string name, Collider2D other)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                MethodInfo m = FindAny(mb.GetType(), name, true);
                // The handler's return value is dropped, so a trigger message written as an
                // IEnumerator never runs its body here, unlike Unity, which starts such a trigger
                // message as a coroutine.
                if (m != null) Invoke(mb, m, other);
            }
        }

        private static void StartPass()
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._started || mb._destroyed || !mb._enabled_state) continue;
                mb._started = true;
                Call(mb, "Start", null);
            }
        }

        private static void Dispatch(string name)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._started || mb._destroyed || !mb._enabled_state) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, 0);
                if (m != null) Invoke(mb, m, null);
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time._time + time, repeat = repeat });
        }

        private static void RunInvokes()
        {
            double now = Time._time + 1e-9;
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner._destroyed) { e.cancelled = true; continue; }
                if (e.due > now) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else e.cancelled = true;
                if (FindMethod(e.owner.GetType(), e.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(e.owner, e.method, null);
            }
            _invokes.RemoveAll(e => e.cancelled);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { _owner = mb };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in _coroutines)
                if (co._owner == (object)mb) co._done = true;
        }

        private static void Step(Coroutine co)
        {
            co._wait = null;
            co._frame = Time.frameCount;
            while (!co._done)
            {
                if (co._stack.Count == 0) { co._done = true; return; }
                IEnumerator top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co._done = true;
                    return;
                }
                if (!moved) { co._stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co._stack.Push(nested); continue; }
                co._wait = current;
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            object w = co._wait;
            if (w is Coroutine other) return other._done;
            if (w is AsyncOperation op) return op.isDone;
            // A yielded value that is not an IEnumerator, a Coroutine or an AsyncOperation always
            // resumes on the next frame here, whatever its type, while Unity honours a yield
            // instruction such as WaitForFixedUpdate or WaitForEndOfFrame by its own timing.
            return co._frame < Time.frameCount;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._done) continue;
                if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy) { co._done = true; continue; }
                if (Ready(co)) Step(co);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        // ---------------------------------------------------------------- Instantiate

        private static readonly Assembly _engine_assembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _serialized_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null)
            {
                Object copy = original is Material mat ? new Material(mat) : original.ShallowCopy();
                copy._name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(root, null, map, pairs);
            clone._name = root.name + "(Clone)";
            foreach (var p in pairs)
            {
                foreach (FieldInfo f in SerializedFields(p.Key.GetType()))
                    f.SetValue(p.Value, CloneValue(f.GetValue(p.Key), map, 0));
            }
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            SyncTree(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go._active_self = src._active_self;
            Transform t = go.transform, st = src.transform;
            t._local_position = st._local_position;
            t._local_rotation = st._local_rotation;
            t._local_scale = st._local_scale;
            t._parent = parent;
            if (parent != null) parent._children.Add(t);
            map[src] = go;
            map[st] = t;
            foreach (Component c in src._components)
            {
                if (c is Transform) continue;
                Component copy = Create(c.GetType());
                AttachComponent(go, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st._children) CloneTree(child.gameObject, t, map, pairs);
            return go;
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (_serialized_fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
                    if (f.DeclaringType.Assembly == _engine_assembly
                        || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType)))
                        list.Add(f);
                }
            }
            fields = list.ToArray();
            _serialized_fields[type] = fields;
            return fields;
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (t.Assembly == _engine_assembly) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.Assembly == typeof(object).Assembly || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null value stays null in the copy, unlike Unity's serializer, which gives a null
            // string, array, List or serializable class field an empty value or a new instance.
            if (v == null) return null;
            if (v is Object o)
            {
                object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) copy.Add(CloneValue(e, map, depth + 1));
                return copy;
            }
            if (depth > 7 || (t.IsValueType && t.Assembly == _engine_assembly) || !IsSerializableType(t)) return v;
            // The copy is built from the value's runtime type, so a subclass instance held in a
            // field stays a subclass instance, whereas Unity's serializer copies a plain
            // serialized field by its declared type and drops the subclass's extra fields.
            object result = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in SerializedFields(t)) f.SetValue(result, CloneValue(f.GetValue(v), map, depth + 1));
            return result;
        }
    }
}
