/*
 * Tests the IAdapter services that the view library takes from the adapter, working against the
 * host's variable, platform, property grid, feature manager and help manager objects. Tests that
 * need variables open a host project, create platforms and variables under random names from
 * NewName so that entries left in the shared host lists by other tests do not match, and close the
 * project at the end. Drop objects come from the host's CreateDragObject and go through the Data
 * service, and AssertSignal and AssertVariableInfo check what comes back. The property grid test
 * swaps a registered host service through ReplaceService and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ASAM.HILAPI.Implementation.Common.ValueContainer;
using HILAPI.torneTec.Common.Signal;
using HILAPI.torneTec.MAPort.Stimulus;
using torneTec.Common.DataTypes;
using torneTec.Common.HelpAccess;
using torneTec.Common.ServiceProvider;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Common.VariableAccessLib;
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
  /// The services the view library takes from the adapter (ViewController.Instance.Adapter):
  /// variables dropped from the host's variable browser, variable identity, platforms, the
  /// property grid, the licence checks and the help.
  /// </summary>
  public class ViewServiceTests
  {
    /// <summary>
    /// One of each macro, separated by "|". For variable Model/Blk/x on dev with unit V the result
    /// is "x|Model/Blk/x|Blk|BasetypeFloat64|dev|V": last path segment, full path, the segment
    /// before it, base type, platform and unit. A null variable empties all six and leaves "|||||".
    /// </summary>
    private const String Macros = "{%VARIABLE%}|{%PATH%}|{%BLOCK%}|{%DATATYPE%}|{%DEVICE%}|{%UNIT%}";

    private static IAdapter Adapter
    {
      // Fetched on every use from the ViewController singleton, so all tests share one adapter.
      get { return ViewController.Instance.Adapter; }
    }

    [Fact]
    public void VariablesDroppedFromTheBrowserGiveSignalValuesAndVariableInfo()
    {
      Host.OpenProject();
      String dev = NewName( "Dev" );
      String mp = NewName( "Mp" );
      String child = NewName( "Cpu" );
      // Passing null as the second child gives a multiprocessor with a single child.
      AddPlatforms( dev, mp, child, null );
      // The numbers after the time axis are the time axis width, the factor and the offset, as in
      // the theory further down, followed by the unit. v8 therefore has width 8, factor 2, offset
      // 1 and unit V.
      Variable v8 = HostApplication.Variables.AddVariable( dev, "Model/In/x", BaseType.BasetypeFloat64,
        new object[] { 1.0, 2.0, 3.0 }, new[] { 0.0, 0.5, 1.0 }, 8, 2, 1, "V" );
      Variable v4 = HostApplication.Variables.AddVariable( dev, "Model/y", BaseType.BasetypeInt32,
        new object[] { 5, 6 }, new[] { 10.0, 20.0 }, 4 );
      // The child's variable is created without samples or a time axis.
      Variable vc = HostApplication.Variables.AddVariable( child, "Model/z", BaseType.BasetypeInt16 );
      IData data = Adapter.Data;

      // The child variable yields variable info but no signal value, and plain text yields
      // neither.
      Assert.True( data.CanExtractSignalValue( Drag( v8 ) ) );
      Assert.True( data.CanExtractVariableInfo( Drag( v8 ) ) );
      Assert.False( data.CanExtractSignalValue( Drag( vc ) ) );
      Assert.True( data.CanExtractVariableInfo( Drag( vc ) ) );
      Assert.False( data.CanExtractSignalValue( new DataObject( "text" ) ) );
      Assert.False( data.CanExtractVariableInfo( new DataObject( "text" ) ) );

      // v8's samples go through the conversion, 1·2+1=3, 2·2+1=5 and 3·2+1=7, and the time axis is
      // copied as it is. v4 has no conversion, so 5 and 6 pass unchanged.
      AssertSignal( data.GetSignalValueFromDropObject( Drag( v8 ) ), new[] { 0.0, 0.5, 1.0 }, new[] { 3.0, 5.0, 7.0 } );
      AssertSignal( data.GetSignalValueFromDropObject( Drag( v4 ) ), new[] { 10.0, 20.0 }, new[] { 5.0, 6.0 } );
      MessageAdapter.Instance.Messages.Clear();
      // A drop that holds no variable returns null and reports E_NOMEASUREMENT.
      Assert.Null( data.GetSignalValueFromDropObject( Drag() ) );
      Assert.Contains( MessageAdapter.Instance.Messages, m => m is E_NOMEASUREMENT );

      AssertVariableInfo( Drag( v8 ), true, v8, "x", "Model/In/x", dev, dev + ".sdf", "PLATFORM_LABCAR_RT" );
      // For a child processor, the path gains the child name as a prefix, the variable description
      // is the multiprocessor's, and the platform type is the child's own.
      AssertVariableInfo( Drag( vc ), true, vc, "z", child + "/Model/z", child, mp + ".sdf", "PLATFORM_RAPID_PROTOTYPING" );
      Host.CloseProject();
    }

    [Fact]
    public void VariablesAreFoundByIdAndNamedIntoSignals()
    {
      Host.OpenProject();
      String dev = NewName( "Dev" );
      String mp = NewName( "Mp" );
      String child = NewName( "Cpu" );
      AddPlatforms( dev, mp, child, null );
      Variable v = HostApplication.Variables.AddVariable( dev, "Model/Blk/x", BaseType.BasetypeFloat64, unit: "V" );
      Variable vc = HostApplication.Variables.AddVariable( child, "Model/z", BaseType.BasetypeFloat64 );
      // An access-only variable is created here so the test can show that the ID lookup skips it.
      HostApplication.Variables.AddVariable( dev, "Model/acc", BaseType.BasetypeFloat64, accessOnly: true );
      // An ID is the device name, then "()://", then the variable path.
      String id = dev + "()://Model/Blk/x";
      IData data = Adapter.Data;

      Assert.Same( v, data.GetVariableObjectByID( id ) );
      Assert.Same( vc, data.GetVariableObjectByID( child + "()://Model/z" ) );
      Assert.Null( data.GetVariableObjectByID( dev + "()://Model/none" ) );
      Assert.Null( data.GetVariableObjectByID( dev + "()://Model/acc" ) );
      Assert.Equal( id, data.GetVariableIDByObject( v ) );
      // A bare path string is not a variable object, so no ID comes back.
      Assert.Equal( "", data.GetVariableIDByObject( "Model/Blk/x" ) );
      Assert.Equal( id, data.GetVariableIDFromPath( "Model/Blk/x", dev ) );
      // Under the multiprocessor, a path that starts with a child's name resolves to that child's
      // ID with the prefix removed.
      Assert.Equal( child + "()://Model/z", data.GetVariableIDFromPath( child + "/Model/z", mp ) );

      String platform, path;
      Assert.True( data.GetAdditionalVariableInfosByObject( v, out platform, out path ) );
      Assert.Equal( new[] { dev, "Model/Blk/x" }, new[] { platform, path } );
      // Looking up by ID string also works, and for a child the path keeps the child prefix.
      Assert.True( data.GetAdditionalVariableInfosByObject( child + "()://Model/z", out platform, out path ) );
      Assert.Equal( new[] { child, child + "/Model/z" }, new[] { platform, path } );

      String result;
      Assert.True( data.ReplaceVariableMacros( v, Macros, out result ) );
      Assert.Equal( "x|Model/Blk/x|Blk|BasetypeFloat64|" + dev + "|V", result );
      Assert.True( data.ReplaceVariableMacros( null, Macros, out result ) );
      Assert.Equal( "|||||", result );

      SignalGenerator gen = NewGenerator();
      SignalDescriptionSet set = (SignalDescriptionSet)gen.SignalDescriptionSet;
      SignalDescription byObject = set.Add( "A" );
      SignalDescription byId = set.Add( "B" );
      // Both signals name themselves from the same caption template. One is mapped by object and
      // the other by ID.
      byObject.Caption = byId.Caption = "{%VARIABLE%}_{%DEVICE%}";
      byObject.MappedVariable = v;
      byId.MappedVariableID = id;
      Assert.True( data.UpdateSignalNameByVariableMacros( byObject ) );
      Assert.True( data.UpdateSignalNameByVariableMacros( byId ) );
      // Mapping by object also fills the ID, and mapping by ID also fills the object. The second
      // signal gets "_1" because the set already holds the first one's name.
      Assert.Equal( "x_" + dev, byObject.Name );
      Assert.Equal( id, byObject.MappedVariableID );
      Assert.Equal( "x_" + dev + "_1", byId.Name );
      Assert.Same( v, byId.MappedVariable );

      Assert.True( data.SelectVariableInBrowser( id ) );
      // Each selection replaces the previous one in the browser.
      Assert.Equal( new object[] { v }, HostApplication.VariableServices.SelectedVariables );
      Assert.True( data.SelectVariableInBrowser( child + "()://Model/z" ) );
      Assert.Equal( new object[] { vc }, HostApplication.VariableServices.SelectedVariables );
      Assert.False( data.SelectVariableInBrowser( dev + "()://Model/none" ) );

      String device;
      // The device is found through the generator that owns the signal, so setting its Device
      // option is enough. A signal without an owner returns false and an empty device.
      gen.Settings.Add( "Device", dev );
      Assert.True( data.FindDeviceBySignal( byId, out device ) );
      Assert.Equal( dev, device );
      Assert.False( data.FindDeviceBySignal( new SignalDescription(), out device ) );
      Assert.Equal( "", device );
      Host.CloseProject();
    }

    [Fact]
    public void PlatformsAreDescribedAndMappingsCheckedAgainstATarget()
    {
      Host.OpenProject();
      String dev = NewName( "Dev" );
      String mp = NewName( "Mp" );
      String child = NewName( "Cpu" );
      String child2 = NewName( "Cpu" );
      AddPlatforms( dev, mp, child, child2 );
      HostApplication.Variables.AddVariable( dev, "Model/x", BaseType.BasetypeFloat64 );
      HostApplication.Variables.AddVariable( child, "Model/z", BaseType.BasetypeFloat64 );
      IData data = Adapter.Data;

      String type, varDesc, childName, parent;
      Boolean isMp;
      Assert.True( data.GetPlatformInformation( dev, out type, out varDesc, out isMp ) );
      // The plain device reports its own type name, and the multiprocessor reports
      // "POTTriCoreBoard" with the flag set.
      Assert.Equal( new Object[] { "PLATFORM_LABCAR_RT", dev + ".sdf", false }, new Object[] { type, varDesc, isMp } );
      Assert.True( data.GetPlatformInformation( mp, out type, out varDesc, out isMp ) );
      Assert.Equal( new Object[] { "POTTriCoreBoard", mp + ".sdf", true }, new Object[] { type, varDesc, isMp } );
      Assert.False( data.GetPlatformInformation( NewName( "None" ), out type, out varDesc, out isMp ) );

      // A plain path on the device gives an empty child name. A path that starts with child2 under
      // the multiprocessor resolves to child2's details even though no Model/y variable was
      // created.
      Assert.True( data.GetPlatformInformationByVariablePath( "Model/x", dev, out type, out varDesc, out isMp, out childName ) );
      Assert.Equal( new Object[] { "PLATFORM_LABCAR_RT", dev + ".sdf", false, "" }, new Object[] { type, varDesc, isMp, childName } );
      Assert.True( data.GetPlatformInformationByVariablePath( child2 + "/Model/y", mp, out type, out varDesc, out isMp, out childName ) );
      Assert.Equal( new Object[] { "PLATFORM_RAPID_PROTOTYPING", child2 + ".sdf", true, child2 }, new Object[] { type, varDesc, isMp, childName } );

      // The child reports its multiprocessor as parent. The plain device is no child and has no
      // children.
      Assert.True( data.IsPlatformMPChildSystem( child2, out parent ) );
      Assert.Equal( mp, parent );
      Assert.False( data.IsPlatformMPChildSystem( dev, out parent ) );
      Assert.Equal( new[] { child, child2 }, data.GetMPChildPlatforms( mp ) );
      Assert.Empty( data.GetMPChildPlatforms( dev ) );

      // The platforms offered for a change include the plain device and the multiprocessor, and
      // the child also receives its parent. An unknown name yields an empty list.
      List<String> platforms = data.GetPlatformsForChangePlatform( child, out parent );
      Assert.Equal( mp, parent );
      Assert.Contains( dev, platforms );
      Assert.Contains( mp, platforms );
      Assert.Contains( dev, data.GetPlatformsForChangePlatform( dev, out parent ) );
      Assert.Empty( data.GetPlatformsForChangePlatform( NewName( "None" ), out parent ) );

      SignalGenerator gen = NewGenerator();
      gen.Assignments.Add( "S1", "Model/x" );
      gen.Assignments.Add( "S2", child + "/Model/z" );
      // On dev, the child-prefixed S2 fails. On the multiprocessor, the unprefixed S1 fails.
      Assert.Equal( new[] { "S2" }, data.CheckCurrentMapping( gen, dev ) );
      Assert.Equal( new[] { "S1" }, data.CheckCurrentMapping( gen, mp ) );
      Host.CloseProject();
    }

    [Fact]
    public void PropertiesReachTheHostGridAndShutDownFetchesItAgain()
    {
      torneTec.Visualization.PropertyGrid.PropertyGrid grid = HostApplication.PropertyGrid;
      IProperties properties = Adapter.Properties;
      // The counters are read first, so the checks depend only on the calls this test makes.
      Int32 front = grid.BringToFrontCount, refresh = grid.RefreshCount;
      object[] selection = { "first", "second" };

      properties.SelectObjects( selection );
      properties.BringToFront();
      properties.Refresh();
      Assert.Same( selection, grid.SelectedObjects );
      Assert.Equal( front + 1, grid.BringToFrontCount );
      Assert.Equal( refresh + 1, grid.RefreshCount );

      // The host replaces its grid: the cached one is used until ShutDown.
      var newGrid = new torneTec.Visualization.PropertyGrid.PropertyGrid();
      // The registered grid is replaced, but the adapter still holds the one it fetched earlier.
      ReplaceService( grid, newGrid );
      try
      {
        properties.Refresh();
        Assert.Equal( refresh + 2, grid.RefreshCount );
        // ShutDown drops the cached grid, so the next calls fetch newGrid from the host.
        properties.ShutDown();
        properties.SelectObjects( selection );
        properties.Refresh();
        Assert.Same( selection, newGrid.SelectedObjects );
        Assert.Equal( 1, newGrid.RefreshCount );
      }
      finally
      {
        // Restoring the service and shutting down again makes later uses fetch the original grid.
        ReplaceService( newGrid, grid );
        properties.ShutDown();
      }
    }

    [Fact]
    public void LicenceChecksAnswerFalseBecauseTheLicenceStandInRefuses()
    {
      ICheckFeature check = Adapter.CheckFeature;
      // Clearing first leaves only this test's questions in the list.
      HostApplication.FeatureManager.AskedFeatures.Clear();

      Assert.False( check.CheckFeatureFullHandling() );
      Assert.False( check.CheckFeatureReadOnlyHandling() );
      Assert.False( check.CheckSignalEditorLicense() );
      // Each check asks the host's feature manager for one feature name, in call order.
      Assert.Equal( new[] { "SignalEditor.FullSignalHandling", "SignalEditor.ReadOnlySignalHandling",
        "SignalEditor.SignalEditorLicensePresent" }, HostApplication.FeatureManager.AskedFeatures );
    }

    [Fact]
    public void DisplayHelpReachesTheHostHelpManager()
    {
      // Calls made before this test are skipped by the Skip below.
      Int32 count = HostApplication.HelpManager.Calls.Count;

      Adapter.HelpAccess.DisplayHelp( 1234, 42 );
      Adapter.HelpAccess.DisplayHelp( 77, 0 );
      // Each call is forwarded with an empty file name, the first argument, HELP_CONTEXT and the
      // second argument.
      Assert.Equal( new[] { ( "", 1234, HelpCommands.HELP_CONTEXT, 42 ), ( "", 77, HelpCommands.HELP_CONTEXT, 0 ) },
        HostApplication.HelpManager.Calls.Skip( count ) );
    }

    /// <summary>Only the listed platform types pass; the outputs are still filled when the type is refused.</summary>
    [Theory]
    [InlineData( PlatformType.PLATFORM_AUTOSAR, true, "PLATFORM_AUTOSAR" )]
    [InlineData( PlatformType.POTBoard, false, "" )]
    [InlineData( null, false, "" )]
    public void DropInfoPassesOnlyTheListedDeviceTypes( PlatformType? platformType, Boolean expected, String expectedType )
    {
      Host.OpenProject();
      String dev = NewName( "Dev" );
      // With a null type no platform is added, so the variable's device is unknown and both the
      // variable description and the type come back empty.
      if ( platformType.HasValue )
      {
        HostApplication.Platforms.AddPlatform( dev, platformType.Value ).VariableDescriptionName = dev + ".sdf";
      }
      Variable v = HostApplication.Variables.AddVariable( dev, "Model/x", BaseType.BasetypeFloat64 );

      // The variable object and the name fields are filled whatever the result.
      AssertVariableInfo( Drag( v ), expected, v, "x", "Model/x", dev, platformType.HasValue ? dev + ".sdf" : "", expectedType );
      Host.CloseProject();
    }

    /// <summary>The time axis is copied by its element width; the samples go through the conversion unless it is the identity.</summary>
    [Theory]
    [InlineData( 1, 1.0, 0.0, new[] { 1.0, 2.0 }, new[] { 5.0, 6.0 } )]
    [InlineData( 2, 1.0, -5.0, new[] { 1.0, 2.0 }, new[] { 0.0, 1.0 } )]
    [InlineData( 3, 10.0, 0.0, new double[ 0 ], new[] { 50.0, 60.0 } )]
    public void DroppedSamplesFollowTheTimeAxisWidthAndTheConversion( Int32 timeSize, Double factor, Double offset, Double[] x, Double[] y )
    {
      Host.OpenProject();
      // Two Int16 samples with time axis 1.0 and 2.0. Width 1 with factor 1 and offset 0 copies
      // both. Width 2 with offset −5 gives 0 and 1. Width 3 gives an empty time axis, and factor
      // 10 gives 50 and 60.
      Variable v = HostApplication.Variables.AddVariable( NewName( "Dev" ), "Model/x", BaseType.BasetypeInt16,
        new object[] { (short)5, (short)6 }, new[] { 1.0, 2.0 }, timeSize, factor, offset );

      AssertSignal( Adapter.Data.GetSignalValueFromDropObject( Drag( v ) ), x, y );
      Host.CloseProject();
    }

    [Fact]
    public void MacroReplacementKeepsMissingUnitAndReplacesEveryOccurrence()
    {
      Host.OpenProject();
      String dev = NewName( "Dev" );
      Variable v = HostApplication.Variables.AddVariable( dev, "x", BaseType.BasetypeUInt8 );
      String result;

      // Every VARIABLE occurrence is replaced, a macro with no unit behind it stays as written,
      // and text that is not a macro passes through.
      Assert.True( Adapter.Data.ReplaceVariableMacros( v, "{%VARIABLE%}/{%VARIABLE%} {%UNIT%} {%DEVICE%} plain", out result ) );
      Assert.Equal( "x/x {%UNIT%} " + dev + " plain", result );
      // With a null variable, text without macros comes back unchanged and the call still returns
      // true.
      Assert.True( Adapter.Data.ReplaceVariableMacros( null, "no macros", out result ) );
      Assert.Equal( "no macros", result );
      Host.CloseProject();
    }

    private static String NewName( String prefix )
    {
      // The first eight hex digits of a new Guid, appended to the prefix.
      return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 );
    }

    /// <summary>A single platform and a tricore multiprocessor one with one or two children; each variable description is named after its platform.</summary>
    private static void AddPlatforms( String dev, String mp, String child, String child2 )
    {
      // Each variable description is named after its platform with .sdf. The multiprocessor is
      // added with the flag that creates a MultiprocessorPlatform, and its children use the
      // RAPID_PROTOTYPING type.
      HostApplication.Platforms.AddPlatform( dev, PlatformType.PLATFORM_LABCAR_RT ).VariableDescriptionName = dev + ".sdf";
      MultiprocessorPlatform mpPlatform = (MultiprocessorPlatform)HostApplication.Platforms.AddPlatform( mp, PlatformType.POTTriCoreBoard, true );
      mpPlatform.VariableDescriptionName = mp + ".sdf";
      foreach ( String name in new[] { child, child2 }.Where( n => n != null ) )
      {
        mpPlatform.AddPlatform( name, PlatformType.PLATFORM_RAPID_PROTOTYPING ).VariableDescriptionName = name + ".sdf";
      }
    }

    private static DataObject Drag( params Variable[] variables )
    {
      // The drop object is built the way the host's variable browser would build it.
      return HostApplication.Variables.CreateDragObject( variables );
    }

    private static SignalGenerator NewGenerator()
    {
      // A new generator in the experiment folder, opened so that tests can fill its set, settings
      // and assignments.
      IDSNavigatorItem item = AdapterController.Instance.NewElementItem( Host.Folder( true ) );
      return (SignalGenerator)AdapterController.Instance.OpenSignalGenerator( item );
    }

    private static void AssertSignal( ASAM.HILAPI.Interfaces.Common.ValueContainer.ISignalValue value, Double[] x, Double[] y )
    {
      // Fails unless the value is a SignalValue, then compares the time axis and the samples.
      SignalValue signal = Assert.IsType<SignalValue>( value );
      Assert.Equal( x, signal.XValues.Value );
      Assert.Equal( y, signal.YValues.Value );
    }

    private static void AssertVariableInfo( DataObject drop, Boolean expected, Variable variable, String name, String path,
      String device, String varDesc, String platformType )
    {
      object obj;
      // Collects the five out strings in order: name, path, device, variable description and
      // platform type.
      String[] found = new String[ 5 ];
      Assert.Equal( expected, Adapter.Data.GetVariableInfoFromDropObject( drop, out obj, out found[ 0 ], out found[ 1 ],
        out found[ 2 ], out found[ 3 ], out found[ 4 ] ) );
      // The object is checked even when the result is false, because the refused theory cases
      // still return the variable.
      Assert.Same( variable, obj );
      Assert.Equal( new[] { name, path, device, varDesc, platformType }, found );
    }

    /// <summary>The host swaps one of its registered services for another, keeping the order.</summary>
    private static void ReplaceService( object oldService, object newService )
    {
      // The current services are read in registration order, the provider is cleared, and each one
      // is registered again with oldService swapped for newService.
      ISpServices services = new ServiceProviderClass().Services;
      List<object> list = Enumerable.Range( 0, services.Count ).Select( i => services.Item( i ).Service ).ToList();
      ServiceProviderClass.Clear();
      list.ForEach( s => ServiceProviderClass.Register( s == oldService ? newService : s ) );
    }
  }
}
