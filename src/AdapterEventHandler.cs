namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// Base class describing an event handler for the various object types in the adapter.
    /// </summary>
    /// <typeparam name="TItem">The type of the item which triggers the event.</typeparam>
    /// <param name="item">The item which triggers the event.</param>
    internal delegate void AdapterEventHandler<TItem>(TItem item);
}
