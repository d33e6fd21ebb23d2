using System;
using System.Collections.Generic;
using BelmeZa.CommonInterface.Common;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Extension.Unity;
using BelmeZa.Logging;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelmeZa
{
    /// <summary>
    /// Abstract Launcher Class used to load things at start until all is complete.
    /// </summary>
    /// <typeparam name="T">Type of creation object</typeparam>
    public abstract class AbstractLauncher<T> : MonoBehaviour
    {
        #region Events

        [Obsolete("Use the event non static 'OnTargetsLaunched'")]
        public static event Action<object> OnLaunched;
        public event Action<object> OnTargetsLaunched;
        public event Action<object> OnTargetLaunched;

        #endregion

        #region Fields

        /// <summary>
        /// List objects where Each Object create with Instantiate or can create object directly.
        /// </summary>
        public List<T> m_List;
        /// <summary>
        /// Is Dont Destroy?
        /// </summary>
        public bool m_SetDontDestroyable;
        /// <summary>
        /// Is loading object in delayed mode?
        /// </summary>
        public bool m_ForceDelayed;
        /// <summary>
        /// Is Starting Loading On Start.
        /// </summary>
        public bool m_LoadOnStart = true;

        #endregion

        #region Properties

        public bool m_AutoParent = true;

        protected static TaggedLogger MyDebug
        {
            get { return m_Logger; }
            set { m_Logger = value; }
        }

        #endregion

        #region Privates

        /// <summary>
        /// Static per closed generic type, so all launchers sharing T share one logger.
        /// </summary>
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof (AbstractLauncher<T>).ToString());

        /// <summary>
        /// Current Object Index Loading.
        /// </summary>
        private int m_CurrentIndexLoading;
        /// <summary>
        /// Preloading coroutine.
        /// </summary>
        private System.Collections.IEnumerator m_PreLoader;
        /// <summary>
        /// Delyaed Loader Enumerator.
        /// </summary>
        private IDelayedLoader m_DelayedLoader;
        /// <summary>
        /// Post loader coroutine.
        /// </summary>
        private System.Collections.IEnumerator m_PostLoader;

        /// <summary>
        /// Is Start?
        /// </summary>
        private bool m_IsStarted;
        /// <summary>
        /// Is Completed?
        /// </summary>
        private bool m_IsCompleted;
        /// <summary>
        /// Is Loader Object Start?
        /// </summary>
        private bool m_LoaderIsInit;
        /// <summary>
        /// Is End?
        /// </summary>
        private bool m_PostLoaderIsInit;

        #endregion

        #region Getters

        public int CountObjectLoading
        {
            get { return m_List.IsNotNullExt() ? m_List.Count : 0; }
        }

        public int ProgressionLoading
        {
            get { return m_CurrentIndexLoading; }
        }

        #endregion

        #region Public Methods

        protected void Start()
        {
            // DontDestroyOnLoad on the launcher itself only applies with auto parenting, since the
            // created children then survive with it.
            if (m_AutoParent && m_SetDontDestroyable && Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }

            if (m_LoadOnStart)
            {
                Begin();
            }
        }

        #endregion

        #region Virtual/Abstract Methods

        protected abstract IDelayedLoader CreateLoader();

        /// <summary>
        /// Drops listeners and enumerators so the launcher holds no references after it finishes.
        /// </summary>
        protected void Destroy()
        {
            m_List.Clear();
            OnTargetsLaunched = null;
            OnTargetLaunched = null;
            m_PreLoader = null;
            m_DelayedLoader = null;
            m_PostLoader = null;
        }

        #endregion

        #region Virtuals
        /// <summary>
        /// Overloadable method which create Preloader coroutine.
        /// </summary>
        /// <returns>Coroutine Enumerator.</returns>
        protected virtual System.Collections.IEnumerator CreatePreLoad()
        {
            return null;
        }

        /// <summary>
        /// Overloadable method which create post loader coroutine.
        /// </summary>
        /// <returns>Coroutine Enumerator.</returns>
        protected virtual System.Collections.IEnumerator CreatePostLoader()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Begin Creation.
        /// </summary>
        public void Begin()
        {
            m_PreLoader = CreatePreLoad();
            m_IsStarted = true;
        }

        /// <summary>
        /// Do not use this method, use method Start Instead.
        /// </summary>
        protected void Update()
        {
            // Update drives the whole launch as a manual state machine: preloader first, then the
            // delayed loader, then completion events and the post loader, each advancing at most
            // one step per frame.
            if (!m_IsStarted || m_IsCompleted)
            {
                return;
            }

            // While the preloader still has steps, nothing else runs this frame; a null preloader
            // is skipped at once.
            if (m_PreLoader != null && m_PreLoader.MoveNext())
            {
                return;
            }

            // The loader is created exactly once, even when CreateLoader returns null, so the
            // error is logged a single time and Update then returns early every frame.
            if (!m_LoaderIsInit)
            {
                m_LoaderIsInit = true;
                m_DelayedLoader = this.CreateLoader();
                if (m_DelayedLoader == null)
                {
                    MyDebug.LogError("No delayedLoader specify in return of - CreateLoader -, please implement CreateLoader with a return not null.");
                }
                else
                {
                    // The handler list is copied here once, so listeners added to OnTargetLaunched
                    // after the loader is created are never notified per item.
                    m_DelayedLoader.OnTargetLoaded += OnTargetLaunched;
                }
            }

            if (m_DelayedLoader == null)
            {
                return;
            }

            // Read before MoveNext, so the exposed progress lags one step behind and starts at -1
            // before the first object is created.
            m_CurrentIndexLoading = m_DelayedLoader.CurrentIndex;

            if (m_DelayedLoader.MoveNext())
            {
                return;
            }


            // Completion events fire once, before the post loader starts, so listeners see the
            // launch as finished while the post loader is still running.
            if (!m_PostLoaderIsInit)
            {
                if (OnLaunched != null)
                    OnLaunched(this);

                if (OnTargetsLaunched != null)
                    OnTargetsLaunched(this);

                m_PostLoader = this.CreatePostLoader();
                m_PostLoaderIsInit = true;
            }

            if (m_PostLoader != null && m_PostLoader.MoveNext())
            {
                return;
            }

            // Once set, Update returns immediately; nothing here clears it, so Begin does not
            // restart a finished launcher.
            m_IsCompleted = true;
        }

        protected virtual IDelayedAction[] InstantiateObject(object aPrefab)
        {
            // Assumes the asset instantiates to a GameObject; any other type leaves go null.
            var go = Instantiate(aPrefab as UnityEngine.Object) as GameObject;
            if (m_AutoParent)
            {
                go.transform.ChangeParentExt(transform, true);
            }

            // Without auto parenting, each created object must be kept alive on its own.
            if (!m_AutoParent && m_SetDontDestroyable && Application.isPlaying)
            {
                DontDestroyOnLoad(go);
            }

            // Only components implementing IDelayedAction are waited on; an empty array means the
            // object counts as ready at once.
            return go.GetComponents<IDelayedAction>();
        }
    }
}
