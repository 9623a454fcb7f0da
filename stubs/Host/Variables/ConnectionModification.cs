// Stand-in for the host program's connection modification notifier: records the start and end of connection changes.
using System;
using System.Collections.Generic;

namespace torneTec.Common
{
    /// <summary>Kinds of connection modification.</summary>
    public enum ConnectionModificationType
    {
        ConnectionModificationTypeVariableAccess,
        ConnectionModificationTypePeriodicalSignalVariableAccess
    }

    /// <summary>Told when connections to variables are modified.</summary>
    public interface IConnectionModificationNotifier
    {
        /// <summary>A modification starts.</summary>
        void StartConnectionModification(ConnectionModificationType type);
        /// <summary>A modification ends.</summary>
        void EndConnectionModification(ConnectionModificationType type);
    }

    /// <summary>Records the Start/End calls.</summary>
    public class ConnectionModificationNotifier : IConnectionModificationNotifier
    {
        /// <summary>The calls in order, as "Start &lt;type&gt;" or "End &lt;type&gt;".</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>Records a start.</summary>
        public void StartConnectionModification(ConnectionModificationType type)
        {
            Record("Start " + type);
        }

        /// <summary>Records an end.</summary>
        public void EndConnectionModification(ConnectionModificationType type)
        {
            Record("End " + type);
        }

        /// <summary>Keeps and prints one call.</summary>
        private void Record(string call)
        {
            Calls.Add(call);
            Console.WriteLine("Connection modification: " + call);
        }
    }
}
