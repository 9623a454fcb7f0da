// Stand-in for the signal descriptions and signal description sets of the outside HIL API library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ASAM.HILAPI.Interfaces.Common.Signal;
using HILAPI.torneTec.Extensions;
using HILAPI.torneTec.MAPort.Stimulus;

namespace HILAPI.torneTec.Common.Signal
{
    /// <summary>One signal: name, caption and mapped variable.</summary>
    public class SignalDescription : IDSSignalDescription
    {
        /// <summary>Gets or sets the name.</summary>
        public string Name { get; set; } = "";

        /// <summary>Gets or sets the caption.</summary>
        public string Caption { get; set; } = "";

        /// <summary>Gets or sets the mapped variable object.</summary>
        public object MappedVariable { get; set; }

        /// <summary>Gets or sets the id of the mapped variable.</summary>
        public string MappedVariableID { get; set; } = "";

        /// <summary>Gets the set that holds the signal.</summary>
        internal SignalDescriptionSet Set { get; set; }
    }

    /// <summary>A named list of signal descriptions, on its own or owned by a generator.</summary>
    public class SignalDescriptionSet : IDSSignalDescriptionSet
    {
        private readonly List<SignalDescription> signals = new List<SignalDescription>();
        private string name = "";

        /// <summary>Creates an empty set whose events go to the access.</summary>
        internal SignalDescriptionSet(StimulusAccess access, SignalGenerator parent)
        {
            Access = access;
            Parent = parent;
        }

        #region properties

        /// <summary>Gets the generator owning the set, or null.</summary>
        public SignalGenerator Parent { get; }

        /// <summary>Gets or sets the name; a change raises "Name" (for the owning generator if any).</summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (value == name)
                {
                    return;
                }
                name = value;
                if (Parent != null)
                {
                    Access?.RaiseGeneratorChanged(Parent, "Name");
                }
                else
                {
                    Access?.RaiseSetChanged(this, "Name");
                }
            }
        }

        /// <summary>Gets the number of signals.</summary>
        public int Count => signals.Count;

        /// <summary>Gets the signal names.</summary>
        public IEnumerable<string> Names => signals.Select(s => s.Name).ToList();

        /// <summary>Gets the access that receives the events.</summary>
        internal StimulusAccess Access { get; }

        #endregion

        #region lookup

        /// <summary>Gets the signal at an index.</summary>
        public ISignalDescription GetByIndex(int index) => signals[index];

        /// <summary>Gets the signal of a name, or null.</summary>
        public ISignalDescription GetByName(string name) => signals.FirstOrDefault(s => s.Name == name);

        /// <summary>Tells whether a signal of that name exists.</summary>
        public bool Contains(string name) => GetByName(name) != null;

        /// <summary>Enumerates the signals.</summary>
        public IEnumerator GetEnumerator() => signals.GetEnumerator();

        #endregion

        #region changes

        /// <summary>Host side: adds a signal (a clashing name gets a unique one) and raises "Signals".</summary>
        public SignalDescription Add(string name)
        {
            SignalDescription signal = Insert(new SignalDescription { Name = name });
            Access?.RaiseSetChanged(this, "Signals");
            return signal;
        }

        /// <summary>Appends a signal quietly, renaming it when its name is taken.</summary>
        internal SignalDescription Insert(SignalDescription signal)
        {
            string baseName = signal.Name;
            for (int i = 1; Contains(signal.Name); i++)
            {
                signal.Name = baseName + "_" + i;
            }
            signal.Set = this;
            signals.Add(signal);
            return signal;
        }

        /// <summary>Sets the name without raising an event.</summary>
        internal void Rename(string newName)
        {
            name = newName;
        }

        #endregion
    }
}
