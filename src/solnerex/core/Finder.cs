/*
 * Returns the first live object of type T found by FindObjectOfType, or throws
 * InvalidOperationException naming the type.
 */
using System;

namespace solnerex.core
{
    public static class Finder
    {
        public static T FindOrThrow<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>() ?? throw new InvalidOperationException("No " + typeof(T).Name + " found");
        }
    }
}
