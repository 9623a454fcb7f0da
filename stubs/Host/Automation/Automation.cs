// Stand-in for the host program's automation helpers: the thread invoker, the automation scope flag and the dialog answer codes.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace torneTec.Common.Automation
{
    /// <summary>Runs delegates on the thread that created the invoker.</summary>
    public class STAInvoker
    {
        private readonly Thread owner = Thread.CurrentThread;
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        #region Delegates
        /// <summary>A call without argument returning a value.</summary>
        public delegate T STACallWrapper<T>();
        /// <summary>A call with one argument returning a value.</summary>
        public delegate TResult STACallWrapper<TResult, TArg>(TArg arg);
        /// <summary>A call without argument and result.</summary>
        public delegate void STACallWrapperVoid();
        /// <summary>A call with one argument and no result.</summary>
        public delegate void STACallWrapperVoid<T>(T arg);
        /// <summary>A call with two arguments and no result.</summary>
        public delegate void STACallWrapperVoid<T1, T2>(T1 arg1, T2 arg2);
        #endregion

        #region Calls
        /// <summary>True when called from another thread than the one that created the invoker.</summary>
        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != owner; }
        }

        /// <summary>Runs the method on the owning thread and returns its result.</summary>
        public T Call<T>(STACallWrapper<T> method)
        {
            T result = default(T);
            Run(() => result = method());
            return result;
        }

        /// <summary>Runs the method with the argument on the owning thread and returns its result.</summary>
        public TResult Call<TResult, TArg>(STACallWrapper<TResult, TArg> method, TArg arg)
        {
            TResult result = default(TResult);
            Run(() => result = method(arg));
            return result;
        }

        /// <summary>Runs the method on the owning thread.</summary>
        public void Call(STACallWrapperVoid method)
        {
            Run(() => method());
        }

        /// <summary>Runs the method with the argument on the owning thread.</summary>
        public void Call<T>(STACallWrapperVoid<T> method, T arg)
        {
            Run(() => method(arg));
        }

        /// <summary>Runs the method with the two arguments on the owning thread.</summary>
        public void Call<T1, T2>(STACallWrapperVoid<T1, T2> method, T1 arg1, T2 arg2)
        {
            Run(() => method(arg1, arg2));
        }

        /// <summary>Sends the action to the owning thread's context if needed and possible, else runs it here; rethrows its exception unwrapped.</summary>
        private void Run(Action action)
        {
            if (!InvokeRequired || context == null)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            context.Send(state =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            }, null);
            error?.Throw();
        }
        #endregion
    }

    /// <summary>Marks the current thread as running an automation call for the life of the scope.</summary>
    public class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static bool active;
        private readonly bool previous;

        /// <summary>Sets the flag for this thread until Dispose.</summary>
        public AutomationFlag(bool flag)
        {
            previous = active;
            active = flag;
        }

        /// <summary>Restores the flag the scope found.</summary>
        public void Dispose()
        {
            active = previous;
        }
    }
}

namespace torneTec.Common.MessageHandler
{
    /// <summary>Answer of a message dialog.</summary>
    public enum DialogResultCode
    {
        /// <summary>Yes.</summary>
        RESULT_YES = 0,
        /// <summary>Cancel.</summary>
        RESULT_CANCEL = 1,
        /// <summary>No.</summary>
        RESULT_NO = 2
    }
}
