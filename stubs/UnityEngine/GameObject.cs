// Stand-in for UnityEngine.GameObject: active state, components with their lifecycle, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            isAsset = Engine.buildingAsset;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            if (!isAsset) Engine.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string can be set as a tag in this stub, while Unity throws when the tag is not one
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool active { get { return activeSelf; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public bool CompareTag(string t) { return tag == t; }

        internal void UseRectTransform()
        {
            if (_transform is RectTransform) return;
            var rt = new RectTransform();
            rt.CopyPlacement(_transform);
            components[components.IndexOf(_transform)] = rt;
            rt.gameObject = this;
            _transform = rt;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { UseRectTransform(); return _transform; }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            // The object asked counts as active (a pooled, inactive object finds its own parts); below it, their own state.
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children.ToList()) Collect(child.gameObject, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, found);
        }
        /// <summary>
        /// This stub checks no active state on the way up, so it can return a component on an
        /// inactive object or parent; Unity's GetComponentInParent without arguments skips inactive
        /// GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c.Equals(null))) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Engine.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = Broadcast(this, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = Deliver(go, methodName, value);
            foreach (Transform child in go.transform.children.ToList()) any |= Broadcast(child.gameObject, methodName, value);
            return any;
        }

        // Calls the method on every behaviour of the object that has it, private ones too.
        internal static bool Deliver(GameObject go, string methodName, object value)
        {
            bool any = false;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.destroyed) continue;
                MethodInfo m = Engine.FindMethod(b.GetType(), methodName);
                if (m == null) continue;
                any = true;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                object result = Engine.Call(b, m, args);
                if (result is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
            }
            return any;
        }
    }
}
