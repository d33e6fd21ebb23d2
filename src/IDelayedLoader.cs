/*
 * Enumerator that also exposes the current index and an event raised for each loaded target.
 */
using System;
using System.Collections;

namespace BelmeZa
{
    public interface IDelayedLoader : IEnumerator
    {
        event Action<object> OnTargetLoaded;

        object Current { get; }
        int CurrentIndex { get; }
    }
}
