/*
 * Walks a list of objects one at a time, passing each non-null one to the supplied create function
 * and keeping the delayed actions it returns until they finish. Each MoveNext call returns true
 * while the current object's actions are still running, or after starting one when forced delayed
 * mode is set. It returns false once the list is used up. Actions that are null or report an error
 * count as finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa.CommonInterface.Common;
using BelmeZa.Extension.Dotnet;

namespace BelmeZa
{
    public class DelayedLoader : IDelayedLoader
    {
        public event Action<object> OnTargetLoaded;

        private bool m_ForceDelayed;
        /// <summary>
        /// Starts at -1 so that the first MoveNext moves to index 0.
        /// </summary>
        private int m_CurIndex = -1;
        private IDelayedAction[] m_CurDelayedObject;
        private Func<object, IDelayedAction[]> m_IntantiateFunc;
        private List<object> m_Objects;

        public DelayedLoader(List<object> aObjects, Func<object, IDelayedAction[]> aInstantiateFunc,bool aForceDelayed = false)
        {
            m_Objects = aObjects;
            m_IntantiateFunc = aInstantiateFunc;
            m_ForceDelayed = aForceDelayed;
            m_CurIndex = -1;
            m_CurDelayedObject = null;
        }

        #region Implementation of IEnumerator

        public object Current
        {
            get { return m_Objects[m_CurIndex]; }
        }

        public int CurrentIndex
        {
            get { return m_CurIndex; }
        }

        public bool MoveNext()
        {
            // While any action of the current object is unfinished, the loader returns true
            // without moving to the next object.
            if (!Completed(m_CurDelayedObject))
            {
                return true;
            }
            m_CurDelayedObject = null;

            object obj = null;
            // Skips null entries and goes on past objects that are ready at once (no delayed actions,
            // or all complete or reporting an error), so several ready objects can be created in one
            // call unless forced delayed mode is set.
            while (++m_CurIndex < m_Objects.Count)
            {
                obj = m_Objects[m_CurIndex];
                if (obj != null)
                {
                    m_CurDelayedObject = m_IntantiateFunc(obj);
                    if (Completed(m_CurDelayedObject) && OnTargetLoaded != null)
                    {
                        OnTargetLoaded(obj);
                    }
                    if (!Completed(m_CurDelayedObject) || m_ForceDelayed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing, so the loader cannot be rewound to the first object.
        /// </summary>
        public void Reset()
        {
        }

        #endregion

        /// <summary>
        /// A null or empty array counts as completed; for example, actions [done, errored, null]
        /// give true, and [done, running] give false.
        /// </summary>
        private bool Completed(IDelayedAction[] aActions)
        {
            if (aActions != null)
            {
                foreach (var action in aActions)
                {
                    if (action != null && !action.ErrorFound)
                    {
                        if(!action.IsCompleted)
                            return false;
                    }
                }
            }

            return true;
        }
    }
}
