/*
 * Checks how the add-in reacts to host events: connect, project open and close, the global online
 * state, navigator selection, and the HIL library notifications raised through the view
 * controller. Each test opens its own project through Host and creates items with NewElementItem.
 * It then fires the host or library event and checks the navigator items (icons, display names,
 * text modes, modified flags, advised events), the files and the logged messages. Logs, counters
 * and the controller are shared across tests, so checks measure differences from values read just
 * before the action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum;
using HILAPI.torneTec.Common.Signal;
using HILAPI.torneTec.Extensions;
using HILAPI.torneTec.MAPort.Stimulus;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ProjectExperimentInternalLib5.DS2XTypes;
using torneTec.SignalEditor.ControlDeskAdapter;
using torneTec.SignalEditor.Messages;
using torneTec.SignalEditor.ViewLibrary;
using Xunit;

namespace ControlDeskAdapter.Tests
{
  /// <summary>
  /// Host events: connect, project open and close, global state, item selection and the
  /// notifications of the stimulus library, driven through the host stand-in.
  /// </summary>
  public class HostEventTests
  {
    /// <summary>Icon indexes in the order RegisterSignalEditorIcons adds them.</summary>
    private const Int32 GeneratorIcon = 0, SetIcon = 1, ReadyIcon = 3, NormalIcon = 7;

    /// <summary>The controller, after the add-in is connected.</summary>
    private static AdapterController C
    {
      // Reading Host.AddIn starts the host and connects the add-in on first use; the null
      // comparison exists only to force that access.
      get { return Host.AddIn == null ? null : AdapterController.Instance; }
    }

    [Fact]
    public void ConnectSetsTheItemTypesAndRegistersTheIcons()
    {
      // No project is opened: the item type ids and the eight icons all come from the connect step
      // alone.
      Assert.Equal( 38, C.SignalSetType );
      Assert.Equal( 39, C.SignalGeneratorType );
      Assert.Equal( 8, HostApplication.ProjectManager.Icons.Count );
    }

    [Fact]
    public void ALaterOpenAdvisesTheExistingItems()
    {
      // Two sets and two generators are created, then the project is closed, so the reopen below
      // finds them as existing files.
      String folder = Host.OpenProject();
      for ( int i = 0; i < 2; i++ )
      {
        C.NewElementItem( Host.Folder( false ) );
        C.NewElementItem( Host.Folder( true ) );
      }
      Host.CloseProject();
      // Read before reopening. The open must raise exactly one mapping update in total, not one
      // per item.
      Int32 updates = ViewController.Instance.UpdateMappingEventCount;

      Host.OpenProject( folder );
      List<IDSNavigatorItem> sets = Items( false ), gens = Items( true );
      Assert.Equal( 2, sets.Count );
      Assert.Equal( 2, gens.Count );
      // Each reopened item has exactly one advised event and the icon of its kind.
      Assert.All( sets.Concat( gens ), i => Assert.Equal( 1, ( (NavigatorItem)i ).Events.Count ) );
      Assert.All( sets, i => Assert.Equal( SetIcon, i.Icon ) );
      Assert.All( gens, i => Assert.Equal( GeneratorIcon, i.Icon ) );
      Assert.Equal( updates + 1, ViewController.Instance.UpdateMappingEventCount );
      // Selecting a generator puts its element in the property grid under the file's base name.
      HostApplication.ProjectManager.SelectItem( gens[ 1 ] );
      Assert.Equal( BaseName( gens[ 1 ] ), ( (IDSSignalGenerator)Selected() ).Name );
      Host.CloseProject();
    }

    [Fact]
    public void ClosingSavesTheModifiedAndRecordsTheOpenViews()
    {
      String folder = Host.OpenProject();
      IDSNavigatorItem a = C.NewElementItem( Host.Folder( true ) ), b = C.NewElementItem( Host.Folder( true ) );
      IDSNavigatorItem s = C.NewElementItem( Host.Folder( false ) );
      String[] names = { a.Name, b.Name };
      // The setting marks a as modified, while b is opened without changes.
      OpenView( a ).Settings.Add( "Note", "A3" );
      OpenView( b );
      Assert.Equal( 1, a.Modified );
      // Closing writes a (its file now holds A3 and Modified is 0) and leaves no item with an
      // advised event, including the never-opened set s.
      Host.CloseProject();
      Assert.Contains( "A3", File.ReadAllText( FileOf( a ) ) );
      Assert.Equal( 0, a.Modified );
      Assert.All( new[] { a, b, s }, i => Assert.Equal( 0, ( (NavigatorItem)i ).Events.Count ) );

      // A later close with fewer open views records only those.
      Host.OpenProject( folder );
      // ReadSettings(true) returns the items whose views were open at the last close, in the order
      // a, b.
      List<IDSNavigatorItem> open = C.ReadSettings( true );
      Assert.Equal( names, open.Select( i => i.Name ) );
      // Only the second item is opened again, so the next close records b alone.
      OpenView( open[ 1 ] );
      Host.CloseProject();

      Host.OpenProject( folder );
      open = C.ReadSettings( true );
      Assert.Equal( new[] { names[ 1 ] }, open.Select( i => i.Name ) );
      OpenView( open[ 0 ] );
      Host.CloseProject();
      // With b's file deleted, the next read returns nothing and logs that the source file is
      // missing.
      File.Delete( FileOf( open[ 0 ] ) );

      Host.OpenProject( folder );
      Int32 lines = MessageAdapter.Instance.Lines.Count;
      Assert.Empty( C.ReadSettings( true ) );
      Assert.Contains( MessageAdapter.Instance.Lines.Skip( lines ), l => l.Contains( "source file is missing" ) );
      Host.CloseProject();
    }

    [Fact]
    public void OnlineShowsTheReadyIconAndOfflineRemovesTheSequences()
    {
      // A board with an application id and a measurement-ready calibration state. Only the first
      // two of the three generators are mapped, generated and downloaded to it.
      Platform board = HostApplication.Platforms.AddPlatform( "A4Board", PlatformType.POTBoard );
      board.AppProcId = "a4";
      board.CalibrationState = PlatformCalibrationState.CalibrationStateMeasurementReady;
      Host.OpenProject();
      IDSNavigatorItem[] items = { C.NewElementItem( Host.Folder( true ) ), C.NewElementItem( Host.Folder( true ) ), C.NewElementItem( Host.Folder( true ) ) };
      foreach ( IDSNavigatorItem item in items.Take( 2 ) )
      {
        Map( item, "A4Board" );
        Assert.NotEqual( "", C.Generate( item ) );
        Assert.True( C.DownLoad( item ) );
      }
      Int32 shutDowns = RTTController.Instance.ShutDownCount;

      // Going online (1) shows the ready icon on the two downloaded items only; the third keeps
      // the normal icon.
      HostApplication.GlobalState.SetState( 1 );
      Assert.Equal( new[] { ReadyIcon, ReadyIcon, NormalIcon }, items.Select( i => i.Icon ) );
      // Going offline (0) resets every icon and sets each RTT state to None. It also empties the
      // downloaded list, stops the server and adds exactly one shutdown to the count read before.
      HostApplication.GlobalState.SetState( 0 );
      Assert.All( items, i => Assert.Equal( NormalIcon, i.Icon ) );
      Assert.All( items, i => Assert.Equal( SignalGeneratorState.None, C.GetSignalGeneratorRTTState( i ) ) );
      Assert.Empty( RTTController.Instance.DownloadedGenerators );
      Assert.False( RTTController.Instance.IsServerRunning );
      Assert.Equal( shutDowns + 1, RTTController.Instance.ShutDownCount );
      Host.CloseProject();
    }

    [Fact]
    public void SelectingAnItemShowsItsElementInThePropertyGrid()
    {
      Host.OpenProject();
      IDSNavigatorItem gen = C.NewElementItem( Host.Folder( true ) ), set = C.NewElementItem( Host.Folder( false ) );
      IDSNavigatorItem lost = C.NewElementItem( Host.Folder( false ) );
      File.Delete( FileOf( lost ) );

      HostApplication.ProjectManager.SelectItem( gen );
      Assert.Equal( BaseName( gen ), ( (IDSSignalGenerator)Selected() ).Name );
      HostApplication.ProjectManager.SelectItem( set );
      Assert.Equal( BaseName( set ), ( (SignalDescriptionSet)Selected() ).Name );
      Int32 lines = MessageAdapter.Instance.Lines.Count;
      // The deleted set file gives a null selection and a log line instead of an element.
      HostApplication.ProjectManager.SelectItem( lost );
      Assert.Null( Selected() );
      Assert.Contains( MessageAdapter.Instance.Lines.Skip( lines ), l => l.Contains( "no signal set file" ) );
      Host.CloseProject();
    }

    [Fact]
    public void NotificationsUpdateTheItemsAndSendTheTexts()
    {
      Host.OpenProject();
      IDSNavigatorItem g1 = C.NewElementItem( Host.Folder( true ) ), g2 = C.NewElementItem( Host.Folder( true ) );
      IDSNavigatorItem s = C.NewElementItem( Host.Folder( false ) );
      // The mapping gives g1 the device in brackets after its name and marks it modified.
      SignalGenerator gen = Map( g1, "A6Board" );
      Assert.Equal( g1.Name + " [A6Board]", g1.DisplayName );
      Assert.Equal( 1, g1.Modified );
      // A mapping that ends without a device shows the plain name.
      ViewController.Instance.RaiseEndMappingProcedure( C.OpenSignalGenerator( g2 ) );
      Assert.Equal( g2.Name, g2.DisplayName );

      String oldFile = FileOf( g1 );
      // Renaming the HIL object renames the navigator item and the file, and the device suffix
      // stays on the display name.
      gen.Name = "Renamed";
      Assert.Equal( "Renamed.sdf", g1.Name );
      Assert.Equal( "Renamed.sdf [A6Board]", g1.DisplayName );
      Assert.True( File.Exists( FileOf( g1 ) ) );
      Assert.False( File.Exists( oldFile ) );
      SignalDescriptionSet set = (SignalDescriptionSet)C.OpenSignalSet( s );
      set.Name = "RenamedSet";
      Assert.Equal( "RenamedSet.sdf", s.Name );
      Assert.True( File.Exists( FileOf( s ) ) );

      // Adding a signal to the open set marks s as modified.
      set.Add( "S" );
      Assert.Equal( 1, s.Modified );
      Int32 count = MessageAdapter.Instance.Messages.Count;
      // The set is added to g2 twice. Each add gives an info message, and a warning names S_1.
      C.AddSignalDescriptionsToGenerator( s, g2 );
      C.AddSignalDescriptionsToGenerator( s, g2 );
      List<MessageBase> msgs = MessageAdapter.Instance.Messages.Skip( count ).ToList();
      Assert.Equal( 2, msgs.Count( m => m is I_SIMPLE ) );
      Assert.Contains( msgs, m => m is W_SIMPLE && m.Text.Contains( "S_1" ) );
      Assert.Equal( 1, g2.Modified );
      Host.CloseProject();
    }

    [Fact]
    public void RttStateChangesSendTheirMessages()
    {
      Host.OpenProject();
      IDSNavigatorItem item = C.NewElementItem( Host.Folder( true ) );
      Map( item, "A6Rtt" );
      Int32 count = MessageAdapter.Instance.Messages.Count;
      C.Generate( item );
      C.DownLoad( item );
      C.Start( item );
      C.Pause( item );
      // Pause switches the item to a status-only text; Continue returns it to name and status.
      Assert.Equal( (Int32)NavigatorItemTextModes.DS2X_NTM_STATUSONLY, item.TextMode );
      C.Continue( item );
      Assert.Equal( (Int32)NavigatorItemTextModes.DS2X_NTM_NAMESTATUS, item.TextMode );
      C.Stop( item );
      // Pausing a stopped generator fails; the next stop reports that failure.
      Assert.False( C.Pause( item ) );
      C.Start( item );
      C.Stop( item );
      // After the last stop the item shows its name only.
      Assert.Equal( (Int32)NavigatorItemTextModes.DS2X_NTM_NAMEONLY, item.TextMode );
      // One message per step: generation, download, run, pause, run, stop, failed pause, run, then
      // an RTT error at the last stop.
      Assert.Equal(
        new[] { typeof( I_RTT_GENERATION_FINISHED ), typeof( I_RTT_DOWNLOAD ), typeof( I_RTT_RUNNING ), typeof( I_RTT_PAUSED ), typeof( I_RTT_RUNNING ),
          typeof( I_RTT_STOPPED ), typeof( E_PAUSEFAILED ), typeof( I_RTT_RUNNING ), typeof( E_RTT_ERROR ) },
        MessageAdapter.Instance.Messages.Skip( count ).Select( m => m.GetType() ) );
      Host.CloseProject();
    }

    /// <summary>The signal editor items under the project (false) or experiment (true) folder.</summary>
    private static List<IDSNavigatorItem> Items( Boolean experiment )
    {
      // The root is cast to IDSNavigatorItem4 for GetItems, and the result is copied into a list
      // for counting and indexing.
      return ( (IDSNavigatorItem4)Host.Folder( experiment ) ).GetItems( new NavigatorItem(), 0, 0 ).Cast<IDSNavigatorItem>().ToList();
    }

    /// <summary>Opens the generator's view as the host does.</summary>
    private static SignalGenerator OpenView( IDSNavigatorItem item )
    {
      SignalGenerator gen = (SignalGenerator)C.OpenSignalGenerator( item );
      // The tests rely on this notification for a close to record the view as open.
      C.NotifyOpenCloseElement( item, true );
      return gen;
    }

    /// <summary>Maps the generator to a device as the view library does.</summary>
    private static SignalGenerator Map( IDSNavigatorItem item, String device )
    {
      SignalGenerator gen = (SignalGenerator)C.OpenSignalGenerator( item );
      // Setting Device and then raising the end-of-mapping event gives the item its device suffix.
      gen.Settings.Add( "Device", device );
      ViewController.Instance.RaiseEndMappingProcedure( gen );
      return gen;
    }

    private static String FileOf( IDSNavigatorItem item )
    {
      return Path.Combine( item.StoragePath, item.Name );
    }

    private static String BaseName( IDSNavigatorItem item )
    {
      return Path.GetFileNameWithoutExtension( item.Name );
    }

    private static object Selected()
    {
      // Single requires the grid to hold exactly one entry; when nothing can be shown, that entry
      // is null.
      return HostApplication.PropertyGrid.SelectedObjects.Single();
    }
  }
}
