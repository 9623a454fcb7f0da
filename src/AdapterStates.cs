namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// An enumeration describing that adapter states.
    /// </summary>
    public enum AdapterStates: int
    {
        /// <summary>
        /// The torneTec system is online.
        /// </summary>
        Online = 0,
        /// <summary>
        /// The torneTec system is offline.
        /// </summary>
        Offline = 1
    }
}
