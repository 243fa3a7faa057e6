// A stand-in for the Unity engine's objects (Object, GameObject, Component, Behaviour), written
// from what the project's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and is false.
    /// </summary>
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Takes effect at the end of the frame (at once between frames), or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (IsNull(obj)) return;
            // Unity always defers Destroy to the end of the current frame; this stub destroys at
            // once when called between frames with no delay (t is 0 and Host.inFrame is false), so
            // such code sees the object gone on the next line.
            if (t > 0 || Host.inFrame) Host.destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var b in go.GetComponentsInChildren<MonoBehaviour>()) b.Disable();
                }
                go.Teardown();
                go.transform.Unlink();
            }
            else if (obj is Component c)
            {
                // A Transform is skipped silently here, whereas Unity refuses to destroy a
                // Transform and logs an error.
                if (c is Transform) return;
                if (c is MonoBehaviour b && c.go.activeInHierarchy) b.Disable();
                c.Teardown();
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>
        /// The empty body keeps nothing alive, whereas Unity marks the object to survive scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here, since any other T fails the cast to GameObject
            // and throws. Unity also clones a component by copying its GameObject and returning
            // the copy's matching component.
            return (T)(Object)GameObject.Clone((GameObject)(Object)original);
        }

        /// <summary>The first such object on an active GameObject, enabled or not.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return FindAll(typeof(T)).OfType<T>().FirstOrDefault();
        }

        internal static List<Component> FindAll(Type type)
        {
            return Host.scene.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToList();
        }
    }

    /// <summary>
    /// A named node of the scene holding components; its first component is its Transform.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string prefabJson;
        internal readonly bool template;
        bool active = true;
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>A template (a prefab from Resources) is not in the scene; prefabJson describes it.</summary>
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            Attach(new Transform());
            if (!template) Host.scene.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeInHierarchy
        {
            get { return active && !template && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value) Host.ChangeActivation(this, () => active = value);
        }

        Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) { return AddComponent(type, true); }

        internal Component AddComponent(Type type, bool awake)
        {
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (awake && c is MonoBehaviour m) m.Wake();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) found.AddRange(components.OfType<T>());
            foreach (Transform child in transform) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        /// <summary>
        /// "A/B" finds B under any active A (from the top when it starts with "/"); a plain name
        /// finds any active object so named.
        /// </summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in Host.scene.ToArray())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || name.StartsWith("/") && go.transform.parent != null) continue;
                var t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal void Teardown()
        {
            foreach (Transform child in transform) child.gameObject.Teardown();
            foreach (var c in components.ToArray()) c.Teardown();
            destroyed = true;
            Host.scene.Remove(this);
        }

        /// <summary>
        /// Copies a live hierarchy (public fields of scripts shallowly, references inside it mapped
        /// to the copy) or builds a template's from its JSON; Awake runs once all is built.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = original.template ? Build(JsonDocument.Parse(original.prefabJson).RootElement) : Copy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, (Component)pair.Value, map);
            }
            foreach (var m in copy.GetComponentsInChildren<MonoBehaviour>(true)) m.Wake();
            return copy;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1)) map[c] = go.AddComponent(c.GetType(), false);
            foreach (Transform child in source.transform) Copy(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>From {"name":..,"components":["TypeName",..],"children":[same form]}.</summary>
        static GameObject Build(JsonElement e)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject");
            if (e.TryGetProperty("components", out var cs))
            {
                foreach (var c in cs.EnumerateArray())
                {
                    var type = Host.FindType(c.GetString());
                    if (type == null) Debug.LogError("no component type " + c.GetString());
                    else if (type != typeof(Transform)) go.AddComponent(type, false);
                }
            }
            if (e.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray()) Build(child).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            bool engine = source.GetType().Assembly == typeof(Object).Assembly;
            for (var type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !f.IsPublic) continue;
                    var value = f.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    f.SetValue(copy, value);
                }
            }
            if (source is Behaviour b) ((Behaviour)copy).enabledField = b.enabledField;
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        internal virtual void Teardown() { destroyed = true; }
    }

    /// <summary>
    /// A component that can be switched on and off; a script hears it in OnEnable/OnDisable.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour m && m.awoken && go.activeInHierarchy) Host.Call(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }
}
