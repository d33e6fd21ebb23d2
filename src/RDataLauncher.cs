using System;
using System.Collections.Generic;
using BelmeZa.CommonInterface.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelmeZa
{
    /// <summary>
    /// Launcher which deals with RData class. Useful for pickup or preloading assets.
    /// </summary>
    public class RDataLauncher : AbstractLauncher<RData>
    {
        #region Privates

        private readonly List<object> m_Objects = new List<object>();

        #endregion

        /// <summary>
        /// Obsolete : Use Method Begin().
        /// </summary>
        [Obsolete("Use Method Begin().")]
        public void StartLoading()
        {
            this.Begin();
        }

        protected new void Destroy()
        {
            base.Destroy();
            m_Objects.Clear();
        }

        protected override IDelayedLoader CreateLoader()
        {
            // Shares the list filled by the preloader, so it must be built only after preloading
            // ends.
            return new DelayedLoader(m_Objects, InstantiateObject, base.m_ForceDelayed);
        }

        protected override System.Collections.IEnumerator CreatePreLoad()
        {
            return LoadRdatas(m_List);
        }

        protected override System.Collections.IEnumerator CreatePostLoader()
        {
            return CloseLauncher();
        }

        private System.Collections.IEnumerator LoadRdatas(List<RData> aRDatas)
        {
            if (aRDatas != null && aRDatas.Count > 0)
            {
                // Indexed by list position; skipped entries stay null in the array handed to
                // MultiRoutine.
                var coroutines = new Coroutine[aRDatas.Count];

                for (int i = 0; i < aRDatas.Count; i++)
                {
                    var rData = aRDatas[i];
                    if (RData.IsNullOrEmpty(rData))
                    {
                        continue;
                    }

                    coroutines[i] = aRDatas[i].Load();

                    // In delayed mode each load is started on its own frame to spread the start-up
                    // cost.
                    if (m_ForceDelayed)
                    {
                        yield return null;
                    }
                }

                // Waits until every started load finishes before the targets are collected; Update
                // steps this preloader by hand and would not wait on a yielded Coroutine.
                bool loaded = false;
                StartCoroutine(WaitLoads(coroutines, () => loaded = true));
                while (!loaded)
                {
                    yield return null;
                }

                // Every entry is added, including ones skipped as null or empty, so the loader may
                // receive null targets, which it skips.
                foreach (var rData in aRDatas)
                {
                    m_Objects.Add(rData != null ? rData.target : null);
                }
            }
        }

        private System.Collections.IEnumerator WaitLoads(Coroutine[] aCoroutines, Action aOnLoaded)
        {
            yield return MultiRoutine.StartCoroutines(this, aCoroutines);
            aOnLoaded();
        }

        private System.Collections.IEnumerator CloseLauncher()
        {
            // Traitement pour en finir avec le RData, il ne sera plus utilisé de toute la durée du script.
            foreach (var rData in m_List)
            {
                // Loaded references are released only after every created object has finished its
                // delayed setup.
                if (rData != null)
                {
                    rData.Dispose();
                }
            }

            // One frame passes after disposal before the component removes itself.
            yield return null;

            // Drops listeners, enumerators and lists before the component goes.
            Destroy();

            // Removes only this launcher component, not its GameObject or the created children.
            Destroy(this);
        }

        protected override IDelayedAction[] InstantiateObject(object aPrefab)
        {
            var obj = aPrefab as Object;
            MyDebug.Log(string.Format("RDataLauncher - instantiating {0}", obj.name), this);
            var actions = base.InstantiateObject(aPrefab);
            MyDebug.Log(string.Format("RDataLauncher - instantiating {0} Complete!", obj.name), this);
            return actions;
        }
    }
}
