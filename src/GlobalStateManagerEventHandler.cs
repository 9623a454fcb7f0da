using System;

using torneTec.GlobalStateManagerInternalLib5;
using torneTec.SignalEditor.ViewLibrary;
using HILAPI.torneTec.MAPort.Stimulus;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// This class represents event handling for the global state manager.
    /// </summary>
    public class GlobalStateManagerEventHandler : IGlobalStateDataSink
    {
        /// <summary>
        /// This method handles the post state change event
        /// </summary>
        /// <param name="StateID">The ID of the global state</param>
        /// <param name="NewValue">The new state value</param>
        /// <param name="OldValue">The old state value</param>
        /// <param name="Param1">Parameter is unused</param>
        /// <param name="Param2">Parameter is unused</param>
        /// <param name="Param3">Parameter is unused</param>
        public void OnPostStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3)
        {
            try
            {
                // The new value is checked first: any switch into online updates the generators
                // and does nothing else.
                if (NewValue == (int)GlobalStateManagerStates.CGS_IAS_ONLINE)
                {
                    AdapterController.Instance.GlobalState = AdapterStates.Online;
                    AdapterController.Instance.UpdateAllSignalGenerators();
                }
                else if (OldValue == (int)GlobalStateManagerStates.CGS_IAS_ONLINE)
                {
                    AdapterController.Instance.GlobalState = AdapterStates.Offline;
                    AdapterController.Instance.UpdateAllSignalGenerators();

                    // Sequences are removed before the server is shut down, so none stays bound to
                    // a stopped server.
                    RTTController.Instance.RemoveAllSequences();
                    RTTController.Instance.ShutDownServer();
                }
            }
            catch (Exception e)
            {
                // After any failure the server is shut down again, even if it was never started.
                MessageAdapter.Instance.SendInternalError("1110", e.ToString());

                // clean up after an error situation
                RTTController.Instance.ShutDownServer();
            }
        }

        /// <summary>
        /// This method handles the pre-state change event.
        /// </summary>
        /// <param name="StateID">The unknown ID of the global state.</param>
        /// <param name="NewValue">The new state value.</param>
        /// <param name="OldValue">The old state value.</param>
        /// <param name="Param1">The unknown parameter 1.</param>
        /// <param name="Param2">The unknown parameter 2.</param>
        /// <param name="Param3">The unknown parameter 3.</param>
        public void OnPreStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3)
        {
        }

        /// <summary>
        /// This method handles the state change event.
        /// </summary>
        /// <param name="StateID">The unknown ID of the global state.</param>
        /// <param name="NewValue">The new state value.</param>
        /// <param name="OldValue">The old state value.</param>
        /// <param name="Param1">The unknown parameter 1.</param>
        /// <param name="Param2">The unknown parameter 2.</param>
        /// <param name="Param3">The unknown parameter 3.</param>
        public void OnStateChange(int StateID, int NewValue, int OldValue, object Param1, object Param2, object Param3)
        {
        }
    }
}
