using System;
using System.IO;

using torneTec.ProjectExperimentInternalLib5;
using torneTec.SignalEditor.ViewLibrary;
using Xunit;

namespace ControlDeskAdapter.Tests
{
  /// <summary>
  /// The start: the add-in connected to the host, a first open, disconnect.
  /// </summary>
  public class StartTests
  {
    [Fact]
    public void FirstOpenCreatesTheElementFoldersAndDisconnectUnadvises()
    {
      String folder = Host.OpenProject();

      Assert.True( Directory.Exists( Path.Combine( folder, "SignalDescriptions" ) ) );
      Assert.True( Directory.Exists( Path.Combine( folder, "Exp", "SignalGenerators" ) ) );
      Assert.Equal( "SignalDescriptions", Host.Folder( false ).Name );
      Assert.Equal( "SignalGenerators", Host.Folder( true ).Name );
      Host.CloseProject();

      // Closing the project leaves the add-in's one event registration and one sink in place; only
      // Disconnect removes them.
      Assert.Equal( 1, HostApplication.ProjectManager.Events.Count );
      Assert.Equal( 1, HostApplication.GlobalState.Sinks.Count );
      IAdapter adapter = ViewController.Instance.Adapter;
      Host.AddIn.Disconnect();
      Assert.Equal( 0, HostApplication.ProjectManager.Events.Count );
      Assert.Equal( 0, HostApplication.GlobalState.Sinks.Count );

      // The host loads the add-in again; the view library keeps the adapter's services.
      Host.AddIn.Connect();
      String result;
      // The adapter taken before Disconnect is compared by reference, so reconnecting must not
      // install a new one.
      Assert.Same( adapter, ViewController.Instance.Adapter );
      Assert.True( ViewController.Instance.Adapter.Data.ReplaceVariableMacros( null, "no macros", out result ) );
      Assert.Equal( "no macros", result );
    }
  }
}
