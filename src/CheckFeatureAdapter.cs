namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// Provides checking features for the Signal Editor.
    /// </summary>
    public class CheckFeatureAdapter : ViewLibrary.ICheckFeature
    {
        /// <summary>
        /// <see cref="ViewLibrary.ICheckFeature.CheckFeatureFullHandling"/>
        /// </summary>
        public bool CheckFeatureFullHandling()
        {
            // Each check is forwarded unchanged to the shared controller, so this adapter holds no
            // state and gives the same answer as any other caller of the controller.
            return AdapterController.Instance.CheckFeatureFullHandling();
        }

        /// <summary>
        /// <see cref="ViewLibrary.ICheckFeature.CheckFeatureReadOnlyHandling"/>
        /// </summary>
        public bool CheckFeatureReadOnlyHandling()
        {
            return AdapterController.Instance.CheckFeatureReadOnlyHandling();
        }

        /// <summary>
        /// <see cref="ViewLibrary.ICheckFeature.CheckSignalEditorLicense"/>
        /// </summary>
        public bool CheckSignalEditorLicense()
        {
            return AdapterController.Instance.CheckSignalEditorLicense();
        }
    }
}
