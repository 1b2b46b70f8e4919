/*
 * Starts the command as a coroutine on a component of a new GameObject, one per call.
 */
using UnityEngine;

namespace solnerex.core.commands
{
    public static class CommandUtil
    {
        public static void Execute(Command command)
        {
            new GameObject("CommandRunner").AddComponent<MonoBehaviour>().StartCoroutine(command);
        }
    }
}
