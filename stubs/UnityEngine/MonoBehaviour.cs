// Stand-in for the Unity engine (not the engine): coroutines, stepped once per Frame(), the engine's frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Here a started coroutine first runs at the next static Frame(), unlike Unity, which runs it
    /// up to its first yield at once.
    /// </summary>
    public class MonoBehaviour : Object
    {
        private readonly List<Stack<IEnumerator>> coroutines = new List<Stack<IEnumerator>>();

        public void StartCoroutine(IEnumerator routine)
        {
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            stack.Push(routine);
            coroutines.Add(stack);
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in live.OfType<MonoBehaviour>().ToList())
            {
                foreach (Stack<IEnumerator> stack in behaviour.coroutines.ToList())
                {
                    if (!step(stack))
                        behaviour.coroutines.Remove(stack);
                }
            }
            Thread.Sleep(10);
        }

        private static bool step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext())
                    stack.Pop();
                else if (stack.Peek().Current is IEnumerator nested)
                    stack.Push(nested);
                else
                    return true;
            }
            return false;
        }
    }
}
