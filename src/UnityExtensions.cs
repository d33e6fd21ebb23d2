using UnityEngine;

namespace BelmeZa.Extension.Unity
{
    public static class UnityExtensions
    {
        /// <summary>
        /// Puts the transform under a new parent.
        /// </summary>
        /// <param name="aTransform">Transform to move.</param>
        /// <param name="aParent">New parent.</param>
        /// <param name="aWorldPositionStays">Keep the world position rather than the local one?</param>
        public static void ChangeParentExt(this Transform aTransform, Transform aParent, bool aWorldPositionStays)
        {
            aTransform.SetParent(aParent, aWorldPositionStays);
        }
    }
}
