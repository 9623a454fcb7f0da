/*
 * Exercises the scripting object model of the signal editor end to end. Each test opens a new
 * project folder through Host and creates elements with the controller's New command. It then acts
 * through the IXa* collections returned by Editor and checks the files on disk, the navigator
 * items, the HIL objects and the message log. The helpers at the bottom translate between
 * navigator items, script objects and HIL objects by element name, so a test can act through one
 * layer and check another. The controller, message adapter, feature manager and host are shared
 * singletons, and Host.cs turns off parallel test runs. Several checks therefore compare against
 * counts taken just before the action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using HILAPI.torneTec.MAPort.Stimulus;
using torneTec.Common.DataTypes;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.SignalEditor.ControlDeskAdapter;
using torneTec.SignalEditor.Messages;
using torneTec.SignalEditor.ViewLibrary;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;
using HilSet = HILAPI.torneTec.Common.Signal.SignalDescriptionSet;
using Automation = torneTec.SignalEditor.ControlDeskAdapter.Automation;

namespace ControlDeskAdapter.Tests
{
  /// <summary>
  /// A user's script: the signal generators and signal description sets reached through
  /// Automation.SignalEditor.Instance and the public IXa* interfaces, with a project open in the host.
  /// </summary>
  public class AutomationTests
  {
    /// <summary>
    /// Feature name that the licence checks ask for. Counting its entries in AskedFeatures shows
    /// that a command reached its licence check while the other checks show nothing changed.
    /// </summary>
    private const String Licence = "SignalEditor.SignalEditorLicensePresent";

    /// <summary>
    /// Evaluated on every access, so each use goes through the singleton's current collections.
    /// </summary>
    private static IXaSignalEditor Editor => Automation.SignalEditor.Instance;

    [Fact]
    public void GeneratorsAreCountedFoundByIndexAndNameAndEnumerated()
    {
      // The project is opened in a new empty folder, which the count of 2 below relies on.
      Host.OpenProject();
      // New(true) puts each generator in the experiment folder. Base strips the .sdf extension to
      // give the name the script collection uses.
      String a = Base( New( true ) ), b = Base( New( true ) );
      IXaSignalGenerators gens = Editor.SignalGenerators;

      Assert.Equal( 2, gens.Count );
      // Item takes a position (0 is the first created, a) or a name, and the enumerator yields a
      // then b.
      Assert.Equal( a, gens.Item( 0 ).Name );
      Assert.Equal( b, gens.Item( b ).Name );
      Assert.True( gens.Contains( a ) );
      Assert.False( gens.Contains( "nope" ) );
      Assert.Equal( new[] { a, b }, Names( gens.GetEnumerator() ) );
      // The message log is shared across tests, so the line count is taken before the failing
      // lookup and only lines added after it are searched.
      Int32 lines = MessageAdapter.Instance.Lines.Count;
      // An unknown name throws with the message text, and the same text is also logged with the
      // number 1593.
      Assert.Equal( "Invalid index specified.", Assert.ThrowsAny<SystemException>( () => gens.Item( "nope" ) ).Message );
      Assert.Contains( MessageAdapter.Instance.Lines.Skip( lines ), l => l.Contains( "1593: Invalid index specified." ) );
      Host.CloseProject();
    }

    [Fact]
    public void ImportReturnsEachGeneratorUnderItsFileNameAndRefusesOtherFiles()
    {
      // The source files are written outside the project before it is opened, so the import has to
      // copy them in.
      String other = Host.NewFolder();
      StimulusAccess access = new StimulusAccess();
      // messages starts null and is passed by ref to each save call; its content is not checked.
      List<String> messages = null;
      foreach ( String name in new[] { "RampA", "RampB" } )
      {
        access.SaveSignalGenerator( access.CreateSignalGenerator(), Path.Combine( other, name + ".sdf" ), ref messages );
      }
      // A signal description set saved as .sdf has the right extension but the wrong kind of
      // content for a generator import.
      access.SaveSignalDescriptionSet( access.CreateSignalDescriprionSet(), Path.Combine( other, "ASet.sdf" ), ref messages );
      File.WriteAllText( Path.Combine( other, "Notes.txt" ), "no signals" );
      // OpenProject returns the project folder, which is used below to check where imported files
      // land.
      String folder = Host.OpenProject();

      foreach ( String name in new[] { "RampA", "RampB" } )
      {
        // Import names the generator after the source file name without its extension, and copies
        // the file into Exp/SignalGenerators of the project.
        Assert.Equal( name, Editor.SignalGenerators.Import( Path.Combine( other, name + ".sdf" ) ).Name );
        Assert.True( File.Exists( Path.Combine( folder, "Exp", "SignalGenerators", name + ".sdf" ) ) );
      }
      // A wrong file type, a file of the wrong kind: reported, nothing added, and the script gets
      // null (the controller catches the errors).
      MessageAdapter.Instance.Messages.Clear();
      Assert.Null( Editor.SignalGenerators.Import( Path.Combine( other, "Notes.txt" ) ) );
      Assert.Null( Editor.SignalGenerators.Import( Path.Combine( other, "ASet.sdf" ) ) );
      // Assert.Collection requires exactly two messages in the order of the two imports: the text
      // file fails with E_IMPORTERROR, the set file with E_LOADERROR.
      Assert.Collection( MessageAdapter.Instance.Messages, m => Assert.IsType<E_IMPORTERROR>( m ), m => Assert.IsType<E_LOADERROR>( m ) );
      // Still 2, only RampA and RampB: the refused imports added nothing.
      Assert.Equal( 2, Editor.SignalGenerators.Count );
      Host.CloseProject();
    }

    [Fact]
    public void GeneratorNameRenamesFileAndItemAndRefusesBadNames()
    {
      Host.OpenProject();
      IDSNavigatorItem item = New( true );
      // old is the full path of the first file before the rename. taken is the name of a second
      // generator, used below to cause the duplicate-name refusal.
      String old = Path.Combine( item.StoragePath, item.Name ), taken = Base( New( true ) );
      IXaSignalGenerator gen = Gen( item );

      // Setting Name renames the file on disk and the navigator item (which keeps .sdf), and the
      // script name follows.
      gen.Name = "Renamed";
      Assert.False( File.Exists( old ) );
      Assert.True( File.Exists( Path.Combine( item.StoragePath, "Renamed.sdf" ) ) );
      Assert.Equal( "Renamed.sdf", item.Name );
      Assert.Equal( "Renamed", gen.Name );
      // Each row pairs a refused name with its exact message: a name with a blank, the empty
      // string, and the name of an existing generator.
      String[,] refused = { { "Bad name", "Do not use blanks." }, { "", "File is to short. Please use more than one character." }, { taken, "File already exists." } };
      for ( Int32 i = 0; i < refused.GetLength( 0 ); i++ )
      {
        // Each refusal both throws with the text and appends it with the number 1511 as the last
        // log line, so the log is checked right after each throw.
        Assert.Equal( refused[ i, 1 ], Assert.ThrowsAny<Exception>( () => gen.Name = refused[ i, 0 ] ).Message );
        Assert.EndsWith( "1511: " + refused[ i, 1 ], MessageAdapter.Instance.Lines.Last() );
      }
      // After all three refusals the name is unchanged, and the other generator is still at index
      // 1 under its own name.
      Assert.Equal( "Renamed", gen.Name );
      Assert.Equal( taken, Editor.SignalGenerators.Item( 1 ).Name );
      Host.CloseProject();
    }

    [Fact]
    public void GeneratorOpenCloseExportAndSaveRemoveStopAtTheLicence()
    {
      Host.OpenProject();
      // A second generator shows that Remove on it also stops at the licence check and leaves its
      // file in place.
      IDSNavigatorItem item = New( true ), second = New( true );
      String file = Path.Combine( item.StoragePath, item.Name );
      IXaSignalGenerator gen = Gen( item );

      gen.Open();
      // After Open, Hil returns the loaded HIL generator. Adding a signal to it sets Modified to
      // 1.
      SignalGenerator opened = Hil( item );
      Signals( opened ).Add( "S1" );
      Assert.Equal( 1, item.Modified );
      // Close(true) writes the change and unloads. Modified drops to 0, the next Hil call returns
      // a new object, and that object holds S1.
      gen.Close( true );
      Assert.Equal( 0, item.Modified );
      Assert.NotSame( opened, Hil( item ) );
      Assert.True( Hil( item ).SignalDescriptionSet.Contains( "S1" ) );
      // Export writes to a folder outside the project; the check only needs the signal name to
      // appear in the copy.
      String target = Path.Combine( Host.NewFolder(), "Copy.sdf" );
      gen.Export( target );
      Assert.Contains( "S1", File.ReadAllText( target ) );

      // S2 is added in memory only. saved captures the file so the test can show that Save changes
      // nothing.
      Signals( Hil( item ) ).Add( "S2" );
      String saved = File.ReadAllText( file );
      Int32 lines = MessageAdapter.Instance.Lines.Count;
      // Clearing AskedFeatures makes the count below measure only Save and the two Remove calls, 3
      // checks in all.
      HostApplication.FeatureManager.AskedFeatures.Clear();
      gen.Save();
      Gen( second ).Remove( true );
      gen.Remove( true );
      // File content unchanged, item still modified, the second file present, both generators
      // listed and no new log line: none of the three calls acted.
      Assert.Equal( saved, File.ReadAllText( file ) );
      Assert.Equal( 1, item.Modified );
      Assert.True( File.Exists( Path.Combine( second.StoragePath, second.Name ) ) );
      Assert.Equal( 2, Editor.SignalGenerators.Count );
      Assert.Equal( 3, HostApplication.FeatureManager.AskedFeatures.Count( f => f == Licence ) );
      Assert.Equal( lines, MessageAdapter.Instance.Lines.Count );
      // Remove marks the script's object invalid although the licence check removed nothing.
      Assert.Equal( "Object is invalid.", Assert.Throws<COMException>( () => gen.Name ).Message );
      Host.CloseProject();
    }

    [Fact]
    public void RunCommandsStopAtTheLicenceAndStateMapsTheDevice()
    {
      Host.OpenProject();
      // DS5 is the platform that Map uses for the variable of S1 below.
      AddPlatform( "DS5" );
      IDSNavigatorItem item = New( true ), idle = New( true );
      Map( item, "S1", "DS5" );
      // Generate returns non-empty text and DownLoad returns true, which brings item to
      // sgsDownloaded. idle was never generated.
      Assert.NotEqual( "", AdapterController.Instance.Generate( item ) );
      Assert.True( AdapterController.Instance.DownLoad( item ) );
      IXaSignalGenerator gen = Gen( item ), other = Gen( idle );
      Assert.Equal( SignalGeneratorState.sgsDownloaded, gen.State );
      Assert.Equal( SignalGeneratorState.sgsNotLoadedNotRunning, other.State );

      // A baseline log count and a cleared AskedFeatures isolate the ten script run commands
      // below.
      Int32 lines = MessageAdapter.Instance.Lines.Count;
      HostApplication.FeatureManager.AskedFeatures.Clear();
      foreach ( IXaSignalGenerator g in new[] { gen, other } )
      {
        g.Download();
        g.Start();
        g.Pause();
        g.Continue();
        g.Stop();
      }
      // Five commands on each of two generators make 10 licence checks. No new log line and
      // unchanged states show that none of them acted.
      Assert.Equal( 10, HostApplication.FeatureManager.AskedFeatures.Count( f => f == Licence ) );
      Assert.Equal( lines, MessageAdapter.Instance.Lines.Count );
      Assert.Equal( SignalGeneratorState.sgsDownloaded, gen.State );
      Assert.Equal( SignalGeneratorState.sgsNotLoadedNotRunning, other.State );
      // Destroy unloads the downloaded generator; the next test shows this returns State to
      // sgsNotLoadedNotRunning.
      Hil( item ).Destroy();
      Host.CloseProject();
    }

    [Fact]
    public void StateFollowsTheDeviceThroughTheNavigatorCommands()
    {
      Host.OpenProject();
      IDSNavigatorItem item = New( true );
      IXaSignalGenerator gen = Gen( item );
      // State is read afresh after each controller command: Start and Continue give
      // sgsRunningRunning, Pause gives sgsRunningPaused, and Stop returns to sgsDownloaded.
      AdapterController.Instance.Generate( item );
      AdapterController.Instance.DownLoad( item );
      AdapterController.Instance.Start( item );
      Assert.Equal( SignalGeneratorState.sgsRunningRunning, gen.State );
      AdapterController.Instance.Pause( item );
      Assert.Equal( SignalGeneratorState.sgsRunningPaused, gen.State );
      AdapterController.Instance.Continue( item );
      Assert.Equal( SignalGeneratorState.sgsRunningRunning, gen.State );
      AdapterController.Instance.Stop( item );
      Assert.Equal( SignalGeneratorState.sgsDownloaded, gen.State );
      Hil( item ).Destroy();
      Assert.Equal( SignalGeneratorState.sgsNotLoadedNotRunning, gen.State );
      Host.CloseProject();
    }

    [Fact]
    public void PlatformsListTheSiblingsOfAMultiprocessorChildAndActivateSetsTheDevice()
    {
      Host.OpenProject();
      // The multiprocessor platform gets two child processors, each with its own variable
      // description. DS6 is a plain platform for comparison.
      MultiprocessorPlatform mp = (MultiprocessorPlatform)AddPlatform( "MP6", true );
      mp.AddPlatform( "CPU6a", PlatformType.PLATFORM_LABCAR_RT ).VariableDescriptionName = "CPU6a.vd";
      mp.AddPlatform( "CPU6b", PlatformType.PLATFORM_LABCAR_RT ).VariableDescriptionName = "CPU6b.vd";
      AddPlatform( "DS6" );
      IDSNavigatorItem child = New( true ), plain = New( true );
      // child is mapped to CPU6a, so its platform list is CPU6a and its sibling CPU6b, with CPU6a
      // active.
      Map( child, "S1", "CPU6a" );
      Map( plain, "S1", "DS6" );

      IXaSignalGeneratorPlatforms platforms = Gen( child ).Platforms;
      Assert.Equal( new[] { "CPU6a", "CPU6b" }, Names( platforms.GetEnumerator() ) );
      Assert.True( platforms.Item( 0 ).Active );
      Assert.False( platforms.Item( 1 ).Active );
      // Activating the second entry moves the active flag. It also sets the HIL generator's device
      // name to CPU6b and appends [CPU6b] to the item's display name.
      platforms.Item( 1 ).Activate();
      Assert.False( platforms.Item( 0 ).Active );
      Assert.True( platforms.Item( 1 ).Active );
      Assert.Equal( "CPU6b", Hil( child ).DeviceName );
      Assert.EndsWith( "[CPU6b]", child.DisplayName );

      // A plain platform lists only itself, already active.
      IXaSignalGeneratorPlatforms one = Gen( plain ).Platforms;
      Assert.Equal( 1, one.Count );
      Assert.Equal( "DS6", one.Item( 0 ).Platform );
      Assert.True( one.Item( 0 ).Active );
      // Index 1 of a one-entry list throws ArgumentOutOfRangeException and logs internal error
      // 1584 as the last line.
      Assert.ThrowsAny<ArgumentOutOfRangeException>( () => one.Item( 1 ) );
      Assert.Contains( "Internal error 1584", MessageAdapter.Instance.Lines.Last() );
      Host.CloseProject();
    }

    [Fact]
    public void MappingsMapVariablesByIdRefuseAnotherDescriptionAndReset()
    {
      Host.OpenProject();
      // Two platforms, so that a variable of DS7x can be offered to a generator already mapped to
      // DS7.
      AddPlatform( "DS7" );
      AddPlatform( "DS7x" );
      IDSNavigatorItem item = New( true );
      // S1's caption holds the {%VARIABLE%} placeholder. Once S1 is mapped to Model/Speed its
      // symbol name becomes Speed_in, while S2 keeps its plain name.
      Signals( Hil( item ) ).Add( "S1" ).Caption = "{%VARIABLE%}_in";
      Signals( Hil( item ) ).Add( "S2" );
      IXaSignalGeneratorMappings mappings = Gen( item ).SignalMappings;
      Assert.Equal( 2, mappings.Count );
      Assert.Equal( "S2", mappings.Item( 1 ).SymbolName );
      Assert.True( mappings.Contains( "S1" ) );
      Assert.False( mappings.Contains( "nope" ) );
      // An unknown name gives null here, whereas the generator and set collections throw.
      Assert.Null( mappings.Item( "nope" ) );

      // Variable returns the full internal identifier, which is the value a mapping stores and
      // gives back.
      String speed = Variable( "DS7", "Model/Speed" ), load = Variable( "DS7", "Model/Load" );
      IXaSignalGeneratorMapping s1 = mappings.Item( "S1" );
      s1.Variable = speed;
      mappings.Item( "S2" ).Variable = load;
      // s1 was fetched before the mapping, yet its SymbolName already reads Speed_in.
      Assert.Equal( "Speed_in", s1.SymbolName );
      Assert.Equal( speed, s1.Variable );
      Assert.Equal( load, mappings.Item( "S2" ).Variable );
      // A fresh enumeration also shows the new symbol name. The mapping has set the device to DS7
      // in the HIL object and in the display name.
      Assert.Equal( new[] { "Speed_in", "S2" }, Names( Gen( item ).SignalMappings.GetEnumerator() ) );
      Assert.Equal( "DS7", Hil( item ).DeviceName );
      Assert.EndsWith( "[DS7]", item.DisplayName );

      String foreign = Variable( "DS7x", "Model/Other" );
      // A variable of another device is refused with "Mapping failed!", and S2 keeps load.
      Assert.Equal( "Mapping failed!", Assert.ThrowsAny<Exception>( () => mappings.Item( "S2" ).Variable = foreign ).Message );
      Assert.Equal( load, mappings.Item( "S2" ).Variable );
      // Reset clears every mapping and empties the device name. The loop looks each mapping up
      // under its current symbol name.
      mappings.Reset();
      foreach ( String symbol in new[] { "Speed_in", "S2" } )
      {
        Assert.True( String.IsNullOrEmpty( (String)Gen( item ).SignalMappings.Item( symbol ).Variable ) );
      }
      Assert.Equal( "", Hil( item ).DeviceName );
      Host.CloseProject();
    }

    [Fact]
    public void SetsAreListedImportedRenamedOpenedClosedExportedAndSaveRemoveStopAtTheLicence()
    {
      String other = Host.NewFolder();
      StimulusAccess access = new StimulusAccess();
      List<String> messages = null;
      // Inputs.sdf is saved outside the project for the import step below.
      access.SaveSignalDescriptionSet( access.CreateSignalDescriprionSet(), Path.Combine( other, "Inputs.sdf" ), ref messages );
      Host.OpenProject();
      // New(false) creates the sets in the project folder rather than in the experiment folder.
      IDSNavigatorItem item = New( false ), second = New( false );
      String a = Base( item ), b = Base( second );
      IXaSignalDescriptionSets sets = Editor.SignalDescriptionSets;
      Assert.Equal( 2, sets.Count );
      Assert.Equal( a, sets.Item( 0 ).Name );
      Assert.Equal( b, sets.Item( b ).Name );
      Assert.True( sets.Contains( b ) );
      Assert.False( sets.Contains( "nope" ) );
      Assert.Equal( new[] { a, b }, Names( sets.GetEnumerator() ) );
      Assert.Equal( "Invalid index specified.", Assert.ThrowsAny<SystemException>( () => sets.Item( "nope" ) ).Message );
      // Import names the set after the file name, making three sets.
      Assert.Equal( "Inputs", sets.Import( Path.Combine( other, "Inputs.sdf" ) ).Name );
      Assert.Equal( 3, Editor.SignalDescriptionSets.Count );

      IXaSignalDescriptionSet set = Editor.SignalDescriptionSets.Item( a );
      set.Name = "Renamed";
      Assert.Equal( "Renamed.sdf", item.Name );
      Assert.Equal( "Renamed", set.Name );
      set.Open();
      // OpenSignalSet's result is cast to the HIL set type so that S1 can be added.
      HilSet opened = (HilSet)AdapterController.Instance.OpenSignalSet( item );
      opened.Add( "S1" );
      // Close(true) writes S1 and unloads, so the next OpenSignalSet returns a new object that
      // contains S1.
      set.Close( true );
      Assert.NotSame( opened, AdapterController.Instance.OpenSignalSet( item ) );
      Assert.True( AdapterController.Instance.OpenSignalSet( item ).Contains( "S1" ) );
      String target = Path.Combine( other, "Copy.sdf" );
      set.Export( target );
      Assert.Contains( "S1", File.ReadAllText( target ) );

      // file is the renamed set's path. saved holds its content before S2 is added in memory only.
      String file = Path.Combine( item.StoragePath, item.Name ), saved = File.ReadAllText( file );
      ( (HilSet)AdapterController.Instance.OpenSignalSet( item ) ).Add( "S2" );
      // As for generators, Save and both Remove calls change neither file nor the count of 3, yet
      // set is made invalid.
      set.Save();
      Editor.SignalDescriptionSets.Item( b ).Remove( true );
      set.Remove( true );
      Assert.Equal( saved, File.ReadAllText( file ) );
      Assert.True( File.Exists( Path.Combine( second.StoragePath, second.Name ) ) );
      Assert.Equal( 3, Editor.SignalDescriptionSets.Count );
      Assert.Equal( "Object is invalid.", Assert.Throws<COMException>( () => set.Name ).Message );
      Host.CloseProject();
    }

    /// <summary>A new element in the project (false) or experiment (true) folder, by the host's New command.</summary>
    private static IDSNavigatorItem New( Boolean experiment )
    {
      // NewElementItem returns the new item, whose Name is the file name including .sdf.
      return AdapterController.Instance.NewElementItem( Host.Folder( experiment ) );
    }

    /// <summary>The element name of an item: its file name without extension.</summary>
    private static String Base( IDSNavigatorItem item )
    {
      return Path.GetFileNameWithoutExtension( item.Name );
    }

    /// <summary>The script's generator of an item.</summary>
    private static IXaSignalGenerator Gen( IDSNavigatorItem item )
    {
      // Looks the generator up by element name on each call. A name missing from the collection
      // throws, as the first test shows.
      return Editor.SignalGenerators.Item( Base( item ) );
    }

    /// <summary>The HIL API generator of an item (loaded when needed).</summary>
    private static SignalGenerator Hil( IDSNavigatorItem item )
    {
      // The cast throws InvalidCastException if the controller returns something other than a
      // SignalGenerator.
      return (SignalGenerator)AdapterController.Instance.OpenSignalGenerator( item );
    }

    /// <summary>The signals of a HIL API generator.</summary>
    private static HilSet Signals( SignalGenerator generator )
    {
      return (HilSet)generator.SignalDescriptionSet;
    }

    /// <summary>The names of the enumerated automation objects.</summary>
    private static List<String> Names( IEnumerator items )
    {
      List<String> names = new List<String>();
      while ( items.MoveNext() )
      {
        Object o = items.Current;
        // Name is used for generators and sets, SymbolName for mappings. Anything else is cast to
        // a platform and its Platform value to String, so an unexpected element throws
        // InvalidCastException.
        names.Add( o is IXaSignalGenerator g ? g.Name : o is IXaSignalDescriptionSet s ? s.Name :
          o is IXaSignalGeneratorMapping m ? m.SymbolName : (String)( (IXaSignalGeneratorPlatform)o ).Platform );
      }
      return names;
    }

    /// <summary>Adds a platform with its variable description to the host.</summary>
    private static Platform AddPlatform( String name, Boolean multiprocessor = false )
    {
      // Every platform added here has the same platform type; only the multiprocessor flag
      // differs.
      Platform platform = HostApplication.Platforms.AddPlatform( name, PlatformType.PLATFORM_LABCAR_RT, multiprocessor );
      // The variable description is named after the platform, for example DS5 gets DS5.vd.
      platform.VariableDescriptionName = name + ".vd";
      return platform;
    }

    /// <summary>Adds a variable of the device to the host; gives its id.</summary>
    private static String Variable( String device, String path )
    {
      // Each variable is a Float64 of the given device. For example, Variable("DS7",
      // "Model/Speed") adds Model/Speed to DS7 and returns its full internal identifier.
      return HostApplication.Variables.AddVariable( device, path, BaseType.BasetypeFloat64 ).FullInternalIdentifier;
    }

    /// <summary>Adds a signal to the generator and maps it by the script to a new variable of the device.</summary>
    private static void Map( IDSNavigatorItem item, String signal, String device )
    {
      // The signal is added first so that the script's mappings have an entry under that name;
      // Item would otherwise give null. The variable path is Model/ plus the signal name, for
      // example Model/S1.
      Signals( Hil( item ) ).Add( signal );
      Gen( item ).SignalMappings.Item( signal ).Variable = Variable( device, "Model/" + signal );
    }
  }
}
