// Stand-in for the Unity engine (not the engine): a yield that holds its coroutine until the time has passed.
using System.Collections;

namespace UnityEngine
{
    public class WaitForSeconds : IEnumerator
    {
        private readonly float until;

        public WaitForSeconds(float seconds)
        {
            until = Time.time + seconds;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return Time.time < until;
        }

        public void Reset()
        {
        }
    }
}
