using System;
using System.IO;

using torneTec.ProjectExperimentInternalLib5;
using torneTec.SignalEditor.ControlDeskAdapter;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace ControlDeskAdapter.Tests
{
  /// <summary>
  /// Plays the host in the tests: starts the host stand-in and connects the add-in once for the
  /// whole run (the adapter controller is a singleton), opens and closes project folders.
  /// </summary>
  internal static class Host
  {
    private static SignalEditorAddIn addIn;

    /// <summary>The connected add-in.</summary>
    internal static SignalEditorAddIn AddIn
    {
      get
      {
        if ( addIn == null )
        {
          HostApplication.Start();
          addIn = new SignalEditorAddIn();
          addIn.Connect();
        }
        return addIn;
      }
    }

    /// <summary>A new, empty folder.</summary>
    internal static String NewFolder()
    {
      return Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "sedtests", Guid.NewGuid().ToString( "N" ) ) ).FullName;
    }

    /// <summary>Opens the folder (a new one when null) as project with the experiment "Exp".</summary>
    internal static String OpenProject( String folder = null )
    {
      if ( AddIn != null && HostApplication.ProjectManager.GetActiveProject() != null )
      {
        CloseProject();
      }
      folder = folder ?? NewFolder();
      HostApplication.ProjectManager.OpenProject( folder, "Exp" );
      return folder;
    }

    /// <summary>Closes the open project.</summary>
    internal static void CloseProject()
    {
      HostApplication.ProjectManager.CloseProject();
    }

    /// <summary>The root folder item of the project (false) or the experiment (true).</summary>
    internal static IDSNavigatorItem Folder( Boolean experiment )
    {
      IDSProject project = HostApplication.ProjectManager.GetActiveProject();
      return experiment ? project.GetActiveExperiment().GetRootItem( "SignalEditor", "" ) : project.GetRootItem( "SignalEditor", "" );
    }
  }
}
