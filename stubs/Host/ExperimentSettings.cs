// Stand-in for the host program's local experiment settings: a section tree of key/value data kept per experiment folder for the life of the host, written anew at each close.
using System.Collections.Generic;
using torneTec.Common.Serialization;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.Common.Serialization
{
    /// <summary>A section tree of key/value data.</summary>
    public interface IDSSerialize
    {
        /// <summary>Opens (creating if missing) a sub-section of the current section.</summary>
        void OpenSection(ref string sectionName);
        /// <summary>Returns to the parent section.</summary>
        void CloseSection();
        /// <summary>Deletes a sub-section of the current section.</summary>
        void DeleteSection(string sectionName);
        /// <summary>Writes a value into the current section.</summary>
        void WriteData(string key, object data);
        /// <summary>Reads a value of the current section (null when missing).</summary>
        void ReadData(ref string key, out object data);
    }

    /// <summary>Version information of the current section.</summary>
    public interface IDSStreamInfo
    {
        /// <summary>Gets or sets the version of the current section.</summary>
        int CurrentSectionVersion { get; set; }
    }

    /// <summary>A cursor over a section tree.</summary>
    internal class SettingsStream : IDSSerialize, IDSStreamInfo
    {
        private readonly Stack<Section> path = new Stack<Section>();

        /// <summary>Starts at the root section.</summary>
        public SettingsStream(Section root)
        {
            path.Push(root);
        }

        public int CurrentSectionVersion
        {
            get => path.Peek().Version;
            set => path.Peek().Version = value;
        }

        public void OpenSection(ref string sectionName)
        {
            Section current = path.Peek();
            if (!current.Sections.TryGetValue(sectionName, out Section section))
            {
                current.Sections[sectionName] = section = new Section();
            }
            path.Push(section);
        }

        public void CloseSection()
        {
            if (path.Count > 1)
            {
                path.Pop();
            }
        }

        public void DeleteSection(string sectionName) => path.Peek().Sections.Remove(sectionName);

        public void WriteData(string key, object data) => path.Peek().Data[key] = data;

        public void ReadData(ref string key, out object data) => path.Peek().Data.TryGetValue(key, out data);

        /// <summary>One section: sub-sections, values and a version.</summary>
        internal class Section
        {
            public readonly Dictionary<string, Section> Sections = new Dictionary<string, Section>();
            public readonly Dictionary<string, object> Data = new Dictionary<string, object>();
            public int Version;
        }
    }
}

namespace torneTec.Common.InterfaceDefinitions
{
    /// <summary>Settings of the active experiment.</summary>
    public interface IDSLocalExperimentSettings
    {
        /// <summary>Gets the settings stream of the active experiment.</summary>
        IDSSerialize Stream { get; }
    }

    /// <summary>Settings per experiment folder, kept for the life of the host process.</summary>
    public class LocalExperimentSettings : IDSLocalExperimentSettings
    {
        private static readonly Dictionary<string, SettingsStream.Section> store = new Dictionary<string, SettingsStream.Section>();
        private readonly IDSProjectManager manager;

        /// <summary>Starts the settings of an experiment folder empty, before the components write them on closing.</summary>
        internal static void Clear(string folder)
        {
            store[folder] = new SettingsStream.Section();
        }

        /// <summary>Creates the settings that follow the active experiment of a project manager.</summary>
        public LocalExperimentSettings(IDSProjectManager manager)
        {
            this.manager = manager;
        }

        /// <summary>Gets a new stream at the root of the active experiment's settings (null without an experiment).</summary>
        public IDSSerialize Stream
        {
            get
            {
                string folder = manager.GetActiveProject()?.GetActiveExperiment()?.WorkingRoot;
                if (folder == null)
                {
                    return null;
                }
                if (!store.TryGetValue(folder, out SettingsStream.Section root))
                {
                    store[folder] = root = new SettingsStream.Section();
                }
                return new SettingsStream(root);
            }
        }
    }
}
