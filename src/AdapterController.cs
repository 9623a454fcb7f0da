/*
 * Connects the signal-editor view library and stimulus access to the host's project and experiment
 * navigator, through one lazily created shared instance. Signal description sets live at project
 * level and signal generators at experiment level. Each loaded element is cached in a list keyed
 * by the navigator item's UniqueID; it is loaded from file on first access and written back by
 * SaveElementItem. Stimulus change notifications are passed through an STAInvoker into
 * HandleSignalGenNotify and HandleSignalSetNotify, which update display names, text modes, icons
 * and modified flags and raise the controller's events. The automation entry points that take
 * navigator IDs call the same internal methods after their license, feature, installation or
 * Online-state checks. StimulusAccess must be set before elements are opened, and
 * AdviseForProjectEvents creates the search template that FindNavItemByName uses without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Runtime.InteropServices;

using torneTec.SignalEditor.ViewLibrary;

using ASAM.HILAPI.Interfaces.MAPort.Stimulus;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum;
using ASAM.HILAPI.Interfaces.Common.Signal;

using HILAPI.torneTec.Extensions;
using HILAPI.torneTec.Extensions.Resources.NonLocalizable;
using HILAPI.torneTec.Common.Signal;
using HILAPI.torneTec.Signal;
using HILAPI.torneTec.MAPort.Error;
using HILAPI.torneTec.MAPort.Stimulus;

using torneTec.Common.Serialization;
using torneTec.Common.InterfaceDefinitions;
using torneTec.Common.ServiceProvider;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Common.MessageHandler;
using torneTec.Common.LicenseManager;
using torneTec.Common.HelpAccess;
using torneTec.Common.FeatureManager;
using torneTec.Common.Automation;
using torneTec.GlobalStateManagerInternalLib5;
using torneTec.ProjectExperimentInternalLib5;

using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;

using torneTec.SignalEditor.Messages;
using torneTec.SignalEditor.ControlDeskAdapter.Resources;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
  /// <summary>
  /// The controller of the adapter.
  /// The AdapterController does all communication between the specific parts. Every function defined
  /// by the automation have to start here. 
  /// The adapter services serves the functions needed form the library, the AdapterController
  /// other hand act as initiator. It keeps track of the open navigation items as well as files handled
  /// by the adapter.
  /// </summary>
  public class AdapterController
  {

    #region members

    #region Event handler
    /// <summary>
    /// Event handler for the modify change event.
    /// </summary>
    public event ManagedNavigatorItemEventHandler OnNavigatorItemModifyChanged;

    /// <summary>
    /// Event handler for the property change  event.
    /// </summary>
    public event ManagedNavigatorItemChangedEventHandler OnNavigatorItemPropertyChange;

    /// <summary>
    /// Event handler for the close item event.
    /// </summary>
    public event ManagedNavigatorItemEventHandler OnCloseNavigatorItem;

    /// <summary>
    /// Event handler for the automation close item event.
    /// </summary>
    public event ManagedNavigatorItemEventHandler OnAutomationCloseItem;
    
    /// <summary>
    /// Event handler for the open item event.
    /// </summary>
    public event ManagedNavigatorItemEventHandler OnOpenNavigatorItem;

    /// <summary>
    /// Event handler for the open generate event.
    /// </summary>
    public event ManagedNavigatorItemChangedEventHandler OnAutomationGenerateSign;
    
    /// <summary>
    /// Event handler for the rename event.
    /// </summary>
    public event ManagedNavigatorItemChangedEventHandler OnAutomationRenameItem;

    #endregion

    /// <summary>
    /// Instance of the adapter controller.
    /// </summary>
    private static AdapterController instance;

    /// <summary>
    /// License manager for the license handling.
    /// </summary>
    private IDSLicenseManager licenseManager;

    /// <summary>
    /// Feature manager for the feature toggle handling.
    /// </summary>
    private IDSFeatureManager featureManager;

    /// <summary>
    /// Help manager for the intern help handling.
    /// </summary>
    private IHelpManager helpManager;

    /// <summary>
    /// STA invoker.
    /// </summary>
    private STAInvoker navItemSTAInvoker;

    /// <summary>
    /// The view controller of the view library.
    /// </summary>
    private ViewController viewController;

    /// <summary>
    /// Navigator item type of the signal sets.
    /// </summary>
    private Int32 signalSetType;

    /// <summary>
    /// Navigator item type of the signal generators.
    /// </summary>
    private Int32 signalGeneratorType;

    /// <summary>
    /// Handler for the global state events.
    /// </summary>
    private GlobalStateManagerEventHandler globalStateHandler;

    /// <summary>
    /// The global state manager.
    /// </summary>
    private GlobalStateManager globalStateManager;

    /// <summary>
    /// Handler for the project manager events.
    /// </summary>
    private ProjectManagerEventHandler projectEventHandler;

    /// <summary>
    /// The service provider.
    /// </summary>
    private torneTec.Common.ServiceProvider.ServiceProvider serviceProvider;

    /// <summary>
    /// Template item for navigator searches.
    /// </summary>
    private IDSNavigatorItem3 searchTemplateItem;

    /// <summary>
    /// The last known states of the signal generators.
    /// </summary>
    private Dictionary<ISignalGenerator, SignalGeneratorState> signalGeneratorStates;

    /// <summary>
    /// The loaded signal generators.
    /// </summary>
    private List<SignalGeneratorItem> loadedSignalGeneratorItemList;

    /// <summary>
    /// The loaded signal sets.
    /// </summary>
    private List<SignalSetItem> loadedSignalSetItemList;

    /// <summary>
    /// The stimulus access.
    /// </summary>
    private HILAPI.torneTec.Extensions.IStimulusAccess stimulusAccess;

    /// <summary>
    /// The stimulus events.
    /// </summary>
    private HILAPI.torneTec.Extensions.IStimulusEvents stimulusEvents;

    /// <summary>
    /// The project manager.
    /// </summary>
    private IDSProjectManager projectManager;

    /// <summary>
    /// The active view.
    /// </summary>
    private SignalDescriptionSetControl activeView;

    /// <summary>
    /// The event handlers of the navigator items.
    /// </summary>
    private Dictionary<IDSNavigatorItem, NavigatorItemEventHandler> navItemsConnectionPointDict;

    /// <summary>
    /// The adapter services.
    /// </summary>
    private AdapterServices services;

    /// <summary>
    /// The platform access.
    /// </summary>
    private IExperimentPlatformAccess platformAccess;

    private String signalEditorLicenseName = "torneTec.SignalEditor.1";
    /// <summary>
    /// Written as the section version of the settings section by SaveSettings. The reader copies
    /// the stored version into a local variable of the same name, so this field itself is only ever
    /// written out.
    /// </summary>
    private Int32 version = 1;
    /// <summary>
    /// The three section names are fields rather than constants because IDSSerialize.OpenSection
    /// takes its name by ref. SaveSettings and ReadProjectExperimentInformation both open
    /// signalEditorSection first and then one of the two inner sections, so writer and reader must
    /// keep the same names.
    /// </summary>
    private String signalEditorSection = "SignalEditor";
    private String signalGeneratorsSection = "OpenSignalGenerators";
    private String signalSetsSection = "OpenSignalDescriptionSets";
    /// <summary>
    /// Only stored and returned through the ProductDir property; nothing else here reads it.
    /// </summary>
    private String productDir = "";
    /// <summary>
    /// Starts as Offline. UpdateStateIcon shows the plain icon for every generator while the state
    /// is Offline, and the navigator-ID automation commands reject any state other than Online.
    /// </summary>
    private AdapterStates globalState = AdapterStates.Offline;
    /// <summary>
    /// Stays -1 until AdviseForState hands back a connection cookie in InitConnections.
    /// CleanUpConnections passes the stored value to UnadviseState whenever a global state manager
    /// is held.
    /// </summary>
    private Int32 globalStateManagerCookie = -1;
    /// <summary>
    /// The value -1 means the icon has not yet been added to the project manager.
    /// RegisterSignalEditorIcons only adds icons whose index is still -1, so calling it again adds
    /// no duplicate icons.
    /// </summary>
    private Int32 signalGeneratorIconIndex = -1;
    private Int32 signalSetIconIndex = -1;
    private Int32 signalGenIconError = -1;
    private Int32 signalGenIconReady = -1;
    private Int32 signalGenIconPaused = -1;
    private Int32 signalGenIconRunning = -1;
    private Int32 signalGenIconStopped = -1;
    private Int32 signalGenIconNormal = -1;

    #endregion members

    #region properties

    /// <summary>
    /// Get the singleton of the adapter controller.
    /// </summary>
    public static AdapterController Instance
    {
      [STAThread]
      get
      {
        // The instance is built on first access. Its constructor wires the view controller and
        // creates the empty caches, so every later caller shares the same caches and event
        // subscriptions.
        if ( instance == null )
        {
          instance = new AdapterController();
        }
        return instance;
      }
    }

    /// <summary>
    /// Gets or sets the product directory.
    /// </summary>
    public String ProductDir
    {
      get { return productDir; }
      set { productDir = value; }
    }

    /// <summary>
    /// Gets or sets the signal set type.
    /// </summary>
    public int SignalSetType
    {
      get { return signalSetType; }
      set { signalSetType = value; }
    }

    /// <summary>
    /// Gets or sets the signal generator type.
    /// </summary>
    public int SignalGeneratorType
    {
      get { return signalGeneratorType; }
      set { signalGeneratorType = value; }
    }

    /// <summary>
    /// Gets or sets the current global state.
    /// </summary>
    public AdapterStates GlobalState
    {
      get { return globalState; }
      set { globalState = value; }
    }

    /// <summary>
    /// Get or sets the handler of the stimulus access.
    /// </summary>
    public HILAPI.torneTec.Extensions.IStimulusAccess StimulusAccess
    {
      get { return stimulusAccess; }
      set 
      { 
        stimulusAccess = value; 
        // Forwards the same object to the view controller, so the view library and this controller
        // load and save through one stimulus access. The view controller is always set, because
        // the constructor assigns it before this setter can be reached.
        viewController.StimulusAccess = stimulusAccess;
      }
    }

    /// <summary>
    /// Get or sets the handler of the stimulus events.
    /// </summary>
    public HILAPI.torneTec.Extensions.IStimulusEvents StimulusEvents
    {
      get { return stimulusEvents; }
      set 
      { 
        stimulusEvents = value;
        viewController.StimulusEvents = stimulusEvents;
        // Handlers are attached on each non-null assignment, and none are removed here. A null
        // value only clears the field and the view controller's reference.
        if ( stimulusEvents != null )
        {
          stimulusEvents.OnSignalSetChanged += new HILAPI.torneTec.Extensions.ObjectChangedEventHandler<ASAM.HILAPI.Interfaces.Common.Signal.ISignalDescriptionSet>( stimulusEvents_OnSignalSetChanged );
          // Generator changes are taken from STAHelper's event rather than from stimulusEvents,
          // while set changes, info and warnings come from stimulusEvents directly.
          STAHelper.Instance.OnSTASignalGeneratorChanged += new ElementChangedEventHandler<ISignalGenerator>( stimulusEvents_OnSignalGeneratorChanged );
          stimulusEvents.OnStimulusInfo += new HILAPI.torneTec.Extensions.StimulusErrorEventHandler<string>( stimulusEvents_OnStimulusInfo );
          stimulusEvents.OnStimulusWarning += new HILAPI.torneTec.Extensions.StimulusErrorEventHandler<string>( stimulusEvents_OnStimulusWarning );
        }
      }
    }

    /// <summary>
    /// Gets the project manager.
    /// </summary>
    public IDSProjectManager ProjectManager
    {
      get
      {
        try
        {
          // Fetched lazily from the service provider on first use. If the lookup throws, the error
          // is reported and null is returned, so callers such as RegisterSignalEditorIcons check
          // for null before use.
          if ( projectManager == null )
          {
            projectManager = this.GetService<IDSProjectManager>();
          }
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1084", ex.ToString() );
        }
        return projectManager;
      }
    }

    /// <summary>
    /// Gets the active project.
    /// </summary>
    public IDSProject ActiveProject
    {
      get
      {
        try
        {
          // Any exception, including one caused by a null project manager, is reported as an
          // internal error, and null is returned instead of being rethrown.
          return ProjectManager.GetActiveProject();
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1083", ex.ToString() );
        }
        return null;
      }
    }

    /// <summary>
    /// Gets the active experiment.
    /// </summary>
    public IDSExperiment ActiveExperiment
    {
      get
      {
        try
        {
          // If no project is active, the chained call throws; that exception is reported and null
          // is returned. Callers that dereference ActiveExperiment directly therefore depend on
          // their own catch blocks.
          return ProjectManager.GetActiveProject().GetActiveExperiment();
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1082", ex.ToString() );
        }
        return null;
      }
    }

    /// <summary>
    /// Gets or sets the active view.
    /// </summary>
    public SignalDescriptionSetControl ActiveView
    {
      get { return activeView; }
      set
      {
        activeView = value;
        // Forwarded to the view controller. CloseElementView sets this to null, which also clears
        // the view controller's active view.
        viewController.ActiveView = activeView;
      }
    }

    /// <summary>
    /// Gets a service of the given type from the service provider.
    /// </summary>
    /// <typeparam name="T">the service type</typeparam>
    /// <returns>the service, else the default value</returns>
    internal T GetService<T>()
    {
      // If no service matches T, or the lookup fails, the default of T (null for the interface
      // types used here) is returned.
      T service = default( T );
      try
      {
        // The provider is recreated here after CleanUpConnections has cleared it, so later service
        // lookups still work after a cleanup.
        if ( serviceProvider == null )
        {
          serviceProvider = new torneTec.Common.ServiceProvider.ServiceProviderClass();
        }
        ISpServiceProvider provider = (ISpServiceProvider)serviceProvider;
        // Returns the first service assignable to T.
        for ( int i = 0; i < provider.Services.Count && service == null; i++ )
        {
          // Services are scanned in provider order, and the first one assignable to T wins. Asking
          // for a broad base type can therefore return an unexpected service.
          ISpService spService = provider.Services.Item( i );
          if ( spService.Service is T )
          {
            service = (T)spService.Service;
            break;
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( String.Format( Errors.E_SERVICEPROVIDER, ex.ToString() ) );
      }
      return service;
    }

    #endregion

    #region constructor & co.
    /// <summary>
    /// Private constructor for the adapter controller, for singleton.
    /// </summary>
    private AdapterController()
    {
      // The constructor runs only once, through Instance. It subscribes to the end of the view's
      // mapping procedure and gives the view controller the AdapterServices object as its adapter.
      this.viewController = ViewController.Instance;

      // The end of a mapping in the view is routed into the same "EndMapping" notification path
      // that SetMapping, ResetMapping and SetConnectedPlatform use.
      this.viewController.OnEndMappingProcedure += new EventHandler( viewController_OnEndMappingProcedure );

      this.services = new AdapterServices();
      this.viewController.Adapter = services;
      this.serviceProvider = new torneTec.Common.ServiceProvider.ServiceProviderClass();
      // The generator state dictionary and the two element caches start empty. They are filled by
      // the notification handlers and by OpenSignalGenerator, OpenSignalSet and the import and add
      // paths.
      this.signalGeneratorStates = new Dictionary<ISignalGenerator, SignalGeneratorState>();
      this.navItemsConnectionPointDict = new Dictionary<IDSNavigatorItem, NavigatorItemEventHandler>();
      this.loadedSignalGeneratorItemList = new List<SignalGeneratorItem>();
      this.loadedSignalSetItemList = new List<SignalSetItem>();
      // This single invoker carries every generator and set notification, so navigator items are
      // changed from one place.
      this.navItemSTAInvoker = new STAInvoker();
    }
    #endregion

    #region inits

    /// <summary>
    /// Registers the icons for the SignalEditor elements.
    /// </summary>
    public void RegisterSignalEditorIcons()
    {
      try
      {
        // If the project manager cannot be obtained, no icon is registered and every index stays
        // -1.
        if ( ProjectManager != null )
        {
          if ( signalGeneratorIconIndex == -1 )
          {
            // GetHicon yields a native icon handle, which is narrowed to Int32 because AddIcon
            // takes an integer handle. The returned index is what navigator items store in their
            // Icon property.
            Int32 iconHandleSF = Resources.NonLocalizable.Resources.SignalGeneratorDocument.GetHicon().ToInt32();
            // The new index becomes the default icon for every item of signalGeneratorType, so
            // signalGeneratorType must be set before this method runs. SetDefaultIcon is reached
            // by casting the projectManager field, which the ProjectManager getter has just
            // filled.
            signalGeneratorIconIndex = ProjectManager.AddIcon( iconHandleSF );
            ((IDSProjectManager3)projectManager).SetDefaultIcon( signalGeneratorType, 
              (int) torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE, 
              (int) torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE, 
              signalGeneratorIconIndex );
          }

          if ( signalSetIconIndex == -1 )
          {
            Int32 iconHandleSD = Resources.NonLocalizable.Resources.SignalDescriptionSetDocument.GetHicon().ToInt32();
            // Registered in the same way as the generator icon, but as the default for
            // signalSetType items.
            signalSetIconIndex = ProjectManager.AddIcon( iconHandleSD );
            ((IDSProjectManager3)projectManager).SetDefaultIcon( signalSetType, 
              (int) torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE, 
              (int) torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE, 
              signalSetIconIndex );
          }

          // The six state icons are only added, not set as defaults. UpdateStateIcon later chooses
          // among them for each generator item.
          if ( signalGenIconError == -1 )
          {
            signalGenIconError = ProjectManager.AddIcon( Resources.NonLocalizable.Resources.error.GetHicon().ToInt32() );
          }
          if ( signalGenIconReady == -1 )
          {
            signalGenIconReady = ProjectManager.AddIcon( Resources.NonLocalizable.Resources.ready.GetHicon().ToInt32() );
          }
          if ( signalGenIconPaused == -1 )
          {
            signalGenIconPaused = ProjectManager.AddIcon( Resources.NonLocalizable.Resources.paused.GetHicon().ToInt32() );
          }
          if ( signalGenIconRunning == -1 )
          {
            signalGenIconRunning = ProjectManager.AddIcon( Resources.NonLocalizable.Resources.running.GetHicon().ToInt32() );
          }
          if ( signalGenIconStopped == -1 )
          {
            signalGenIconStopped = ProjectManager.AddIcon( Resources.NonLocalizable.Resources.stopped.GetHicon().ToInt32() );
          }
          if ( signalGenIconNormal == -1 )
          {
            signalGenIconNormal = ProjectManager.AddIcon( Resources.NonLocalizable.Resources.normal.GetHicon().ToInt32() );
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1081", ex.ToString() );
      }
    }

    /// <summary>
    /// Assigns the appropriate icon to the navigator item of each signal generator used in the 
    /// current experiment.
    /// </summary>
    internal void UpdateAllSignalGenerators()
    {
      try
      {
        // If no experiment is active, this throws, and the outer catch reports it; no icon is
        // changed in that case.
        IDSNavigatorItem4 container = ActiveExperiment.GetRootItem( "SignalEditor", String.Empty ) as IDSNavigatorItem4;
        if ( container != null )
        {
          // A blank template carrying only the generator type acts as the filter, so the search by
          // type returns every generator item below the container.
          IDSNavigatorItem filterItem = CreateNavigatorItem();
          filterItem.Type = signalGeneratorType;
          IDSNavigatorItems sigGenItems = container.GetItems( filterItem,
            (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE,
            (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );

          if ( sigGenItems != null && sigGenItems.Count > 0 )
          {
            for ( int i = 0; i < sigGenItems.Count; i++ )
            {
              IDSNavigatorItem signalGenItem = sigGenItems.Item( i );
              if ( signalGenItem != null )
              {
                // This lookup loads the generator from its file when it is not cached yet, so
                // refreshing the icons loads every generator in the experiment into the cache.
                SignalGenerator sigGen = FindSignalGenForNavItem( signalGenItem ) as SignalGenerator;
                if ( sigGen != null )
                {
                  // A non-empty device mapping option means the generator is mapped. Its
                  // connection ID is then resolved again, because the platform behind the device
                  // name may have changed since the generator was loaded.
                  IMappingOptions options = stimulusAccess.GetMappingOptions( sigGen );
                  String device = options.GetByName( CommonResources.IDS_Mapping_Option_Device );

                  // Set DeviceID for State-Handling
                  if ( device != null && device != String.Empty )
                  {
                    String deviceID = "";
                    // The boolean result is not checked. When no ID is found, GetDeviceID leaves
                    // deviceID empty, and the generator gets an empty connection ID.
                    this.GetDeviceID( sigGen.DeviceName, out deviceID );
                    sigGen.DeviceConnectionID = deviceID;
                  }
                  else
                  {
                    sigGen.DeviceConnectionID = String.Empty;
                  }

                  // reread the state
                  SignalGeneratorState state = SignalGeneratorState.None;
                  // If reading the state throws, the generator is destroyed and the state is read
                  // once more. A second failure escapes to the outer catch, which also ends the
                  // loop for the remaining generators.
                  try
                  {
                    state = sigGen.GetRTTState();
                  }
                  catch ( Exception )
                  {
                    sigGen.Destroy();
                    state = sigGen.GetRTTState();
                  }
                  // The state read here is only shown as an icon; it is not stored in
                  // signalGeneratorStates.
                  UpdateStateIcon( signalGenItem, state );
                }
              }
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1080", ex.ToString() );
      }
    }

    /// <summary>
    /// Updates state icon.
    /// </summary>
    /// <param name="signalGenItem"></param>
    /// <param name="state"></param>
    private void UpdateStateIcon( IDSNavigatorItem signalGenItem, SignalGeneratorState state )
    {
      try
      {
        // While the adapter is Offline, every generator shows the plain icon, whatever state it
        // reports.
        if ( globalState == AdapterStates.Offline )
        {
          signalGenItem.Icon = signalGenIconNormal;
        }
        else 
        {
          // When the generator has no mapped device, or its platform is not online, it also shows
          // the plain icon.
          if ( IsSignalGeneratorConfiguredForRTT( signalGenItem, true ) ) // platform is online?
          {
            switch ( state )
            {
              // The state maps to an icon as follows: None shows normal, both Download and
              // DownloadReady show ready, Pause shows paused, and Running shows running.
              case SignalGeneratorState.None:
                signalGenItem.Icon = signalGenIconNormal;
                break;
              case SignalGeneratorState.Download:
                signalGenItem.Icon = signalGenIconReady;
                break;
              case SignalGeneratorState.Pause:
                signalGenItem.Icon = signalGenIconPaused;
                break;
              case SignalGeneratorState.DownloadReady:
                signalGenItem.Icon = signalGenIconReady;
                break;
              case SignalGeneratorState.Running:
                signalGenItem.Icon = signalGenIconRunning;
                break;
              case SignalGeneratorState.Stopped:
                // A Stopped generator shows the error icon when it has last-execution error info,
                // otherwise the stopped icon. If the generator cannot be found or loaded, the icon
                // is left unchanged.
                IDSSignalGenerator sigGen = FindSignalGenForNavItem( signalGenItem, false ) as IDSSignalGenerator;
                if ( sigGen != null )
                {
                  String info = null, source = null, lineNumber = null;
                  if ( sigGen.GetLastExecutionErrorInfo( ref info, ref source, ref lineNumber ) )
                  {
                    signalGenItem.Icon = signalGenIconError;
                  }
                  else
                  {
                    signalGenItem.Icon = signalGenIconStopped;
                  }
                }
                break;
              // States not listed above leave the current icon unchanged.
              default:
                break;
            }
          }
          else
          {
            signalGenItem.Icon = signalGenIconNormal;
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1079", ex.ToString() );
      }

    }

    /// <summary>
    /// Checks if an error occured during a RTT downlaod (python-script error or error during download actually)
    /// </summary>
    /// <param name="signalGenItem">the navigator item of a signal generator</param>
    /// <returns>True if an error exist otherwise False</returns>
    public Boolean IsSignalGeneratorInErrorState( IDSNavigatorItem signalGenItem )
    {
      // The generator may be loaded from file here. The result is true only when a generator is
      // found and reports last-execution error info.
      IDSSignalGenerator sigGen = FindSignalGenForNavItem( signalGenItem, false ) as IDSSignalGenerator;
      String info = null, source = null, lineNumber = null;
      if ( sigGen != null && sigGen.GetLastExecutionErrorInfo( ref info, ref source, ref lineNumber ) )
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Creates an event handler for the project manager. Is connected in addin.
    /// </summary>
    public Boolean AdviseForProjectEvents()
    {
      try
      {
        // Must run before ReadSettings, because FindNavItemByName uses searchTemplateItem without
        // checking it for null.
        projectEventHandler = new ProjectManagerEventHandler();
        searchTemplateItem = CreateNavigatorItem() as IDSNavigatorItem3;
        // Returns whether the handler could connect to the project manager; any exception is
        // reported and yields false.
        return projectEventHandler.Connect( ProjectManager );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1078", ex.ToString() );
      }
      return false;
    }
    #endregion inits

    #region selection

    /// <summary>
    /// The element of the navigation item should be displayed in the PropertyGrid.
    /// </summary>
    /// <param name="itemToSelect"></param>
    internal void SelectNavItemInPropGrid( IDSNavigatorItem itemToSelect )
    {
      // Types are compared with the host's fixed tree states for sets and generators,
      // not with the configured type fields.
      if ( itemToSelect.Type == (Int32)ns_TreeState.SoftwareSignalDescription )
      {
        // The set is loaded from file if it is not cached. A load failure passes null on to the
        // selection.
        IDSSignalDescriptionSet sigDescSet = FindSignalSetForNavItem( itemToSelect, false ) as IDSSignalDescriptionSet;
        CurrentContext.Instance.SelectSignalDescriptionSet( sigDescSet );
      }
      else if ( itemToSelect.Type == (Int32)ns_TreeState.SoftwareSignalGenerator )
      {
        SignalGenerator sigGen = FindSignalGenForNavItem( itemToSelect, false ) as SignalGenerator;        
        // Available devices and multiprocessor IDs are refreshed before selection, so the property
        // grid shows the current platform set.
        GenerateDeviceInfo( sigGen );
        CurrentContext.Instance.SelectSignalGenerator( sigGen );
      }
    }
    #endregion selection

    #region navitem handling

    /// <summary>
    /// Creates navigator item event handler for an IDSNavigationItem. Is connected later.
    /// </summary>
    /// <param name="item">the item</param>
    internal void AdviseForNavigatorItemEvents( IDSNavigatorItem item )
    {
      // The handler is connected before it is stored. Dictionary.Add throws if the item is already
      // a key, so each item must be advised only once until it is disconnected.
      NavigatorItemEventHandler navItemHandler = new NavigatorItemEventHandler();
      navItemHandler.Connect( item );
      navItemsConnectionPointDict.Add( item, navItemHandler );
    }

    /// <summary>
    /// Disconnects all navigator item events.
    /// </summary>
    /// <param name="experimentItems">true if experimet items should be disconnected, false if 
    /// items son the project level should be disconnected</param>
    internal void DisconnectNavigatorItemEvents( Boolean experimentItems )
    {
      // Keys are collected first and removed after the loop, because removing entries from a
      // Dictionary while enumerating it throws InvalidOperationException.
      List<IDSNavigatorItem> disconnectedItems = new List<IDSNavigatorItem>();
      foreach ( KeyValuePair<IDSNavigatorItem, NavigatorItemEventHandler> pair in navItemsConnectionPointDict )
      {
        if ( experimentItems )
        {
          // True disconnects only items of the generator tree state, and false disconnects only
          // items of the description-set tree state. Items of any other type keep their handlers.
          if ( pair.Key.Type == (Int32)ns_TreeState.SoftwareSignalGenerator )
          {
            pair.Value.Disconnect();
            disconnectedItems.Add( pair.Key );
          }
        }
        else
        {
          if ( pair.Key.Type == (Int32)ns_TreeState.SoftwareSignalDescription )
          {
            pair.Value.Disconnect();
            disconnectedItems.Add( pair.Key );
          }
        }
      }
      foreach ( IDSNavigatorItem item in disconnectedItems )
      {
        navItemsConnectionPointDict.Remove( item );
      }
    }

    /// <summary>
    /// Removes event from the itemToDisconnect list.
    /// </summary>
    /// <param name="itemToDisconnect"></param>
    internal void DisconnectNavigatorItemEvent( IDSNavigatorItem itemToDisconnect )
    {
      NavigatorItemEventHandler handler = null;
      // Items that were never advised, or that were already disconnected, are ignored.
      if ( navItemsConnectionPointDict.TryGetValue( itemToDisconnect, out handler ) )
      {
        handler.Disconnect();
        navItemsConnectionPointDict.Remove( itemToDisconnect );
      }
    }


    /// <summary>
    /// Adds an existing nav item to the experiment. Create also an event handler connection for that new item.
    /// </summary>
    /// <param name="itemToAdd">the nav item</param>
    /// <param name="parentItem">the parent nav item</param>
    private void AddExperimentItem( IDSNavigatorItem itemToAdd, IDSNavigatorItem parentItem )
    {
      // The item joins the experiment tree before its events are connected. The project-level
      // variant below does the same for the project tree.
      this.ActiveExperiment.AddItem( itemToAdd, parentItem );
      AdviseForNavigatorItemEvents( itemToAdd );
    }

    /// <summary>
    /// Adds an existing nav item to the the project. Create also an event handler connection for that new item.
    /// </summary>
    /// <param name="itemToAdd">the nav item</param>
    /// <param name="parentItem">the parent nav item</param>
    private void AddProjectItem( IDSNavigatorItem itemToAdd, IDSNavigatorItem parentItem )
    {
      this.ActiveProject.AddItem( itemToAdd, parentItem );
      AdviseForNavigatorItemEvents( itemToAdd );
    }
    #endregion

    #region stimulus access
    /// <summary>
    /// Connect to global state manager and stimulus service.
    /// </summary>
    public void InitConnections()
    {
      Boolean rttInstalled = false;
      try
      {
        // An exception from the installation check is reported, and rttInstalled stays false, so
        // no global-state subscription is made.
        rttInstalled = RTTController.Instance.RttInstallationCheck(); 
      }
      catch ( Exception )
      {
        MessageAdapter.Instance.SendMessage( new E_RTT_INSTALLATION_INCORRECT() );
      }

      if ( rttInstalled )
      {
        try
        {
          // Subscription happens only with a working installation. Without it, globalStateManager
          // stays null, and CleanUpConnections skips the unadvise.
          globalStateManager = this.GetService<GlobalStateManager>();
          IGlobalStateCCPoint gsmCCPoint = globalStateManager as IGlobalStateCCPoint;
          // The GUID of the sink interface identifies the connection the handler is registered
          // for. The out cookie is kept for UnadviseState.
          Guid guid = typeof( IGlobalStateDataSink ).GUID;
          globalStateHandler = new GlobalStateManagerEventHandler();
          gsmCCPoint.AdviseForState( ref guid, globalStateHandler, 3, 15000, out globalStateManagerCookie );
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1077", ex.ToString() );
        }
      }
    }

    /// <summary>
    /// Disconnect from global state manager handler.
    /// </summary>
    public void CleanUpConnections()
    {
      try
      {
#region clean up connections
        // Unadvising uses the cookie stored by InitConnections. It runs before the manager
        // reference is dropped, because the connection point is reached through that reference.
        if ( globalStateManager != null )
        {
          IGlobalStateCCPoint gsmCCPoint = globalStateManager as IGlobalStateCCPoint;
          gsmCCPoint.UnadviseState( globalStateManagerCookie );
        }

        if ( this.globalStateManager != null )
        {
          this.globalStateManager = null;
        }

        // The project event connection is closed before the project manager and service provider
        // are released.
        if ( projectEventHandler != null )
        {
          projectEventHandler.Disconnect();
          projectEventHandler = null;
        }

        if ( licenseManager != null )
        {
          licenseManager = null;
        }

        if ( serviceProvider != null )
        {
          serviceProvider = null;
        }
        // The view controller is shut down after the service references are dropped. The
        // ProjectManager and GetService getters create their objects again lazily if they are used
        // after cleanup.
        viewController.ShutDown();
        
        if ( projectManager != null )
        {
          projectManager = null;
        }

        searchTemplateItem = null;
        // Forces a garbage collection once all references held here have been cleared.
        System.GC.Collect();
#endregion clean up connections
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1076", ex.ToString() );
      }
    }

    /// <summary>
    /// Handler for the stimulus warning event.
    /// </summary>
    /// <param name="errorObject">the warning text</param>
    private void stimulusEvents_OnStimulusWarning( String errorObject )
    {
      // The stimulus text is passed on unchanged as a warning message; the info handler below does
      // the same with an info message.
      MessageAdapter.Instance.SendMessage( new W_SIMPLE( errorObject ) );
    }

    /// <summary>
    /// Handler for the stimulus info event.
    /// </summary>
    /// <param name="errorObject">the info text</param>
    private void stimulusEvents_OnStimulusInfo( String errorObject )
    {
      MessageAdapter.Instance.SendMessage( new I_SIMPLE( errorObject ) );
    }

    /// <summary>
    /// Handler for signal generator changed event. We have to call another function because the 
    /// function will change navigator items in ControlDesk.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="info"></param>
    private void stimulusEvents_OnSignalGeneratorChanged( ISignalGenerator element, String info )
    {
      try
      {
        // Errors raised while passing the call to the invoker are reported here.
        // HandleSignalGenNotify catches and reports its own errors.
        CallHandleSignalGen( element, info );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1075", ex.ToString() );
      }
    }

    /// <summary>
    /// Calls HandleSignalGenNotify() in a STA thread.
    /// </summary>
    /// <param name="signalGen"></param>
    /// <param name="info"></param>
    private void CallHandleSignalGen( ISignalGenerator signalGen, String info )
    {
      // Every generator notification, from the stimulus event, the view's end of mapping, and
      // SetMapping, ResetMapping and SetConnectedPlatform, reaches HandleSignalGenNotify through
      // this invoker.
      STAInvoker.STACallWrapperVoid<ISignalGenerator, String> invkr = new STAInvoker.STACallWrapperVoid<ISignalGenerator, String>( HandleSignalGenNotify );
      navItemSTAInvoker.Call<ISignalGenerator, String>( invkr, signalGen, info );
    }

    /// <summary>
    /// Handler for the EndMapping event.
    /// The message handling and the sign generate event handling must be sychronized,
    /// so that the gen event happens after all messages that are sent to the adapter and eventually 
    /// to the ControlDesk is processed. Include long messages like STI-file validation message box.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void viewController_OnEndMappingProcedure( object sender, EventArgs e )
    {
      // Senders that are not signal generators are ignored.
      ISignalGenerator signalGen = sender as ISignalGenerator;
      if ( signalGen != null )
      {
        CallHandleSignalGen( signalGen, "EndMapping" );
      }
    }

    /// <summary>
    /// Dispatches on the info tag. "Option" and "Link" only mark the item dirty. "EndMapping"
    /// refreshes the device data and display name, and "Name" syncs the name. "RealTimeTesting"
    /// updates the state, text mode, icon and message, while "RTTGenerate" and "RTTRemove" refresh
    /// the name and state. Tags not listed here change nothing.
    /// </summary>
    private void HandleSignalGenNotify( ISignalGenerator element, String info )
    {
      try
      {
        Boolean setDirty = false;
        // Only generators in the cache can be matched to a navigator item. A notification for any
        // other generator does nothing.
        IDSNavigatorItem navItem = FindNavItemForSignalGen( element );
        if ( navItem != null )
        {
          if ( info == "Option" )
          {
            setDirty = true;
          }
          else if ( info == "Link" )
          {
            setDirty = true;
          }
          else if ( info == "EndMapping" )
          {
            setDirty = true;
            // The device mapping option decides which branch runs: a non-empty device updates the
            // connection and device info, and an empty one clears them.
            IMappingOptions options = stimulusAccess.GetMappingOptions( element );
            String device = options.GetByName( CommonResources.IDS_Mapping_Option_Device );
            SignalGenerator sigGen = element as SignalGenerator;
            if ( device != null && device != String.Empty )
            {
              // The display name takes the form name + " [" + device + "]"; for example, "Gen"
              // mapped to "Board1" becomes "Gen [Board1]". IsSignalGeneratorConfiguredForRTT
              // parses this bracket back out.
              navItem.DisplayName = navItem.Name + " [" + device + "]";              
              String deviceID = "";
              if ( sigGen != null )
              {
                this.GetDeviceID( sigGen.DeviceName, out deviceID );
                sigGen.DeviceConnectionID = deviceID;
                // Multiprocessor and device information is rebuilt only when a variable
                // description is also mapped.
                if ( sigGen.Settings.Contains( CommonResources.IDS_Mapping_Option_VarDesc ) )
                {
                  GenerateDeviceInfo( sigGen );
                }
              }
            }
            else
            {
              // Without a device, the display name loses its bracket, and every device-related
              // field of the generator is reset.
              navItem.DisplayName = navItem.Name;
              if ( sigGen != null )
              {
                sigGen.DeviceConnectionID = String.Empty;
                sigGen.IsMPMember = false;
                sigGen.AvailableDevices = null;
                sigGen.BcgFileName = String.Empty;
                sigGen.MPDeviceIDs = null;
              }
            }
          }
          else if ( info == "Name" )
          {
            setDirty = true;
            if ( OnNavigatorItemPropertyChange != null )
            {
              IDSNavigatorItem navItemToChange = FindNavItemForSignalGen( element );
              IDSSignalGenerator sigGen = (IDSSignalGenerator)element;
              // The event arguments are "Name", the current navigator name, and the generator's
              // new name, in that order.
              OnNavigatorItemPropertyChange( navItemToChange, new object[] { "Name", navItemToChange.Name, sigGen.Name } );

              String newNavItemName = navItemToChange.Name;
              if ( navItemToChange.Name.Contains( Resources.NonLocalizable.Resources.SignalEditorFileExtension ) )
              {
                // The extension is stripped before comparing, so a navigator name that carries the
                // file extension still matches the bare generator name.
                newNavItemName = Path.GetFileNameWithoutExtension( navItemToChange.Name );
              }
              if ( newNavItemName != sigGen.Name )
              {
                sigGen.Name = newNavItemName; // adapter triggers component to do rename
              }
              // The display name is rebuilt with the device bracket, and the item is selected
              // again so the property grid shows the new name.
              UpdateNavigatorElementName( navItemToChange );
              SelectNavItemInPropGrid( navItemToChange );
            }
          }
          else if ( info == "RealTimeTesting" )
          {
            // The fresh state is stored per generator; the indexer adds the entry on first use and
            // overwrites it afterwards.
            SignalGeneratorState state = ( (SignalGenerator)element ).GetRTTState();
            signalGeneratorStates[ element ] = state;

            // Pause shows the status only, Running shows both name and status, and the other
            // states show the name only. Each state also sends its own info message.
            switch ( state )
            {
              case SignalGeneratorState.None:
                navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_NAMEONLY;
                MessageAdapter.Instance.SendMessage( new I_RTT_CONFIGURED( navItem.Name ) );
                break;
              case SignalGeneratorState.Download:
                navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_NAMEONLY;
                MessageAdapter.Instance.SendMessage( new I_RTT_DOWNLOAD( navItem.Name ) );
                break;
              case SignalGeneratorState.Pause:
                navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_STATUSONLY;
                MessageAdapter.Instance.SendMessage( new I_RTT_PAUSED( navItem.Name ) );
                break;
              case SignalGeneratorState.Running:
                navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_NAMESTATUS;
                MessageAdapter.Instance.SendMessage( new I_RTT_RUNNING( navItem.Name ) );
                break;
              // For a stopped generator, the last execution error decides between an error message
              // that carries the error info and a plain stopped message.
              case SignalGeneratorState.Stopped:
                navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_NAMEONLY;
                IDSSignalGenerator sigGen = element as IDSSignalGenerator;
                String errorInfo = null, source = null, lineNumber = null;
                if ( sigGen != null && sigGen.GetLastExecutionErrorInfo( ref errorInfo, ref source, ref lineNumber ) )
                {
                  MessageAdapter.Instance.SendMessage( new E_RTT_ERROR( errorInfo, navItem.Name ) );
                }
                else
                {
                  MessageAdapter.Instance.SendMessage( new I_RTT_STOPPED( navItem.Name ) );
                }
                break;
              case SignalGeneratorState.DownloadReady:
                navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_NAMEONLY;
                MessageAdapter.Instance.SendMessage( new I_RTT_FINISHED( navItem.Name ) );
                break;
              default:
                break;
            }
            // State changes do not set the dirty flag; only the icon and text are refreshed.
            UpdateStateIcon( navItem, state );
          }
          else if ( info == "RTTGenerate" )
          {
            // After generation, the display name is refreshed and a generation-finished message is
            // sent.
            UpdateNavigatorElementName( navItem );
            MessageAdapter.Instance.SendMessage( new I_RTT_GENERATION_FINISHED( navItem.Name ) );
          }
          else if ( info == "RTTRemove" )
          {
            // Removal resets the display name, the text mode and the icon as if the state were
            // None.
            UpdateNavigatorElementName( navItem );
            navItem.TextMode = (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemTextModes.DS2X_NTM_NAMEONLY;
            UpdateStateIcon( navItem, SignalGeneratorState.None );
          }

          // Dirty changes set the navigator item's Modified flag to 1 and raise
          // OnNavigatorItemModifyChanged with true. SaveElementItem later clears the flag and
          // raises the event with false.
          if ( setDirty )
          {
            // set modified flag
            navItem.Modified = 1;
            if ( OnNavigatorItemModifyChanged != null )
            {
              OnNavigatorItemModifyChanged( navItem, true );
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1074", ex.ToString() );
      }
    }

    /// <summary>
    /// Does nothing unless the generator's settings contain a device.
    /// </summary>
    private void GenerateDeviceInfo( SignalGenerator signalGen )
    {
      if ( signalGen.Settings.Contains( CommonResources.IDS_Mapping_Option_Device ) )
      {
        String deviceName = signalGen.Settings[ CommonResources.IDS_Mapping_Option_Device ];
        String parentName;
        // IsMPChild returns the parent platform's name through parentName when the device is a
        // child of a multiprocessor platform.
        Boolean isMPChild = IsMPChild( deviceName, out parentName );
        if ( isMPChild )
        {
          String varDesc = signalGen.Settings[ CommonResources.IDS_Mapping_Option_VarDesc ];
          // Every child of the parent becomes an available device, not just the mapped one.
          signalGen.AvailableDevices = this.GetMPChildPlatforms( parentName );
          signalGen.IsMPMember = true;
          // The ID array runs parallel to AvailableDevices. An entry stays null when GetDeviceID
          // finds no ID; for example, children "A" and "B" where only "B" has an ID give [null,
          // B's ID].
          String[] mpDeviceIDs = new String[ signalGen.AvailableDevices.Length ];
          for ( int i = 0; i < mpDeviceIDs.Length; i++ )
          {
            String deviceID;
            if ( this.GetDeviceID( signalGen.AvailableDevices[ i ], out deviceID ) )
            {
              mpDeviceIDs[ i ] = deviceID;
            }
          }
          signalGen.MPDeviceIDs = mpDeviceIDs;
        }
        else
        {
          // A device that is not a multiprocessor child is its own single available device.
          signalGen.AvailableDevices = new String[] { deviceName };
          signalGen.IsMPMember = false;
        }
      }
    }

    /// <summary>
    /// The event handler for the signal set notification.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="info"></param>
    private void stimulusEvents_OnSignalSetChanged( ISignalDescriptionSet element, String info )
    {
      try
      {
        // Set notifications are passed through the same invoker as generator notifications, so
        // both run in the same order and context.
        STAInvoker.STACallWrapperVoid<ISignalDescriptionSet, String> invkr = new STAInvoker.STACallWrapperVoid<ISignalDescriptionSet, String>( HandleSignalSetNotify );
        navItemSTAInvoker.Call<ISignalDescriptionSet, String>( invkr, element, info );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1073", ex.ToString() );
      }
    }

    /// <summary>
    /// Handler for the signal set changed event.
    /// </summary>
    /// <param name="element">the changed set</param>
    /// <param name="info">the information about the change</param>
    private void HandleSignalSetNotify( ISignalDescriptionSet element, String info )
    {
      try
      {
        // Only the "Name" tag gets special handling. Every set notification, including "Name",
        // then falls through to mark the owning item as modified.
        if ( info == "Name" )
        {
          if ( OnNavigatorItemPropertyChange != null )
          {
            IDSNavigatorItem navItemToChange = FindNavItemForSignalSet( element );
            if ( navItemToChange != null )
            {
              // The arguments carry the old navigator name and the set's new name, in the same
              // layout as the generator rename.
              OnNavigatorItemPropertyChange( navItemToChange, new object[] { "Name", navItemToChange.Name, element.Name } );
              
              String newNavItemName = navItemToChange.Name;
              // Navigator names carry the file extension. It is stripped before
              // comparing, e.g. "Set.sdf" vs "Set".
              if ( navItemToChange.Name.Contains( Resources.NonLocalizable.Resources.SignalEditorFileExtension ) )
              {
                newNavItemName = Path.GetFileNameWithoutExtension( navItemToChange.Name );
              }
              if ( newNavItemName != element.Name )
              {
                element.Name = newNavItemName; // adapter triggers component to do rename
              }
              // After a possible rename, the item is selected again so the property grid shows the
              // current name.
              SelectNavItemInPropGrid( navItemToChange );
            }
          }
        }

        // A project-level set whose cached object matches is marked modified, and the method
        // returns. The generator search below runs only when no cached set matches.
        foreach ( SignalSetItem item in loadedSignalSetItemList )
        {
          if ( item.SignalSet == element )
          {
            IDSNavigatorItem navItem = FindNavItemByID( item.ItemID, false );
            if ( navItem != null )
            {
              navItem.Modified = 1;
              if ( OnNavigatorItemModifyChanged != null )
              {
                OnNavigatorItemModifyChanged( navItem, true );
              }
            }
            return;
          }
        }

        // A set can also be the description set held inside a generator; then the generator's
        // experiment item is marked modified, at most one of them.
        foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
        {
          if ( item.Generator.SignalDescriptionSet == element )
          {
            IDSNavigatorItem navItem = FindNavItemByID( item.ItemID, true );
            if ( navItem != null )
            {
              navItem.Modified = 1;
              if ( OnNavigatorItemModifyChanged != null )
              {
                OnNavigatorItemModifyChanged( navItem, true );
              }
            }
            break;
          }
        }

      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1073", ex.ToString() );
      }
    }

    /// <summary>
    /// Builds "Location: " + StoragePath + separator + Name, and appends "\nStimulus state: " +
    /// state when state is not empty. For example, path "P", name "Gen" and state "Running" give
    /// the location line plus the state line. Items that are not IDSNavigatorItem2 get no tip text.
    /// </summary>
    private void SetTipText( IDSNavigatorItem signalGenItem, String state )
    {
      try
      {
        String locationLabel = "Location";
        String tipText = locationLabel + ": " +
          signalGenItem.StoragePath + System.IO.Path.DirectorySeparatorChar + signalGenItem.Name;
        if ( state != String.Empty )
        {
          tipText += "\nStimulus state: " + state;
        }

        IDSNavigatorItem2 item = signalGenItem as IDSNavigatorItem2;
        if ( item != null )
        {
          item.TipText = tipText;
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1072", ex.ToString() );
      }
    }
    #endregion

    #region stimulus access wrapping stuff
    /// <summary>
    /// Items of any other type report None. The generator is opened, and loaded if needed, and its
    /// display name is refreshed before its state is read. Any failure is reported and yields None.
    /// </summary>
    public SignalGeneratorState GetSignalGeneratorRTTState( IDSNavigatorItem signalGenItem )
    {
      SignalGeneratorState state = SignalGeneratorState.None;
      try
      {
        if ( signalGenItem.Type == signalGeneratorType )
        {
          SignalGenerator sigGen = OpenSignalGenerator( signalGenItem ) as SignalGenerator;
          if ( sigGen != null )
          {
            UpdateNavigatorElementName( signalGenItem );
            state = sigGen.GetRTTState();
          }
        }
      }
      catch ( StimulusException localEx )
      {
        state = SignalGeneratorState.None;
        MessageAdapter.Instance.SendInternalError( "1071",
          IOHelper.FormatStimulusException( localEx ) );
      }
      catch ( Exception ex )
      {
        state = SignalGeneratorState.None;
        MessageAdapter.Instance.SendInternalError( "1070", ex.ToString() );
      }
      return state;
    }

    /// <summary>
    /// Checks, that the signal genertor is configured for experiments.
    /// </summary>
    /// <param name="signalGenItem">the signal generator navigator item</param>
    /// <param name="onlineRequired">platform is online</param>
    /// <returns>true if true</returns>
    public Boolean IsSignalGeneratorConfiguredForRTT( IDSNavigatorItem signalGenItem, Boolean onlineRequired )
    {
      Boolean configured = false;
      try
      {
        // Only generator items can count as configured; any other type returns false.
        if ( signalGenItem.Type == signalGeneratorType )
        {
          String device = String.Empty;
          // we cannot open whole generator to check whever mapping is done, so work with displayname stuff
          String nameWithInfo = signalGenItem.DisplayName;
          if ( nameWithInfo.EndsWith( "]" ) )
          {
            Int32 bracketIndex = nameWithInfo.LastIndexOf( "[" );
            // Strips the trailing bracket and everything up to the last opening bracket, e.g.
            // "Gen.sdf [Board1]" gives bracketIndex 8 and a length of 16 - 8 - 2 = 6, so the result
            // is "Board1". This only works because UpdateNavigatorElementName and the EndMapping
            // handler write the display name as name + " [" + device + "]".
            device = nameWithInfo.Substring( bracketIndex + 1, nameWithInfo.Length - bracketIndex - 2 );
          }

          // A display name without a bracketed device leaves device empty, and the result is
          // false.
          if ( device != String.Empty )
          {
            // With onlineRequired, the method returns true only when the device's platform is
            // online. Otherwise, configured stays false, even though a device is mapped.
            if ( onlineRequired )
            {
              if ( IsPlatformOnline( device ) )
              {
                return true;
              }
            }
            else
            {
              configured = true;
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1069", ex.ToString() );
      }
      return configured;
    }

    /// <summary>
    /// Checks if the platform is online.
    /// </summary>
    /// <param name="deviceName">the device name</param>
    /// <returns>true if it is online</returns>
    private Boolean IsPlatformOnline( String deviceName )
    {
      // Two separate checks can each set the flag, and neither clears it: a calibration state of
      // MeasurementReady, or a measurement state of Running. Any failure, including a state value
      // of an unexpected type, is reported and gives false.
      Boolean isPlatformOnline = false;
      try
      {
        // The platform access is fetched from the service provider on each call rather than taken
        // from the cached PlatformAccess property.
        IExperimentPlatformAccess experimentPlatformAccess = this.GetService<IExperimentPlatformAccess>();
        if ( experimentPlatformAccess != null )
        {
          IPlatformObject platform = experimentPlatformAccess.GetPlatform( deviceName );
          if ( platform != null )
          {
            IBasePlatform basePlatform = platform as IBasePlatform;
            if ( basePlatform != null )
            {
              Object basePlatformState = basePlatform.GetPlatformState( PlatformStates.CalibrationState );
              // Unboxes the platform state, which throws InvalidCastException if the boxed value
              // is of another type; the catch below reports it.
              PlatformCalibrationState calibrationState = (PlatformCalibrationState)basePlatformState;
              if ( calibrationState == PlatformCalibrationState.CalibrationStateMeasurementReady )
              {
                isPlatformOnline = true;
              }
              Object measurementState = basePlatform.GetPlatformState( PlatformStates.MeasurementState );
              MeasurementState state = (MeasurementState)measurementState;
              if ( state == MeasurementState.MeasurementStateRunning )
              {
                isPlatformOnline = true;
              }
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1068", ex.ToString() );
      }
      return isPlatformOnline;
    }

    /// <summary>
    /// Gets the device ID of the device / platform.
    /// </summary>
    /// <param name="deviceName">the device name</param>
    /// <param name="deviceID">the device ID as out param</param>
    /// <returns>true if the device has a device ID</returns>
    public Boolean GetDeviceID( String deviceName, out String deviceID )
    {
      // The ID starts empty, and the result starts false, so an unknown platform, a platform
      // without information, or an exception all give an empty ID and false.
      Boolean hasDeviceID = false;
      deviceID = String.Empty;
      try
      {
        IPlatformObject platformObject = PlatformAccess.GetPlatform( deviceName );
        if ( platformObject != null )
        {
          IPlatformInformation platformInfo = platformObject as IPlatformInformation;
          if ( platformInfo != null )
          {
            switch ( platformObject.ProvidedPlatformType )
            {
              // Boards, simulation cores and processors share one rule: the application processor
              // ID, or the platform's PoName when that ID is null or empty.
              case torneTec.PlatformManagement.Automation.PlatformType.POTBoard:
              case torneTec.PlatformManagement.Automation.PlatformType.POTSimulationCore:
              case torneTec.PlatformManagement.Automation.PlatformType.POTProcessor:
                deviceID = platformInfo.GetPlatformInformation( PlatformInformation.POCAppProcID ) as String;
                if ( String.IsNullOrEmpty( deviceID ) )
                {
                  deviceID = platformObject.PoName; // can happen for stub to board with missing variable descirption
                }
                hasDeviceID = deviceID != null && deviceID != String.Empty;
                break;
              case torneTec.PlatformManagement.Automation.PlatformType.POTMicroHIL:
                Boolean mpMCPlatform = false;
                String mpMCPrefix = "";
                // Only the multiprocessor flag and the prefix are used from this call; the
                // returned description name is discarded.
                GetVariableDescriptionNameByDevice( deviceName, out mpMCPlatform, out mpMCPrefix );
                deviceID = platformInfo.GetPlatformInformation( PlatformInformation.POCMDPMicroHILID ) as String;
                if ( mpMCPlatform )
                {
                  // The prefix ends in "/", as built by GetVariableDescriptionNameByDevice, and
                  // Remove drops that last character. For example, an ID of "X" with prefix
                  // "core1/" becomes "X/core1".
                  deviceID = deviceID + "/" + mpMCPrefix.Remove( mpMCPrefix.Length - 1, 1 );
                }
                hasDeviceID = deviceID != null && deviceID != String.Empty;
                break;
              case torneTec.PlatformManagement.Automation.PlatformType.POTSimulationMonitor:
                // For this platform type, the ID is filled in, but hasDeviceID stays false, so
                // callers that check the result treat it as having no ID.
                deviceID = platformInfo.GetPlatformInformation( PlatformInformation.POCMDPMicroHILID ) as String;
                break;
              default:
                break;
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1067", ex.ToString() );
      }
      return hasDeviceID;
    }

    /// <summary>
    /// Moves a navigator item.
    /// </summary>
    /// <param name="source">the source item</param>
    /// <param name="target">the target item</param>
    public void MoveNavigatorItem( IDSNavigatorItem source, IDSNavigatorItem target )
    {
      // The source item takes over the target's dependency-order position; the target itself is
      // not changed here.
      source.DependencyOrderPosition = target.DependencyOrderPosition;
    }

    /// <summary>
    /// Adds the selected signals to the signal generator under the cursor.
    /// </summary>
    /// <param name="signalSetItem">The selected signal description set</param>
    /// <param name="signalGenItem">The selected signal generator</param>
    /// <returns>true if ok, false if an error happens</returns>
    public Boolean AddSignalDescriptionsToGenerator( IDSNavigatorItem signalSetItem, IDSNavigatorItem signalGenItem )
    {
      try
      {
        // The cast throws for items that are not IDSNavigatorItem3; the general catch turns that
        // into an error message and a false result.
        Int32 setItemID = ( (IDSNavigatorItem3)signalSetItem ).UniqueID;
        ISignalDescriptionSet sigDescSet = null;
        ISignalGenerator sigGen = null;
        foreach ( SignalSetItem item in loadedSignalSetItemList )
        {
          if ( item.ItemID == setItemID )
          {
            sigDescSet = item.SignalSet;
            break;
          }
        }

        List<String> messages = null;
        String fileName = "";
        // An uncached set is loaded straight from its file and cached. There is no existence or
        // read-only check here, unlike OpenSignalSet.
        if ( sigDescSet == null )
        {
          fileName = signalSetItem.StoragePath + System.IO.Path.DirectorySeparatorChar + signalSetItem.Name;
          sigDescSet = stimulusAccess.LoadSignalSetFromFile( fileName, ref messages );
          if ( sigDescSet != null )
          {
            loadedSignalSetItemList.Add( new SignalSetItem( setItemID, sigDescSet ) );
          }
        }

        // The generator is looked up only when the item is an IDSNavigatorItem3; otherwise sigGen
        // stays null, and the call fails with an error message.
        IDSNavigatorItem3 generatorItem = signalGenItem as IDSNavigatorItem3;
        if ( generatorItem != null )
        {
          foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
          {
            if ( item.ItemID == generatorItem.UniqueID )
            {
              sigGen = item.Generator;
              break;
            }
          }
          if ( sigGen == null )
          {
            fileName = signalGenItem.StoragePath + System.IO.Path.DirectorySeparatorChar + signalGenItem.Name;
            sigGen = stimulusAccess.LoadSignalGeneratorFromFile( fileName, ref messages );
            if ( sigGen != null )
            {
              loadedSignalGeneratorItemList.Add( new SignalGeneratorItem( generatorItem.UniqueID, sigGen ) );
            }
          }
        }

        if ( sigDescSet != null && sigGen != null )
        {
          // The descriptions are added to the generator's own description set; the source set is
          // left in the cache as loaded.
          stimulusAccess.AddSignalDescriptions( sigDescSet, sigGen.SignalDescriptionSet );
        }
        else
        {
          MessageAdapter.Instance.SendMessage( new E_ADDSIGNALSTOGENERATORERROR( "1058", "" ) );
          return false;
        }
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_ADDSIGNALSTOGENERATORERROR( "1059",
          IOHelper.FormatStimulusException( localEx ) ) );
        return false;
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendMessage( new E_ADDSIGNALSTOGENERATORERROR( "1057", ex.ToString() ) );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Opens the signal set of the source file.
    /// </summary>
    /// <param name="elementItem">The navigator item of the signal set that should be loaded</param>
    public ISignalDescriptionSet OpenSignalSet( IDSNavigatorItem elementItem )
    {
      try
      {
        // The cache is checked first, so a set that is already loaded is returned without touching
        // the disk, even if its file has changed since.
        Int32 itemID = ( (IDSNavigatorItem3)elementItem ).UniqueID;
        foreach ( SignalSetItem item in loadedSignalSetItemList )
        {
          if ( item.ItemID == itemID )
          {
            return item.SignalSet;
          }
        }
        // The file path is always StoragePath, a directory separator, then Name;
        // OpenSignalGenerator and SaveElementItem build their paths the same way.
        String fileName = elementItem.StoragePath + System.IO.Path.DirectorySeparatorChar + elementItem.Name;
        FileInfo file = new FileInfo( fileName );
        // A missing file is reported, and null is returned without caching, so a later call checks
        // the disk again.
        if ( !file.Exists )
        {
          MessageAdapter.Instance.SendInternalError( String.Format( 
            Errors.E_MISSING_SIGNALSET_FILE, elementItem.Name ), "1056" );
          return null;
        }
        // Tests the read-only bit with a mask, so a file with further attributes is still detected.
        // The read-only note is only a message; loading continues.
        if ( ( file.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        {
          MessageAdapter.Instance.SendInternalError( 
            String.Format( Errors.OPENSIGNALSET_READONLY, elementItem.Name )
            , "" );
        }
          
        List<String> messages = null;
        // A load that returns null is reported and not cached, so the next call tries the file
        // again.
        ISignalDescriptionSet signalDescriptionSet = stimulusAccess.LoadSignalSetFromFile( fileName, ref messages );
        if ( signalDescriptionSet != null )
        {
          SignalSetItem loadedItem = new SignalSetItem( itemID, signalDescriptionSet );
          loadedSignalSetItemList.Add( loadedItem );
          return signalDescriptionSet;
        }
        else
        {
          MessageAdapter.Instance.SendMessage( new E_LOADERROR( "1056", String.Empty ) );
        }
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_LOADERROR( "1054",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendMessage( new E_LOADERROR( "1055", ex.ToString() ) );
      }
      return null;
    }

    /// <summary>
    /// Notify the adapter that the view is opened or closed.
    /// </summary>
    /// <param name="elementItem">the item in navigation tree</param>
    /// <param name="isOpen">if true the item is open</param>
    public void NotifyOpenCloseElement( IDSNavigatorItem elementItem, Boolean isOpen )
    {
      // The flag is set only on cached entries. An item that is not loaded, or not an
      // IDSNavigatorItem3, is ignored. SaveSettings persists only entries whose IsViewOpen flag is
      // set.
      IDSNavigatorItem3 navItem3 = elementItem as IDSNavigatorItem3;
      if ( navItem3 != null )
      {
        Int32 uniqueId = navItem3.UniqueID;
        if ( elementItem.Type == signalGeneratorType )
        {
          foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
          {
            if ( item.ItemID == uniqueId )
            {
              item.IsViewOpen = isOpen;
            }
          }
        }
        else if ( elementItem.Type == signalSetType )
        {
          foreach ( SignalSetItem item in loadedSignalSetItemList )
          {
            if ( item.ItemID == uniqueId )
            {
              item.IsViewOpen = isOpen;
            }
          }
        }
      }
    }

    /// <summary>
    /// Opens the signal generator of the source file.
    /// </summary>
    /// <param name="elementItem">the navigator item of the signal generator</param>
    public ISignalGenerator OpenSignalGenerator( IDSNavigatorItem elementItem )
    {
      try
      {
        // Items that are not IDSNavigatorItem3 yield null without any message.
        IDSNavigatorItem3 navItem3 = elementItem as IDSNavigatorItem3;
        if ( navItem3 != null )
        {
          Int32 uniqueId = navItem3.UniqueID;
          foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
          {
            if ( item.ItemID == uniqueId )
            {
              // A cached generator is returned before any file checks are made.
              return item.Generator;
            }
          }

          String fileName = elementItem.StoragePath + System.IO.Path.DirectorySeparatorChar +
            elementItem.Name;
          FileInfo file = new FileInfo( fileName );
          if ( !file.Exists )
          {
            MessageAdapter.Instance.SendInternalError( String.Format( Errors.E_MISSING_GENERATOR_FILE, elementItem.Name )
            , "1053" );
            return null;
          }

          // A read-only file only triggers a note; loading goes on in the block below.
          if ( ( file.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          {
            MessageAdapter.Instance.SendInternalError( String.Format( Errors.OPENSIGNALGEN_READONLY, elementItem.Name )
              , "" );
          }
          {
            List<String> messages = null;
            ISignalGenerator signalGenerator = stimulusAccess.LoadSignalGeneratorFromFile
              ( fileName, ref messages );
            if ( signalGenerator != null )
            {
              SignalGeneratorItem newItem = new SignalGeneratorItem( 
                uniqueId, signalGenerator );
              // The generator must be cached before UpdateNavigatorElementName runs. That method
              // looks the generator up with FindSignalGenForNavItem, which would call
              // OpenSignalGenerator again if the generator were missing from the cache.
              loadedSignalGeneratorItemList.Add( newItem );
              UpdateNavigatorElementName( elementItem );
              return signalGenerator;
            }
            else
            {
              MessageAdapter.Instance.SendMessage( new E_LOADERROR( "1053", String.Empty ) );
            }
          }
        }
      }
      catch ( StimulusException localEx )
      {
        // A stimulus error is shown with its message and also logged with its error code and
        // formatted details.
        MessageAdapter.Instance.SendMessage( new E_LOADERROR( "1052", localEx.Message ) );
        MessageAdapter.Instance.SendLogError( String.Format(
          "{0}: {1}", localEx.ErrorCode, IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendMessage( new E_LOADERROR( "1051", ex.ToString() ) );
      }
      return null;
    }

    /// <summary>
    /// Finds the nav item for an id.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private IDSNavigatorItem FindNavItemByID( Int32 id, Boolean searchInExperiment )
    {
      try
      {
        IDSNavigatorItem foundItem = null;
        // The search template is shared with FindNavItemForSignalGen and FindNavItemByName. Each
        // search overwrites the fields it filters on, here UniqueID.
        if ( searchTemplateItem == null )
        {
          searchTemplateItem = CreateNavigatorItem() as IDSNavigatorItem3;
        }
        searchTemplateItem.UniqueID = id;
        // IDs are looked up in the experiment tree for generators and in the project tree for
        // sets. The wrong flag finds nothing and returns null.
        if ( searchInExperiment )
        {
          foundItem = ActiveExperiment.GetItem( searchTemplateItem
            , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_UNIQUEID
            , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
        }
        else
        {
          foundItem = ActiveProject.GetItem( searchTemplateItem
            , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_UNIQUEID
            , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
        }
        return foundItem;
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1050", ex.ToString() );
      }
      return null;
    }

    /// <summary>
    /// Finds the navigator item for a given signal generator object.
    /// </summary>
    /// <param name="signalGen">the signal generator</param>
    /// <returns>the navigator item</returns>
    private IDSNavigatorItem FindNavItemForSignalGen( ISignalGenerator signalGen )
    {
      try
      {
        // Only cached generators can be found, and the search always runs in the experiment tree.
        foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
        {
          if ( item.Generator == signalGen )
          {
            if ( searchTemplateItem == null )
            {
              searchTemplateItem = CreateNavigatorItem() as IDSNavigatorItem3;
            }
            searchTemplateItem.UniqueID = item.ItemID;
            return ActiveExperiment.GetItem( searchTemplateItem
              , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_UNIQUEID
              , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1050", ex.ToString() );
      }
      return null;
    }

    /// <summary>
    /// Finds the navigator item for a given signal set object.
    /// </summary>
    /// <param name="signalSet">the signal description set</param>
    /// <returns>the navigator item</returns>
    private IDSNavigatorItem FindNavItemForSignalSet( ISignalDescriptionSet signalSet )
    {
      try
      {
        foreach ( SignalSetItem item in loadedSignalSetItemList )
        {
          if ( item.SignalSet == signalSet )
          {
            // Cached sets are resolved by their navigator ID in the project tree.
            return FindNavItemByID( item.ItemID, false );
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1050", ex.ToString() );
      }
      return null;
    }

    /// <summary>
    /// Finds the signal set that belongs to a given navigator item.
    /// </summary>
    /// <param name="navItem">the item</param>
    /// <param name="loadedOnly">just look which items are loaded</param>
    /// <returns>the signal description set</returns>
    private ISignalDescriptionSet FindSignalSetForNavItem( IDSNavigatorItem navItem, Boolean loadedOnly )
    {
      // The cast has no catch here, so an item that is not IDSNavigatorItem3 throws to the caller.
      Int32 id = ( (IDSNavigatorItem3)navItem ).UniqueID;
      foreach ( SignalSetItem item in loadedSignalSetItemList )
      {
        if ( item.ItemID == id )
        {
          return item.SignalSet;
        }
      }

      // With loadedOnly false, an uncached set is loaded through OpenSignalSet, which also caches
      // it.
      if ( !loadedOnly )
      {
        return OpenSignalSet( navItem );
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Finds the signal generator for the navigator item (ID). Wrapper around the real process function.
    /// </summary>
    /// <param name="navItem">the navigator item</param>
    /// <returns>the signal generator if opened already, otherwise null</returns>
    private ISignalGenerator FindSignalGenForNavItem( IDSNavigatorItem navItem )
    {
      // This overload always allows loading, so callers such as DownloadInternal and
      // UpdateNavigatorElementName may cause file access.
      return FindSignalGenForNavItem( navItem, false );
    }

    /// <summary>
    /// Finds the signal generator for the navigator item (ID).
    /// </summary>
    /// <param name="navItem">the navigator item</param>
    /// <param name="loadedOnly">only looking at loaded items</param>
    /// <returns>the signal generator if opened already, otherwise null</returns>
    private ISignalGenerator FindSignalGenForNavItem( IDSNavigatorItem navItem, Boolean loadedOnly )
    {
      try
      {
        IDSNavigatorItem3 navItem3 = navItem as IDSNavigatorItem3;
        if ( navItem3 != null )
        {
          foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
          {
            if ( item.ItemID == navItem3.UniqueID )
            {
              return item.Generator;
            }
          }
          if ( !loadedOnly )
          {
            // Loading is attempted only for IDSNavigatorItem3 items; for any other item, null is
            // returned.
            return OpenSignalGenerator( navItem );
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1060", ex.ToString() );
      }
      return null;
    }

    #endregion

    #region res navigator stuff

    /// <summary>
    /// Checks if the given item is a child of the experiment.
    /// </summary>
    /// <param name="item">the navigator item to check</param>
    /// <returns>true if the item is a child of the experiment</returns>
    private Boolean IsExperimentChild( IDSNavigatorItem item )
    {
      try
      {
        if ( ActiveExperiment == null )
        {
          return false;
        }

        // The experiment and project root items mark the two ends of the walk up the parent chain.
        IDSNavigatorItem experimentRoot = ActiveExperiment.GetRootItem( "experiment", String.Empty );
        IDSNavigatorItem projectRoot = ActiveProject.GetRootItem( "project", String.Empty );

        // The parent chain is climbed one level per recursive call. Reaching the project root
        // gives false, and reaching the experiment root gives true. A chain that ends in a null
        // parent throws, is reported, and gives false.
        if ( item.Parent == projectRoot )
        {
          return false;
        }
        if ( item.Parent == experimentRoot )
        {
          return true;
        }
        else
        {
          return IsExperimentChild( item.Parent );
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1065", ex.ToString() );
        return false;
      }
    }

    /// <summary>
    /// Imports all item given in the fileNames array.
    /// </summary>
    /// <param name="folderItem"></param>
    /// <param name="fileNames"></param>
    /// <param name="internalImport"></param>
    /// <returns></returns>
    public Boolean ImportElementItems( IDSNavigatorItem folderItem, String[] fileNames, Boolean internalImport )
    {
      // Files are imported in order, and the loop stops at the first failure. The result is the
      // last import's result, so an empty array returns false.
      Boolean ret = false;
      String importedName = "";
      foreach ( String filename in fileNames )
      {
        ret = ImportElementItem( folderItem, filename, internalImport, out importedName );
        if ( !ret )
        {
          break;
        }
      }
      return ret;
    }

    /// <summary>
    /// Imports an element.
    /// </summary>
    /// <param name="folderItem">the target navigator folder</param>
    /// <param name="sourceFileName">the source filename</param>
    /// <param name="internalImport">if true the caller should delete the source file</param>
    /// <param name="newItemName">the new item name</param>
    public Boolean ImportElementItem( IDSNavigatorItem folderItem, String sourceFileName, Boolean internalImport, out String newItemName )
    {
      newItemName = String.Empty;
      try
      {
        // Only files with the signal editor extension are accepted, compared exactly as strings.
        // Any other file throws here and ends as an import error and false.
        if ( Path.GetExtension( sourceFileName ) != Resources.NonLocalizable.Resources.SignalEditorFileExtension )
        {
          throw new Exception( Errors.E_FileTypeNotSupported );
        }

        // The target folder path is built from the folder's StoragePath and its DisplayName.
        String fullFolderPath = folderItem.StoragePath;
        fullFolderPath += System.IO.Path.DirectorySeparatorChar;
        fullFolderPath += folderItem.DisplayName;
        String fullSourcePath = fullFolderPath;

        fullSourcePath += System.IO.Path.DirectorySeparatorChar;
        fullSourcePath += Path.GetFileName( sourceFileName );

        String fileSourceDir = Path.GetDirectoryName( sourceFileName );

        String newFileName = sourceFileName;

        Boolean fileExists = false;
        // Lists the folder's children so their names can be checked against the source file name.
        IDSNavigatorItems items = ( (IDSNavigatorItem4)folderItem ).GetItems( folderItem, 0x10000000,
          (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
        foreach ( IDSNavigatorItem item in items )
        {
          if ( item.Name == Path.GetFileName( sourceFileName ) )
          {
            fileExists = true;
            break;
          }
        }

        // The file is copied under a unique name when its name is already taken in the folder, or
        // when the source lies outside it. A file already in the folder under a free name is used
        // in place.
        if ( fileExists || fullFolderPath != fileSourceDir )
        {
          String newTitle;
          newFileName = IOHelper.GetUniqueFileName( fullFolderPath, Path.GetFileNameWithoutExtension( sourceFileName ), Resources.NonLocalizable.Resources.SignalEditorFileExtension, out newTitle );
          File.Copy( sourceFileName, newFileName );
          // Attributes are reset to Normal, so a read-only source does not make the copy
          // read-only.
          File.SetAttributes( newFileName, FileAttributes.Normal );
        }

        IDSNavigatorItem newItem = CreateNavigatorItem();
        newItem.Name = newFileName;
        newItem.DisplayName = Path.GetFileName( newFileName );
        newItem.ComponentName = Resources.NonLocalizable.Resources.ComponentName;

        Object newElement = null;

        // The folder's position decides the kind: below the experiment root, the file becomes a
        // generator; elsewhere, it becomes a project-level set.
        if ( IsExperimentChild( folderItem ) )
        {
          newItem.Type = signalGeneratorType;
          newItem.Icon = signalGeneratorIconIndex;
          this.AddExperimentItem( newItem, folderItem );
          newElement = OpenSignalGenerator( newItem );
        }
        else
        {
          newItem.Type = signalSetType;
          newItem.Icon = signalSetIconIndex;
          AddProjectItem( newItem, folderItem );
          newElement = OpenSignalSet( newItem );
          // The imported set's mappings are cleared on every description. SaveElementItem below
          // then writes the cleared mappings to disk.
          ISignalDescriptionSet sigSet = FindSignalSetForNavItem( newItem, true );
          if ( sigSet != null )
          {
            for ( int i = 0; i < sigSet.Count; i++ ) // reset mapping since it does not matter
            {
              IDSSignalDescription sigDesc = sigSet.GetByIndex( i ) as IDSSignalDescription;
              if ( sigDesc != null )
              {
                sigDesc.MappedVariableID = String.Empty;
                sigDesc.MappedVariable = null;
              }
            }
          }
        }

        #region check

        // On success, the item is saved, which also clears its modified flag, and its display name
        // is refreshed; the item's Name is passed back to the caller.
        if ( newElement != null )
        {
          SaveElementItem( newItem );
          UpdateNavigatorElementName( newItem );
          newItemName = newItem.Name;
          return true;
        }
        else
        {
          // When loading fails, the item that was just added is disconnected and removed again so
          // no broken entry remains in the tree.
          DisconnectNavigatorItemEvent( newItem );
          // The item is removed from the same tree it was added to, decided again by the folder's
          // position.
          if ( IsExperimentChild( folderItem ) )
          {
            this.ActiveExperiment.RemoveItem( newItem );
          }
          else
          {
            ActiveProject.RemoveItem( newItem );
          }
          return false;
        }
        #endregion check
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_IMPORTERROR( "1064",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendMessage( new E_IMPORTERROR( "1063", ex.ToString() ) );
      }
      return false;
    }

    /// <summary>
    /// Handles the close of teh window from the HMI: close window
    /// </summary>
    /// <param name="item"></param>
    public void CloseElementView( IDSNavigatorItem item )
    {
      try
      {
        // Closing drops the cache entry without saving, so reopening reloads the file and any
        // unsaved in-memory changes are gone.
        IDSNavigatorItem3 navItem3 = item as IDSNavigatorItem3;
        if ( navItem3 != null )
        {
          if ( item.Type == signalSetType )
          {
            // search item
            SignalSetItem itemToRemove = null;
            foreach ( SignalSetItem loadedItem in loadedSignalSetItemList )
            {
              if ( loadedItem.ItemID == navItem3.UniqueID )
              {
                loadedItem.IsViewOpen = false;
                itemToRemove = loadedItem;
                break;
              }
            }
            // remove item
            if ( itemToRemove != null )
            {
              loadedSignalSetItemList.Remove( itemToRemove );
            }
          }
          else if ( item.Type == signalGeneratorType )
          {
            // search item
            SignalGeneratorItem itemToRemove = null;
            foreach ( SignalGeneratorItem loadedItem in loadedSignalGeneratorItemList )
            {
              if ( loadedItem.ItemID == navItem3.UniqueID )
              {
                loadedItem.IsViewOpen = false;
                itemToRemove = loadedItem;
                break;
              }
            }
            // remove item
            if ( itemToRemove != null )
            {
              loadedSignalGeneratorItemList.Remove( itemToRemove );
            }
          }
        }

        // The modified flag is cleared, and the active view is reset even for items that are not
        // IDSNavigatorItem3.
        item.Modified = 0;
        ActiveView = null;
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendInternalError( "1049",
          IOHelper.FormatStimulusException( localEx ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1048", ex.ToString() );
      }
    }

    /// <summary>
    /// Exports an element.
    /// </summary>
    /// <param name="targetItem">the navigator item to export</param>
    /// <param name="newFileName">the filename to export to</param>
    public Boolean ExportElementItem( IDSNavigatorItem targetItem, String newFileName )
    {
      // Saving comes first, so the export copies the current state. SaveElementItem returns true
      // for an uncached item without writing, and then the file on disk is copied as it is.
      if ( SaveElementItem( targetItem ) )
      {
        String sourceFileName = System.IO.Path.Combine( targetItem.StoragePath, targetItem.Name );
        try
        {
          // The target file is overwritten if it exists. A failed copy is reported and gives
          // false.
          File.Copy( sourceFileName, newFileName, true );
          return true;
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1150", ex.ToString() );
        }
      }
      return false;
    }

    /// <summary>
    /// Saves an existing item on disk.
    /// </summary>
    /// <param name="targetItem">the navigator item</param>
    /// <returns>true if ok</returns>
    public Boolean SaveElementItem( IDSNavigatorItem targetItem )
    {
      try
      {
        // Items that are not IDSNavigatorItem3, or that are not in the cache, fall through to true
        // without writing anything.
        IDSNavigatorItem3 navItem3 = targetItem as IDSNavigatorItem3;
        if ( navItem3 != null )
        {
          if ( targetItem.Type == signalSetType )
          {
            foreach ( SignalSetItem item in loadedSignalSetItemList )
            {
              if ( item.ItemID == navItem3.UniqueID )
              {
                String filename = targetItem.StoragePath;
                filename += System.IO.Path.DirectorySeparatorChar;
                filename += targetItem.Name;
                List<String> messages = null;
                // A failed save leaves the modified flag set and returns false.
                if ( !stimulusAccess.SaveSignalDescriptionSet( item.SignalSet, filename, ref messages ) )
                {
                  return false;
                }
                // On success, the modified flag is cleared, and listeners are told with false.
                targetItem.Modified = 0;
                if ( OnNavigatorItemModifyChanged != null )
                {
                  OnNavigatorItemModifyChanged( targetItem, false );
                }
                break;
              }
            }
          }
          else if ( targetItem.Type == signalGeneratorType )
          {
            foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
            {
              if ( item.ItemID == navItem3.UniqueID )
              {                
                String filename = targetItem.StoragePath;
                filename += System.IO.Path.DirectorySeparatorChar;
                filename += targetItem.Name;
                List<String> messages = null;
                if ( !stimulusAccess.SaveSignalGenerator( item.Generator, filename, ref messages ) )
                {
                  return false;
                }
                targetItem.Modified = 0;
                if ( OnNavigatorItemModifyChanged != null )
                {
                  OnNavigatorItemModifyChanged( targetItem, false );
                }
                break;
              }
            }
          }
        }
        return true;
      }
      catch ( StimulusException localEx )
      {
        // Stimulus errors are shown with the item's display name; other errors are reported as
        // internal errors. Both return false.
        MessageAdapter.Instance.SendMessage( new E_SAVEERROR( "1047",
          targetItem.DisplayName, localEx.ToString() ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1046", ex.ToString() );
      }
      return false;
    }

    /// <summary>
    ///  Renames an existing item.
    /// </summary>
    /// <param name="targetItem">the navigator item</param>
    /// <param name="newFileName">the new filename</param>
    /// <returns>true if ok</returns>
    public Boolean RenameItem( IDSNavigatorItem targetItem, String newFileName )
    {
      // take care of file extension
      if ( !newFileName.EndsWith( Resources.NonLocalizable.Resources.SignalEditorFileExtension ) )
      {
        // A missing extension is appended; for example, "Gen2" gets the signal editor extension
        // before the paths are built.
        newFileName += Resources.NonLocalizable.Resources.SignalEditorFileExtension;
      }

      String oldFilePath = targetItem.StoragePath;
      oldFilePath += System.IO.Path.DirectorySeparatorChar;
      oldFilePath += targetItem.Name;

      String newFilePath = targetItem.StoragePath;
      newFilePath += System.IO.Path.DirectorySeparatorChar;
      newFilePath += newFileName;

      try
      {
        // File.Move throws if the target exists or the source is missing. The general catch below
        // reports this and returns false, and the navigator item stays unchanged.
        System.IO.File.Move( oldFilePath, newFilePath );

        targetItem.Name = newFilePath; // access file name
        // The display name gets the bare new file name; UpdateNavigatorElementName below adds a
        // device bracket again for generators.
        targetItem.DisplayName = newFileName;

        // delete python file folder
        String baseDirectory = System.IO.Path.GetDirectoryName( oldFilePath );
        // The folder next to the old file, named like the file without its extension, is deleted
        // with all its content. For example, "Gen.ext" in folder "P" removes "P/Gen".
        String stzTempDir = baseDirectory + System.IO.Path.DirectorySeparatorChar +
          System.IO.Path.GetFileNameWithoutExtension( oldFilePath );
        if ( Directory.Exists( stzTempDir ) )
        {
          Directory.Delete( stzTempDir, true );
        }
        UpdateNavigatorElementName( targetItem );
        // The cache is keyed by UniqueID, so the renamed item still finds its loaded element and
        // is saved under the new name.
        SaveElementItem( targetItem ); // to repair links
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_RENAMEERROR( "1045",
          IOHelper.FormatStimulusException( localEx ) ) );
        return false;
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1044", ex.ToString() );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Update the display name of the navigator item, if it in fact is a signal generator item.
    /// </summary>
    /// <param name="navItem">the navigator item</param>
    private void UpdateNavigatorElementName( IDSNavigatorItem navItem )
    {
      try
      {
        // Only generator items are changed, because the device bracket belongs to generators
        // alone.
        if ( navItem.Type == signalGeneratorType )
        {
          // This lookup may load the generator. OpenSignalGenerator calls this method only after
          // caching, which keeps the two from calling each other without end.
          SignalGenerator sigGen = FindSignalGenForNavItem( navItem ) as SignalGenerator;
          if ( sigGen != null )
          {
            IMappingOptions options = stimulusAccess.GetMappingOptions( sigGen );
            String device = options.GetByName( CommonResources.IDS_Mapping_Option_Device );

            if ( device != null && device != String.Empty )
            {
              // Builds the "name [device]" form that IsSignalGeneratorConfiguredForRTT parses.
              navItem.DisplayName = navItem.Name + " [" + device + "]";

              String deviceID = "";
              // The result is not checked; an empty ID is stored when none is found.
              this.GetDeviceID( sigGen.DeviceName, out deviceID );
              GenerateDeviceInfo( sigGen );
              sigGen.DeviceConnectionID = deviceID;
            }
            else
            {
              navItem.DisplayName = navItem.Name;
              sigGen.DeviceConnectionID = String.Empty;
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1043", ex.ToString() );
      }
    }

    /// <summary>
    /// Creates an navigation item.
    /// </summary>
    internal IDSNavigatorItem CreateNavigatorItem()
    {
      try
      {
        // New items carry both the modified and the user flag, combined with a bitwise OR. On
        // failure, null is returned after a report.
        IDSNavigatorItem newItem = ProjectManager.NewItem();
        newItem.Flags = (Int32)( torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemFlags.DS2X_NIF_MODIFIED | torneTec.ProjectExperimentInternalLib5.DS2XTypes.NavigatorItemFlags.DS2X_NIF_USER );
        return newItem;
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1062", ex.ToString() );
      }
      return null;
    }

    /// <summary>
    /// Removes an navigator item.
    /// </summary>
    /// <param name="item">the item to remove</param>
    public void RemoveItem( IDSNavigatorItem item )
    {
      try
      {
        IDSNavigatorItem3 navItem3 = item as IDSNavigatorItem3;
        if ( navItem3 != null )
        {
          // The cache entry is dropped without saving. The navigator tree itself is not changed
          // here; Remove(Int32, …) does that after this call.
          if ( item.Type == signalGeneratorType )
          {
            // search item
            SignalGeneratorItem itemToRemove = null;
            foreach ( SignalGeneratorItem loadedItem in loadedSignalGeneratorItemList )
            {
              if ( loadedItem.ItemID == navItem3.UniqueID )
              {
                itemToRemove = loadedItem;
                break;
              }
            }
            // remove item
            if ( itemToRemove != null )
            {
              loadedSignalGeneratorItemList.Remove( itemToRemove );
            }
          }
          else if ( item.Type == signalSetType )
          {
            // search item
            SignalSetItem itemToRemove = null;
            foreach ( SignalSetItem loadedItem in loadedSignalSetItemList )
            {
              if ( loadedItem.ItemID == navItem3.UniqueID )
              {
                itemToRemove = loadedItem;
                break;
              }
            }
            // remove item
            if ( itemToRemove != null )
            {
              loadedSignalSetItemList.Remove( itemToRemove );
            }
          }

          // delete python temp file folder
          String stzTempDir = System.IO.Path.Combine( item.StoragePath,
            System.IO.Path.GetFileNameWithoutExtension( item.Name ) );
          // Deletes the same per-file folder that RenameItem deletes and that Generate reads its
          // input from.
          if ( Directory.Exists( stzTempDir ) )
          {
            Directory.Delete( stzTempDir, true );
          }
        }
        // Event handlers are disconnected for any item, even one that is not an IDSNavigatorItem3.
        DisconnectNavigatorItemEvent( item );             
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_REMOVEERROR( "1041",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1042", ex.ToString() );
      }
    }

    /// <summary>
    /// Generates a new element in the target item position.
    /// </summary>
    /// <param name="targetItem">target to place the item</param>
    /// <returns>the fully generated navigator item, else null</returns>
    public IDSNavigatorItem NewElementItem( IDSNavigatorItem targetItem )
    {
      try
      {
        // The new file goes into the target's StoragePath joined with the target's Name.
        String folderPath = targetItem.StoragePath;
        folderPath += System.IO.Path.DirectorySeparatorChar;
        folderPath += targetItem.Name;
        // Outside the experiment, a new signal description set is created; inside it, a new
        // generator is created.
        if ( !IsExperimentChild( targetItem ) )
        {
          String newFilePath;
          String uniqueName;
          // A unique file name is derived from the default set name without its extension;
          // uniqueName becomes the set's name.
          newFilePath = IOHelper.GetUniqueFileName( folderPath,
            Path.GetFileNameWithoutExtension( Resources.NonLocalizable.Resources.DefaultSignalDescriptionSetFileName ),
            Resources.NonLocalizable.Resources.SignalEditorFileExtension,
            out uniqueName );
          ISignalDescriptionSet sigDescSetNew = stimulusAccess.CreateSignalDescriprionSet();
          sigDescSetNew.Name = uniqueName;
          List<String> messages = null;
          // The file is written before any navigator item exists, so a failed save leaves the tree
          // unchanged.
          if ( stimulusAccess.SaveSignalDescriptionSet( sigDescSetNew, newFilePath, ref messages ) )
          {
            IDSNavigatorItem newItem = CreateNavigatorItem();
            newItem.Name = newFilePath;
            newItem.DisplayName = Path.GetFileName( newFilePath );
            newItem.ComponentName = Resources.NonLocalizable.Resources.ComponentName;
            newItem.Type = signalSetType;
            newItem.Icon = signalSetIconIndex;
            AddProjectItem( newItem, targetItem );
            return newItem;
          }
          else
          {
            MessageAdapter.Instance.SendMessage( new E_NEWELEMENTERROR( "1037", "" ) );
          }
        }
        else
        {
          String newFilePath;
          String uniqueName;
          newFilePath = IOHelper.GetUniqueFileName( folderPath,
            Resources.NonLocalizable.Resources.DefaultSignalGeneratorName,
            Resources.NonLocalizable.Resources.SignalEditorFileExtension,
            out uniqueName );
          ISignalGenerator sigGenNew = stimulusAccess.CreateSignalGenerator();
          // For a generator, the unique name goes to its inner description set, which is the name
          // SaveSettings later writes.
          sigGenNew.SignalDescriptionSet.Name = uniqueName;
          List<String> messages = null;
          if ( stimulusAccess.SaveSignalGenerator( sigGenNew, newFilePath, ref messages ) )
          {
            IDSNavigatorItem newItem = CreateNavigatorItem();
            newItem.Name = newFilePath;
            newItem.DisplayName = Path.GetFileName( newFilePath );
            newItem.ComponentName = Resources.NonLocalizable.Resources.ComponentName;
            newItem.Type = signalGeneratorType;
            newItem.Icon = signalGeneratorIconIndex;
            // Adding the item also connects its events. The generator itself is not cached until
            // it is opened.
            AddExperimentItem( newItem, targetItem );
            return newItem;
          }
          else
          {
            MessageAdapter.Instance.SendMessage( new E_NEWELEMENTERROR( "1038", "" ) );
          }
        }
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_NEWELEMENTERROR( "1039",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1040", ex.ToString() );
      }
      return null;
    }

    /// <summary>
    /// Saves a copy of an existing signal editor element locally to the experiment.
    /// </summary>
    /// <param name="elementItem">the item to be saved</param>
    /// <param name="folderItem">the target folder</param>
    public void CopyInternalElement( IDSNavigatorItem elementItem, IDSNavigatorItem folderItem )
    {
      String oldFileName = "";
      try
      {
        oldFileName = elementItem.StoragePath + System.IO.Path.DirectorySeparatorChar +
          elementItem.Name;

        // For a modified element, the user is asked first: Yes saves before copying, No copies the
        // last saved file, and Cancel aborts.
        if ( elementItem.Modified == 1 )
        {
          torneTec.Common.MessageHandler.DialogResultCode answer = MessageAdapter.Instance.SendMessageDialog( new Q_SAVECHANGES( elementItem.Name ) );
          if ( answer == DialogResultCode.RESULT_YES )
          {
            SaveElementItem( elementItem );
          }
          else if ( answer == DialogResultCode.RESULT_CANCEL )
          {
            return;
          }
        }

        String newCopyFileName;
        // The copy reuses the import path, so it gets a unique name and resets mappings for sets.
        // The result and the new name are not used.
        ImportElementItem( folderItem, oldFileName, true, out newCopyFileName );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1036", ex.ToString() );
      }
    }

    /// <summary>
    /// Saves all loaded items if they are modified.
    /// </summary>
    /// <param name="experimentOnly"></param>
    public void SaveAllModified( Boolean experimentOnly )
    {
      String currentName = "";
      try
      {
        // Project-level sets are saved only when experimentOnly is false; generators are always
        // saved.
        if ( !experimentOnly )
        {
          foreach ( SignalSetItem item in loadedSignalSetItemList )
          {
            // Only items whose navigator item is found and marked modified are saved.
            IDSNavigatorItem navItem = FindNavItemByID( item.ItemID, false );
            // The element name is tracked so that a stimulus error can name the element being
            // processed.
            currentName = item.SignalSet.Name;
            if ( navItem != null && navItem.Modified == 1 )
            {
              SaveElementItem( navItem );
            }
          }
        }
        currentName = "";
        foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
        {
          IDSNavigatorItem navItem = FindNavItemByID( item.ItemID, true );
          currentName = item.Generator.SignalDescriptionSet.Name;
          if ( navItem != null && navItem.Modified == 1 )
          {
            SaveElementItem( navItem );
          }
        }
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_SAVEERROR( "1034", currentName,
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1035", ex.ToString() );
      }
    }

    /// <summary>
    /// Closes all loaded generators and sets.
    /// </summary>
    /// <param name="experimentOnly">if only experiment item should be closed</param>
    public void CloseNavigatorItemViews( Boolean experimentOnly )
    {
      try
      {
        if ( !experimentOnly )
        {
          // IDs are copied out before any close event is raised, because handlers may remove cache
          // entries, and changing a List during a foreach over it throws.
          Int32[] setIDs = new Int32[ loadedSignalSetItemList.Count ];
          Int32 index = 0;
          foreach ( SignalSetItem item in loadedSignalSetItemList )
          {
            setIDs[ index ] = item.ItemID;
            item.IsViewOpen = false;
            index++;
          }
          for ( int i = 0; i < setIDs.Length; i++ )
          {
            IDSNavigatorItem navItem = FindNavItemByID( setIDs[ i ], false );
            if ( navItem != null && OnCloseNavigatorItem != null )
            {
              // The close event is raised with false for each item still found in the project
              // tree.
              OnCloseNavigatorItem( navItem, false );
            }
          }
          if ( loadedSignalSetItemList.Count > 0 )
          {
            // The cache is emptied only after all close events have run.
            loadedSignalSetItemList.Clear();
          }
        }

        {
          // Generators are always closed, in the same two steps as the sets, but looked up in the
          // experiment tree.
          if ( loadedSignalGeneratorItemList.Count > 0 )
          {
            Int32[] sigGenIDs = new Int32[ loadedSignalGeneratorItemList.Count ];
            Int32 index = 0;
            foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
            {
              sigGenIDs[ index ] = item.ItemID;
              item.IsViewOpen = false;
              index++;
            }
            for ( int i = 0; i < sigGenIDs.Length; i++ )
            {
              IDSNavigatorItem navItem = FindNavItemByID( sigGenIDs[ i ], true );
              if ( navItem != null && OnCloseNavigatorItem != null )
              {
                OnCloseNavigatorItem( navItem, false );
              }
            }
            if ( loadedSignalGeneratorItemList.Count > 0 )
            {
              loadedSignalGeneratorItemList.Clear();
            }
          }
        }
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1033", ex.ToString() );
      }
    }
    #endregion

    #region generator

    /// <summary>
    /// Checks if the signal generator is ready for generation.
    /// </summary>
    /// <param name="signalGenItem">the item to generate</param>
    public Boolean IsReadyForGenerate( IDSNavigatorItem signalGenItem )
    {
      Boolean isReady = false;

      // Only generator items can be ready. A generator counts as ready when its settings contain
      // the "Device" key, and it is loaded if needed.
      if ( signalGenItem.Type == signalGeneratorType )
      {
        try
        {
          SignalGenerator sigGen = OpenSignalGenerator( signalGenItem ) as SignalGenerator;
          if ( sigGen != null )
          {
            return sigGen.Settings.Contains( "Device" );
          }
        }
        catch ( StimulusException localEx )
        {
          MessageAdapter.Instance.SendInternalError( "1031",
            IOHelper.FormatStimulusException( localEx ) );
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1032", ex.ToString() );
        }
      }
      return isReady;
    }

    /// <summary>
    /// Generates the item.
    /// </summary>
    /// <param name="item">the item</param>
    /// <returns>the path where the binary is saved to</returns>
    public String Generate( IDSNavigatorItem item )
    {
      String bcgResult = String.Empty;
      String bcgFile = "";
      // A faulty installation is only reported here; generation goes on.
      if ( !RTTController.Instance.IsRTTInstallationCorrect )
      {
        MessageAdapter.Instance.SendMessage( new E_RTT_INSTALLATION_INCORRECT() );
      }

      if ( item.Type == signalGeneratorType ) 
      {
        try
        {
          // A failed save reports an error and returns "" without starting the server.
          if ( SaveElementItem( item ) ) // The file must be saved before generation
          {
            ISignalGenerator sigGen = OpenSignalGenerator( item );
            if ( sigGen != null )
            {
              // The device name is read from the "Device" setting and later passed to the tool as
              // its device argument.
              String device = ( (SignalGenerator)sigGen ).Settings["Device"];

              Boolean serverStarted = false;
              try
              {
                // A server that starts but fails the version check is shut down and reported. Only
                // a server that passes the check lets generation go on.
                if ( RTTController.Instance.StartRTTServer() )
                {
                  serverStarted = RTTController.Instance.CheckVersion();
                  if ( !serverStarted )
                  {
                    RTTController.Instance.ShutDownServer();
                    StimulusException localEx = new StimulusException( String.Format( HILAPI.torneTec.Signal.Errors.RTTServerAccessFailed, "" ), 209 );
                    MessageAdapter.Instance.SendStimulusError( new StimulusException( Errors.E_DOWNLOAD_FAILED, 1004, localEx ), false );
                  }
                }
              }
              catch ( StimulusException localEx )
              {
                RTTController.Instance.ShutDownServer();
                MessageAdapter.Instance.SendStimulusError( new StimulusException( Errors.E_DOWNLOAD_FAILED, 1004, localEx ), false );
              }
              catch ( Exception ex )
              {
                RTTController.Instance.ShutDownServer();
                MessageAdapter.Instance.SendInternalError( ex.ToString() );
              }

              try
              {
                // also valid for micro HIL device (devicename is just ID then)
                if ( serverStarted )
                {
                  // The input path is StoragePath/<name without extension>/<name without
                  // extension>.sti. For example, "Gen.ext" in "P" reads "P/Gen/Gen.sti", inside
                  // the folder that RenameItem and RemoveItem delete.
                  String inputFileName = item.StoragePath + System.IO.Path.DirectorySeparatorChar + 
                    Path.GetFileNameWithoutExtension( item.Name ) + System.IO.Path.DirectorySeparatorChar +
                    Path.GetFileNameWithoutExtension( item.Name ) + ".sti";

                  RTScriptGenerator stiFileGenerator = new RTScriptGenerator( inputFileName );
                  String pyFilePath = String.Empty;
                  try
                  {
                    pyFilePath = stiFileGenerator.Generate();
                  }
                  catch ( RTScriptGeneratorException localException )
                  {
                    // The inner exception's message is preferred, because it carries the
                    // underlying cause.
                    String nestedError = "";
                    if ( localException.InnerException != null )
                    {
                      nestedError = localException.InnerException.Message;
                    }
                    else
                    {
                      nestedError = localException.Message;
                    }
                    MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1005", nestedError ) );
                    return "";
                  }

                  String outputFileName = pyFilePath;

                  // An empty script path and a missing script file are reported separately, and no
                  // tool call is made.
                  if ( outputFileName == String.Empty )
                  {
                    MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1000", "" ) );
                  }
                  else if ( !System.IO.File.Exists( outputFileName ) ) // should be checked by libs
                  {
                    MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1001", "" ) ); 
                  }
                  else
                  {
                    // The input file and device name values are appended. The load type
                    // parameter is passed as its description alone.
                    String args = RTTController.Instance.GetParameterDescription( RTTController.RttToolParameter.InputFileName );
                    // The generated script path and the device name are quoted, so paths and names
                    // containing blanks stay single arguments.
                    args += " \"" + outputFileName + "\"";
                    args += " " + RTTController.Instance.GetParameterDescription( RTTController.RttToolParameter.DeviceName );
                    args += " \"" + device + "\"";
                    args += " " + RTTController.Instance.GetParameterDescription( RTTController.RttToolParameter.LoadType );

                    // On success, the tool writes the result file name into bcgFile, and that
                    // becomes the return value.
                    if ( RTTController.Instance.CallRttTool( RTTController.RttTool.PythonTool, args, ref bcgFile ) )
                    {
                      // The result is stored on the generator, and an "RTTGenerate" notification
                      // is raised, the tag HandleSignalGenNotify uses to refresh the name and send
                      // the finished message.
                      bcgResult = bcgFile;
                      ( (SignalGenerator)sigGen ).BcgFileName = bcgResult;
                      // update the python script filepath of the generator root element
                      stimulusAccess.NotifySignalGeneratorChanged( sigGen, "RTTGenerate" );
                    }
                    else
                    {
                      // On tool failure, an error is reported, and the server is shut down.
                      if ( bcgResult == String.Empty )
                      {
                        MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1002", bcgFile ) );
                      }
                      else if ( !System.IO.File.Exists( bcgResult ) )
                      {
                        MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1003", bcgFile ) );
                      }
                      RTTController.Instance.ShutDownServer();
                    }
                  }
                }
                // The return value is empty unless the tool succeeded; a server that did not start
                // also yields "".
                return bcgResult;
              }
              catch ( Exception localEx )
              {
                // The inner exception's message is matched against three known exception names to
                // pick a validation, circular-reference or missing-schema error. Anything else is
                // reported as an internal error. In every case, the server is shut down.
                if ( localEx.InnerException != null
                  && localEx.InnerException.Message.Contains( Resources.NonLocalizable.Resources.STIGenerator_ValidationException_Name ) )
                {
                  StimulusException localException = new StimulusException( Errors.E_GENERATION_VALIDATIONFAILED,
                    1004, localEx.InnerException );
                  MessageAdapter.Instance.SendStimulusError( localException, false );
                }
                else if ( localEx.InnerException != null
                  && localEx.InnerException.Message.Contains( Resources.NonLocalizable.Resources.STIGenerator_CircularReferenceException_Name ) )
                {
                  StimulusException localException = new StimulusException( Errors.E_GENERATION_CIRCULAR_REFERENCE,
                    1004, localEx.InnerException );
                  MessageAdapter.Instance.SendStimulusError( localException, false );
                }
                else if ( localEx.InnerException != null
                 && localEx.InnerException.Message.Contains( Resources.NonLocalizable.Resources.STIGenerator_NoSchemaException ) )
                {
                  StimulusException localException = new StimulusException( Errors.E_GENERATION_MISSING_SCHEMA,
                    1004, localEx.InnerException );
                  MessageAdapter.Instance.SendStimulusError( localException, false );
                }
                else
                {
                  MessageAdapter.Instance.SendInternalError( "1004", localEx.ToString() );
                }
                RTTController.Instance.ShutDownServer();
                return "";
              }
            }
            else
            {
              MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1005", String.Empty ) );
              return "";
            }
          }
          else
          {
            MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1006", String.Empty ) );
            return "";
          }
        }
        catch ( StimulusException localEx )
        {
          MessageAdapter.Instance.SendMessage( new E_PYFILEGENERATEFAILED( "1007",
            IOHelper.FormatStimulusException( localEx ) ) );
          return "";
        }
        catch ( Exception ex )
        {
          MessageAdapter.Instance.SendInternalError( "1008", ex.ToString() );
          return "";
        }
      }
      return "";
    }

    /// <summary>
    /// Downloads the generator.
    /// </summary>
    /// <param name="item">the generator</param>    
    public Boolean DownLoad( IDSNavigatorItem item )
    {
      Boolean download = false;
      // The previous cursor is restored after the try block; both catch blocks fall through to
      // that point, so the wait cursor never stays.
      System.Windows.Forms.Cursor cursor = System.Windows.Forms.Cursor.Current;
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      if ( !RTTController.Instance.IsRTTInstallationCorrect )
      {
        MessageAdapter.Instance.SendMessage( new E_RTT_INSTALLATION_INCORRECT() );
      }

      try
      {
        // Exceptions from the download are turned into messages here; the automation path
        // GenerateAndDownload calls DownloadInternal without this wrapper.
        download = DownloadInternal( item );
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendStimulusError( localEx, 
          Errors.E_DOWNLOAD_FAILED, false );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1011", ex.ToString() );
      }
      System.Windows.Forms.Cursor.Current = cursor;
      return download;
    }

    private Boolean DownloadInternal( IDSNavigatorItem item )
    {
      Boolean ret = false;
      // The generator is loaded if it is not cached. It is false only when no generator can be
      // found.
      SignalGenerator sigGen = FindSignalGenForNavItem( item ) as SignalGenerator;
      if ( sigGen != null )
      {
        String deviceID;
        String deviceName = sigGen.Settings[CommonResources.IDS_Mapping_Option_Device];
        // The connection ID is refreshed from the mapped device before download, and the result is
        // not checked.
        GetDeviceID( deviceName, out deviceID );
        sigGen.DeviceConnectionID = deviceID;
        String parentName;
        // Builds the same device information as GenerateDeviceInfo, but reads the device setting
        // without checking that it exists.
        Boolean isMPChild = IsMPChild( deviceName, out parentName );
        if ( isMPChild )
        {
          String varDesc = sigGen.Settings[ CommonResources.IDS_Mapping_Option_VarDesc ];
          sigGen.AvailableDevices = this.GetMPChildPlatforms( parentName );
          sigGen.IsMPMember = true;
          String[] mpDeviceIDs = new String[ sigGen.AvailableDevices.Length ];
          for ( int i = 0; i < mpDeviceIDs.Length; i++ )
          {
            String childDeviceID;
            if ( this.GetDeviceID( sigGen.AvailableDevices[ i ], out childDeviceID ) )
            {
              mpDeviceIDs[ i ] = childDeviceID;
            }
          }
          sigGen.MPDeviceIDs = mpDeviceIDs;
        }
        else
        {
          sigGen.AvailableDevices = new String[] { deviceName };
          sigGen.IsMPMember = false;
        }
        // Exceptions from Download propagate to the caller.
        sigGen.Download();
        ret = true;
      }
      return ret;
    }

    /// <summary>
    /// Starts the selected item.
    /// </summary>
    /// <param name="item">the signal generator selected</param>
    public Boolean Start( IDSNavigatorItem item )
    {
      // True means no exception was thrown. If the generator cannot be found, StartInternal does
      // nothing and the result is still true; Stop, Pause and Continue behave the same.
      try
      {
        StartInternal( item );
        return true;
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_STARTFAILED( "1012",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1013", ex.ToString() );
      }
      return false;
    }

    private void StartInternal( IDSNavigatorItem item )
    {
      SignalGenerator sigGen = FindSignalGenForNavItem( item ) as SignalGenerator;
      if ( sigGen != null )
      {
        // StartEx is called on the concrete SignalGenerator; Stop and Pause go through the
        // interface instead.
        sigGen.StartEx();
      }
    }

    /// <summary>
    /// Stops the selected item.
    /// </summary>
    /// <param name="item">the signal generator selected</param>
    public Boolean Stop( IDSNavigatorItem item )
    {
      try
      {
        StopInternal( item );
        return true;
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_STOPFAILED( "1014",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1015", ex.ToString() );
      }
      return false;
    }

    private void StopInternal( IDSNavigatorItem item )
    {
      ISignalGenerator sigGen = FindSignalGenForNavItem( item );
      if ( sigGen != null )
      {
        sigGen.Stop();
      }
    }

    /// <summary>
    /// Pauses the selected item.
    /// </summary>
    /// <param name="item">the signal generator selected</param>
    public Boolean Pause( IDSNavigatorItem item )
    {
      try
      {
        PauseInternal( item );
        return true;
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_PAUSEFAILED( "1016",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1017", ex.ToString() );
      }
      return false;
    }

    /// <summary>
    /// Without the license feature, the call silently does nothing. A faulty installation or a
    /// state other than Online throws to the automation caller.
    /// </summary>
    internal void Continue( Int32 navID )
    {
      if ( CheckSignalEditorLicense() ) // has license, DS experiment access grnated
      {
        if ( !RTTController.Instance.IsRTTInstallationCorrect )
        {
          throw new Exception( Errors.E_RTT_INSTALLATION_INCORRECT );
        }

        if ( GlobalState != AdapterStates.Online )
        {
          throw new Exception( Errors.E_ONLINE_STATE_NEEDED );
        }

        // Start server or find out if it is already running, is done by stimulus access but after the button is used
        RTTController.Instance.StartRTTServer();

        IDSNavigatorItem item = FindNavItemByID( navID, true );
        ContinueInternal( item );
      }
    }

    public Boolean Continue( IDSNavigatorItem item )
    {
      try
      {
        ContinueInternal( item );
        return true;
      }
      catch ( StimulusException localEx )
      {
        MessageAdapter.Instance.SendMessage( new E_PAUSEFAILED( "1016",
          IOHelper.FormatStimulusException( localEx ) ) );
      }
      catch ( Exception ex )
      {
        MessageAdapter.Instance.SendInternalError( "1017", ex.ToString() );
      }
      return false;
    }

    private void ContinueInternal( IDSNavigatorItem item )
    {
      SignalGenerator sigGen = FindSignalGenForNavItem( item ) as SignalGenerator;
      if ( sigGen != null )
      {
        sigGen.Continue();
      }
    }

    private void PauseInternal( IDSNavigatorItem item )
    {
      ISignalGenerator sigGen = FindSignalGenForNavItem( item );
      if ( sigGen != null )
      {
        sigGen.Pause();
      }
    }

    /// <summary>
    /// Saves experiment information.
    /// </summary>
    internal void SaveExperimentInformation()
    {
      // Both levels are written: experiment generators first, then project sets.
      SaveSettings( true );
      SaveSettings( false );
    }

    /// <summary>
    /// Saves the settings of the experiment/project.
    /// </summary>
    /// <param name="experimentOnly">saves experiment level items if true, otherwise project level items</param>
    private void SaveSettings( Boolean experimentOnly )
    {
      IDSSerialize stream = null;
      // Without the settings service or its stream, nothing is written.
      IDSLocalExperimentSettings settings = this.GetService<IDSLocalExperimentSettings>();
      if ( settings != null )
      {
        stream = settings.Stream;
      }

      if ( stream != null )
      {
        // Opens the outer section, with the section name passed by ref.
        stream.OpenSection( ref signalEditorSection );
        try
        {          
          IDSStreamInfo streamInfo = stream as IDSStreamInfo;
          if ( streamInfo != null )
          {
            // Stamps the outer section with the version field before either inner section is
            // written.
            streamInfo.CurrentSectionVersion = version;

            if ( experimentOnly )
            {
              try
              {
                stream.OpenSection( ref signalGeneratorsSection );
                Int32 counter = 0;
                foreach ( SignalGeneratorItem item in loadedSignalGeneratorItemList )
                {
                  if ( item.IsViewOpen )
                  {
                    // Only items whose view is open are persisted, each stored as the signal set
                    // name plus the file extension. The counter increments only for written
                    // entries, so keys stay contiguous for ReadProjectExperimentInformation.
                    stream.WriteData( "File_" + counter.ToString(), item.Generator.SignalDescriptionSet.Name + Resources.NonLocalizable.Resources.SignalEditorFileExtension );
                    counter++;
                  }
                }
                // Closes the inner section; the outer section is closed further down.
                stream.CloseSection();
              }
              catch ( Exception )
              {
                // If writing fails, the inner section is closed and deleted, so no partial list
                // remains for the reader.
                stream.CloseSection();
                stream.DeleteSection( signalGeneratorsSection );
              }
            }
            else
            {
              try
              {
                stream.OpenSection( ref signalSetsSection );
                Int32 counter = 0;
                foreach ( SignalSetItem item in loadedSignalSetItemList )
                {
                  if ( item.IsViewOpen )
                  {
                    stream.WriteData( "File_" + counter.ToString(), item.SignalSet.Name + Resources.NonLocalizable.Resources.SignalEditorFileExtension );
                    counter++;
                  }
                }
                stream.CloseSection();
              }
              catch ( Exception )
              {
                stream.CloseSection();
                stream.DeleteSection( signalSetsSection );
              }
            }
          }
          stream.CloseSection();
        }
        catch ( Exception )
        {
          // Any failure at outer level deletes the whole signal editor section.
          stream.CloseSection();
          stream.DeleteSection( signalEditorSection );
        }
      }
    }

    /// <summary>
    /// Reads the settings of the experiment/project.
    /// </summary>
    /// <param name="experiment">reads experiment level items if true, otherwise project level items</param>
    /// <returns>the list of nav items that should be taken care of</returns>
    public List<IDSNavigatorItem> ReadSettings( Boolean experiment )
    {
      List<IDSNavigatorItem> navItems = new List<IDSNavigatorItem>();
      // The stored names are the element names plus extension, as written by SaveSettings.
      List<String> elementNames = ReadProjectExperimentInformation( experiment );

      IDSNavigatorItem newItem;
      foreach ( String item in elementNames )
      {
        // Each name is looked up by name and type. Names with no matching item are reported one by
        // one and skipped.
        newItem = FindNavItemByName( item, experiment );
        if ( newItem != null )
        {
          navItems.Add( newItem );
        }
        else
        {
          if ( experiment )
          {
            MessageAdapter.Instance.SendInternalError( String.Format(Errors.E_MISSING_GENERATOR_FILE, item),
            "1099" );
          }
          else
          {
            MessageAdapter.Instance.SendInternalError( String.Format( Errors.E_MISSING_SIGNALSET_FILE, item ),
            "1099" );
          }
        }
      }
      return navItems;
    }

    /// <summary>
    /// Looks for the navigator item with a given name.
    /// </summary>
    /// <param name="name">the name of the object without the extension</param>
    /// <param name="experiment">if true searches at the experimetn level for generator</param>
    /// <returns>the navigator item, else null</returns>
    private IDSNavigatorItem FindNavItemByName( String name, Boolean experiment )
    {
      IDSNavigatorItem newItem = null;
      // Relies on searchTemplateItem having been created earlier, by AdviseForProjectEvents or one
      // of the find methods. Name and Type on the shared template are overwritten, and only those
      // two are used as filters.
      searchTemplateItem.Name = name;
      if ( experiment )
      {
        searchTemplateItem.Type = signalGeneratorType;
        newItem = ActiveExperiment.GetItem( searchTemplateItem
          , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_NAME
          | (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE
          , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
      }
      else
      {
        searchTemplateItem.Type = signalSetType;
        newItem = ActiveProject.GetItem( searchTemplateItem
          , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_NAME
          | (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE
          , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
      }
      return newItem;
    }

    /// <summary>
    /// Helper function to read the list of loaded items.
    /// </summary>
    /// <param name="experiment">if true read the experiment level items</param>
    /// <returns>the list of names of loaded items to be read</returns>
    private List<String> ReadProjectExperimentInformation( Boolean experiment )
    {
      IDSSerialize stream = null;
      String sectionString = "";
      // True reads the generator list, and false reads the set list, matching the sections
      // SaveSettings writes.
      if ( experiment )
      {
        sectionString = signalGeneratorsSection;
      }
      else
      {
        sectionString = signalSetsSection;
      }

      List<String> filenames = new List<String>();
      IDSLocalExperimentSettings settings = this.GetService<IDSLocalExperimentSettings>();
      if ( settings != null )
      {
        stream = settings.Stream;
      }

      if ( stream != null )
      {
        stream.OpenSection( ref signalEditorSection );
        try
        {
          IDSStreamInfo streamInfo = stream as IDSStreamInfo;
          if ( streamInfo != null )
          {
            try
            {
              Int32 version = streamInfo.CurrentSectionVersion;

              stream.OpenSection( ref sectionString );
              Int32 counter = 0;
              // Keys are read as File_0, File_1 and so on, until one is missing or not a string. A
              // gap stops the read; with File_0 and File_2 only, one name is returned.
              // SaveSettings numbers its keys without gaps.
              while ( true )
              {
                String keyString = "File_" + counter.ToString();

                Object data = null;
                stream.ReadData( ref keyString, out data );
                String value = data as String;
                if ( value == null )
                {
                  break;
                }

                filenames.Add( value );
                counter++;
              }
              stream.CloseSection();
            }
            catch ( Exception )
            {
              stream.CloseSection();
              // A read failure deletes the inner section, so the next read starts empty.
              stream.DeleteSection( sectionString );
            }
          }
          stream.CloseSection();
        }
        catch ( Exception )
        {
          stream.CloseSection();
          stream.DeleteSection( signalEditorSection );
        }
      }
      return filenames;
    }

    /// <summary>
    /// Checks if there are mappings online that are to an MP platform. Has to be re-done if target device is changed.
    /// </summary>
    /// <param name="signalGenItem"></param>
    /// <returns></returns>
    public Boolean HasItemMPMapping( IDSNavigatorItem signalGenItem )
    {
      // The generator is loaded if needed; an item with no generator, or a generator with an empty
      // device name, gives false.
      SignalGenerator sigGen = FindSignalGenForNavItem( signalGenItem ) as SignalGenerator;
      if ( sigGen != null )
      {
        if ( sigGen.DeviceName == String.Empty )
        {
          return false;
        }
        return IsMPItem( sigGen.DeviceName );
      }
      return false;
    }

    /// <summary>
    /// Check the project tree, if the deviceName (must be unique) is available on experiment level.
    /// </summary>
    /// <param name="deviceName"></param>
    /// <returns></returns>
    private Boolean IsMPItem( String deviceName )
    {
      // The result is true when no item of the given type and device name exists in the
      // experiment, and false when one does.
      IDSNavigatorItem filterItem = CreateNavigatorItem();
      filterItem.Type = 6;// Microprocessor
      filterItem.Name = deviceName;// device name
      IDSNavigatorItem newItem = ActiveExperiment.GetItem( filterItem
        , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_NAME
        | (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE
        , (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );
      if ( newItem == null )
      {
        return true;
      }
      return false;
    }
    #endregion

    #region html communication

    /// <summary>
    /// To communicate with the HTML from ControlDesk.
    /// </summary>
    /// <param name="navID">the navigation item to get to</param>
    /// <returns>the cached SignalGenerator </returns>
    internal SignalGenerator GetSignalGeneratorByNavItemID( int navID )
    {
      // Generators are found in the experiment tree and are loaded if not cached.
      IDSNavigatorItem item = FindNavItemByID( navID, true );
      return FindSignalGenForNavItem( item ) as SignalGenerator;
    }

    internal SignalDescriptionSet GetSignalDescriptionSetByNavItemID( int navID )
    {
      IDSNavigatorItem item = FindNavItemByID( navID, false );
      // Sets are found in the project tree and are loaded if not cached.
      return FindSignalSetForNavItem( item, false ) as SignalDescriptionSet;
    }

    /// <summary>
    /// Returns the UniqueIDs of all generator items under the experiment's "SignalEditor" root.
    /// Without an experiment or that root, the list is empty.
    /// </summary>
    internal List<Int32> GetSignalGeneratorsFromCurrentExperiment()
    {
      List<Int32> sigGens = new List<int>();
      if ( ActiveExperiment != null )
      {
        IDSNavigatorItem4 container = ActiveExperiment.GetRootItem( "SignalEditor", String.Empty ) as IDSNavigatorItem4;
        if ( container != null )
        {
          IDSNavigatorItem filterItem = CreateNavigatorItem();
          filterItem.Type = signalGeneratorType;
          IDSNavigatorItems sigGenItems = container.GetItems( filterItem,
            (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE,
            (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );

          if ( sigGenItems != null && sigGenItems.Count > 0 )
          {
            // The foreach casts each item to IDSNavigatorItem3, so an item of another kind would
            // throw here.
            foreach ( IDSNavigatorItem3 item in sigGenItems )
            {
              sigGens.Add( item.UniqueID );
            }
          }
        }
      }
      return sigGens;
    }

    /// <summary>
    /// Searches the active project's "SignalEditor" root for set items and returns their UniqueIDs.
    /// </summary>
    internal List<Int32> GetSignalDescriptionSetsFromCurrentExperiment()
    {
      List<Int32> sigSetIDs = new List<int>();
      if ( ActiveProject != null )
      {
        IDSNavigatorItem4 container = ActiveProject.GetRootItem( "SignalEditor", String.Empty ) as IDSNavigatorItem4;
        if ( container != null )
        {
          IDSNavigatorItem filterItem = CreateNavigatorItem();
          filterItem.Type = signalSetType;
          IDSNavigatorItems sigSetItems = container.GetItems( filterItem,
            (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE,
            (Int32)torneTec.ProjectExperimentInternalLib5.DS2XTypes.GetIconModeEnum.DS2X_GIM_NONE );

          if ( sigSetItems != null && sigSetItems.Count > 0 )
          {
            foreach ( IDSNavigatorItem3 item in sigSetItems )
            {
              sigSetIDs.Add( item.UniqueID );
            }
          }
        }
      }
      return sigSetIDs;
    }
    #endregion

    #region html communication helper
    internal void GenerateAndDownload( int navID )
    {
      if ( CheckSignalEditorLicense() )
      {
        if ( !RTTController.Instance.IsRTTInstallationCorrect )
        {
          throw new Exception( Errors.E_RTT_INSTALLATION_INCORRECT );
        }

        // Automation commands require the adapter state to be Online. Any other global state is
        // rejected with the online-state error.
        if ( GlobalState != AdapterStates.Online )
        {
          throw new Exception( Errors.E_ONLINE_STATE_NEEDED );
        }

        IDSNavigatorItem item = FindNavItemByID( navID, true );
        // Generation runs even when it fails. The event carries its result, which may be "", and
        // the download runs afterwards in any case.
        String generationResult = Generate( item );
        if ( OnAutomationGenerateSign != null )
        {
          OnAutomationGenerateSign( item, new object[] { generationResult } );
        }
        // The download result is not checked; exceptions from it reach the automation caller.
        DownloadInternal( item );
      }
    }

    internal void Start( Int32 navID )
    {
      if ( CheckSignalEditorLicense() )
      {
        if ( !RTTController.Instance.IsRTTInstallationCorrect )
        {
          throw new Exception( Errors.E_RTT_INSTALLATION_INCORRECT );
        }

        if ( GlobalState != AdapterStates.Online )
        {
          throw new Exception( Errors.E_ONLINE_STATE_NEEDED );
        }
        // An ID that cannot be found in the experiment leaves item null; the find then returns
        // null, and nothing is started.
        IDSNavigatorItem item = FindNavItemByID( navID, true );
        StartInternal( item );
      }
    }

    internal void Stop( Int32 navID )
    {
      if ( CheckSignalEditorLicense() )
      {
        if ( !RTTController.Instance.IsRTTInstallationCorrect )
        {
          throw new Exception( Errors.E_RTT_INSTALLATION_INCORRECT );
        }

        if ( GlobalState != AdapterStates.Online )
        {
          throw new Exception( Errors.E_ONLINE_STATE_NEEDED );
        }

        // Stop follows the same checks as Start; unlike Pause and Continue, it does not start the
        // server first.
        IDSNavigatorItem item = FindNavItemByID( navID, true );
        StopInternal( item );
      }
    }

    internal void Pause( Int32 navID )
    {
      if ( CheckSignalEditorLicense() ) // has license, DS experiment access grnated
      {
        if ( !RTTController.Instance.IsRTTInstallationCorrect )
        {
          throw new Exception( Errors.E_RTT_INSTALLATION_INCORRECT );
        }

        if ( GlobalState != AdapterStates.Online )
        {
          throw new Exception( Errors.E_ONLINE_STATE_NEEDED );
        }

        // Start server or find out if it is already running, is done by stimulus access but after the button is used
        RTTController.Instance.StartRTTServer();

        IDSNavigatorItem item = FindNavItemByID( navID, true );
        PauseInternal( item );
      }
    }

    /// <summary>
    /// No license or state checks are made here. A missing item or generator surfaces to the caller
    /// as an exception.
    /// </summary>
    internal SignalGeneratorState GetState( Int32 navID )
    {
      IDSNavigatorItem item = FindNavItemByID( navID, true );
      ISignalGenerator generator = FindSignalGenForNavItem( item );
      return generator.State;
    }

    /// <summary>
    /// Imports a signal generator for use from html side.
    /// </summary>
    /// <param name="fileName">the file name</param>
    /// <returns>the name of the generator</returns>
    internal String ImportGenerator( String fileName )
    {
      // With read-only handling enabled, imports, saves, removals, renames, mapping resets and
      // platform changes from automation are rejected.
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      String genName = "";
      if ( ActiveExperiment != null )
      {
        IDSNavigatorItem4 container = ActiveExperiment.GetRootItem( "SignalEditor", String.Empty ) as IDSNavigatorItem4;
        if ( container != null )
        {
          // The import's result is not checked; on failure, the returned name stays empty.
          ImportElementItem( container, fileName, true, out genName );
        }
      }
      return genName;
    }

    internal String ImportSignalDescriptionSet( String fileName )
    {
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      String sigSetName = "";

      if ( ActiveProject != null )
      {
        // Sets are imported into the project's "SignalEditor" root, generators into the
        // experiment's.
        IDSNavigatorItem4 container = ActiveProject.GetRootItem( "SignalEditor", String.Empty ) as IDSNavigatorItem4;
        if ( container != null )
        {
          ImportElementItem( container, fileName, true, out sigSetName );
        }
      }
      return sigSetName;
    }

    internal void Close( Int32 navID, Boolean isGenerator, Boolean save )
    {
      IDSNavigatorItem item = FindNavItemByID( navID, isGenerator );
      // The close is carried out by the event's subscriber; with no subscriber, invoking the null
      // event throws.
      OnAutomationCloseItem( item, save );
    }

    internal void Open( Int32 navID, Boolean isGenerator )
    {
      IDSNavigatorItem item = FindNavItemByID( navID, isGenerator );
      // Opening is left to the subscriber of OnOpenNavigatorItem, invoked with false.
      OnOpenNavigatorItem( item, false );
    }

    internal void Save( Int32 navID, Boolean isGenerator )
    {
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      if ( CheckSignalEditorLicense() )
      {
        // The save result is not reported back to the automation caller.
        IDSNavigatorItem item = FindNavItemByID( navID, isGenerator );
        SaveElementItem( item );
      }
    }

    internal void Export( Int32 navID, Boolean isGenerator, String newFileName )
    {
      // No feature or license checks are made here. The save result is ignored, and the file is
      // then copied with overwrite; copy errors propagate to the caller.
      IDSNavigatorItem item = FindNavItemByID( navID, isGenerator );
      SaveElementItem( item );

      String sourceFileName = System.IO.Path.Combine( item.StoragePath, item.Name );
      System.IO.File.Copy( sourceFileName, newFileName, true );
    }

    internal void Remove( Int32 navID, Boolean isGenerator, Boolean removeFromHardDisk )
    {
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      if ( CheckSignalEditorLicense() )
      {
        IDSNavigatorItem item = FindNavItemByID( navID, isGenerator );
        // The file path is taken before the item is removed, so it can still be deleted
        // afterwards.
        String fileName = Path.Combine( item.StoragePath, item.Name );
        if ( isGenerator )
        {
          // destroy mapping
          ISignalGenerator sigGen = FindSignalGenForNavItem( item );
          if ( sigGen != null )
          {
            // The generator is destroyed on the target before its cache entry and navigator item
            // go away.
            sigGen.DestroyOnTarget();
          }
        }
        // Drops the cache entry, deletes the temp folder and disconnects events; the lines below
        // then remove the item from its tree.
        RemoveItem( item );
        if ( isGenerator )
        {
          ActiveExperiment.RemoveItem( item );
        }
        else
        {
          ActiveProject.RemoveItem( item );
        }
        if ( removeFromHardDisk )
        {
          // The file on disk is deleted only when removeFromHardDisk is set.
          File.Delete( fileName );
        }
        item = null;
      }
    }

    internal void Rename( Int32 navID, Boolean isGenerator, String name )
    {
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      IDSNavigatorItem item = FindNavItemByID( navID, isGenerator );
      
      // take care of file extension
      if ( !name.EndsWith( Resources.NonLocalizable.Resources.SignalEditorFileExtension ) )
      {
        // The extension is appended before all checks, so the length checks below include it.
        name += Resources.NonLocalizable.Resources.SignalEditorFileExtension;
      }

      String newPath = item.StoragePath;
      newPath += System.IO.Path.DirectorySeparatorChar;
      newPath += name;
      // The checks run in order: existing file, blanks, invalid file-name and path characters,
      // minimum length, then total length. The first failure throws with its message.
      if ( File.Exists( newPath ) )
      {
        throw new Exception( "File already exists." );
      }
      if ( name.Contains( " " ) )
      {
        throw new Exception( "Do not use blanks." );
      }
      if ( name.IndexOfAny( System.IO.Path.GetInvalidFileNameChars() ) != -1 )
      {
        throw new Exception( "New name contains invalid chars. Do not use one of: " +
          new string( System.IO.Path.GetInvalidFileNameChars() ) );
      }
      if ( name.IndexOfAny( System.IO.Path.GetInvalidPathChars() ) != -1 )
      {
        throw new Exception( "New name contains invalid chars. Do not use one of: " +
          new string( System.IO.Path.GetInvalidPathChars() ) );
      }
      // The length counts the appended extension, so the limit applies to the name together with
      // its extension.
      if ( name.Length < 5 )
      {
        throw new Exception( "File is to short. Please use more than one character." );
      }
      // newPath already ends with name, so name is counted twice; for example, a 200-character
      // path with a 30-character name gives 200 + 30 + 2 = 232, which passes.
      if ( ( newPath.Length + name.Length + 2 ) > 255 )
      {
        throw new Exception( "Name is to long." );
      }

      // The rename itself is done by the event's subscriber; this method only validates and
      // forwards the final name.
      OnAutomationRenameItem( item, new object[] { name } );
    }

    /// <summary>
    /// Set the mapping for a given symbol name in the signal generator.
    /// </summary>
    /// <param name="hilapiGenerator">the signal generator</param>
    /// <param name="symbolName">the symbol name</param>
    /// <param name="variableObj">the variable obj of control desk</param>
    /// <param name="newSymbolName">the symbol name after the mapping</param>
    internal Boolean SetMapping( SignalGenerator hilapiGenerator, String symbolName, Object variableObj, out String newSymbolName )
    {
      // The result starts true. It is then set by the lookup of the variable object and, when a
      // variable description is already stored, by comparing it with the variable's own
      // description.
      Boolean ret = true;
      Object variableObject = null;

      String variableId = null;
      String variableName;
      String projectPath = null;
      String orgDevice = null;
      String orgVarDesc = null;
      newSymbolName = symbolName;

      // search match, variableObj can be string.empty!
      Boolean removeMapping = true;
      // An empty or null variable object means the symbol is being unmapped. removeMapping stays
      // true, and only the previous pair is removed.
      if ( variableObj != null && (String)variableObj != String.Empty )
      {
        // The data adapter splits the host's variable object into its ID, name, project path,
        // device and variable description.
        ret = this.services.DataAdapter.GetRequiredInfoFromVariableObj( variableObj, out variableObject, out variableId,
          out variableName, out projectPath, out orgDevice, out orgVarDesc );
        removeMapping = false;
      }

      // VarDesc check
      String providedVarDesc = hilapiGenerator.Settings.GetByName( CommonResources.IDS_Mapping_Option_VarDesc );
      String providedDevice = hilapiGenerator.Settings.GetByName( CommonResources.IDS_Mapping_Option_Device );
      Boolean oldMapping = false;
      if ( !removeMapping && !String.IsNullOrEmpty( providedVarDesc ) )
      {
        ret = oldMapping = ( providedVarDesc == orgVarDesc );
      }
      if ( !ret ) // do not allow change of var desc! might be critical if name dups are allowed for multiple platfrom projects
      {
        return false;
      }

      // delete previous pair
      if ( ( (Dictionary<String, String>)hilapiGenerator.Mapping ).ContainsKey( symbolName ) )
      {
        // The old pair is removed first, so a remap or an unmap never leaves a stale path for the
        // symbol.
        hilapiGenerator.Mapping.Remove( symbolName );
      }

      // set new mapping
      if ( hilapiGenerator.SignalDescriptionSet.Contains( symbolName ) )
      {
        // The symbol's description gets the variable and its ID, and it may be renamed by variable
        // macros. symbolName then carries the new name as the mapping key.
        IDSSignalDescription item = hilapiGenerator.SignalDescriptionSet.GetByName( symbolName ) as IDSSignalDescription;
        item.MappedVariable = variableObject; // required
        item.MappedVariableID = variableId; // must be, otherwise hmi won't show mapping
        services.Data.UpdateSignalNameByVariableMacros( item );// update name depending on macros
        symbolName = item.Name;
      }
      // A path is stored only for a real mapping; an unmap leaves projectPath null, so no pair is
      // added.
      if ( !String.IsNullOrEmpty( projectPath ) )
      {
        hilapiGenerator.Mapping.Add( symbolName, projectPath );
      }
      
      // update device info
      if ( !oldMapping && !removeMapping )
      {
        // Device and variable description are written only for a new mapping on a generator that
        // had no matching variable description yet.
        hilapiGenerator.Settings.Add( CommonResources.IDS_Mapping_Option_Device, orgDevice );
        hilapiGenerator.Settings.Add( CommonResources.IDS_Mapping_Option_VarDesc, orgVarDesc );
      }
      newSymbolName = symbolName;
      // The "EndMapping" notification refreshes the display name and device data through
      // HandleSignalGenNotify.
      CallHandleSignalGen( hilapiGenerator, "EndMapping" );
      return ret;
    }

    /// <summary>
    /// Resets complete mapping for a signal generator.
    /// </summary>
    /// <param name="signalGenerator">the signal generator</param>
    internal void ResetMapping( SignalGenerator signalGenerator )
    {
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      IDSSignalGenerator localSignalGenerator = signalGenerator;
      if ( localSignalGenerator != null )
      {
        // signal handling
        foreach ( IDSSignalDescription signalDescription in ( (ISignalGenerator)localSignalGenerator ).SignalDescriptionSet )
        {
          // Every description loses both its mapped variable and its ID.
          signalDescription.MappedVariable = null;
          signalDescription.MappedVariableID = null;
        }

        // reset to null
        StimulusAccess.GetMappingOptions( (ISignalGenerator)localSignalGenerator ).RemoveAll();
      }
      ( (ISignalGenerator)localSignalGenerator ).Assignments.Clear();
      // After the mapping options are removed, the "EndMapping" notification sees no device, so
      // the bracket and all device fields are cleared.
      CallHandleSignalGen( signalGenerator, "EndMapping" );
    }

    /// <summary>
    /// Gets the mapping for a given symbol.
    /// </summary>
    /// <param name="signalGenerator">the generator</param>
    /// <param name="symbolName">the symbol name</param>
    /// <param name="variableID">the CD id</param>    
    /// <returns>true if there is a mapping</returns>
    internal Boolean GetMapping( SignalGenerator signalGenerator, String symbolName, out String variableID  )
    {
      // Three sources are tried in order: the description's mapped ID, the stored path turned into
      // an ID, and the raw stored value. The first non-empty one wins.
      variableID = "";
      Boolean returnVal = false;

      // get the signal info first
      IDictionary<string, string> mapping = signalGenerator.Assignments;

      // depends on variable mapping if is stored in the signal, it should be that
      if ( signalGenerator.SignalDescriptionSet.Contains( symbolName ) )
      {
        // A non-empty MappedVariableID on the description ends the search.
        IDSSignalDescription sigDesc = signalGenerator.SignalDescriptionSet.GetByName( symbolName ) as IDSSignalDescription;
        if ( sigDesc != null )
        {
          variableID = sigDesc.MappedVariableID;
          returnVal = !String.IsNullOrEmpty( variableID );
        }
      }

      // if not, map old way
      if ( !returnVal && mapping.ContainsKey( symbolName ) )
      {
        // GetVariableIDFromPath returns "" only for an empty path, so this step fails only when
        // the stored path is empty.
        variableID = GetVariableIDFromPath( mapping[ symbolName ], signalGenerator.DeviceName );
        returnVal = !String.IsNullOrEmpty( variableID );
      }

      // The last step returns true even when the stored value is empty; for example, an empty
      // stored path gives true and "".
      String foundMapping;
      if ( !returnVal && mapping.TryGetValue( symbolName, out foundMapping ) )
      {
        variableID = foundMapping;
        returnVal = true;
      }

      return returnVal;
    }

    /// <summary>
    /// Set the target platform for the mapping.
    /// </summary>
    /// <param name="signalGenerator">the sig gen</param>
    /// <param name="platformName">the platform name</param>
    internal void SetConnectedPlatform( SignalGenerator signalGenerator, String platformName )
    {
      if ( CheckFeatureReadOnlyHandling() )
      {
        throw new System.InvalidOperationException( torneTec.Common.ManagedResources.Resource.InvalidOperation );
      }

      // An existing device is removed before the new platform name is added.
      String oldDevice = signalGenerator.Settings.GetByName( CommonResources.IDS_Mapping_Option_Device );
      if ( !String.IsNullOrEmpty( oldDevice ) )
      {
        signalGenerator.Settings.Remove( CommonResources.IDS_Mapping_Option_Device );
      }
      signalGenerator.Settings.Add( CommonResources.IDS_Mapping_Option_Device, platformName );
      // The notification rebuilds the display name and device data for the new platform.
      CallHandleSignalGen( signalGenerator, "EndMapping" );
    }
    #endregion

    #region helpmethods
    
    /// <summary>
    /// Get the service from object platform access
    /// </summary>
    public IExperimentPlatformAccess PlatformAccess
    {
      get
      {
        // Fetched lazily through the shared instance. A null result is not cached, so the lookup
        // is tried again on the next access.
        if ( this.platformAccess == null )
        {
          this.platformAccess = Instance.GetService<IExperimentPlatformAccess>();
        }
        return this.platformAccess;
      }
    }

    /// <summary>
    /// depending on a device the correct variable description is returned.
    /// </summary>
    /// <param name="deviceName">the device name</param>
    /// <param name="mpDevice">true if the device is an MP child</param>
    /// <param name="mpPrefix">the prefix of the MP child</param>
    /// <returns>the variable description name (use later for orb.Find)</returns>
    internal String GetVariableDescriptionNameByDevice( String deviceName, out Boolean mpDevice, out String mpPrefix )
    {
      // The defaults are used when no platform access or platform is available: not a child, an
      // empty prefix, and an empty name.
      mpDevice = false;
      mpPrefix = "";
      String parentName = "";
      String varDescriptionName = "";

      if ( PlatformAccess != null )
      {
        // parentName is filled only for a multiprocessor child and is used below to look up the
        // parent.
        mpDevice = IsMPChild( deviceName, out parentName );

        IPlatformObject platform = PlatformAccess.GetPlatform( deviceName );
        if ( platform != null )
        {
          IPlatformInformation platformInformation = platform as IPlatformInformation;
          if ( platformInformation != null )
          {
            varDescriptionName = platformInformation.GetPlatformInformation( PlatformInformation.POCCurrentVarDescName ) as String;
            if ( mpDevice )
            {
              // The prefix is the description name up to its first "." plus "/"; for example,
              // "core1.x" gives "core1/".
              mpPrefix = varDescriptionName.Substring( 0, varDescriptionName.IndexOf( "." ) ) + "/";
              // For a child, the parent's current variable description name is returned instead of
              // the child's.
              IPlatformObject parentPlatform = PlatformAccess.GetPlatform( parentName );
              if ( parentPlatform != null )
              {
                IPlatformInformation parentPlatformInformation = parentPlatform as IPlatformInformation;
                if ( parentPlatformInformation != null )
                {
                  varDescriptionName = parentPlatformInformation.GetPlatformInformation( PlatformInformation.POCCurrentVarDescName ) as String;
                }
              }
            }
          }
        }
      }
      return varDescriptionName;
    }

    /// <summary>
    /// Gets the platforms for the change platform dialog. First is location is checked and then if the
    /// selected platform is an MP child.
    /// </summary>
    /// <param name="currentPlatformName">the current platform path</param>
    /// <param name="mpParentPlatformName">the mp parent platform name</param>
    /// <returns>the list of platforms that are available</returns>
    internal List<String> GetPlatformsForChangePlatform( String currentPlatformName, out String mpParentPlatformName )
    {
      // Only the out parent name comes from the child check. When the current platform exists, the
      // experiment names of all experiment-scope platforms are returned; otherwise the list is
      // empty.
      List<String> platforms = new List<string>();

      IPlatformObject platform = PlatformAccess.GetPlatform( currentPlatformName );
      Boolean isMPChild = this.IsMPChild( currentPlatformName, out mpParentPlatformName );

      if ( platform != null )
      {
        IEnumerable<IPlatformObject> platformList = PlatformAccess.GetPlatforms( ExperimentPlatformAccessScope.Scope_Experiment );
        if ( platformList != null )
        {
          foreach ( IPlatformObject platformObject in platformList )
          {
            platforms.Add( platformObject.PoExperimentName );
          }
        }
      }

      return platforms;
    }

    /// <summary>
    /// Checks the mappings. Then invalids data is cleared, all other data change to new device.
    /// </summary>
    /// <param name="signalGenerator">the signal generator</param>
    /// <param name="targetPlatformName">the target platform name</param>
    /// <returns>the list of invalid mappings</returns>
    public List<String> CheckMapping( IDSSignalGenerator signalGenerator, String targetPlatformName )
    {
      String variableID = "";
      List<String> invalids = new List<string>();

      String parentName = "";
      Boolean isMPChild = this.IsMPChild( signalGenerator.DeviceName, out parentName );
      // Each assignment's path is turned into an ID for the target platform. Keys whose ID has no
      // variable object in the data adapter are returned as invalid.
      foreach ( KeyValuePair<String, String> mapping in ( (ISignalGenerator)signalGenerator ).Assignments )
      {
        variableID = this.GetVariableIDFromPath( mapping.Value, targetPlatformName );
        if ( this.services.DataAdapter.GetVariableObjectByID( variableID ) == null )
        {
          invalids.Add( mapping.Key );
        }
      }

      return invalids;
    }

    /// <summary>
    /// Get the platform name by the processor name. Search in the current variable description.
    /// </summary>
    /// <param name="mpPlatformName"></param>
    /// <param name="processorName"></param>
    /// <returns></returns>
    private String GetMPChildPlatformNameByProcessorName( String mpPlatformName, String processorName )
    {
      // Each child's description name is cut at its first "." and compared with the processor
      // name. The first match's experiment name is returned, and "" if none matches or the
      // platform is not a multiprocessor.
      IMultiprocessorPlatform mpPlatform = PlatformAccess.GetPlatform( mpPlatformName ) as IMultiprocessorPlatform;
      if ( mpPlatform != null )
      {
        foreach ( ICommonPlatform platform in mpPlatform.Platforms )
        {
          IPlatformInformation platformInformation = platform as IPlatformInformation;
          if ( platformInformation != null )
          {
            String vd = platformInformation.GetPlatformInformation( PlatformInformation.POCCurrentVarDescName ) as String;
            vd = vd.Substring( 0, vd.IndexOf( "." ) );
            if ( vd == processorName )
            {
              return ( (IPlatformObject)platform ).PoExperimentName;
            }
          }
        }
      }
      return "";
    }

    /// <summary>
    /// get all the platform informations.
    /// </summary>
    /// <param name="platformName"></param>
    /// <param name="platformType"></param>
    /// <param name="activeVariableDescriptionName"></param>
    /// <param name="isMPSystem"></param>
    /// <returns></returns>
    internal Boolean GetPlatformInformation(
      String platformName,
      out String platformType,
      out String activeVariableDescriptionName,
      out Boolean isMPSystem )
    {
      platformType = "";
      activeVariableDescriptionName = "";
      isMPSystem = false;

      IPlatformObject platform = PlatformAccess.GetPlatform( platformName );
      if ( platform != null )
      {
        // A platform counts as a multiprocessor system when it is a TriCoreBoard or implements
        // IMultiprocessorPlatform.
        isMPSystem = platform.ProvidedPlatformType == torneTec.PlatformManagement.Automation.PlatformType.POTTriCoreBoard ||
          platform is IMultiprocessorPlatform;
        platformType = platform.ProvidedPlatformType.ToString();
        activeVariableDescriptionName = ( (IPlatformInformation)platform ).GetPlatformInformation( PlatformInformation.POCCurrentVarDescName ) as String;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Looks the platform by the processor name for MP systems.
    /// </summary>
    /// <param name="variablePath"></param>
    /// <param name="platformName"></param>
    /// <param name="platformType"></param>
    /// <param name="activeVariableDescriptionName"></param>
    /// <param name="isMPChildSystem"></param>
    /// <param name="mpChildPlatformName"></param>
    /// <returns></returns>
    internal Boolean GetChildPlatformInformationByVariablePath(
      String variablePath,
      String platformName,
      out String platformType,
      out String activeVariableDescriptionName,
      out Boolean isMPChildSystem,
      out String mpChildPlatformName )
    {
      platformType = "";
      activeVariableDescriptionName = "";
      isMPChildSystem = false;
      mpChildPlatformName = "";

      IPlatformObject platform = PlatformAccess.GetPlatform( platformName );

      if ( platform != null )
      {
        // For a TriCoreBoard, the processor name is the path text before its first "/", and the
        // matching child supplies the type and description name.
        if ( platform.ProvidedPlatformType == torneTec.PlatformManagement.Automation.PlatformType.POTTriCoreBoard )
        {         
          // get processor name
          mpChildPlatformName = GetMPChildPlatformNameByProcessorName( platformName, 
            variablePath.Substring( 0, variablePath.IndexOf( "/" ) ) );
          // The flag is set before the child is checked, so a child that cannot be found returns
          // false with isMPChildSystem true.
          isMPChildSystem = true;
          IPlatformObject mpChildPlatform = PlatformAccess.GetPlatform( mpChildPlatformName );
          if ( mpChildPlatform != null )
          {
            platformType = mpChildPlatform.ProvidedPlatformType.ToString();
            activeVariableDescriptionName = ( (IPlatformInformation)mpChildPlatform ).GetPlatformInformation( PlatformInformation.POCCurrentVarDescName ) as String;
            return true;
          }
        }
        else
        {
          // Any other platform supplies its own type and description name directly.
          platformType = platform.ProvidedPlatformType.ToString();
          activeVariableDescriptionName = ( (IPlatformInformation)platform ).GetPlatformInformation( PlatformInformation.POCCurrentVarDescName ) as String;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Gets the names of all MP childs.
    /// </summary>
    /// <param name="mpPlatformName"></param>
    /// <returns></returns>
    internal List<String> GetMPChildPlatformsList( String mpPlatformName )
    {
      List<String> names = new List<string>();
      if ( PlatformAccess != null )
      {
        // A platform that is not a multiprocessor gives an empty list.
        IMultiprocessorPlatform mpPlatform = PlatformAccess.GetPlatform( mpPlatformName ) as IMultiprocessorPlatform;
        if ( mpPlatform != null )
        {
          foreach ( IPlatformObject platform in mpPlatform.Platforms )
          {
            names.Add( platform.PoExperimentName );
          }
        }
      }
      return names;
    }

    /// <summary>
    /// Gets the names of all MP childs as array.
    /// </summary>
    /// <param name="mpParentName"></param>
    /// <returns></returns>
    private String[] GetMPChildPlatforms( String mpParentName )
    {
      return GetMPChildPlatformsList( mpParentName ).ToArray();
    }

    #region get var id from variable path
    /// <summary>
    /// Create the variable id from device and variable path.
    /// </summary>
    /// <param name="variablePath"></param>
    /// <param name="deviceName"></param>
    /// <returns></returns>
    internal String GetVariableIDFromPath( String variablePath, String deviceName )
    {
      if ( String.IsNullOrEmpty( variablePath ) )
      {
        return "";
      }

      // Overwritten straight away by IsMPChild, which sets parentName to deviceName when the
      // device is not a child.
      String parentName = deviceName; // if no MP is used
      Boolean isMPPlatform = this.IsMPPlatform( deviceName );
      Boolean isMPChild = this.IsMPChild( deviceName, out parentName );

      if ( isMPPlatform || isMPChild )
      {
        // 1st part of variable path shows us the processor/platform name, search the platform by that name and th variable too
        Int32 pathSepIndex = variablePath.IndexOf( "/" );
        String processorName = variablePath.Substring( 0, pathSepIndex );
        String newDeviceName = this.GetMPChildPlatformNameByProcessorName( parentName, processorName );
        if ( !String.IsNullOrEmpty( newDeviceName ) )
        {
          // the rest of the string is for search
          return newDeviceName + "()://" + 
            variablePath.Substring( pathSepIndex + 1 );
        }
      }
      // Without a matching child, the device name is kept, and the full path is used, for example
      // "MP()://cpu1/Model/x".
      return deviceName + "()://" + variablePath;
    }

    /// <summary>
    /// Checks if the platform is an MP platform.
    /// </summary>
    /// <param name="platformName"></param>
    /// <returns></returns>
    private Boolean IsMPPlatform( String platformName )
    {
      IPlatformObject platform = PlatformAccess.GetPlatform( platformName );
      if ( platform != null )
      {
        // The result is true for a TriCoreBoard, through either branch, or a MicroHIL platform,
        // and false otherwise or when the platform is unknown.
        if ( ( platform is IMultiprocessorPlatform &&
          platform.ProvidedPlatformType == torneTec.PlatformManagement.Automation.PlatformType.POTTriCoreBoard ) ||
          platform.ProvidedPlatformType == torneTec.PlatformManagement.Automation.PlatformType.POTMicroHIL )
        {
          return true;
        }
        else
        {
          return ( platform.ProvidedPlatformType == torneTec.PlatformManagement.Automation.PlatformType.POTTriCoreBoard );
        }
      }
      return false;
    }
    #endregion get var id from variable path

    #region MP Info

    /// <summary>
    /// Checks if the device name is a child of a MP parent.
    /// </summary>
    /// <param name="deviceName"></param>
    /// <param name="parentName"></param>
    /// <returns></returns>
    internal Boolean IsMPChild( String deviceName, out String parentName )
    {
      // Defaults to deviceName, so callers get the device itself as the parent when it is no
      // child.
      parentName = deviceName;
      if ( PlatformAccess != null )
      {
        // all possible experiment platforms
        IEnumerable<IPlatformObject> platforms = PlatformAccess.GetPlatforms( ExperimentPlatformAccessScope.Scope_Experiment );
        foreach ( IPlatformObject platform in platforms )
        {
          // A direct match at experiment level ends the search as "not a child"; only the
          // children of platforms earlier in the list have been examined by then.
          if ( platform.PoExperimentName == deviceName )
          {
            // A device listed directly at experiment level is not a child, and the search stops
            // there.
            return false;
          }

          // Only multiprocessor platforms are searched for the device among their children.
          IMultiprocessorPlatform mpPlatform = platform as IMultiprocessorPlatform;
          if ( mpPlatform != null )
          {
            foreach ( IPlatformObject childPlatform in mpPlatform.Platforms )
            {
              if ( childPlatform.PoExperimentName == deviceName )
              {
                parentName = platform.PoExperimentName;
                return true;
              }
            }
          }
        }
      }
      return false;
    }
    #endregion
    #endregion

    #region license / feature handling

    /// <summary>
    /// License check
    /// </summary>
    /// <param name="featureKey"></param>
    /// <returns></returns>
    private Boolean CheckFeature( String featureKey )
    {
      // The feature manager is fetched once and then reused. If the service is missing, the call
      // below throws.
      if ( featureManager == null )
      {
        featureManager = this.GetService<torneTec.Common.FeatureManager.IDSFeatureManager>();
      }
      return featureManager.IsFeatureEnabled( featureKey );
    }
    public Boolean CheckFeatureReadOnlyHandling()
    {
      return CheckFeature( "SignalEditor.ReadOnlySignalHandling" ); // works only in a single app process, where adapters are only.
    }

    public Boolean CheckFeatureFullHandling()
    {
      return CheckFeature( "SignalEditor.FullSignalHandling" ); // works only in a single app process, where adapters are only.
    }

    /// <summary>
    /// The license is checked through a feature key; automation commands do nothing when it is
    /// absent.
    /// </summary>
    public Boolean CheckSignalEditorLicense()
    {
      return CheckFeature( "SignalEditor.SignalEditorLicensePresent" );
    }
    #endregion

    #region help support
    public void DisplayHelp( Int32 helpID, Int32 hwnd )
    {
      // The help manager is fetched once and then reused. Help is shown in context mode for the
      // given ID and window handle.
      if ( helpManager == null )
      {
        helpManager = this.GetService<IHelpManager>();
      }
      helpManager.DisplayHelp( String.Empty, helpID, HelpCommands.HELP_CONTEXT, hwnd );
    }
    #endregion
  }
}
