// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform and
// the attributes the scripts carry): only what the scripts call. Objects live in the scene that
// PlayerLoop runs; prefabs are kept out of it until Instantiate copies them in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
                PlayerLoop.objects.Remove(gameObject);
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
        }

        /// <summary>
        /// Copies the original's GameObject with all its components into the loaded scene. A field
        /// of a copy that pointed to a component of the original points to the copy's one.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copy = new GameObject(source.name + "(Clone)", false);
            copy.components.Clear(); // the copy takes a copy of the original's Transform in place of its own
            foreach (Component component in source.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.started = false;
                copy.components.Add(clone);
            }
            foreach (Component clone in copy.components)
            {
                for (Type type = clone.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(clone) is Component target && target.gameObject == source)
                            field.SetValue(clone, copy.components[source.components.IndexOf(target)]);
                    }
                }
            }
            copy.transform.position = position;
            PlayerLoop.Add(copy);
            if (original is GameObject)
                return copy as T;
            return copy.components[source.components.IndexOf(original as Component)] as T;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            AddComponent<Transform>();
            if (inScene)
                PlayerLoop.Add(this);
        }

        public Transform transform => GetComponent<Transform>();

        /// <summary>
        /// Awake runs at once on an object of the scene; a prefab's components wait for Instantiate.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (inScene)
                PlayerLoop.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Objects have no children here, so only the object itself is searched.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponent<T>();

        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool started;

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine through at once; what it yields is already loaded.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext()) { }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
