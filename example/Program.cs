using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using torneTec.ProjectExperimentInternalLib5;
using torneTec.SignalEditor.ControlDeskAdapter;
using torneTec.ToolAutomation.ControlDeskNG;

namespace Example
{
  /// <summary>
  /// Plays the host: opens the folder given as argument as project with the experiment "Experiment",
  /// with the add-in connected, and lists through the automation interface, as a user's script sees
  /// them, the signal description sets and the signal generators with their state, platforms and
  /// mappings. On a folder holding neither it first makes one of each with the host's New command.
  /// </summary>
  public static class Program
  {
    public static Int32 Main( String[] args )
    {
      if ( args.Length != 1 )
      {
        Console.Error.WriteLine( "Usage: Example.exe <project folder>" );
        return 1;
      }
      String folder = Directory.CreateDirectory( args[ 0 ] ).FullName;

      HostApplication.Start();
      SignalEditorAddIn addIn = new SignalEditorAddIn();
      addIn.Connect();
      HostApplication.ProjectManager.OpenProject( folder, "Experiment" );

      IXaSignalEditor editor = torneTec.SignalEditor.ControlDeskAdapter.Automation.SignalEditor.Instance;
      if ( editor.SignalDescriptionSets.Count == 0 && editor.SignalGenerators.Count == 0 )
      {
        IDSProject project = HostApplication.ProjectManager.GetActiveProject();
        AdapterController.Instance.NewElementItem( project.GetRootItem( "SignalEditor", "" ) );
        AdapterController.Instance.NewElementItem( project.GetActiveExperiment().GetRootItem( "SignalEditor", "" ) );
      }

      Console.WriteLine( "Signal description sets: " + editor.SignalDescriptionSets.Count );
      foreach ( IXaSignalDescriptionSet set in Items( editor.SignalDescriptionSets.GetEnumerator() ) )
      {
        Console.WriteLine( "  " + set.Name );
      }
      Console.WriteLine( "Signal generators: " + editor.SignalGenerators.Count );
      foreach ( IXaSignalGenerator generator in Items( editor.SignalGenerators.GetEnumerator() ) )
      {
        List<String> platforms = new List<String>();
        foreach ( IXaSignalGeneratorPlatform platform in Items( generator.Platforms.GetEnumerator() ) )
        {
          platforms.Add( "'" + platform.Platform + "'" + ( platform.Active ? " (active)" : "" ) );
        }
        Console.WriteLine( "  " + generator.Name + ": " + generator.State + ", platforms: " + String.Join( ", ", platforms ) );
        foreach ( IXaSignalGeneratorMapping mapping in Items( generator.SignalMappings.GetEnumerator() ) )
        {
          Console.WriteLine( "    " + mapping.SymbolName + " -> " + mapping.Variable );
        }
      }

      HostApplication.ProjectManager.CloseProject();
      addIn.Disconnect();
      return 0;
    }

    /// <summary>The items of an automation collection's enumerator.</summary>
    private static IEnumerable<Object> Items( IEnumerator enumerator )
    {
      while ( enumerator.MoveNext() )
      {
        yield return enumerator.Current;
      }
    }
  }
}
