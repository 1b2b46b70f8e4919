// Stand-in for the Unity engine (not the engine): the live objects that FindObjectOfType searches.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();

        public static T FindObjectOfType<T>() where T : Object
        {
            return live.OfType<T>().FirstOrDefault();
        }

        public static void DestroyAll()
        {
            live.Clear();
        }
    }
}
