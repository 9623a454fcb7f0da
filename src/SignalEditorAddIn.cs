using System;
using System.IO;

using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
  /// <summary>
  /// The add-in of the signal editor. The host calls Connect when it loads the plug-in and
  /// Disconnect when it unloads it. The automation entry point is Automation.SignalEditor.Instance.
  /// </summary>
  public class SignalEditorAddIn
  {
    #region members

    /// <summary>
    /// The adapter controller.
    /// </summary>
    private AdapterController controller;

    #endregion members

    #region connect & disconnect

    /// <summary>
    /// Sets the item types, hands the stimulus access to the controller and connects it to the host.
    /// </summary>
    public void Connect()
    {
      controller = AdapterController.Instance;
      controller.SignalSetType = (Int32)ns_TreeState.SoftwareSignalDescription;
      controller.SignalGeneratorType = (Int32)ns_TreeState.SoftwareSignalGenerator;

      HILAPI.torneTec.MAPort.Stimulus.StimulusAccess access = new HILAPI.torneTec.MAPort.Stimulus.StimulusAccess();
      controller.StimulusAccess = access;
      controller.StimulusEvents = access;

      controller.OnOpenNavigatorItem += new ManagedNavigatorItemEventHandler( controller_OnOpenNavigatorItem );
      controller.OnAutomationCloseItem += new ManagedNavigatorItemEventHandler( controller_OnAutomationCloseItem );
      controller.OnCloseNavigatorItem += new ManagedNavigatorItemEventHandler( controller_OnCloseNavigatorItem );
      controller.OnAutomationRenameItem += new ManagedNavigatorItemChangedEventHandler( controller_OnAutomationRenameItem );
      controller.OnNavigatorItemPropertyChange += new ManagedNavigatorItemChangedEventHandler( controller_OnNavigatorItemPropertyChange );

      controller.RegisterSignalEditorIcons();
      controller.AdviseForProjectEvents();
      controller.InitConnections();
    }

    /// <summary>
    /// Unsubscribes the handlers and cleans up the connections to the host.
    /// </summary>
    public void Disconnect()
    {
      controller.OnOpenNavigatorItem -= new ManagedNavigatorItemEventHandler( controller_OnOpenNavigatorItem );
      controller.OnAutomationCloseItem -= new ManagedNavigatorItemEventHandler( controller_OnAutomationCloseItem );
      controller.OnCloseNavigatorItem -= new ManagedNavigatorItemEventHandler( controller_OnCloseNavigatorItem );
      controller.OnAutomationRenameItem -= new ManagedNavigatorItemChangedEventHandler( controller_OnAutomationRenameItem );
      controller.OnNavigatorItemPropertyChange -= new ManagedNavigatorItemChangedEventHandler( controller_OnNavigatorItemPropertyChange );
      controller.CleanUpConnections();
    }

    #endregion connect & disconnect

    #region controller events

    /// <summary>
    /// Opens the element of the item and marks its view open.
    /// </summary>
    private void controller_OnOpenNavigatorItem( IDSNavigatorItem item, Boolean modified )
    {
      if ( item.Type == controller.SignalGeneratorType )
      {
        controller.OpenSignalGenerator( item );
      }
      else
      {
        controller.OpenSignalSet( item );
      }
      controller.NotifyOpenCloseElement( item, true );
    }

    /// <summary>
    /// Saves the element when asked, then closes its view.
    /// </summary>
    private void controller_OnAutomationCloseItem( IDSNavigatorItem item, Boolean save )
    {
      if ( save )
      {
        controller.SaveElementItem( item );
      }
      controller.CloseElementView( item );
    }

    /// <summary>
    /// Closes the view of the element.
    /// </summary>
    private void controller_OnCloseNavigatorItem( IDSNavigatorItem item, Boolean modified )
    {
      controller.CloseElementView( item );
    }

    /// <summary>
    /// Renames the item to the name given by the automation.
    /// </summary>
    private void controller_OnAutomationRenameItem( IDSNavigatorItem item, object[] args )
    {
      controller.RenameItem( item, (String)args[ 0 ] );
    }

    /// <summary>
    /// Renames the item to the new name of its component.
    /// </summary>
    private void controller_OnNavigatorItemPropertyChange( IDSNavigatorItem item, object[] args )
    {
      String newName = (String)args[ 2 ];
      if ( (String)args[ 0 ] == "Name" && Path.GetFileNameWithoutExtension( item.Name ) != newName )
      {
        controller.RenameItem( item, newName );
      }
    }

    #endregion controller events
  }
}
