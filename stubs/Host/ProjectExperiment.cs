// Stand-in for the host program's project/experiment interfaces: navigator items, project manager, events and enums.
using System.Collections;
using System.Runtime.InteropServices;

namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>Why a project, experiment or item is updated.</summary>
    public enum UpdateReason
    {
        MDSDU_OPEN = 0,
        MDSDU_NEW = 1,
        MDSDU_NEW_BASED_ON_ANOTHER = 2,
        MDSDU_CLOSING = 3,
        MDSDU_CLOSE = 4
    }

    /// <summary>Item search flags (same bit as the type search flag).</summary>
    public enum ns_GetItemFlags
    {
        GI_TYPEEQUAL = 2
    }

    /// <summary>Built-in navigator icons.</summary>
    public enum ns_NavigatorItemIcons
    {
        ExperimentFolder = 0
    }

    /// <summary>Scopes of navigator items.</summary>
    public enum ns_NavigatorItemScopes
    {
        Experiment = 0
    }

    /// <summary>Navigator item types.</summary>
    public enum ns_TreeState
    {
        SoftwareCommonFolder = 0,
        SoftwareSignalDescription = 38,
        SoftwareSignalGenerator = 39
    }

    /// <summary>A navigator tree item.</summary>
    public interface IDSNavigatorItem
    {
        /// <summary>Gets or sets the item type.</summary>
        int Type { get; set; }
        /// <summary>Gets or sets the name; a rooted path sets the file name as name and the folder as storage path.</summary>
        string Name { get; set; }
        /// <summary>Gets or sets the shown name.</summary>
        string DisplayName { get; set; }
        /// <summary>Gets or sets the icon index.</summary>
        int Icon { get; set; }
        /// <summary>Gets or sets the scope.</summary>
        int Scope { get; set; }
        /// <summary>Gets or sets the text mode.</summary>
        int TextMode { get; set; }
        /// <summary>Gets the folder the item is stored in.</summary>
        string StoragePath { get; }
        /// <summary>Gets or sets the owning component's name.</summary>
        string ComponentName { get; set; }
        /// <summary>Gets or sets the modified mark (1 or 0).</summary>
        int Modified { get; set; }
        /// <summary>Gets or sets the item flags.</summary>
        int Flags { get; set; }
        /// <summary>Gets the parent item.</summary>
        IDSNavigatorItem Parent { get; }
        /// <summary>Gets or sets the dependency order position.</summary>
        int DependencyOrderPosition { get; set; }
    }

    /// <summary>Navigator item with targets and tip text.</summary>
    public interface IDSNavigatorItem2 : IDSNavigatorItem
    {
        /// <summary>Gets or sets the targets text.</summary>
        string Targets { get; set; }
        /// <summary>Gets or sets the tool tip text.</summary>
        string TipText { get; set; }
    }

    /// <summary>Navigator item with a unique id.</summary>
    public interface IDSNavigatorItem3 : IDSNavigatorItem2
    {
        /// <summary>Gets or sets the id, unique in the process.</summary>
        int UniqueID { get; set; }
    }

    /// <summary>Navigator item that can search its descendants.</summary>
    public interface IDSNavigatorItem4 : IDSNavigatorItem3
    {
        /// <summary>Gets the descendants matching the flagged fields of the filter item.</summary>
        NavigatorItems GetItems(IDSNavigatorItem filterItem, int filterConditions, int iconMode);
    }

    /// <summary>A list of navigator items.</summary>
    public interface IDSNavigatorItems : IEnumerable
    {
        /// <summary>Gets the number of items.</summary>
        int Count { get; }
        /// <summary>Gets the item at an index.</summary>
        IDSNavigatorItem Item(int index);
    }

    /// <summary>The list type returned by item searches.</summary>
    public interface NavigatorItems : IDSNavigatorItems
    {
    }

    /// <summary>Events of a navigator item.</summary>
    [Guid("5B1D6E2A-3C41-4F0E-9A51-7D2C8E4B1A01")]
    public interface IDSNavigatorItemEvents
    {
        /// <summary>A property of the item changed.</summary>
        void ItemChanged(IDSNavigatorItem Item, string Property);
        /// <summary>The item was selected.</summary>
        void ItemSelected(IDSNavigatorItem Item, int SelectedCount);
    }

    /// <summary>An experiment: a sub-folder of the project.</summary>
    public interface IDSExperiment
    {
        /// <summary>Gets the level root ("experiment") or the folder item targeted by the name.</summary>
        IDSNavigatorItem GetRootItem(string name, string param);
        /// <summary>Adds an item under a parent.</summary>
        void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent);
        /// <summary>Finds the first item matching the flagged fields of the filter item.</summary>
        IDSNavigatorItem GetItem(IDSNavigatorItem filterItem, int filterConditions, int iconMode);
        /// <summary>Removes an item from the tree.</summary>
        void RemoveItem(IDSNavigatorItem item);
        /// <summary>Gets the experiment folder.</summary>
        string WorkingRoot { get; }
    }

    /// <summary>A project: the project folder.</summary>
    public interface IDSProject
    {
        /// <summary>Gets the active experiment.</summary>
        IDSExperiment GetActiveExperiment();
        /// <summary>Gets the level root ("project") or the folder item targeted by the name.</summary>
        IDSNavigatorItem GetRootItem(string name, string param);
        /// <summary>Adds an item under a parent.</summary>
        void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent);
        /// <summary>Finds the first item matching the flagged fields of the filter item.</summary>
        IDSNavigatorItem GetItem(IDSNavigatorItem filterItem, int filterConditions, int iconMode);
        /// <summary>Removes an item from the tree.</summary>
        void RemoveItem(IDSNavigatorItem item);
        /// <summary>Gets the project folder.</summary>
        string ProjectRoot { get; }
    }

    /// <summary>The project manager.</summary>
    public interface IDSProjectManager
    {
        /// <summary>Gets the open project.</summary>
        IDSProject GetActiveProject();
        /// <summary>Adds an icon and returns its index.</summary>
        int AddIcon(int iconHandle);
        /// <summary>Makes a free item.</summary>
        IDSNavigatorItem NewItem();
        /// <summary>Refreshes the navigator views.</summary>
        void RefreshViews();
    }

    /// <summary>Project manager with default icons.</summary>
    public interface IDSProjectManager3 : IDSProjectManager
    {
        /// <summary>Sets the default icon of an item type.</summary>
        void SetDefaultIcon(int itemType, int filterConditions, int iconMode, int iconIndex);
    }

    /// <summary>Events of the project manager.</summary>
    [Guid("5B1D6E2A-3C41-4F0E-9A51-7D2C8E4B1A02")]
    public interface IDSProjectManagerEvents
    {
        /// <summary>An experiment was updated.</summary>
        void ExperimentUpdated(IDSExperiment Experiment, UpdateReason Reason);
        /// <summary>An experiment is being updated.</summary>
        void ExperimentUpdating(IDSExperiment Experiment, UpdateReason Reason);
        /// <summary>An item was updated.</summary>
        void ItemUpdated(IDSNavigatorItem Item, UpdateReason Reason);
        /// <summary>An item is being updated.</summary>
        void ItemUpdating(IDSNavigatorItem Item, UpdateReason Reason);
        /// <summary>A project was updated.</summary>
        void ProjectUpdated(IDSProject Project, UpdateReason Reason);
        /// <summary>A project is being updated.</summary>
        void ProjectUpdating(IDSProject Project, UpdateReason Reason);
    }

    /// <summary>Further events of the project manager.</summary>
    [Guid("5B1D6E2A-3C41-4F0E-9A51-7D2C8E4B1A03")]
    public interface IDSProjectManagerEvents2 : IDSProjectManagerEvents
    {
        /// <summary>An experiment action finished.</summary>
        int ExperimentActionFinished(IDSExperiment Experiment, UpdateReason Reason, int Turn);
        /// <summary>A project action finished.</summary>
        int ProjectActionFinished(IDSProject Project, UpdateReason Reason, int Turn);
    }
}

namespace torneTec.ProjectExperimentInternalLib5.DS2XTypes
{
    /// <summary>Search flags of GetItem/GetItems.</summary>
    public enum FilterConditionsEnum
    {
        DS2X_FC_DS2_SEARCH_NAME = 1,
        DS2X_FC_DS2_SEARCH_TYPE = 2,
        DS2X_FC_DS2_SEARCH_UNIQUEID = 4
    }

    /// <summary>Icon modes of searches.</summary>
    public enum GetIconModeEnum
    {
        DS2X_GIM_NONE = 0
    }

    /// <summary>Navigator item flags.</summary>
    [System.Flags]
    public enum NavigatorItemFlags
    {
        DS2X_NIF_MODIFIED = 1,
        DS2X_NIF_USER = 2
    }

    /// <summary>Navigator item text modes.</summary>
    public enum NavigatorItemTextModes
    {
        DS2X_NTM_NAMEONLY = 0,
        DS2X_NTM_STATUSONLY = 1,
        DS2X_NTM_NAMESTATUS = 2
    }
}
