// Example: plays the engine's and the editor's part for an RDataLauncher on the Unity stand-in.
// Usage: dotnet run --project example -- [--manual] [--force-delayed] [--no-auto-parent] [--dont-destroy] path...
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa.CommonInterface.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelmeZa.Example
{
    /// <summary>
    /// Delayed action which completes after three of its own Updates.
    /// </summary>
    public class SlowAction : MonoBehaviour, IDelayedAction
    {
        /// <summary>
        /// Counts Update calls from Engine.Frame. The prefab is out of the scene and never updated,
        /// so each clone copies a count of 0 and completes on its third frame in the scene.
        /// </summary>
        private int m_Updates;

        public bool IsCompleted
        {
            get { return m_Updates >= 3; }
        }

        public bool ErrorFound
        {
            get { return false; }
        }

        /// <summary>
        /// Protected, yet Engine.Send still finds it through reflection with NonPublic flags.
        /// </summary>
        protected void Update()
        {
            m_Updates++;
        }
    }

    /// <summary>
    /// Delayed action which never completes and reports an error.
    /// </summary>
    public class BrokenAction : MonoBehaviour, IDelayedAction
    {
        /// <summary>
        /// Never completes but reports an error, which the tests expect the launcher to treat as
        /// ready.
        /// </summary>
        public bool IsCompleted
        {
            get { return false; }
        }

        public bool ErrorFound
        {
            get { return true; }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Puts the prefabs Cube, Slow and Broken under Resources.
        /// </summary>
        public static void PutPrefabs()
        {
            // GameObject's constructor adds each object to the scene; PutResource takes it out
            // again, so prefabs get no Start or Update.
            Engine.PutResource("Cube", new GameObject("Cube"));
            var slow = new GameObject("Slow");
            slow.AddComponent<SlowAction>();
            Engine.PutResource("Slow", slow);
            var broken = new GameObject("Broken");
            broken.AddComponent<BrokenAction>();
            Engine.PutResource("Broken", broken);
        }

        /// <summary>
        /// Creates a GameObject with an RDataLauncher holding one RData per path.
        /// </summary>
        public static RDataLauncher CreateLauncher(IEnumerable<string> aPaths)
        {
            var launcher = new GameObject("Launcher").AddComponent<RDataLauncher>();
            launcher.m_List = aPaths.Select(p => new RData { path = p }).ToList();
            return launcher;
        }

        public static void Main(string[] aArgs)
        {
            PutPrefabs();
            // Arguments starting with "--" are flags and the rest are paths; for example "--manual
            // Cube Slow" gives the paths Cube and Slow.
            var launcher = CreateLauncher(aArgs.Where(a => !a.StartsWith("--")));
            // Copy taken before any frame, so the final report covers the entries as given,
            // whatever the launcher later does with m_List.
            var rDatas = launcher.m_List.ToList();
            bool manual = aArgs.Contains("--manual");
            launcher.m_LoadOnStart = !manual;
            launcher.m_ForceDelayed = aArgs.Contains("--force-delayed");
            launcher.m_AutoParent = !aArgs.Contains("--no-auto-parent");
            launcher.m_SetDontDestroyable = aArgs.Contains("--dont-destroy");

            // The event handlers capture frame, so each message shows the frame during which the
            // event fired.
            int frame = 0;
            launcher.OnTargetLaunched += t => Console.WriteLine("frame {0}: OnTargetLaunched {1}", frame, ((Object)t).name);
            launcher.OnTargetsLaunched += l => Console.WriteLine("frame {0}: OnTargetsLaunched", frame);
            string progress = null;
            // Destroy takes the component out of its GameObject, so GetComponent then returns null
            // and the loop ends; otherwise it stops after 100 frames.
            while (launcher.GetComponent<RDataLauncher>() != null && frame < 100)
            {
                frame++;
                Engine.Frame();
                // With --manual, loading waits until Begin, after the second frame's Engine.Frame.
                if (manual && frame == 2)
                {
                    Console.WriteLine("frame {0}: Begin()", frame);
                    launcher.Begin();
                }
                var now = string.Format("{0}/{1}", launcher.ProgressionLoading, launcher.CountObjectLoading);
                // Progress is printed only when it changes, not once per frame.
                if (now != progress)
                {
                    Console.WriteLine("frame {0}: ProgressionLoading/CountObjectLoading {1}", frame, progress = now);
                }
            }

            Console.WriteLine("launcher {0} after frame {1}", launcher.GetComponent<RDataLauncher>() == null ? "removed" : "still there", frame);
            // Instantiate appends "(Clone)" and the prefabs are out of the scene, so only launched
            // copies are listed.
            foreach (var go in Engine.Objects.Where(o => o.name.EndsWith("(Clone)")))
            {
                var parent = go.transform.parent;
                // IsKeptOnLoad walks up to the root, so a clone under a kept launcher reports
                // true.
                Console.WriteLine("{0}: parent {1}, kept across scene loads: {2}", go.name, parent == null ? "none" : parent.gameObject.name, Engine.IsKeptOnLoad(go));
            }
            foreach (var rData in rDatas)
            {
                Console.WriteLine("RData '{0}': target {1}", rData.path, rData.target == null ? "null" : rData.target.name);
            }
        }
    }
}
