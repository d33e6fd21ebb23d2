using System.Collections;
using UnityEngine;

namespace BelmeZa
{
    public static class MultiRoutine
    {
        /// <summary>
        /// Starts on the owner one coroutine which waits for each coroutine in turn.
        /// </summary>
        /// <param name="aOwner">Behaviour running the coroutine.</param>
        /// <param name="aCoroutines">Coroutines to wait for; null entries are skipped.</param>
        /// <returns>Coroutine which ends when all have ended.</returns>
        public static Coroutine StartCoroutines(MonoBehaviour aOwner, Coroutine[] aCoroutines)
        {
            return aOwner.StartCoroutine(WaitAll(aCoroutines));
        }

        private static IEnumerator WaitAll(Coroutine[] aCoroutines)
        {
            foreach (var coroutine in aCoroutines)
            {
                if (coroutine != null)
                {
                    yield return coroutine;
                }
            }
        }
    }
}
