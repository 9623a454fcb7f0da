using System;

using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.IO;

using ProjectExperimentInternalLib = torneTec.ProjectExperimentInternalLib5;

using torneTec.SignalEditor.ControlDeskAdapter.Resources.NonLocalizable;
using torneTec.SignalEditor.ViewLibrary;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// This class represents event handling for the torneTec project manager.
    /// </summary>
    internal class ProjectManagerEventHandler : ProjectExperimentInternalLib.IDSProjectManagerEvents2
    {
        /// <summary>
        /// Connection point to project manager.
        /// </summary>
        IConnectionPoint icp;
        /// <summary>
        /// Cookie value to manage the event handling.
        /// </summary>
        int cookie = -1;

        /// <summary>
        /// This method connects this event handling class with the torneTec project manager
        /// instance.
        /// </summary>
        /// <param name="pm">The torneTec Project Manager instance</param>
        /// <returns>True if successful</returns>
        public bool Connect(ProjectExperimentInternalLib.IDSProjectManager pm)
        {
            // Objects that are not connection point containers give false without any event
            // wiring.
            IConnectionPointContainer icpc = pm as IConnectionPointContainer;

            if (icpc != null)
            {
                Guid ProjectManagerEventGuid = typeof(ProjectExperimentInternalLib.IDSProjectManagerEvents).GUID;

                try
                {
                    IEnumConnectionPoints enumPoints;

                    // The enumerator is fetched but never used.
                    icpc.EnumConnectionPoints(out enumPoints);

                    icpc.FindConnectionPoint(ref ProjectManagerEventGuid, out icp);
                }
                catch (Exception e)
                {
                    // The error is logged and the connection fails.
                    MessageAdapter.Instance.SendInternalError("1111", e.ToString());
                    return false;
                }

                // The cookie from Advise is needed later by Disconnect to Unadvise.
                icp.Advise(this, out cookie);

                return true;
            }

            return false;
        }

        /// <summary>
        /// This method disconnects this event handling class from the project manager instance.
        /// </summary>
        public void Disconnect()
        {
            if (icp != null)
            {
                // Cookie is not reset, so a second Disconnect would Unadvise the same cookie
                // again.
                icp.Unadvise(cookie);
            }
        }

        #region IDSProjectManagerEvents2 Members

        public int ExperimentActionFinished(ProjectExperimentInternalLib.IDSExperiment Experiment, ProjectExperimentInternalLib.UpdateReason Reason, int Turn)
        {
            return 0; //S_OK
        }

        /// <summary>
        /// This method handles the experiment updated event
        /// </summary>
        /// <param name="Experiment">The related experiment object</param>
        /// <param name="Reason">The update reason</param>
        public void ExperimentUpdated(ProjectExperimentInternalLib.IDSExperiment Experiment, ProjectExperimentInternalLib.UpdateReason Reason)
        {
            // Opening, creating and copying an experiment all go through the same setup: create
            // the subtree, or re-advise items that already exist.
            if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_OPEN
                || Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_NEW
                || Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_NEW_BASED_ON_ANOTHER)
            {
                // Get the experiment's root item
                ProjectExperimentInternalLib.IDSNavigatorItem rootItem;

                // May be null; the folder item is then added without a parent and without copying
                // TextMode.
                rootItem = Experiment.GetRootItem("experiment", "");

                // Request the root item for the "Signal Editor" subtree
                ProjectExperimentInternalLib.IDSNavigatorItem ourItemsRootItem;

                ourItemsRootItem = Experiment.GetRootItem("SignalEditor", "");

                // If it does not exist, then create it
                if (ourItemsRootItem == null)
                {
                    // Define a hard-coded path literal for the folder; the folder usually does not exist
                    string folderPath = Experiment.WorkingRoot +
                        Path.DirectorySeparatorChar +
                        Resources.NonLocalizable.Resources.SignalGeneratorsFolderName;

                    // Create the folder; does nothing if it exists already
                    Directory.CreateDirectory(folderPath);

                    // Create the new subtree root item for the Navigator
                    ProjectExperimentInternalLib.IDSNavigatorItem subTreeRootItem =
                        AdapterController.Instance.CreateNavigatorItem();

                    // Set item properties
                    subTreeRootItem.Name = folderPath;
                    // The navigator name is the full folder path and the display name is only the
                    // folder name.
                    subTreeRootItem.DisplayName = Resources.NonLocalizable.Resources.SignalGeneratorsFolderName;
                    subTreeRootItem.Type = (int)ProjectExperimentInternalLib.ns_TreeState.SoftwareCommonFolder;
                    subTreeRootItem.Icon = (int)ProjectExperimentInternalLib.ns_NavigatorItemIcons.ExperimentFolder;
                    subTreeRootItem.Scope = (int)ProjectExperimentInternalLib.ns_NavigatorItemScopes.Experiment;

                    if (rootItem != null)
                    {
                        subTreeRootItem.TextMode = rootItem.TextMode;
                    }

                    // Only IDSNavigatorItem2 supports targets; older item interfaces are left
                    // untagged.
                    if (subTreeRootItem is ProjectExperimentInternalLib.IDSNavigatorItem2)
                    {
                        (subTreeRootItem as ProjectExperimentInternalLib.IDSNavigatorItem2).Targets +=
                            "SignalEditor";
                    }

                    // Add the subtree root item to the Navigator (under the root item)
                    Experiment.AddItem(subTreeRootItem, rootItem);

                    // refresh the views
                    AdapterController.Instance.ProjectManager.RefreshViews();
                }
                else
                {
                    // The subtree exists already; get the signal generator items and advise for their events
                    ProjectExperimentInternalLib.IDSNavigatorItem navItem;
                    // This item is only a type template for GetItems; it is never added to the
                    // tree.
                    navItem = AdapterController.Instance.CreateNavigatorItem();

                    navItem.Type = (int)ProjectExperimentInternalLib.ns_TreeState.SoftwareSignalGenerator;
                    // Assumes the existing root supports IDSNavigatorItem4; otherwise the cast
                    // gives null and the call throws.
                    ProjectExperimentInternalLib.NavigatorItems items =
                        (ourItemsRootItem as ProjectExperimentInternalLib.IDSNavigatorItem4).GetItems(navItem,
                        (int)ProjectExperimentInternalLib.ns_GetItemFlags.GI_TYPEEQUAL, 0);

                    foreach (ProjectExperimentInternalLib.IDSNavigatorItem item in items)
                    {
                        AdapterController.Instance.AdviseForNavigatorItemEvents(item);
                    }

                    // Mappings depend on the generators that were just advised, so the update
                    // event is sent after the loop.
                    ViewController.Instance.SendUpdateMappingEvent();
                }
            }
            else if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_CLOSE)
            {
                // disconnect from all navigator item events
                AdapterController.Instance.DisconnectNavigatorItemEvents(true);
            }
        }

        public void ExperimentUpdating(ProjectExperimentInternalLib.IDSExperiment Experiment, ProjectExperimentInternalLib.UpdateReason Reason)
        {
            // Modified documents are saved while the experiment is closing, before the close
            // itself.
            if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_CLOSING)
            {
                AdapterController.Instance.SaveAllModified(true);
            }
            else
                if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_CLOSE)
                {
                    // Store experiment informations
                    AdapterController.Instance.SaveExperimentInformation();

                    // close all navigator item views
                    AdapterController.Instance.CloseNavigatorItemViews(true);
                }
        }

        public void ItemUpdated(ProjectExperimentInternalLib.IDSNavigatorItem Item, ProjectExperimentInternalLib.UpdateReason Reason)
        {
        }

        public void ItemUpdating(ProjectExperimentInternalLib.IDSNavigatorItem Item, ProjectExperimentInternalLib.UpdateReason Reason)
        {
        }

        public int ProjectActionFinished(ProjectExperimentInternalLib.IDSProject Project, ProjectExperimentInternalLib.UpdateReason Reason, int Turn)
        {
            return 0; //S_OK
        }

        /// <summary>
        /// This method handles the project updated event
        /// </summary>
        /// <param name="Project">The related project object</param>
        /// <param name="Reason">The update reason</param>
        public void ProjectUpdated(ProjectExperimentInternalLib.IDSProject Project, ProjectExperimentInternalLib.UpdateReason Reason)
        {
            // The project path mirrors the experiment path, but uses signal description items and
            // sends no mapping update.
            if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_OPEN
                || Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_NEW
                || Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_NEW_BASED_ON_ANOTHER)
            {
                // Get the project's root item
                ProjectExperimentInternalLib.IDSNavigatorItem rootItem;

                rootItem = Project.GetRootItem("project", "");

                // Request the root item for the "Signal Editor" subtree
                ProjectExperimentInternalLib.IDSNavigatorItem ourItemsRootItem;

                ourItemsRootItem = Project.GetRootItem("SignalEditor", "");

                // If it does not exist, then create it
                if (ourItemsRootItem == null)
                {
                    // Define a hard-coded path literal for the folder; the folder usually does not exist
                    string folderPath = Project.ProjectRoot + Path.DirectorySeparatorChar + Resources.NonLocalizable.Resources.SignalDescriptionsFolderName;

                    // Create the folder; does nothing if it exists already
                    Directory.CreateDirectory(folderPath);

                    // Create the new subtree root item for the Navigator
                    ProjectExperimentInternalLib.IDSNavigatorItem subTreeRootItem =
                        AdapterController.Instance.CreateNavigatorItem();

                    // Set item properties
                    subTreeRootItem.Name = folderPath;
                    subTreeRootItem.DisplayName = Resources.NonLocalizable.Resources.SignalDescriptionsFolderName;
                    subTreeRootItem.Type = (int)ProjectExperimentInternalLib.ns_TreeState.SoftwareCommonFolder;
                    subTreeRootItem.Icon = (int)ProjectExperimentInternalLib.ns_NavigatorItemIcons.ExperimentFolder;
                    // Uses experiment scope even though this folder is under the project root.
                    subTreeRootItem.Scope = (int)ProjectExperimentInternalLib.ns_NavigatorItemScopes.Experiment;

                    if (rootItem != null)
                    {
                        subTreeRootItem.TextMode = rootItem.TextMode;
                    }

                    if (subTreeRootItem is ProjectExperimentInternalLib.IDSNavigatorItem2)
                    {
                        (subTreeRootItem as ProjectExperimentInternalLib.IDSNavigatorItem2).Targets +=
                            "SignalEditor";
                    }

                    // Add the subtree root item to the Navigator (under the root item)
                    Project.AddItem(subTreeRootItem, rootItem);

                    // refresh the views
                    AdapterController.Instance.ProjectManager.RefreshViews();
                }
                else
                {
                    // The subtree exists already; get the signal set items and advise for their events
                    ProjectExperimentInternalLib.IDSNavigatorItem navItem;
                    navItem = AdapterController.Instance.CreateNavigatorItem();

                    navItem.Type = (int)ProjectExperimentInternalLib.ns_TreeState.SoftwareSignalDescription;
                    ProjectExperimentInternalLib.NavigatorItems items =
                        (ourItemsRootItem as ProjectExperimentInternalLib.IDSNavigatorItem4).GetItems(navItem,
                        (int)ProjectExperimentInternalLib.ns_GetItemFlags.GI_TYPEEQUAL, 0);

                    foreach (ProjectExperimentInternalLib.IDSNavigatorItem item in items)
                    {
                        AdapterController.Instance.AdviseForNavigatorItemEvents(item);
                    }
                }
            }
        }

        public void ProjectUpdating(ProjectExperimentInternalLib.IDSProject Project, ProjectExperimentInternalLib.UpdateReason Reason)
        {
            if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_CLOSING)
            {
                // Passing false instead of true selects the project rather than the experiment.
                AdapterController.Instance.SaveAllModified(false);
            }
            else
                if (Reason == ProjectExperimentInternalLib.UpdateReason.MDSDU_CLOSE)
                {
                    // disconnect from all navigator item events
                    AdapterController.Instance.DisconnectNavigatorItemEvents(false);

                    // close all navigator item views
                    AdapterController.Instance.CloseNavigatorItemViews(false);
                }
        }

        #endregion
    }
}
