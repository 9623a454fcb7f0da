// Stand-in for the host program itself: starts the host services and registers them with the service provider.
using torneTec.Common.InterfaceDefinitions;
using torneTec.Common.ServiceProvider;
using torneTec.GlobalStateManagerInternalLib5;

namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>The host program: its services, registered by Start.</summary>
    public static class HostApplication
    {
        /// <summary>Gets the project manager.</summary>
        public static ProjectManager ProjectManager { get; private set; }

        /// <summary>Gets the global state manager.</summary>
        public static GlobalStateManagerClass GlobalState { get; private set; }

        /// <summary>Gets the local experiment settings.</summary>
        public static LocalExperimentSettings Settings { get; private set; }

        /// <summary>Gets the licence/feature manager.</summary>
        public static torneTec.Common.FeatureManager.FeatureManager FeatureManager { get; private set; }

        /// <summary>Gets the help manager.</summary>
        public static torneTec.Common.HelpAccess.HelpManager HelpManager { get; private set; }

        /// <summary>Gets the property grid.</summary>
        public static torneTec.Visualization.PropertyGrid.PropertyGrid PropertyGrid { get; private set; }

        /// <summary>Gets the platform access.</summary>
        public static torneTec.InterfaceDefinitions.PlatformManagement.PlatformAccess Platforms { get; private set; }

        /// <summary>Gets the variable access manager.</summary>
        public static torneTec.Common.VariableAccessLib.VariableAccessManager Variables { get; private set; }

        /// <summary>Gets the variable services manager.</summary>
        public static torneTec.Common.VariableServicesInterfaces.VariableServicesManager VariableServices { get; private set; }

        /// <summary>Gets the connection modification notifier.</summary>
        public static torneTec.Common.ConnectionModificationNotifier ConnectionNotifier { get; private set; }

        /// <summary>Clears the service registry and registers fresh host services.</summary>
        public static void Start()
        {
            ServiceProviderClass.Clear();
            Platforms = new torneTec.InterfaceDefinitions.PlatformManagement.PlatformAccess();
            ProjectManager = new ProjectManager(Platforms);
            GlobalState = new GlobalStateManagerClass();
            Settings = new LocalExperimentSettings(ProjectManager);
            FeatureManager = new torneTec.Common.FeatureManager.FeatureManager();
            HelpManager = new torneTec.Common.HelpAccess.HelpManager();
            PropertyGrid = new torneTec.Visualization.PropertyGrid.PropertyGrid();
            Variables = new torneTec.Common.VariableAccessLib.VariableAccessManager();
            VariableServices = new torneTec.Common.VariableServicesInterfaces.VariableServicesManager();
            ConnectionNotifier = new torneTec.Common.ConnectionModificationNotifier();
            foreach (object service in new object[] { ProjectManager, GlobalState, Settings, FeatureManager, HelpManager, PropertyGrid, Platforms, Variables, VariableServices, ConnectionNotifier })
            {
                ServiceProviderClass.Register(service);
            }
        }
    }
}
