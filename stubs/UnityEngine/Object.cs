// Stand-in for the Unity engine, not the engine: only the members that this project's code,
// its example and its tests call. Engine.cs plays the engine's part (Resources folder, frames).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; }

        /// <summary>
        /// Copies a GameObject with copies of its components, at the root of the scene.
        /// </summary>
        public static Object Instantiate(Object aOriginal)
        {
            var source = (GameObject)aOriginal;
            var copy = new GameObject(source.name + "(Clone)");
            foreach (var component in source.m_Components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.m_Components.Add(clone);
            }
            return copy;
        }

        /// <summary>
        /// Removes a component at once: it gets no more calls and its coroutines stop.
        /// </summary>
        public static void Destroy(Object aObject)
        {
            aObject.m_Destroyed = true;
            var component = aObject as Component;
            if (component != null)
            {
                component.gameObject.m_Components.Remove(component);
            }
        }

        /// <summary>
        /// Records the object, which Engine.IsKeptOnLoad then reports.
        /// </summary>
        public static void DontDestroyOnLoad(Object aObject)
        {
            Engine.m_Kept.Add(aObject);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();

        /// <summary>
        /// Creates the object in the scene.
        /// </summary>
        public GameObject(string aName)
        {
            name = aName;
            transform = AddComponent<Transform>();
            Engine.m_Scene.Add(this);
        }

        public Transform transform { get; private set; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            m_Components.Add(component);
            return component;
        }

        public T[] GetComponents<T>()
        {
            return m_Components.OfType<T>().ToArray();
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }

        public void SetParent(Transform aParent, bool aWorldPositionStays)
        {
            parent = aParent;
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine up to its first yield at once; Engine.Frame resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator aRoutine)
        {
            return Engine.StartCoroutine(this, aRoutine);
        }
    }

    public sealed class Coroutine
    {
        internal bool m_Done;
    }
}
