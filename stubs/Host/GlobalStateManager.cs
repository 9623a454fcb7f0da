// Stand-in for the host program's global state manager: keeps advised state sinks and tells them of online/offline changes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.GlobalStateManagerInternalLib5
{
    /// <summary>Values of the host's online state.</summary>
    public enum GlobalStateManagerStates
    {
        CGS_IAS_OFFLINE = 0,
        CGS_IAS_ONLINE = 1
    }

    /// <summary>Receives global state changes.</summary>
    public interface IGlobalStateDataSink
    {
        /// <summary>A state has changed.</summary>
        void OnPostStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3);
        /// <summary>A state is about to change.</summary>
        void OnPreStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3);
        /// <summary>A state is changing.</summary>
        void OnStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3);
    }

    /// <summary>Advising for global state changes.</summary>
    public interface IGlobalStateCCPoint
    {
        /// <summary>Keeps a sink for the state p1 and returns its cookie.</summary>
        void AdviseForState(ref Guid riid, object sink, int p1, int p2, out int cookie);
        /// <summary>Drops the sink of a cookie.</summary>
        void UnadviseState(int cookie);
    }

    /// <summary>The global state manager.</summary>
    public interface GlobalStateManager
    {
    }

    /// <summary>The global state manager: keeps the sinks and tells them of a state change.</summary>
    public class GlobalStateManagerClass : GlobalStateManager, IGlobalStateCCPoint
    {
        private int lastCookie;

        /// <summary>Gets the advised sinks with their state id, by cookie.</summary>
        public Dictionary<int, (IGlobalStateDataSink Sink, int StateId)> Sinks { get; } = new Dictionary<int, (IGlobalStateDataSink, int)>();

        /// <summary>Gets the current state value.</summary>
        public int State { get; private set; } = (int)GlobalStateManagerStates.CGS_IAS_OFFLINE;

        /// <summary>Keeps a sink for the state p1 and returns its cookie.</summary>
        public void AdviseForState(ref Guid riid, object sink, int p1, int p2, out int cookie)
        {
            cookie = ++lastCookie;
            Sinks.Add(cookie, ((IGlobalStateDataSink)sink, p1));
        }

        /// <summary>Drops the sink of a cookie.</summary>
        public void UnadviseState(int cookie)
        {
            Sinks.Remove(cookie);
        }

        /// <summary>Host side: sets the state and calls OnPostStateChange(stateId, new, old) on every sink.</summary>
        public void SetState(int state)
        {
            int old = State;
            State = state;
            Console.WriteLine("Host: global state " + old + " -> " + state);
            foreach (var entry in Sinks.Values.ToList())
            {
                entry.Sink.OnPostStateChange(entry.StateId, state, old, null, null, null);
            }
        }
    }
}
