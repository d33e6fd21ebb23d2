using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelmeZa
{
    /// <summary>
    /// Serializable reference to an asset under a Resources folder.
    /// </summary>
    [Serializable]
    public class RData
    {
        #region Fields

        /// <summary>
        /// Path of the asset under a Resources folder, without extension.
        /// </summary>
        public string path;
        /// <summary>
        /// Loaded asset, null until Load is done.
        /// </summary>
        public Object target;

        #endregion

        #region Privates

        /// <summary>
        /// Behaviour which runs the loading coroutines, since RData is no MonoBehaviour.
        /// </summary>
        private static RDataRunner m_Runner;

        #endregion

        public static bool IsNullOrEmpty(RData aData)
        {
            return aData == null || string.IsNullOrEmpty(aData.path);
        }

        /// <summary>
        /// Starts loading the asset; target is set when the request is done.
        /// </summary>
        /// <returns>Loading coroutine.</returns>
        public Coroutine Load()
        {
            if (m_Runner == null)
            {
                m_Runner = new GameObject("RDataRunner").AddComponent<RDataRunner>();
            }
            return m_Runner.StartCoroutine(LoadAsync());
        }

        /// <summary>
        /// Drops the loaded asset.
        /// </summary>
        public void Dispose()
        {
            target = null;
        }

        private IEnumerator LoadAsync()
        {
            var request = Resources.LoadAsync(path);
            yield return request;
            target = request.asset;
        }

        private class RDataRunner : MonoBehaviour
        {
        }
    }
}
