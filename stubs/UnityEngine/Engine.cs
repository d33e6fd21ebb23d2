// Stand-in for the Unity engine, not the engine: plays the engine's part for the example and the
// tests. It holds the Resources folder and the scene, and runs frames: Start once, then Update, on
// each MonoBehaviour of the scene, called by name as Unity's messages are, then the coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        #region Privates

        internal static readonly List<GameObject> m_Scene = new List<GameObject>();
        internal static readonly Dictionary<string, Object> m_Resources = new Dictionary<string, Object>();
        internal static readonly HashSet<Object> m_Kept = new HashSet<Object>();
        private static readonly HashSet<MonoBehaviour> m_Started = new HashSet<MonoBehaviour>();
        private static readonly List<Routine> m_Routines = new List<Routine>();
        private static int m_FrameCount;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public Coroutine Handle;
            public int YieldFrame;
        }

        #endregion

        /// <summary>
        /// GameObjects of the scene, in creation order; assets are not in it.
        /// </summary>
        public static IList<GameObject> Objects
        {
            get { return m_Scene.ToList(); }
        }

        /// <summary>
        /// Puts an asset under a Resources path, as a Resources folder would, and out of the scene.
        /// </summary>
        public static void PutResource(string aPath, GameObject aAsset)
        {
            m_Resources[aPath] = aAsset;
            m_Scene.Remove(aAsset);
        }

        /// <summary>
        /// Is the object, or the root it is under, kept across scene loads?
        /// </summary>
        public static bool IsKeptOnLoad(GameObject aObject)
        {
            var root = aObject.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            return m_Kept.Contains(root.gameObject);
        }

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Frame()
        {
            m_FrameCount++;
            var behaviours = m_Scene.SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => m_Started.Add(b)))
            {
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
            {
                Send(behaviour, "Update");
            }

            // A routine waiting on another resumes in the same pass as that one ends.
            bool moved = true;
            while (moved)
            {
                moved = false;
                foreach (var routine in m_Routines.ToList())
                {
                    if (routine.Owner.m_Destroyed)
                    {
                        m_Routines.Remove(routine);
                    }
                    else if (IsReady(routine))
                    {
                        moved = true;
                        if (!Step(routine))
                        {
                            m_Routines.Remove(routine);
                        }
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour aOwner, IEnumerator aBody)
        {
            var routine = new Routine { Owner = aOwner, Body = aBody, Handle = new Coroutine() };
            if (Step(routine))
            {
                m_Routines.Add(routine);
            }
            return routine.Handle;
        }

        private static bool Step(Routine aRoutine)
        {
            if (aRoutine.Body.MoveNext())
            {
                aRoutine.YieldFrame = m_FrameCount;
                return true;
            }
            aRoutine.Handle.m_Done = true;
            return false;
        }

        private static bool IsReady(Routine aRoutine)
        {
            var waited = aRoutine.Body.Current;
            if (waited is Coroutine)
            {
                return ((Coroutine)waited).m_Done;
            }
            return m_FrameCount > aRoutine.YieldFrame;
        }

        /// <summary>
        /// Calls the message by name, whatever its access, unless the behaviour is destroyed.
        /// </summary>
        private static void Send(MonoBehaviour aBehaviour, string aMessage)
        {
            if (aBehaviour.m_Destroyed)
            {
                return;
            }
            for (var type = aBehaviour.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(aMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(aBehaviour, null);
                    return;
                }
            }
        }
    }
}
