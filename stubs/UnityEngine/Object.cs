// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour): a plain in-memory scene, so the game's scripts run without the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        /// <summary>
        /// Unity's Object overloads == so that a destroyed object equals null. This class has no
        /// such operator, so a destroyed object stays non-null and only this flag marks it.
        /// </summary>
        internal bool destroyed;

        /// <summary>
        /// Copies the original's whole hierarchy with its components' field values; fields that
        /// point into the original hierarchy point at the copy's own parts. The copy is a root
        /// object, active as the original is, and its components wake at once.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(null, map);
            foreach (var pair in map)
            {
                if (pair.Value is Component component && !(component is Transform))
                {
                    RepointFields((Component)pair.Key, component, map);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.Wake();
            return (T)map[original];
        }

        internal Object Clone() => (Object)MemberwiseClone();

        static void RepointFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(from) is Object reference && map.TryGetValue(reference, out Object inCopy))
                    {
                        field.SetValue(to, inCopy);
                    }
                }
            }
            if (to is MonoBehaviour behaviour)
            {
                behaviour.awoken = behaviour.started = false;
            }
        }

        /// <summary>Removes a game object (with its children) or a component from the scene.</summary>
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here and no OnDestroy is sent. Unity defers it to
            // the end of the frame's update loop and calls OnDestroy.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                gameObject.DestroyTree();
            }
            else if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
        }

        /// <summary>Every live component of the type, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var found = new List<T>();
            foreach (Component component in FrameRunner.components)
            {
                // Components on inactive objects are included here. Unity's FindObjectsOfType
                // leaves them out by default.
                if (component is T match && !component.destroyed)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        /// <summary>
        /// Any string is accepted here. Unity throws when a tag that is not defined in the project
        /// is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            FrameRunner.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent on a change here, though Unity sends them.
            active = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Wake();
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            FrameRunner.components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>Components of the type on this object and its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }

        /// <summary>Runs Awake once on each script that is now active in the hierarchy.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Send("Awake");
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components)
            {
                if (!(component is Transform))
                {
                    // MemberwiseClone copies every field, including private and non-serialized
                    // ones. Unity's Instantiate copies only serialized fields.
                    var clone = (Component)component.Clone();
                    copy.Attach(clone);
                    map[component] = clone;
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(copy.transform, map);
            }
            return copy;
        }

        internal void DestroyTree()
        {
            destroyed = true;
            FrameRunner.objects.Remove(this);
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.DestroyTree();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }
}
