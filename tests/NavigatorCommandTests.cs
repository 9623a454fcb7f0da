/*
 * Exercises the adapter controller's navigator commands against a host project that each test
 * opens and closes: creating, importing, copying, opening, saving, exporting, renaming, removing
 * and moving generator and set items, then generating a generator and driving it through download,
 * start, pause, continue and stop, and answering device and platform questions. Open also empties
 * the shared MessageAdapter lists, so message assertions see only what the test itself caused.
 * Platforms added to the host's shared list carry a prefix per test (B9, R2, R3, R4), and
 * DropPlatforms removes them before the project closes. New, Gen and Map repeat what the views do:
 * create an item in a folder, open its generator, and set the Device option before raising the end
 * of the mapping.
 */
using System;
using System.IO;
using System.Linq;

using ASAM.HILAPI.Interfaces.MAPort.Stimulus;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum;
using HILAPI.torneTec.Common.Signal;
using HILAPI.torneTec.MAPort.Stimulus;
using torneTec.Common.DataTypes;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.SignalEditor.ControlDeskAdapter;
using torneTec.SignalEditor.Messages;
using torneTec.SignalEditor.ViewLibrary;
using Xunit;

namespace ControlDeskAdapter.Tests
{
  /// <summary>
  /// The navigator commands the host calls on the adapter controller (jobs B1-B10) and the rules
  /// they rest on: unique file names, the device in the display name, the multiprocessor child
  /// lookup and the variable id built from a path.
  /// </summary>
  public class NavigatorCommandTests
  {
    /// <summary>
    /// The singleton controller that receives every command. Because it is static, anything it
    /// caches outlives a single test, so each test closes its project at the end.
    /// </summary>
    private static AdapterController Ctl => AdapterController.Instance;

    /// <summary>
    /// The message sink. Messages holds typed message objects and Lines holds text lines, and the
    /// tests assert on both.
    /// </summary>
    private static MessageAdapter Msg => MessageAdapter.Instance;

    /// <summary>
    /// The host's platform list. Entries added by a test stay there until DropPlatforms removes
    /// them.
    /// </summary>
    private static PlatformAccess Platforms => HostApplication.Platforms;

    /// <summary>Opens a project and clears the messages.</summary>
    private static String Open()
    {
      String folder = Host.OpenProject();
      // Clearing after the open keeps messages raised while opening the project out of the
      // assertions.
      Msg.Messages.Clear();
      Msg.Lines.Clear();
      return folder;
    }

    /// <summary>A new element in the experiment (generator) or project (set) folder.</summary>
    private static IDSNavigatorItem New( Boolean experiment ) => Ctl.NewElementItem( Host.Folder( experiment ) );

    /// <summary>The file of an item.</summary>
    private static String FileOf( IDSNavigatorItem item ) => Path.Combine( item.StoragePath, item.Name );

    /// <summary>The child items of a folder item.</summary>
    private static IDSNavigatorItem[] Items( IDSNavigatorItem folder ) => ( (IDSNavigatorItem4)folder ).GetItems( folder, 0, 0 ).Cast<IDSNavigatorItem>().ToArray();

    /// <summary>The generator of an item.</summary>
    private static SignalGenerator Gen( IDSNavigatorItem item ) => (SignalGenerator)Ctl.OpenSignalGenerator( item );

    /// <summary>Maps the generator to a device as the views do: the Device option, then the end of the mapping.</summary>
    private static SignalGenerator Map( IDSNavigatorItem item, String device )
    {
      // Opening the generator first gives Map the instance that the controller caches, so the
      // setting below changes that cached instance.
      SignalGenerator gen = Gen( item );
      // The Device option has to be in place before the end-of-mapping event, because the
      // display-name suffix and the RTT configuration are read at that event; for example, mapping
      // to "B9Board" turns the display name into "NewSignalGenerator.sdf [B9Board]".
      gen.Settings.Add( "Device", device );
      ViewController.Instance.RaiseEndMappingProcedure( gen );
      return gen;
    }

    /// <summary>Writes a signal description set file with the signals.</summary>
    private static String SetFile( String folder, String name, params String[] signals )
    {
      // The .sdf extension is added here, so callers pass a bare name such as "A".
      String file = Path.Combine( folder, name + ".sdf" );
      // Each signal becomes one Signal element whose MappedVariableID is "D()://" followed by the
      // signal name. SetFile(src, "A", "Speed") writes A.sdf with a single Speed signal, and
      // calling it with no signals writes an empty set.
      File.WriteAllText( file, "<SignalDescriptionSet Name=\"" + name + "\">" +
        String.Concat( signals.Select( s => "<Signal Name=\"" + s + "\" MappedVariableID=\"D()://" + s + "\" />" ) ) + "</SignalDescriptionSet>" );
      return file;
    }

    /// <summary>Removes the platforms whose name starts with the prefix.</summary>
    private static void DropPlatforms( String prefix ) => Platforms.Platforms.RemoveAll( p => p.PoName.StartsWith( prefix ) );

    [Fact]
    public void NewGivesGeneratorsWithUniqueNamesAndSetsInTheProject()
    {
      String folder = Open();
      IDSNavigatorItem gen1 = New( true ), gen2 = New( true ), set = New( false );

      // The second generator takes the first free numbered variant of the default name, so its
      // number starts at 1.
      Assert.Equal( new[] { "NewSignalGenerator.sdf", "NewSignalGenerator1.sdf" }, new[] { gen1.Name, gen2.Name } );
      // Generator files are stored under Exp/SignalGenerators in the project folder.
      Assert.True( File.Exists( Path.Combine( folder, "Exp", "SignalGenerators", "NewSignalGenerator1.sdf" ) ) );
      Assert.Equal( 39, gen2.Type );
      Assert.Equal( 38, set.Type );
      Assert.Same( Host.Folder( false ), set.Parent );
      Assert.True( File.Exists( FileOf( set ) ) );
      // A freshly created set opens with no signals.
      Assert.Equal( 0, Ctl.OpenSignalSet( set ).Count );

      // A generator is no folder: nothing can be stored beneath its file.
      Assert.Null( Ctl.NewElementItem( gen1 ) );
      Assert.Contains( Msg.Messages, m => m is E_NEWELEMENTERROR );
      // The refused call adds nothing, so the experiment folder still holds only the two
      // generators.
      Assert.Equal( 2, Items( Host.Folder( true ) ).Length );
      Host.CloseProject();
    }

    [Fact]
    public void ImportCopiesSdfFilesRefusesOtherTypesAndCopyAsksForModifiedItems()
    {
      Open();
      // name receives the file name that the single-file import chooses.
      String src = Host.NewFolder(), txt = Path.Combine( src, "C.txt" ), name;
      String a = SetFile( src, "A", "Speed" ), b = SetFile( src, "B" );
      File.WriteAllText( txt, "text" );
      IDSNavigatorItem sets = Host.Folder( false ), gens = Host.Folder( true );

      Assert.True( Ctl.ImportElementItems( sets, new[] { a, b }, false ) );
      // A.sdf is already in the folder, so the second import of A is renamed by the same numbering
      // rule as New.
      Assert.True( Ctl.ImportElementItem( sets, a, false, out name ) );
      Assert.Equal( "A1.sdf", name );
      // Items are listed in the order they were added.
      Assert.Equal( new[] { "A.sdf", "B.sdf", "A1.sdf" }, Items( sets ).Select( i => i.Name ) );
      IDSNavigatorItem a1 = Items( sets )[ 2 ];
      // The copy's file is removed, so the open that follows can succeed only from the set kept in
      // memory.
      File.Delete( FileOf( a1 ) );
      Assert.True( Ctl.OpenSignalSet( a1 ).Contains( "Speed" ) ); // loaded by the import

      // A wrong file type is refused; the list stops at the first failure.
      Assert.False( Ctl.ImportElementItems( sets, new[] { txt, b }, false ) );
      // The .txt file is first in the list, so B is never reached and the item count stays at 3.
      Assert.Contains( Msg.Messages, m => m is E_IMPORTERROR && m.Text.Contains( "not supported" ) );
      Assert.Equal( 3, Items( sets ).Length );

      IDSNavigatorItem gen = New( true );
      // Adding a setting to the open generator is enough to mark its item as modified.
      Gen( gen ).Settings.Add( "Device", "Dev" );
      Assert.Equal( 1, gen.Modified );
      // CopyInternalElement asks the save-changes question on the console. Each StringReader
      // supplies one answer: "c" cancels the copy, so the folder still holds only the source
      // generator.
      Console.SetIn( new StringReader( "c\n" ) );
      Ctl.CopyInternalElement( gen, gens );
      Assert.Single( Items( gens ) );
      // Answering "n" copies without saving, so the source stays modified.
      Console.SetIn( new StringReader( "n\n" ) );
      Ctl.CopyInternalElement( gen, gens );
      Assert.Equal( 1, gen.Modified );
      // Answering "y" saves first, which clears the modified flag, and then copies.
      Console.SetIn( new StringReader( "y\n" ) );
      Ctl.CopyInternalElement( gen, gens );
      Assert.Equal( 0, gen.Modified );
      // The first item is the source itself. The copy made after "n" has no device because the
      // change was not on disk yet, while the copy made after "y" has "Dev".
      Assert.Equal( new[] { "", "Dev" }, Items( gens ).Skip( 1 ).Select( i => Gen( i ).DeviceName ) );
      // The question was asked on each of the three copies, including the cancelled one.
      Assert.Equal( 3, Msg.Messages.Count( m => m is Q_SAVECHANGES ) );
      Host.CloseProject();
    }

    [Fact]
    public void OpenReturnsTheLoadedElementAndCloseViewDropsIt()
    {
      String folder = Open();
      IDSNavigatorItem gen1 = New( true ), gen2 = New( true ), set = New( false );
      ISignalGenerator gen = Ctl.OpenSignalGenerator( gen1 );
      Assert.NotNull( gen );
      // Opening a generator again returns the same instance, and the same holds for sets on the
      // next line.
      Assert.Same( gen, Ctl.OpenSignalGenerator( gen1 ) );
      Assert.Same( Ctl.OpenSignalSet( set ), Ctl.OpenSignalSet( set ) );
      Ctl.OpenSignalGenerator( gen2 );
      // The open/close notifications record which views are open. gen2 is opened and closed again,
      // so only gen1 and the set remain.
      Ctl.NotifyOpenCloseElement( gen1, true );
      Ctl.NotifyOpenCloseElement( gen2, true );
      Ctl.NotifyOpenCloseElement( gen2, false );
      Ctl.NotifyOpenCloseElement( set, true );

      // The open views are what the closing experiment records.
      Host.OpenProject( folder );
      // ReadSettings(true) returns the experiment's generators and ReadSettings(false) returns the
      // project's sets.
      Assert.Equal( new[] { gen1.Name }, Ctl.ReadSettings( true ).Select( i => i.Name ) );
      Assert.Equal( new[] { set.Name }, Ctl.ReadSettings( false ).Select( i => i.Name ) );

      // After reopening, the items are fresh objects read back from the folder.
      IDSNavigatorItem item = Items( Host.Folder( true ) )[ 0 ];
      SignalGenerator loaded = Gen( item );
      loaded.Settings.Add( "Device", "Dev" );
      Assert.Equal( 1, item.Modified );
      // Closing the view drops the unsaved change: the flag resets and the next Gen loads a new
      // instance from the file, which has no device.
      Ctl.CloseElementView( item );
      Assert.Equal( 0, item.Modified );
      Assert.NotSame( loaded, Gen( item ) );
      Assert.Equal( "", Gen( item ).DeviceName );

      IDSNavigatorItem missing = Items( Host.Folder( true ) )[ 1 ];
      // With its file deleted, the generator cannot be loaded. The open returns null and reports
      // the reason as a text line.
      File.Delete( FileOf( missing ) );
      Assert.Null( Ctl.OpenSignalGenerator( missing ) );
      Assert.Contains( Msg.Lines, l => l.Contains( "source file is missing" ) );
      Host.CloseProject();
    }

    [Fact]
    public void SaveWritesTheElementSaveAllOnlyModifiedAndExportCopiesTheSavedFile()
    {
      Open();
      IDSNavigatorItem a = New( false ), b = New( false ), g = New( true );
      ( (SignalDescriptionSet)Ctl.OpenSignalSet( a ) ).Add( "Speed" );
      Assert.Equal( 1, a.Modified );
      Assert.True( Ctl.SaveElementItem( a ) );
      Assert.Equal( 0, a.Modified );
      // After the view is closed, the reopened set must come from the file, which proves that
      // Speed was written.
      Ctl.CloseElementView( a );
      Assert.True( Ctl.OpenSignalSet( a ).Contains( "Speed" ) );

      // Saving all: the experiment pass skips sets, the full pass skips unmodified items.
      ( (SignalDescriptionSet)Ctl.OpenSignalSet( a ) ).Add( "Torque" );
      // b is opened but left unmodified and its file is deleted. The file still being absent after
      // the full pass shows that unmodified items are not written.
      Ctl.OpenSignalSet( b );
      File.Delete( FileOf( b ) );
      Map( g, "Dev" );
      // The experiment pass writes g's device into its file but leaves the modified set a unsaved.
      Ctl.SaveAllModified( true );
      Assert.Contains( "\"Dev\"", File.ReadAllText( FileOf( g ) ) );
      Assert.DoesNotContain( "Torque", File.ReadAllText( FileOf( a ) ) );
      // The full pass then writes a's pending Torque.
      Ctl.SaveAllModified( false );
      Assert.Contains( "Torque", File.ReadAllText( FileOf( a ) ) );
      Assert.False( File.Exists( FileOf( b ) ) );

      ( (SignalDescriptionSet)Ctl.OpenSignalSet( a ) ).Add( "Angle" );
      String target = Path.Combine( Host.NewFolder(), "Out.sdf" );
      // The export first writes the unsaved Angle to the item's own file and then copies that
      // file, so the item's file and the target end up identical.
      Assert.True( Ctl.ExportElementItem( a, target ) );
      Assert.Contains( "Angle", File.ReadAllText( target ) );
      Assert.Equal( File.ReadAllText( FileOf( a ) ), File.ReadAllText( target ) );
      // The target's parent directory "no" does not exist, so the export fails and reports a text
      // line that the test matches by "1150".
      Assert.False( Ctl.ExportElementItem( a, Path.Combine( Host.NewFolder(), "no", "Out.sdf" ) ) );
      Assert.Contains( Msg.Lines, l => l.Contains( "1150" ) );
      Host.CloseProject();
    }

    [Fact]
    public void RenameMovesTheFileRemoveDropsTheElementMoveTakesThePosition()
    {
      Open();
      IDSNavigatorItem g = New( true ), h = New( true );
      String gens = g.StoragePath;
      // Each generator gets a directory next to its file, named after the file without the
      // extension.
      Assert.True( Directory.Exists( Path.Combine( gens, "NewSignalGenerator" ) ) );

      // .sdf is appended when the new name lacks it and kept when it is given. Unmapped items show
      // their file name as the display name.
      Assert.True( Ctl.RenameItem( g, "Fast" ) );
      Assert.True( Ctl.RenameItem( h, "Slow.sdf" ) );
      Assert.Equal( new[] { "Fast.sdf", "Fast.sdf", "Slow.sdf", "Slow.sdf" }, new[] { g.Name, g.DisplayName, h.Name, h.DisplayName } );
      // The rename moves the file and deletes the old directories of both generators.
      Assert.True( File.Exists( Path.Combine( gens, "Fast.sdf" ) ) );
      Assert.False( File.Exists( Path.Combine( gens, "NewSignalGenerator.sdf" ) ) );
      Assert.False( Directory.Exists( Path.Combine( gens, "NewSignalGenerator" ) ) );
      Assert.False( Directory.Exists( Path.Combine( gens, "NewSignalGenerator1" ) ) );

      // The new name is taken: nothing moves.
      Assert.False( Ctl.RenameItem( h, "Fast" ) );
      Assert.Equal( "Slow.sdf", h.Name );

      SignalGenerator gen = Gen( g );
      // Opening the generator recreates its directory under the new name.
      Assert.True( Directory.Exists( Path.Combine( gens, "Fast" ) ) );
      // RemoveItem deletes the directory, clears the item's events and drops the cached generator,
      // so the next Gen builds a new instance.
      Ctl.RemoveItem( g );
      Assert.False( Directory.Exists( Path.Combine( gens, "Fast" ) ) );
      Assert.Equal( 0, ( (NavigatorItem)g ).Events.Count );
      Assert.NotSame( gen, Gen( g ) );

      g.DependencyOrderPosition = 7;
      // The moved item h takes over the DependencyOrderPosition of the target g.
      Ctl.MoveNavigatorItem( h, g );
      Assert.Equal( 7, h.DependencyOrderPosition );
      Host.CloseProject();
    }

    [Fact]
    public void AddSignalDescriptionsCopiesTheSetIntoTheGenerator()
    {
      Open();
      String name;
      // The set is imported from a file that holds Speed and Torque.
      Ctl.ImportElementItem( Host.Folder( false ), SetFile( Host.NewFolder(), "Sigs", "Speed", "Torque" ), false, out name );
      // gone is a new set whose file is deleted further down.
      IDSNavigatorItem set = Items( Host.Folder( false ) )[ 0 ], g1 = New( true ), g2 = New( true ), gone = New( false );
      // g1 is opened beforehand and g2 is not, so both the cached path and the load-on-demand path
      // are covered.
      Gen( g1 );

      Assert.True( Ctl.AddSignalDescriptionsToGenerator( set, g1 ) );
      Assert.True( Ctl.AddSignalDescriptionsToGenerator( set, g2 ) );
      // Both generators receive the set's names in the set's order, and both become modified.
      Assert.Equal( new[] { "Speed", "Torque" }, ( (SignalDescriptionSet)Gen( g2 ).SignalDescriptionSet ).Names );
      Assert.Equal( 2, Gen( g1 ).SignalDescriptionSet.Count );
      Assert.Equal( new[] { 1, 1 }, new[] { g1.Modified, g2.Modified } );

      File.Delete( FileOf( gone ) );
      // Without the set file, the copy fails, is reported, and leaves g1's two signals untouched.
      Assert.False( Ctl.AddSignalDescriptionsToGenerator( gone, g1 ) );
      Assert.Contains( Msg.Messages, m => m is E_ADDSIGNALSTOGENERATORERROR );
      Assert.Equal( 2, Gen( g1 ).SignalDescriptionSet.Count );
      Host.CloseProject();
    }

    [Fact]
    public void GenerateWritesTheScriptAndTheSequenceOfAMappedGenerator()
    {
      Open();
      IDSNavigatorItem g = New( true ), h = New( true );
      // A generator without a device mapping is not ready for generation.
      Assert.False( Ctl.IsReadyForGenerate( g ) );
      Map( g, "Dev" );
      Map( h, "Dev" );
      Assert.True( Ctl.IsReadyForGenerate( g ) );

      // The generator's own directory, named after its file, where the generated files land.
      String dir = Path.Combine( g.StoragePath, "NewSignalGenerator" );
      // Console output is captured to read the command line that Generate writes for the RTT tool,
      // and it is restored straight after the call.
      TextWriter console = Console.Out;
      StringWriter rttTool = new StringWriter();
      Console.SetOut( rttTool );
      String bcg = Ctl.Generate( g );
      Console.SetOut( console );
      Assert.Contains( "--device \"Dev\"", rttTool.ToString() );
      // Generate returns the path of the .bcg file in that directory. It also writes a .py script
      // and saves the generator, which clears the modified flag.
      Assert.Equal( Path.Combine( dir, "NewSignalGenerator.bcg" ), bcg );
      Assert.True( File.Exists( bcg ) );
      Assert.True( File.Exists( Path.Combine( dir, "NewSignalGenerator.py" ) ) );
      Assert.Equal( 0, g.Modified );
      Assert.Contains( Msg.Messages, m => m is I_RTT_GENERATION_FINISHED );

      // A broken signal file on disk: the generation fails.
      Ctl.SaveElementItem( h );
      Ctl.CloseElementView( h );
      File.WriteAllText( Path.Combine( h.StoragePath, "NewSignalGenerator1", "NewSignalGenerator1.sti" ), "broken" );
      Assert.Equal( "", Ctl.Generate( h ) );
      Assert.Contains( Msg.Messages, m => m is E_PYFILEGENERATEFAILED );
      Host.CloseProject();
    }

    [Fact]
    public void DownloadStartPauseContinueStopMoveTheGeneratorState()
    {
      Open();
      IDSNavigatorItem g = New( true ), h = New( true );
      Map( g, "Dev" );
      Map( h, "Dev" );
      // Only g is generated; h stays mapped but not generated.
      Assert.NotEqual( "", Ctl.Generate( g ) );
      // Clearing here makes the message order asserted below start with the calls that follow.
      Msg.Messages.Clear();

      // Without generation, Start and DownLoad both fail and the state stays None. Only the failed
      // Start leaves a message.
      Assert.False( Ctl.Start( h ) );
      Assert.False( Ctl.DownLoad( h ) );
      Assert.Equal( SignalGeneratorState.None, Ctl.GetSignalGeneratorRTTState( h ) );

      // Each step moves the state and adds one message. Continue reports Running again, as the
      // message list shows.
      Assert.True( Ctl.DownLoad( g ) );
      Assert.Equal( SignalGeneratorState.Download, Ctl.GetSignalGeneratorRTTState( g ) );
      Assert.True( Ctl.Start( g ) );
      Assert.True( Ctl.Pause( g ) );
      Assert.Equal( SignalGeneratorState.Pause, Ctl.GetSignalGeneratorRTTState( g ) );
      Assert.True( Ctl.Continue( g ) );
      Assert.True( Ctl.Stop( g ) );
      Assert.Equal( SignalGeneratorState.Stopped, Ctl.GetSignalGeneratorRTTState( g ) );
      Assert.Equal( new[] { typeof( E_STARTFAILED ), typeof( I_RTT_DOWNLOAD ), typeof( I_RTT_RUNNING ), typeof( I_RTT_PAUSED ),
        typeof( I_RTT_RUNNING ), typeof( I_RTT_STOPPED ) }, Msg.Messages.Select( m => m.GetType() ) );
      Host.CloseProject();
    }

    [Fact]
    public void StatusQuestionsAnswerFromTheHostPlatforms()
    {
      Open();
      // The setup holds a board with an AppProcId, a multiprocessor with a MicroHIL child that has
      // both an id and a variable description, and a top-level MicroHIL with an id.
      Platform board = Platforms.AddPlatform( "B9Board", PlatformType.POTBoard );
      board.AppProcId = "AP9";
      MultiprocessorPlatform mp = (MultiprocessorPlatform)Platforms.AddPlatform( "B9MP", PlatformType.POTTriCoreBoard, true );
      Platform cpu = mp.AddPlatform( "B9Cpu", PlatformType.POTMicroHIL );
      cpu.MicroHilId = "MH9";
      cpu.VariableDescriptionName = "CPU2.vd";
      Platforms.AddPlatform( "B9Hil", PlatformType.POTMicroHIL ).MicroHilId = "MH8";
      IDSNavigatorItem g = New( true ), h = New( true ), k = New( true );
      Map( g, "B9Board" );
      Map( h, "B9Cpu" );
      Gen( k );

      String id;
      // The board answers with its AppProcId, the multiprocessor child with its MicroHilId plus
      // "/" plus its variable description name without the extension ("MH9/CPU2"), and the plain
      // MicroHIL with its MicroHilId. An unknown name returns false.
      Assert.True( Ctl.GetDeviceID( "B9Board", out id ) && id == "AP9" );
      Assert.True( Ctl.GetDeviceID( "B9Cpu", out id ) && id == "MH9/CPU2" );
      Assert.True( Ctl.GetDeviceID( "B9Hil", out id ) && id == "MH8" );
      Assert.False( Ctl.GetDeviceID( "B9None", out id ) );

      Assert.Equal( "NewSignalGenerator.sdf [B9Board]", g.DisplayName );
      // With the online flag false, only the mapping counts, so the unmapped k is false. With the
      // flag true, each device's platform must also be online: the board through its
      // CalibrationState and the child through its MeasurementState.
      Assert.Equal( new[] { true, true, false }, new[] { g, h, k }.Select( i => Ctl.IsSignalGeneratorConfiguredForRTT( i, false ) ) );
      Assert.False( Ctl.IsSignalGeneratorConfiguredForRTT( g, true ) );
      board.CalibrationState = PlatformCalibrationState.CalibrationStateMeasurementReady;
      cpu.MeasurementState = MeasurementState.MeasurementStateRunning;
      Assert.Equal( new[] { true, true, false }, new[] { g, h, k }.Select( i => Ctl.IsSignalGeneratorConfiguredForRTT( i, true ) ) );

      // h was never generated, so Start fails, which puts h into the error state while its RTT
      // state stays None.
      Assert.False( Ctl.Start( h ) );
      Assert.Equal( new[] { false, true }, new[] { g, h }.Select( i => Ctl.IsSignalGeneratorInErrorState( i ) ) );
      Assert.Equal( SignalGeneratorState.None, Ctl.GetSignalGeneratorRTTState( h ) );

      // A device counts as multiprocessor unless the experiment holds a processor item of its name;
      // the host lists each plain top-level platform as one.
      Assert.Equal( new[] { false, true, false }, new[] { g, h, k }.Select( i => Ctl.HasItemMPMapping( i ) ) );
      // The platforms are shared by the host, so they are removed before closing to keep them out
      // of later tests.
      DropPlatforms( "B9" );
      Host.CloseProject();
    }

    [Fact]
    public void IconsAreRegisteredOnce()
    {
      Open();
      // Opening the project has already registered the icons, so a further call adds none.
      Int32 count = HostApplication.ProjectManager.Icons.Count;
      Ctl.RegisterSignalEditorIcons();
      Assert.Equal( count, HostApplication.ProjectManager.Icons.Count );
      Assert.True( count >= 8 );
      Host.CloseProject();
    }

    [Fact]
    public void UniqueNamesSkipTakenFilesAndImportInPlaceKeepsTheName()
    {
      String folder = Open();
      String gens = Path.Combine( folder, "Exp", "SignalGenerators" ), name;
      // Empty files that are already on disk take the first two names, so the next generator gets
      // the number 2.
      File.WriteAllText( Path.Combine( gens, "NewSignalGenerator.sdf" ), "" );
      File.WriteAllText( Path.Combine( gens, "NewSignalGenerator1.sdf" ), "" );
      Assert.Equal( "NewSignalGenerator2.sdf", New( true ).Name );
      // Set names are numbered on their own, in the project folder.
      Assert.Equal( new[] { "NewSignalDescriptionSet.sdf", "NewSignalDescriptionSet1.sdf" }, new[] { New( false ).Name, New( false ).Name } );

      // A file already in the folder is taken in place; a second import is a copy.
      File.Copy( Path.Combine( gens, "NewSignalGenerator2.sdf" ), Path.Combine( gens, "Own.sdf" ) );
      // The first import of a file that already lies in the target folder keeps its name. The
      // second import sees Own.sdf as taken and numbers the copy.
      Assert.True( Ctl.ImportElementItem( Host.Folder( true ), Path.Combine( gens, "Own.sdf" ), false, out name ) );
      Assert.Equal( "Own.sdf", name );
      Assert.True( Ctl.ImportElementItem( Host.Folder( true ), Path.Combine( gens, "Own.sdf" ), false, out name ) );
      Assert.Equal( "Own1.sdf", name );
      Host.CloseProject();
    }

    [Fact]
    public void DeviceIsReadBackFromTheDisplayNameAndOnlineByEitherState()
    {
      Open();
      Platform board = Platforms.AddPlatform( "R2Board", PlatformType.POTBoard );
      IDSNavigatorItem g = New( true ), h = New( true );
      // The generator's own name contains brackets, which tests that only the device suffix added
      // by the mapping is read back as the device.
      Ctl.RenameItem( g, "Gen [v2]" );
      Map( g, "R2Board" );
      Assert.Equal( "Gen [v2].sdf [R2Board]", g.DisplayName );
      // Offline, the mapping is enough. Online, either a running measurement or the
      // measurement-ready calibration state counts.
      Assert.True( Ctl.IsSignalGeneratorConfiguredForRTT( g, false ) );
      Assert.False( Ctl.IsSignalGeneratorConfiguredForRTT( g, true ) );
      board.MeasurementState = MeasurementState.MeasurementStateRunning;
      Assert.True( Ctl.IsSignalGeneratorConfiguredForRTT( g, true ) );
      board.MeasurementState = MeasurementState.MeasurementStateStopped;
      board.CalibrationState = PlatformCalibrationState.CalibrationStateMeasurementReady;
      Assert.True( Ctl.IsSignalGeneratorConfiguredForRTT( g, true ) );

      // A mapping without device drops the suffix again.
      Map( h, "R2Board" );
      // Removing the Device option and raising the end of the mapping again is the mapping without
      // device described above.
      Gen( h ).Settings.Remove( "Device" );
      ViewController.Instance.RaiseEndMappingProcedure( Gen( h ) );
      Assert.Equal( "NewSignalGenerator1.sdf", h.DisplayName );
      Assert.False( Ctl.IsSignalGeneratorConfiguredForRTT( h, false ) );
      // Removes the test's R2 platforms from the shared host list.
      DropPlatforms( "R2" );
      Host.CloseProject();
    }

    [Fact]
    public void MultiprocessorChildGetsItsSiblingsAsDevices()
    {
      Open();
      // The first child has an AppProcId and the second has none.
      MultiprocessorPlatform mp = (MultiprocessorPlatform)Platforms.AddPlatform( "R3MP", PlatformType.POTTriCoreBoard, true );
      mp.AddPlatform( "R3Cpu1", PlatformType.POTProcessor ).AppProcId = "P1";
      mp.AddPlatform( "R3Cpu2", PlatformType.POTProcessor );
      Platforms.AddPlatform( "R3Board", PlatformType.POTBoard ).AppProcId = "B1";
      IDSNavigatorItem g = New( true ), h = New( true );
      SignalGenerator child = Map( g, "R3Cpu2" ), single = Map( h, "R3Board" );
      // The state queries are the calls after which the device fields of both generators are
      // asserted.
      Ctl.GetSignalGeneratorRTTState( g );
      Ctl.GetSignalGeneratorRTTState( h );

      Assert.True( child.IsMPMember );
      // A child gets every child of its multiprocessor as an available device. MPDeviceIDs uses
      // each child's AppProcId where one is set and its name otherwise, which is also why R3Cpu2's
      // connection id is its name.
      Assert.Equal( new[] { "R3Cpu1", "R3Cpu2" }, child.AvailableDevices );
      Assert.Equal( new[] { "P1", "R3Cpu2" }, child.MPDeviceIDs );
      Assert.Equal( "R3Cpu2", child.DeviceConnectionID );
      Assert.False( single.IsMPMember );
      // A single board offers only itself, and its connection id is its AppProcId.
      Assert.Equal( new[] { "R3Board" }, single.AvailableDevices );
      Assert.Equal( "B1", single.DeviceConnectionID );
      DropPlatforms( "R3" );
      Host.CloseProject();
    }

    [Fact]
    public void VariableIdFromPathFindsTheProcessorChildOfAMultiprocessorTarget()
    {
      Open();
      MultiprocessorPlatform mp = (MultiprocessorPlatform)Platforms.AddPlatform( "R4MP", PlatformType.POTTriCoreBoard, true );
      mp.AddPlatform( "R4Cpu1", PlatformType.POTProcessor ).VariableDescriptionName = "CPU1.vd";
      mp.AddPlatform( "R4Cpu2", PlatformType.POTProcessor ).VariableDescriptionName = "CPU2.vd";
      Platforms.AddPlatform( "R4Board", PlatformType.POTBoard );
      // Model/a exists only on R4Cpu2 and Model/b only on R4Board.
      HostApplication.Variables.AddVariable( "R4Cpu2", "Model/a", BaseType.BasetypeFloat64 );
      HostApplication.Variables.AddVariable( "R4Board", "Model/b", BaseType.BasetypeFloat64 );
      SignalGenerator gen = Gen( New( true ) );
      // s1 carries the prefix CPU2, which matches the variable description name of R4Cpu2. s3's
      // prefix CPU9 matches no child.
      gen.Assignments.Add( "s1", "CPU2/Model/a" );
      gen.Assignments.Add( "s2", "Model/b" );
      gen.Assignments.Add( "s3", "CPU9/Model/a" );

      // CheckMapping returns the signals that cannot be resolved on the target. On the
      // multiprocessor, s1 resolves through its prefix while the unprefixed s2 and s3 do not;
      // naming a child as the target gives the same result.
      Assert.Equal( new[] { "s2", "s3" }, Ctl.CheckMapping( gen, "R4MP" ) );
      Assert.Equal( new[] { "s2", "s3" }, Ctl.CheckMapping( gen, "R4Cpu1" ) );
      // On the board, only the unprefixed s2 resolves.
      Assert.Equal( new[] { "s1", "s3" }, Ctl.CheckMapping( gen, "R4Board" ) );
      // Removes the test's variables and platforms from the shared host lists.
      HostApplication.Variables.Variables.RemoveAll( v => v.ToString().StartsWith( "R4" ) );
      DropPlatforms( "R4" );
      Host.CloseProject();
    }
  }
}
