using System;

namespace Stingray.Utils.API
{
    /// <summary>
    /// The result of an operation that completes later: settled once, either fulfilled with a T or
    /// failed with an E. Handlers run on the thread that settles the promise; a handler added after
    /// the promise settled runs at once on the thread that adds it.
    /// </summary>
    /// <typeparam name="T">The value of a fulfilled promise.</typeparam>
    /// <typeparam name="E">The error of a failed promise.</typeparam>
    public class Promise<T, E>
    {
        #region Events

        /// <summary>
        /// Raised with the value when the promise is fulfilled.
        /// </summary>
        public event Action<T> OnThen
        {
            add
            {
                // A promise settled before the handler was added runs it at once, outside the
                // lock, like the handlers run by Fulfill and Fail.
                lock (sync)
                {
                    if (state == State.Pending)
                    {
                        onThen += value;
                        return;
                    }
                }

                if (state == State.Fulfilled)
                {
                    value(result);
                }
            }
            remove
            {
                lock (sync)
                {
                    onThen -= value;
                }
            }
        }

        /// <summary>
        /// Raised with the error when the promise fails.
        /// </summary>
        public event Action<E> OnOtherwise
        {
            add
            {
                lock (sync)
                {
                    if (state == State.Pending)
                    {
                        onOtherwise += value;
                        return;
                    }
                }

                if (state == State.Failed)
                {
                    value(error);
                }
            }
            remove
            {
                lock (sync)
                {
                    onOtherwise -= value;
                }
            }
        }

        /// <summary>
        /// Raised once the promise is settled either way, after OnThen or OnOtherwise.
        /// </summary>
        public event Action OnAlways
        {
            add
            {
                lock (sync)
                {
                    if (state == State.Pending)
                    {
                        onAlways += value;
                        return;
                    }
                }

                value();
            }
            remove
            {
                lock (sync)
                {
                    onAlways -= value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Settles the promise with an error; ignored if the promise is already settled.
        /// </summary>
        public void Fail(E failure)
        {
            Action<E> otherwiseHandlers;
            Action alwaysHandlers;

            lock (sync)
            {
                if (state != State.Pending)
                {
                    return;
                }

                error = failure;
                state = State.Failed;
                otherwiseHandlers = onOtherwise;
                alwaysHandlers = onAlways;
                ClearHandlers();
            }

            if (otherwiseHandlers != null)
            {
                otherwiseHandlers(failure);
            }

            if (alwaysHandlers != null)
            {
                alwaysHandlers();
            }
        }

        /// <summary>
        /// Settles the promise with a value; ignored if the promise is already settled.
        /// </summary>
        public void Fulfill(T value)
        {
            Action<T> thenHandlers;
            Action alwaysHandlers;

            lock (sync)
            {
                if (state != State.Pending)
                {
                    return;
                }

                result = value;
                state = State.Fulfilled;
                thenHandlers = onThen;
                alwaysHandlers = onAlways;
                ClearHandlers();
            }

            if (thenHandlers != null)
            {
                thenHandlers(value);
            }

            if (alwaysHandlers != null)
            {
                alwaysHandlers();
            }
        }

        private void ClearHandlers()
        {
            // A settled promise never raises again, so the handlers are let go.
            onThen = null;
            onOtherwise = null;
            onAlways = null;
        }

        #endregion

        private enum State
        {
            Pending,
            Fulfilled,
            Failed
        }

        private readonly object sync = new object();
        private E error;
        private Action onAlways;
        private Action<E> onOtherwise;
        private Action<T> onThen;
        private T result;
        private State state;
    }
}
