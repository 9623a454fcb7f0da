using torneTec.SignalEditor.ViewLibrary;
using torneTec.ProjectExperimentInternalLib5;
using HILAPI.torneTec.MAPort.Stimulus;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// This delegate represents the signal generator item changed event handler.
    /// </summary>
    /// <param name="item">The navigator item instance.</param>
    /// <param name="args">The optional parameter where the state is attached.</param>
    public delegate void ManagedNavigatorItemChangedEventHandler(IDSNavigatorItem item, object[] args);

    /// <summary>
    /// This delegate represents the navigator item event handler.
    /// </summary>
    /// <param name="item">The navigator item instance.</param>
    /// <param name="modified">Indicates that the document is modified or not.</param>
    public delegate void ManagedNavigatorItemEventHandler(IDSNavigatorItem item, bool modified);

}
