// Stand-in for the vendor extensions of the outside HIL API library: extension interfaces, events,
// resources, the stimulus exception and the signal data controller.
using System;
using System.Collections.Generic;
using ASAM.HILAPI.Interfaces.Common.Signal;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus;

namespace HILAPI.torneTec.Extensions
{
    /// <summary>Raised when an element changed; info names the change.</summary>
    public delegate void ObjectChangedEventHandler<T>(T element, string info);

    /// <summary>Raised with an info or warning text.</summary>
    public delegate void StimulusErrorEventHandler<T>(T errorObject);

    /// <summary>A signal description with caption and mapped variable.</summary>
    public interface IDSSignalDescription : ISignalDescription
    {
        /// <summary>Gets or sets the mapped variable object.</summary>
        object MappedVariable { get; set; }

        /// <summary>Gets or sets the id of the mapped variable.</summary>
        string MappedVariableID { get; set; }

        /// <summary>Gets the caption.</summary>
        string Caption { get; }
    }

    /// <summary>A signal description set of the vendor library.</summary>
    public interface IDSSignalDescriptionSet : ISignalDescriptionSet
    {
    }

    /// <summary>Vendor part of a signal generator.</summary>
    public interface IDSSignalGenerator
    {
        /// <summary>Gets or sets the name.</summary>
        string Name { get; set; }

        /// <summary>Gets the mapped device name, or "".</summary>
        string DeviceName { get; }

        /// <summary>Gets the last execution failure; false when there is none.</summary>
        bool GetLastExecutionErrorInfo(ref string info, ref string source, ref string lineNumber);
    }

    /// <summary>The mapping options (settings) of a generator.</summary>
    public interface IMappingOptions
    {
        /// <summary>Gets an option value, or null.</summary>
        string GetByName(string name);

        /// <summary>Removes all options.</summary>
        void RemoveAll();

        /// <summary>Tells whether the option exists.</summary>
        bool Contains(string name);

        /// <summary>Adds or replaces an option.</summary>
        void Add(string name, string value);

        /// <summary>Removes an option.</summary>
        void Remove(string name);

        /// <summary>Gets an option value, or null.</summary>
        string this[string name] { get; }
    }

    /// <summary>Creates, loads and saves sets and generators.</summary>
    public interface IStimulusAccess
    {
        /// <summary>Gets the mapping options of a generator.</summary>
        IMappingOptions GetMappingOptions(ISignalGenerator generator);

        /// <summary>Gets the set that holds a signal.</summary>
        IDSSignalDescriptionSet GetParentSet(ISignalDescription signal);

        /// <summary>Loads a set file.</summary>
        ISignalDescriptionSet LoadSignalSetFromFile(string fileName, ref List<string> messages);

        /// <summary>Loads a generator file.</summary>
        ISignalGenerator LoadSignalGeneratorFromFile(string fileName, ref List<string> messages);

        /// <summary>Copies the signals of source into target.</summary>
        void AddSignalDescriptions(ISignalDescriptionSet source, ISignalDescriptionSet target);

        /// <summary>Saves a set file.</summary>
        bool SaveSignalDescriptionSet(ISignalDescriptionSet set, string fileName, ref List<string> messages);

        /// <summary>Saves a generator file.</summary>
        bool SaveSignalGenerator(ISignalGenerator generator, string fileName, ref List<string> messages);

        /// <summary>Creates an empty set.</summary>
        ISignalDescriptionSet CreateSignalDescriprionSet();

        /// <summary>Creates an empty generator.</summary>
        ISignalGenerator CreateSignalGenerator();

        /// <summary>Raises a generator change.</summary>
        void NotifySignalGeneratorChanged(ISignalGenerator generator, string info);

        /// <summary>Gets the symbolic parameters the signals of a set can be linked to.</summary>
        List<string> GetAllLinkableSymbols(ISignalDescriptionSet set);
    }

    /// <summary>Change notifications of sets and generators.</summary>
    public interface IStimulusEvents
    {
        /// <summary>A set changed.</summary>
        event ObjectChangedEventHandler<ISignalDescriptionSet> OnSignalSetChanged;

        /// <summary>A generator changed.</summary>
        event ObjectChangedEventHandler<ISignalGenerator> OnSignalGeneratorChanged;

        /// <summary>An info text.</summary>
        event StimulusErrorEventHandler<string> OnStimulusInfo;

        /// <summary>A warning text.</summary>
        event StimulusErrorEventHandler<string> OnStimulusWarning;
    }
}

namespace HILAPI.torneTec.Extensions.Resources.NonLocalizable
{
    /// <summary>Names of the mapping options.</summary>
    public static class CommonResources
    {
        /// <summary>The device option.</summary>
        public static string IDS_Mapping_Option_Device => "Device";

        /// <summary>The variable description option.</summary>
        public static string IDS_Mapping_Option_VarDesc => "VarDesc";
    }
}

namespace HILAPI.torneTec.MAPort.Error
{
    /// <summary>Error of the stimulus library.</summary>
    public class StimulusException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public StimulusException(string message, ulong code) : this(message, code, null)
        {
        }

        /// <summary>Creates the exception with a cause.</summary>
        public StimulusException(string message, ulong code, Exception innerException) : base(message, innerException)
        {
            Code = code;
        }

        /// <summary>Gets the error code.</summary>
        public ulong Code { get; }

        /// <summary>Gets the description of the code.</summary>
        public string CodeDescription => Message;

        /// <summary>Gets the code of the cause when it is a stimulus error, else the own code.</summary>
        public ulong VendorCode => (InnerException as StimulusException)?.Code ?? Code;

        /// <summary>Gets the message of the cause, or "".</summary>
        public string VendorCodeDescription => InnerException?.Message ?? "";

        /// <summary>Gets the code as a number.</summary>
        public int ErrorCode => (int)Code;
    }
}

namespace HILAPI.torneTec.Signal
{
    using HILAPI.torneTec.Common.Signal;
    using HILAPI.torneTec.Extensions;

    /// <summary>Signal data services of the library.</summary>
    public class DataController
    {
        /// <summary>Gets the single instance.</summary>
        public static DataController Instance { get; } = new DataController();

        /// <summary>Gets the set that holds a signal, or null.</summary>
        public IDSSignalDescriptionSet GetParentSet(ISignalDescription signal)
        {
            return (signal as SignalDescription)?.Set;
        }
    }

    /// <summary>Error texts of the library.</summary>
    public static class Errors
    {
        /// <summary>Access to the RTT server failed; {0} is the detail.</summary>
        public static string RTTServerAccessFailed => "Access to the RTT server failed. {0}";
    }
}
