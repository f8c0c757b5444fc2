// Stand-in for the Unity engine, not Unity's code: objects, components and the scene they live in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public string name { get; set; }

        /// <summary>
        /// False for null and for an object whose Destroy has taken effect.
        /// </summary>
        public static implicit operator bool(Object obj) => obj is not null && !obj._destroyed;

        /// <summary>
        /// Destroys a GameObject at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy((GameObject)obj);

        /// <summary>
        /// Clones the original's GameObject with copies of its components under parent, and returns
        /// the clone of the original.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var clone = new GameObject { name = source.name, layer = source.layer };
            clone.SetActive(source.activeSelf);
            clone.transform.SetParent(parent);
            clone.transform.position = worldPositionStays ? source.transform.position : parent.position + source.transform.position;
            clone.transform.localRotation = source.transform.localRotation;
            foreach (var component in source._components.Skip(1))
            {
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                copy._awoken = false;
                copy._started = false;
                clone._components.Add(copy);
            }
            return original is GameObject ? (T)(Object)clone : (T)(Object)clone._components[source._components.IndexOf((Component)(Object)original)];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new();

        public GameObject()
        {
            transform = AddComponent<Transform>();
            Engine.Add(this);
        }

        public int layer { get; set; }
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Adds a component; its Awake comes with the next frame, after the scene has set its fields.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Calls the method of that name, private or public, on each component that has it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in _components.ToArray())
            {
                Engine.Send(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal bool _awoken;
        internal bool _started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    /// <summary>
    /// A world position, a local rotation and a parent.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Transform parent { get; private set; }

        public void SetParent(Transform parent) => this.parent = parent;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
