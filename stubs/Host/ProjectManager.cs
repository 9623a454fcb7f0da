// Stand-in for the host program's project manager: project folder, experiment sub-folder, navigator tree rebuilt from disk and the experiment's platforms, connection-point events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.ProjectExperimentInternalLib5.DS2XTypes;

namespace torneTec.ProjectExperimentInternalLib5
{
    /// <summary>A connection point keeping the advised sinks of one event interface.</summary>
    public class ConnectionPoint<T> : IConnectionPoint where T : class
    {
        private readonly Dictionary<int, T> sinks = new Dictionary<int, T>();
        private readonly IConnectionPointContainer container;
        private int lastCookie;

        /// <summary>Creates the point of a container.</summary>
        public ConnectionPoint(IConnectionPointContainer container)
        {
            this.container = container;
        }

        /// <summary>Gets the number of advised sinks.</summary>
        public int Count => sinks.Count;

        /// <summary>Gets a copy of the advised sinks.</summary>
        public List<T> Sinks => sinks.Values.ToList();

        /// <summary>Gives the event interface id.</summary>
        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(T).GUID;
        }

        /// <summary>Gives the owning container.</summary>
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = container;
        }

        /// <summary>Keeps the sink and returns its cookie.</summary>
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks.Add(pdwCookie, (T)pUnkSink);
        }

        /// <summary>Drops the sink of the cookie.</summary>
        public void Unadvise(int dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        /// <summary>Connection enumeration is not offered (null).</summary>
        public void EnumConnections(out IEnumConnections ppEnum)
        {
            ppEnum = null;
        }
    }

    /// <summary>An object with one connection point for the event interface T.</summary>
    public class ConnectionPointContainer<T> : IConnectionPointContainer where T : class
    {
        /// <summary>Creates the container and its point.</summary>
        public ConnectionPointContainer()
        {
            Events = new ConnectionPoint<T>(this);
        }

        /// <summary>Gets the connection point (advised sinks).</summary>
        public ConnectionPoint<T> Events { get; }

        /// <summary>Point enumeration is not offered (null).</summary>
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            ppEnum = null;
        }

        /// <summary>Gives the point when the id is the one of T, else null.</summary>
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == typeof(T).GUID ? Events : null;
        }
    }

    /// <summary>A navigator item.</summary>
    public class NavigatorItem : ConnectionPointContainer<IDSNavigatorItemEvents>, IDSNavigatorItem4
    {
        private static int lastId;
        private string name;
        internal readonly List<NavigatorItem> Children = new List<NavigatorItem>();

        #region IDSNavigatorItem

        /// <summary>Gets or sets the item type.</summary>
        public int Type { get; set; }

        /// <summary>Gets or sets the name; a rooted path sets the file name as name and the folder as storage path.</summary>
        public string Name
        {
            get => name;
            set
            {
                if (Path.IsPathRooted(value))
                {
                    StoragePath = Path.GetDirectoryName(value);
                    value = Path.GetFileName(value);
                }
                name = value;
            }
        }

        /// <summary>Gets or sets the shown name.</summary>
        public string DisplayName { get; set; }

        /// <summary>Gets or sets the icon index.</summary>
        public int Icon { get; set; }

        /// <summary>Gets or sets the scope.</summary>
        public int Scope { get; set; }

        /// <summary>Gets or sets the text mode.</summary>
        public int TextMode { get; set; }

        /// <summary>Gets the folder the item is stored in.</summary>
        public string StoragePath { get; private set; }

        /// <summary>Gets or sets the owning component's name.</summary>
        public string ComponentName { get; set; }

        /// <summary>Gets or sets the modified mark.</summary>
        public int Modified { get; set; }

        /// <summary>Gets or sets the item flags.</summary>
        public int Flags { get; set; }

        /// <summary>Gets the parent item.</summary>
        public IDSNavigatorItem Parent { get; private set; }

        /// <summary>Gets or sets the dependency order position.</summary>
        public int DependencyOrderPosition { get; set; }

        /// <summary>Gets or sets the targets text.</summary>
        public string Targets { get; set; } = "";

        /// <summary>Gets or sets the tool tip text.</summary>
        public string TipText { get; set; }

        /// <summary>Gets or sets the id (a new item gets a process-wide unique one).</summary>
        public int UniqueID { get; set; } = ++lastId;

        /// <summary>Gets the descendants matching the flagged fields (all when no search flag is set).</summary>
        public NavigatorItems GetItems(IDSNavigatorItem filterItem, int filterConditions, int iconMode)
        {
            return new NavigatorItemList(Descendants().Where(i => i.Matches(filterItem, filterConditions)));
        }

        #endregion

        #region tree

        /// <summary>Adds a child item.</summary>
        internal void Add(NavigatorItem child)
        {
            Children.Add(child);
            child.Parent = this;
        }

        /// <summary>Removes a child item.</summary>
        internal void Remove(NavigatorItem child)
        {
            Children.Remove(child);
            child.Parent = null;
        }

        /// <summary>Gets all descendants, depth first.</summary>
        internal IEnumerable<NavigatorItem> Descendants()
        {
            return Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));
        }

        /// <summary>Tells whether the flagged fields (unique id, name, type) equal the template's.</summary>
        internal bool Matches(IDSNavigatorItem template, int flags)
        {
            return ((flags & (int)FilterConditionsEnum.DS2X_FC_DS2_SEARCH_UNIQUEID) == 0 || UniqueID == ((IDSNavigatorItem3)template).UniqueID)
                && ((flags & (int)FilterConditionsEnum.DS2X_FC_DS2_SEARCH_NAME) == 0 || Name == template.Name)
                && ((flags & (int)FilterConditionsEnum.DS2X_FC_DS2_SEARCH_TYPE) == 0 || Type == template.Type);
        }

        #endregion
    }

    /// <summary>A list of navigator items.</summary>
    public class NavigatorItemList : NavigatorItems
    {
        private readonly List<IDSNavigatorItem> items;

        /// <summary>Creates the list.</summary>
        public NavigatorItemList(IEnumerable<IDSNavigatorItem> items)
        {
            this.items = items.ToList();
        }

        /// <summary>Gets the number of items.</summary>
        public int Count => items.Count;

        /// <summary>Gets the item at an index.</summary>
        public IDSNavigatorItem Item(int index) => items[index];

        /// <summary>Enumerates the items.</summary>
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A level of the tree (project or experiment) rooted in a folder.</summary>
    public abstract class TreeLevel
    {
        private readonly string rootName;

        /// <summary>Creates the level with its root item.</summary>
        protected TreeLevel(string folder, string rootName)
        {
            Folder = folder;
            this.rootName = rootName;
            Root = new NavigatorItem { Name = folder, DisplayName = Path.GetFileName(folder) };
        }

        /// <summary>Gets the level folder.</summary>
        public string Folder { get; }

        /// <summary>Gets the root item of the level.</summary>
        public NavigatorItem Root { get; }

        /// <summary>Gets the root item for the level's name, else the first folder item whose targets hold the name.</summary>
        public IDSNavigatorItem GetRootItem(string name, string param)
        {
            return name == rootName ? Root : Root.Descendants().FirstOrDefault(i => i.Targets.Contains(name));
        }

        /// <summary>Adds an item under a parent.</summary>
        public void AddItem(IDSNavigatorItem item, IDSNavigatorItem parent)
        {
            ((NavigatorItem)parent).Add((NavigatorItem)item);
        }

        /// <summary>Finds the first item of the level matching the flagged fields.</summary>
        public IDSNavigatorItem GetItem(IDSNavigatorItem filterItem, int filterConditions, int iconMode)
        {
            return Root.Descendants().FirstOrDefault(i => i.Matches(filterItem, filterConditions));
        }

        /// <summary>Removes an item from the tree.</summary>
        public void RemoveItem(IDSNavigatorItem item)
        {
            ((NavigatorItem)item.Parent)?.Remove((NavigatorItem)item);
        }

        /// <summary>Builds the signal editor folder item and one item per .sdf file when the folder exists.</summary>
        internal void Load(string folderName, int type, Dictionary<int, int> icons)
        {
            string path = Path.Combine(Folder, folderName);
            if (!Directory.Exists(path))
            {
                return;
            }
            NavigatorItem folder = new NavigatorItem { Name = path, DisplayName = folderName, Targets = "SignalEditor" };
            Root.Add(folder);
            foreach (string file in Directory.GetFiles(path, "*.sdf").OrderBy(f => f))
            {
                icons.TryGetValue(type, out int icon);
                folder.Add(new NavigatorItem { Name = file, DisplayName = Path.GetFileName(file), Type = type, Icon = icon });
            }
        }
    }

    /// <summary>The open experiment (a sub-folder of the project).</summary>
    public class Experiment : TreeLevel, IDSExperiment
    {
        /// <summary>Creates the experiment of a folder.</summary>
        public Experiment(string folder) : base(folder, "experiment")
        {
        }

        /// <summary>Gets the experiment folder.</summary>
        public string WorkingRoot => Folder;
    }

    /// <summary>The open project (the project folder).</summary>
    public class Project : TreeLevel, IDSProject
    {
        /// <summary>Creates the project of a folder.</summary>
        public Project(string folder) : base(folder, "project")
        {
        }

        /// <summary>Gets or sets the active experiment.</summary>
        public Experiment Experiment { get; set; }

        /// <summary>Gets the project folder.</summary>
        public string ProjectRoot => Folder;

        /// <summary>Gets the active experiment.</summary>
        public IDSExperiment GetActiveExperiment() => Experiment;
    }

    /// <summary>The project manager: opens and closes a project and raises its events.</summary>
    public class ProjectManager : ConnectionPointContainer<IDSProjectManagerEvents>, IDSProjectManager3
    {
        private readonly Dictionary<int, int> defaultIcons = new Dictionary<int, int>();
        private readonly PlatformAccess platforms;
        private Project project;

        /// <summary>Creates the manager; the experiment's navigator shows the platforms of the host side.</summary>
        public ProjectManager(PlatformAccess platforms)
        {
            this.platforms = platforms;
            platforms.PlatformAdded += ShowPlatform;
        }

        /// <summary>Gets the added icon handles; the index is the icon index.</summary>
        public List<int> Icons { get; } = new List<int>();

        /// <summary>Gets the number of view refreshes.</summary>
        public int RefreshCount { get; private set; }

        #region IDSProjectManager3

        /// <summary>Gets the open project (null when none).</summary>
        public IDSProject GetActiveProject() => project;

        /// <summary>Adds an icon and returns its index.</summary>
        public int AddIcon(int iconHandle)
        {
            Icons.Add(iconHandle);
            return Icons.Count - 1;
        }

        /// <summary>Makes a free item.</summary>
        public IDSNavigatorItem NewItem() => new NavigatorItem();

        /// <summary>Records a view refresh.</summary>
        public void RefreshViews()
        {
            RefreshCount++;
            Console.WriteLine("Host: navigator views refreshed");
        }

        /// <summary>Sets the icon that items of a type get when the tree is built.</summary>
        public void SetDefaultIcon(int itemType, int filterConditions, int iconMode, int iconIndex)
        {
            defaultIcons[itemType] = iconIndex;
        }

        #endregion

        #region host side

        /// <summary>Opens the project folder and its experiment sub-folder (created if missing), builds the tree from disk and the platforms and raises the open events.</summary>
        public void OpenProject(string projectFolder, string experimentName)
        {
            string folder = Path.GetFullPath(projectFolder);
            Directory.CreateDirectory(Path.Combine(folder, experimentName));
            project = new Project(folder) { Experiment = new Experiment(Path.Combine(folder, experimentName)) };
            project.Load("SignalDescriptions", (int)ns_TreeState.SoftwareSignalDescription, defaultIcons);
            project.Experiment.Load("SignalGenerators", (int)ns_TreeState.SoftwareSignalGenerator, defaultIcons);
            platforms.Platforms.ForEach(ShowPlatform);
            Raise(s => s.ProjectUpdated(project, UpdateReason.MDSDU_OPEN));
            Raise(s => s.ExperimentUpdated(project.Experiment, UpdateReason.MDSDU_OPEN));
        }

        /// <summary>Starts the experiment's settings empty, raises the close events of the experiment, then of the project, and drops the tree.</summary>
        public void CloseProject()
        {
            Experiment experiment = project.Experiment;
            torneTec.Common.InterfaceDefinitions.LocalExperimentSettings.Clear(experiment.WorkingRoot);
            Raise(s => s.ExperimentUpdating(experiment, UpdateReason.MDSDU_CLOSING));
            Raise(s => s.ExperimentUpdating(experiment, UpdateReason.MDSDU_CLOSE));
            Raise(s => s.ExperimentUpdated(experiment, UpdateReason.MDSDU_CLOSE));
            project.Experiment = null;
            Raise(s => s.ProjectUpdating(project, UpdateReason.MDSDU_CLOSING));
            Raise(s => s.ProjectUpdating(project, UpdateReason.MDSDU_CLOSE));
            Raise(s => s.ProjectUpdated(project, UpdateReason.MDSDU_CLOSE));
            project = null;
        }

        /// <summary>Selects an item: raises ItemSelected(item, 1) on its sinks.</summary>
        public void SelectItem(IDSNavigatorItem item)
        {
            foreach (IDSNavigatorItemEvents sink in ((NavigatorItem)item).Events.Sinks)
            {
                sink.ItemSelected(item, 1);
            }
        }

        /// <summary>Lists a platform that is not a multiprocessor one as a processor item (type 6) of the open experiment.</summary>
        private void ShowPlatform(Platform platform)
        {
            if (project?.Experiment != null && !(platform is MultiprocessorPlatform))
            {
                project.Experiment.Root.Add(new NavigatorItem { Type = 6, Name = platform.PoExperimentName, DisplayName = platform.PoExperimentName });
            }
        }

        /// <summary>Calls every advised sink.</summary>
        private void Raise(Action<IDSProjectManagerEvents> call)
        {
            Events.Sinks.ForEach(call);
        }

        #endregion
    }
}
