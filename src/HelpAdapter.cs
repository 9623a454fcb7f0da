using torneTec.SignalEditor.ViewLibrary;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// This class is used to display the help topics for the plugin or if the user presses F1
    /// </summary>
    public class HelpAdapter : IHelpAccess
    {
        /// <summary>
        /// This method displays a help topic requested by another UI component
        /// </summary>
        /// <param name="helpID">The help ID</param>
        /// <param name="hwnd">The handle to the parent window</param>
        public void DisplayHelp(int helpID, int hwnd)
        {
            // All help requests go to the adapter controller with the caller's window handle as
            // the parent.
            AdapterController.Instance.DisplayHelp(helpID, hwnd);
        }
    }
}
