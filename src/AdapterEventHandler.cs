namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// Base class describing an event handler for the various object types in the adapter.
    /// </summary>
    /// <typeparam name="TVariableAdapter">The event handled by this method.</typeparam>
    /// <param name="item">The item which triggers the event.</param>
    internal delegate void AdapterEventHandler<TVariableAdapter>(TVariableAdapter item);
}
