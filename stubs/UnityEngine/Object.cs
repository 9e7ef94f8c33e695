// Stand-in for the engine's object model: objects that compare equal to null once destroyed, game
// objects with components and a transform hierarchy, and deep copies made by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int created;
        [NonSerialized] internal readonly int id = ++created;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = string.Empty;

        public string name
        {
            get { return this is Component ? ((Component)this).gameObject.objectName : objectName; }
            set { if (this is Component) ((Component)this).gameObject.objectName = value; else objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original)
        {
            return Copy.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Copy.Instantiate(original, position, rotation);
        }

        // Takes effect at the end of the frame; assets are not destroyed.
        public static void Destroy(Object obj)
        {
            var g = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (obj && (g == null || !g.isAsset))
                Engine.destroyQueue.Add(obj);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindComponents(type).FirstOrDefault();
        }

        // The array's runtime type is the asked type's array, as the engine gives it.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.FindComponents(type).ToList();
            var array = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                array[i] = found[i];
            return array;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool inScene;
        [NonSerialized] Transform ownTransform;
        public int layer;
        string ownTag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.AssetMode;
            ownTransform = (Transform)AddComponent(typeof(Transform));
            if (!isAsset)
                Engine.Join(this);
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get { return ownTag; } set { ownTag = value; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // The old getter and setter: the state in the hierarchy, and this object alone.
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            Engine.ChangeActivity(this, () => activeSelf = value);
        }

        public void SetActiveRecursively(bool value)
        {
            Engine.ChangeActivity(this, () =>
            {
                foreach (var t in transform.SelfAndDescendants())
                    t.gameObject.activeSelf = value;
            });
        }

        public static GameObject Find(string name)
        {
            return Engine.sceneObjects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

        // Only objects active in the hierarchy are searched, as the engine does by default.
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            if (!activeInHierarchy)
                return new T[0];
            return transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components).Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Required components are added first; a behaviour wakes at once when its object is active.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(need.type) == null)
                    AddComponent(need.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Copy.FillSerializedDefaults(c);
            components.Add(c);
            if (inScene)
                Engine.Added(c);
            return c;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public Renderer renderer { get { return owner.renderer; } }
        public Collider collider { get { return owner.collider; } }
        public Animation animation { get { return owner.animation; } }
        public AudioSource audio { get { return owner.audio; } }
        public Camera camera { get { return owner.GetComponent<Camera>(); } }

        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awake;
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (awake && owner.inScene && owner.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        // Starts the method of that name, whatever its access, so that it can be stopped by name.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var args = value == null ? new object[0] : new[] { value };
            var method = Engine.FindMethod(GetType(), methodName, args.Length);
            if (method == null)
                throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!");
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, methodName);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Transform : Component, IEnumerable
    {
        // Any change to any transform moves this on, so the world matrices kept since are stale.
        static int changes;
        [NonSerialized] int keptAt = -1;
        [NonSerialized] Matrix4x4 kept;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 ownLocalPosition;
        Quaternion ownLocalRotation = Quaternion.identity;
        Vector3 ownLocalScale = Vector3.one;

        public Vector3 localPosition { get { return ownLocalPosition; } set { ownLocalPosition = value; changes++; } }
        public Quaternion localRotation { get { return ownLocalRotation; } set { ownLocalRotation = value; changes++; } }
        public Vector3 localScale { get { return ownLocalScale; } set { ownLocalScale = value; changes++; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                if (keptAt != changes)
                {
                    var local = Matrix4x4.TRS(ownLocalPosition, ownLocalRotation, ownLocalScale);
                    kept = parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
                    keptAt = changes;
                }
                return kept;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return parentTransform == null ? ownLocalPosition : parentTransform.localToWorldMatrix.MultiplyPoint(ownLocalPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? ownLocalRotation : parentTransform.rotation * ownLocalRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? ownLocalScale : Vector3.Scale(parentTransform.lossyScale, ownLocalScale); }
        }

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (value == parentTransform)
                    return;
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                changes++;
                if (value != null)
                    value.children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
            }
        }

        static float Divide(float a, float b) { return Math.Abs(b) < 1e-9f ? a : a / b; }

        internal void SetParentLocal(Transform value)
        {
            changes++;
            parentTransform = value;
            if (value != null)
                value.children.Add(this);
        }

        internal void Detach()
        {
            changes++;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = null;
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }

        public Transform FindChild(string name)
        {
            return children.FirstOrDefault(c => c.name == name);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint(p); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = ownLocalRotation * Quaternion.Euler(x, y, z);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants())
                    yield return d;
        }
    }

    // Deep copies of game objects, and the defaults the engine's serializer gives new components.
    static class Copy
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            copy.transform.localPosition = copy.transform.localPosition;
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            if (!copy.isAsset)
                Engine.JoinTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParentLocal(parent);
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly));
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(source.GetType()))
            {
                object value;
                if (TryCopy(f.GetValue(source), map, out value))
                    f.SetValue(target, value);
            }
            var hook = target as ICopied;
            if (hook != null)
                hook.CopiedFrom(source, map);
        }

        // Values, strings, objects (pointed at their copies inside the tree), arrays, lists and
        // serializable classes are copied; any other reference keeps the new object's own value.
        internal static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType)
                return true;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped))
                    copy = mapped;
                return true;
            }
            var array = value as Array;
            if (array != null)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    if (TryCopy(array.GetValue(i), map, out element))
                        result.SetValue(element, i);
                }
                copy = result;
                return true;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    object element;
                    if (TryCopy(item, map, out element))
                        list.Add(element);
                }
                copy = list;
                return true;
            }
            if (Serialized(type))
            {
                copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return true;
            }
            return false;
        }

        // Serialized fields of a new component are never null: serializable classes get an
        // instance, arrays an empty array and strings an empty string.
        internal static void FillSerializedDefaults(object target)
        {
            if (!(target is MonoBehaviour))
                return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    continue;
                var t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(target, string.Empty);
                else if (t.IsArray)
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (Serialized(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(target, Activator.CreateInstance(t));
            }
        }

        // The game's own classes marked serializable; the framework's are not kept by the engine.
        static bool Serialized(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
                   && !typeof(Delegate).IsAssignableFrom(type) && !type.FullName.StartsWith("System.");
        }
    }

    // Engine components whose state is more than their fields finish their copy here.
    interface ICopied
    {
        void CopiedFrom(object source, Dictionary<Object, Object> map);
    }
}
