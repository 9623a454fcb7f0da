// Stand-in for small host program services: licence/feature manager (always refuses), help manager and property grid (record the calls), host resources.
using System;
using System.Collections.Generic;

namespace torneTec.Common.FeatureManager
{
    /// <summary>Tells whether a licensed feature is enabled.</summary>
    public interface IDSFeatureManager
    {
        /// <summary>Tells whether the feature is enabled.</summary>
        bool IsFeatureEnabled(string featureKey);
    }

    /// <summary>Licence stand-in: no feature is ever enabled.</summary>
    public class FeatureManager : IDSFeatureManager
    {
        /// <summary>Gets the feature keys asked for.</summary>
        public List<string> AskedFeatures { get; } = new List<string>();

        /// <summary>Records the key and refuses it.</summary>
        public bool IsFeatureEnabled(string featureKey)
        {
            AskedFeatures.Add(featureKey);
            Console.WriteLine("Host: feature '" + featureKey + "' is not licensed");
            return false;
        }
    }
}

namespace torneTec.Common.LicenseManager
{
    /// <summary>The licence manager.</summary>
    public interface IDSLicenseManager
    {
    }
}

namespace torneTec.Common.HelpAccess
{
    /// <summary>Help display commands.</summary>
    public enum HelpCommands
    {
        HELP_CONTEXT = 0
    }

    /// <summary>Shows help.</summary>
    public interface IHelpManager
    {
        /// <summary>Shows a help topic.</summary>
        void DisplayHelp(string helpFile, int helpID, HelpCommands command, int hwnd);
    }

    /// <summary>Records the help requests.</summary>
    public class HelpManager : IHelpManager
    {
        /// <summary>Gets the recorded requests.</summary>
        public List<(string File, int Id, HelpCommands Command, int Hwnd)> Calls { get; } = new List<(string, int, HelpCommands, int)>();

        /// <summary>Records a help request.</summary>
        public void DisplayHelp(string helpFile, int helpID, HelpCommands command, int hwnd)
        {
            Calls.Add((helpFile, helpID, command, hwnd));
            Console.WriteLine("Host: help " + command + " id " + helpID + " file '" + helpFile + "' window " + hwnd);
        }
    }
}

namespace torneTec.Common.ManagedResources
{
    /// <summary>Host resource strings.</summary>
    public static class Resource
    {
        /// <summary>Gets the text of a refused operation.</summary>
        public static string InvalidOperation => "The operation is not allowed in the current state.";
    }
}

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>The host's property grid.</summary>
    public interface IXGrid
    {
        /// <summary>Shows objects.</summary>
        void SetSelectedObjects(object[] selection, object context);
        /// <summary>Brings the grid to the front.</summary>
        void BringToFront();
        /// <summary>Refreshes the grid.</summary>
        void Refresh();
    }

    /// <summary>Records what the grid is asked to show.</summary>
    public class PropertyGrid : IXGrid
    {
        /// <summary>Gets the last selected objects.</summary>
        public object[] SelectedObjects { get; private set; }

        /// <summary>Gets the number of BringToFront calls.</summary>
        public int BringToFrontCount { get; private set; }

        /// <summary>Gets the number of Refresh calls.</summary>
        public int RefreshCount { get; private set; }

        /// <summary>Records the selected objects.</summary>
        public void SetSelectedObjects(object[] selection, object context)
        {
            SelectedObjects = selection;
            Console.WriteLine("Host: property grid shows " + string.Join(", ", selection ?? new object[0]));
        }

        /// <summary>Records the call.</summary>
        public void BringToFront()
        {
            BringToFrontCount++;
            Console.WriteLine("Host: property grid brought to front");
        }

        /// <summary>Records the call.</summary>
        public void Refresh()
        {
            RefreshCount++;
            Console.WriteLine("Host: property grid refreshed");
        }
    }
}
