/*
 * A Command is a lazy enumerator: execute() builds its routine on the first MoveNext, so
 * constructing one sends nothing, and Completed becomes true once the routine ends. Then runs this
 * command and next in sequence when yielded in a coroutine.
 */
using System.Collections;

namespace solnerex.core.commands
{
    public abstract class Command : IEnumerator
    {
        private IEnumerator routine;

        public bool Completed { get; private set; }

        protected abstract IEnumerator execute();

        public object Current
        {
            get { return routine == null ? null : routine.Current; }
        }

        public bool MoveNext()
        {
            if (routine == null)
                routine = execute();
            if (routine.MoveNext())
                return true;
            Completed = true;
            return false;
        }

        public void Reset()
        {
        }

        public IEnumerator Then(Command next)
        {
            yield return this;
            yield return next;
        }
    }
}
