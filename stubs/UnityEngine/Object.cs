// Stand-in for the game engine's object model (UnityEngine): objects, game objects, components and
// the transform hierarchy, with the engine's lifecycle messages. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject._name : _name; }
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        /// <summary>
        /// Destruction takes effect during the call here, so the object equals null at once. Unity
        /// instead delays the actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>Copies the whole hierarchy of original, pointing references inside it at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only GameObjects and Components can be copied here; any other Object throws
            // InvalidCastException. Unity's Instantiate also clones other Object types, such as
            // ScriptableObject.
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = root.CloneTree(null, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component) Cloner.CopyFields(pair.Key, pair.Value, map, false);
            }
            copy.Activate(false, true);
            return (T)map[original];
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        internal bool activeSelf = true;
        /// <summary>The activity last sent to its behaviours as OnEnable/OnDisable.</summary>
        internal bool notifiedActive = true;

        /// <summary>
        /// A new object gets an empty name in this stub, while Unity names it "New Game Object".
        /// </summary>
        public GameObject()
        {
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            all.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (_transform.mParent == null || _transform.mParent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            ChangeHierarchy(() => activeSelf = value);
        }

        /// <summary>Runs change, then sends OnEnable/OnDisable to the objects whose activity it changed.</summary>
        internal void ChangeHierarchy(Action change)
        {
            change();
            foreach (var g in Tree().ToList())
            {
                var now = g.activeInHierarchy;
                if (now != g.notifiedActive) g.Activate(!now, false);
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in _transform.children.ToList())
            {
                foreach (var g in child.gameObject.Tree()) yield return g;
            }
        }

        internal void Activate(bool deactivate, bool wholeTree)
        {
            foreach (var g in wholeTree ? Tree().ToList() : new List<GameObject> { this })
            {
                if (deactivate) Coroutines.Stop(g, null);
                else if (!g.activeInHierarchy) continue;
                g.notifiedActive = !deactivate;
                foreach (var b in g.components.OfType<Behaviour>().ToList()) b.OnActivity(!deactivate);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), true);
        }

        internal Component AddComponent(Type type, bool run)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) == null) AddComponent(r.type, run);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (run && activeInHierarchy && c is Behaviour b) b.OnActivity(true);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault(c => !((Object)(object)c).destroyed);
        }

        /// <summary>Sends an input or lifecycle message to every behaviour of an active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // A message that no behaviour declares is skipped silently here. Unity's SendMessage
            // logs an error by default when nothing receives it.
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && b.awoken && activeInHierarchy) b.OnActivity(false);
            if (c is MonoBehaviour m) Coroutines.Stop(null, m);
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            ChangeHierarchy(() => activeSelf = false);
            foreach (var g in Tree().ToList())
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                all.Remove(g);
            }
            _transform.parent = null;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject();
            // The copy keeps the name unchanged, whereas Unity appends "(Clone)" to the name of
            // the instantiated root.
            copy.name = name;
            copy.activeSelf = activeSelf;
            copy.notifiedActive = false;
            map[this] = copy;
            map[_transform] = copy._transform;
            Cloner.CopyFields(_transform, copy._transform, map, false);
            copy._transform.mParent = parent;
            if (parent != null) parent.children.Add(copy._transform);
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                map[c] = copy.AddComponent(c.GetType(), false);
            }
            foreach (var child in _transform.children) child.gameObject.CloneTree(copy._transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public Transform transform { get { return go._transform; } }
        public GameObject gameObject { get { return go; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T GetComponentInChildren<T>()
        {
            return go.Tree().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go.Tree().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && go.activeInHierarchy) (this as MonoBehaviour)?.Call(value ? "OnEnable" : "OnDisable", null);
            }
        }

        internal void OnActivity(bool active)
        {
            var m = this as MonoBehaviour;
            if (active && !awoken)
            {
                awoken = true;
                m?.Call("Awake", null);
            }
            if (m != null && awoken && _enabled) m.Call(active ? "OnEnable" : "OnDisable", null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly ConditionalWeakTable<Type, Dictionary<string, MethodInfo[]>> Methods =
            new ConditionalWeakTable<Type, Dictionary<string, MethodInfo[]>>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public void StopAllCoroutines() { Coroutines.Stop(null, this); }

        /// <summary>
        /// Calls the message on the most derived class that declares it, as the engine does, and logs
        /// what it throws.
        /// </summary>
        internal object Call(string name, object value)
        {
            var found = Find(GetType(), name);
            if (found == null) return null;
            var method = found.FirstOrDefault(m => m.GetParameters().Length == 1) ?? found[0];
            try
            {
                var result = method.Invoke(this, method.GetParameters().Length == 1 ? new[] { value } : null);
                if (result is IEnumerator e) StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo[] Find(Type type, string name)
        {
            var cache = Methods.GetOrCreateValue(type);
            MethodInfo[] found;
            lock (cache)
            {
                if (cache.TryGetValue(name, out found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    var declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                    if (declared.Length > 0) found = declared;
                }
                cache[name] = found;
            }
            return found;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? _localPosition : mParent.TransformPoint(_localPosition); }
            set { _localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        /// <summary>Setting the parent keeps the local position, rotation and scale.</summary>
        public Transform parent
        {
            get { return mParent; }
            set
            {
                // Unity's parent setter keeps the world position and recomputes the local values.
                // This one keeps the local values, so the world position moves with the new
                // parent.
                if (ReferenceEquals(value, mParent)) return;
                go.ChangeHierarchy(() =>
                {
                    if (mParent != null) mParent.children.Remove(this);
                    mParent = value;
                    if (value != null) value.children.Add(this);
                });
            }
        }

        /// <summary>
        /// Rotation plays no part here: each level applies its scale, then its position, then
        /// passes the point to its parent. Unity's TransformPoint also rotates by the transform's
        /// rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            var local = new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z) + _localPosition;
            return mParent == null ? local : mParent.TransformPoint(local);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (mParent == null ? p : mParent.InverseTransformPoint(p)) - _localPosition;
            return new Vector3(local.x / _localScale.x, local.y / _localScale.y, local.z / _localScale.z);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    /// <summary>Copies serialized field values for Instantiate, remapping references into the copy.</summary>
    internal static class Cloner
    {
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, bool allFields)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !allFields) continue;
                    // For components, private fields of classes outside this assembly are not
                    // copied, even with [SerializeField], and keep their defaults. Unity
                    // serializes such fields and copies them on Instantiate.
                    if (!allFields && !f.IsPublic && t.Assembly != typeof(Object).Assembly) continue;
                    f.SetValue(to, Clone(f.GetValue(from), map));
                }
            }
        }

        private static object Clone(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (v is Delegate d)
            {
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target != null && map.TryGetValue(x.Target, out mapped)
                    ? Delegate.CreateDelegate(x.GetType(), mapped, x.Method) : x).ToArray());
            }
            var type = v.GetType();
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (var i = 0; i < a.Length; i++) copy.SetValue(Clone(a.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) list.Add(Clone(e, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(v is IDictionary))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, map, true);
                return copy;
            }
            return v;
        }
    }
}
