// Stand-in for the host program's automation interfaces that the adapter's automation classes implement.
using System.Collections;

namespace torneTec.ToolAutomation.ControlDeskNG
{
    /// <summary>State of a signal generator as the automation interface reports it.</summary>
    public enum SignalGeneratorState
    {
        /// <summary>Not loaded, not running.</summary>
        sgsNotLoadedNotRunning = 0,
        /// <summary>Not loaded, running.</summary>
        sgsNotLoadedRunning = 1,
        /// <summary>Not loaded, paused.</summary>
        sgsNotLoadedPaused = 2,
        /// <summary>Downloaded.</summary>
        sgsDownloaded = 3,
        /// <summary>Loaded and running.</summary>
        sgsRunningRunning = 4,
        /// <summary>Loaded and paused.</summary>
        sgsRunningPaused = 5
    }

    /// <summary>Automation entry point of the signal editor.</summary>
    public interface IXaSignalEditor
    {
        /// <summary>The signal generators of the experiment.</summary>
        IXaSignalGenerators SignalGenerators { get; }
        /// <summary>The signal description sets of the project.</summary>
        IXaSignalDescriptionSets SignalDescriptionSets { get; }
    }

    /// <summary>One signal description set.</summary>
    public interface IXaSignalDescriptionSet
    {
        /// <summary>Name of the set.</summary>
        string Name { get; set; }
        /// <summary>Closes the set.</summary>
        void Close(bool SaveChanges);
        /// <summary>Copies the set's file to a path.</summary>
        void Export(string FullPath);
        /// <summary>Opens the set.</summary>
        void Open();
        /// <summary>Removes the set.</summary>
        void Remove(bool RemoveFromHardDisk);
        /// <summary>Saves the set.</summary>
        void Save();
    }

    /// <summary>The collection of signal description sets.</summary>
    public interface IXaSignalDescriptionSets
    {
        /// <summary>Number of sets.</summary>
        int Count { get; }
        /// <summary>Enumerates the sets.</summary>
        IEnumerator GetEnumerator();
        /// <summary>Whether a set of that name exists.</summary>
        bool Contains(string Name);
        /// <summary>A set by index or name.</summary>
        IXaSignalDescriptionSet Item(object Index);
        /// <summary>Imports a set file.</summary>
        IXaSignalDescriptionSet Import(string FullPath);
    }

    /// <summary>One signal generator.</summary>
    public interface IXaSignalGenerator
    {
        /// <summary>Name of the generator.</summary>
        string Name { get; set; }
        /// <summary>The platforms the generator can run on.</summary>
        IXaSignalGeneratorPlatforms Platforms { get; }
        /// <summary>State of the generator.</summary>
        SignalGeneratorState State { get; }
        /// <summary>The signal mappings.</summary>
        IXaSignalGeneratorMappings SignalMappings { get; }
        /// <summary>Closes the generator.</summary>
        void Close(bool SaveChanges);
        /// <summary>Copies the generator's file to a path.</summary>
        void Export(string FullPath);
        /// <summary>Opens the generator.</summary>
        void Open();
        /// <summary>Removes the generator.</summary>
        void Remove(bool RemoveFromHardDisk);
        /// <summary>Saves the generator.</summary>
        void Save();
        /// <summary>Downloads the generator to the platform.</summary>
        void Download();
        /// <summary>Starts the generator.</summary>
        void Start();
        /// <summary>Stops the generator.</summary>
        void Stop();
        /// <summary>Pauses the generator.</summary>
        void Pause();
        /// <summary>Continues a paused generator.</summary>
        void Continue();
    }

    /// <summary>One mapping of a generator's symbol to a variable.</summary>
    public interface IXaSignalGeneratorMapping
    {
        /// <summary>Name of the mapped symbol.</summary>
        string SymbolName { get; }
        /// <summary>The mapped variable.</summary>
        object Variable { get; set; }
    }

    /// <summary>The mappings of a generator.</summary>
    public interface IXaSignalGeneratorMappings
    {
        /// <summary>Number of mappings.</summary>
        int Count { get; }
        /// <summary>Enumerates the mappings.</summary>
        IEnumerator GetEnumerator();
        /// <summary>Whether a mapping of that symbol exists.</summary>
        bool Contains(string Name);
        /// <summary>A mapping by index or symbol name.</summary>
        IXaSignalGeneratorMapping Item(object Index);
        /// <summary>Clears all mappings.</summary>
        void Reset();
    }

    /// <summary>One platform a generator can run on.</summary>
    public interface IXaSignalGeneratorPlatform
    {
        /// <summary>The platform object.</summary>
        object Platform { get; }
        /// <summary>Whether the generator is connected to this platform.</summary>
        bool Active { get; }
        /// <summary>Connects the generator to this platform.</summary>
        void Activate();
    }

    /// <summary>The platforms of a generator.</summary>
    public interface IXaSignalGeneratorPlatforms
    {
        /// <summary>Number of platforms.</summary>
        int Count { get; }
        /// <summary>Enumerates the platforms.</summary>
        IEnumerator GetEnumerator();
        /// <summary>A platform by index.</summary>
        IXaSignalGeneratorPlatform Item(int Index);
    }

    /// <summary>The collection of signal generators.</summary>
    public interface IXaSignalGenerators
    {
        /// <summary>Number of generators.</summary>
        int Count { get; }
        /// <summary>Enumerates the generators.</summary>
        IEnumerator GetEnumerator();
        /// <summary>Whether a generator of that name exists.</summary>
        bool Contains(string Name);
        /// <summary>A generator by index or name.</summary>
        IXaSignalGenerator Item(object Index);
        /// <summary>Imports a generator file.</summary>
        IXaSignalGenerator Import(string FullPath);
    }
}

namespace torneTec.ToolAutomation.ControlDeskNG.Internal
{
    /// <summary>Internal side of the signal editor entry point.</summary>
    public interface IXaSignalEditorInternal
    {
        /// <summary>The signal description sets of the project.</summary>
        IXaSignalDescriptionSets SignalDescriptionSets { get; }
        /// <summary>The signal generators of the experiment.</summary>
        IXaSignalGenerators SignalGenerators { get; }
    }

    /// <summary>Internal side of a signal description set.</summary>
    public interface IXaSignalDescriptionSetInternal
    {
        /// <summary>Closes the set.</summary>
        void Close(bool SaveChanges);
        /// <summary>Copies the set's file to a path.</summary>
        void Export(string FullPath);
        /// <summary>Name of the set.</summary>
        string Name { get; set; }
        /// <summary>Opens the set.</summary>
        void Open();
        /// <summary>Removes the set.</summary>
        void Remove(bool RemoveFromHardDisk);
        /// <summary>Saves the set.</summary>
        void Save();
    }

    /// <summary>Internal side of the set collection.</summary>
    public interface IXaSignalDescriptionSetsInternal
    {
        /// <summary>Whether a set of that name exists.</summary>
        bool Contains(string Name);
        /// <summary>Number of sets.</summary>
        int Count { get; }
        /// <summary>Enumerates the sets.</summary>
        IEnumerator GetEnumerator();
        /// <summary>Imports a set file.</summary>
        IXaSignalDescriptionSet Import(string FullPath);
        /// <summary>A set by index or name.</summary>
        IXaSignalDescriptionSet Item(object Index);
    }

    /// <summary>Internal side of a signal generator.</summary>
    public interface IXaSignalGeneratorInternal
    {
        /// <summary>Closes the generator.</summary>
        void Close(bool SaveChanges);
        /// <summary>Downloads the generator.</summary>
        void Download();
        /// <summary>Copies the generator's file to a path.</summary>
        void Export(string FullPath);
        /// <summary>Name of the generator.</summary>
        string Name { get; set; }
        /// <summary>Opens the generator.</summary>
        void Open();
        /// <summary>Pauses the generator.</summary>
        void Pause();
        /// <summary>The platforms the generator can run on.</summary>
        IXaSignalGeneratorPlatforms Platforms { get; }
        /// <summary>Removes the generator.</summary>
        void Remove(bool RemoveFromHardDisk);
        /// <summary>Saves the generator.</summary>
        void Save();
        /// <summary>The signal mappings.</summary>
        IXaSignalGeneratorMappings SignalMappings { get; }
        /// <summary>Starts the generator.</summary>
        void Start();
        /// <summary>State of the generator.</summary>
        SignalGeneratorState State { get; }
        /// <summary>Stops the generator.</summary>
        void Stop();
        /// <summary>Continues a paused generator.</summary>
        void Continue();
    }

    /// <summary>Internal side of a mapping.</summary>
    public interface IXaSignalGeneratorMappingInternal
    {
        /// <summary>Name of the mapped symbol.</summary>
        string SymbolName { get; }
        /// <summary>The mapped variable.</summary>
        object Variable { get; set; }
    }

    /// <summary>Internal side of the mapping collection.</summary>
    public interface IXaSignalGeneratorMappingsInternal
    {
        /// <summary>Whether a mapping of that symbol exists.</summary>
        bool Contains(string Name);
        /// <summary>Number of mappings.</summary>
        int Count { get; }
        /// <summary>Enumerates the mappings.</summary>
        IEnumerator GetEnumerator();
        /// <summary>A mapping by index or symbol name.</summary>
        IXaSignalGeneratorMapping Item(object Index);
        /// <summary>Clears all mappings.</summary>
        void Reset();
    }

    /// <summary>Internal side of a platform.</summary>
    public interface IXaSignalGeneratorPlatformInternal
    {
        /// <summary>Connects the generator to this platform.</summary>
        void Activate();
        /// <summary>Whether the generator is connected to this platform.</summary>
        bool Active { get; }
        /// <summary>The platform object.</summary>
        object Platform { get; }
    }

    /// <summary>Internal side of the platform collection.</summary>
    public interface IXaSignalGeneratorPlatformsInternal
    {
        /// <summary>Number of platforms.</summary>
        int Count { get; }
        /// <summary>Enumerates the platforms.</summary>
        IEnumerator GetEnumerator();
        /// <summary>A platform by index.</summary>
        IXaSignalGeneratorPlatform Item(int Index);
    }

    /// <summary>Internal side of the generator collection.</summary>
    public interface IXaSignalGeneratorsInternal
    {
        /// <summary>Whether a generator of that name exists.</summary>
        bool Contains(string Name);
        /// <summary>Number of generators.</summary>
        int Count { get; }
        /// <summary>Enumerates the generators.</summary>
        IEnumerator GetEnumerator();
        /// <summary>Imports a generator file.</summary>
        IXaSignalGenerator Import(string FullPath);
        /// <summary>A generator by index or name.</summary>
        IXaSignalGenerator Item(object Index);
    }
}
