// Stand-in for the signal generator of the outside HIL API library together with the real-time
// device it plays on (a plain state machine; nothing runs in time).
using System;
using System.Collections.Generic;
using System.IO;
using ASAM.HILAPI.Interfaces.Common.Signal;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum;
using HILAPI.torneTec.Common.Signal;
using HILAPI.torneTec.Extensions;
using HILAPI.torneTec.Extensions.Resources.NonLocalizable;
using HILAPI.torneTec.MAPort.Error;

namespace HILAPI.torneTec.MAPort.Stimulus
{
    /// <summary>A generator: its own signal set, mapping options, assignments and device state.</summary>
    public class SignalGenerator : ISignalGenerator, IDSSignalGenerator
    {
        private readonly AssignmentDictionary assignments;
        private SignalGeneratorState rttState = SignalGeneratorState.None;
        private string errorInfo;
        private string errorSource;

        /// <summary>Creates an empty generator whose events go to the access.</summary>
        internal SignalGenerator(StimulusAccess access)
        {
            Access = access;
            Set = new SignalDescriptionSet(access, this);
            Options = new MappingOptions(this);
            assignments = new AssignmentDictionary(this);
        }

        #region properties

        /// <summary>Gets or sets the name (the name of its set); a change raises "Name".</summary>
        public string Name
        {
            get { return Set.Name; }
            set { Set.Name = value; }
        }

        /// <summary>Gets the standard state derived from the device state.</summary>
        public SignalGeneratorState State
        {
            get
            {
                switch (rttState)
                {
                    case SignalGeneratorState.None:
                        return SignalGeneratorState.NotLoadedNotRunning;
                    case SignalGeneratorState.Running:
                        return SignalGeneratorState.RunningRunning;
                    case SignalGeneratorState.Pause:
                        return SignalGeneratorState.RunningPaused;
                    default:
                        return SignalGeneratorState.Downloaded;
                }
            }
        }

        /// <summary>Gets the signals.</summary>
        public ISignalDescriptionSet SignalDescriptionSet => Set;

        /// <summary>Gets the assignments (the same dictionary as Mapping); changes raise "Link".</summary>
        public IDictionary<string, string> Assignments => assignments;

        /// <summary>Gets the assignments (the same dictionary as Assignments).</summary>
        public IDictionary<string, string> Mapping => assignments;

        /// <summary>Gets the mapping options; changes raise "Option".</summary>
        public IMappingOptions Settings => Options;

        /// <summary>Gets the "Device" setting, or "".</summary>
        public string DeviceName => Options.GetByName(CommonResources.IDS_Mapping_Option_Device) ?? "";

        /// <summary>Gets or sets the connection id of the device.</summary>
        public string DeviceConnectionID { get; set; }

        /// <summary>Gets or sets whether the device is part of a multiprocessor system.</summary>
        public bool IsMPMember { get; set; }

        /// <summary>Gets or sets the devices the generator may run on.</summary>
        public string[] AvailableDevices { get; set; }

        /// <summary>Gets or sets the generated sequence file that Download loads.</summary>
        public string BcgFileName { get; set; }

        /// <summary>Gets or sets the connection ids of the multiprocessor devices.</summary>
        public string[] MPDeviceIDs { get; set; }

        /// <summary>Gets the access that receives the events.</summary>
        internal StimulusAccess Access { get; }

        /// <summary>Gets the own signal set.</summary>
        internal SignalDescriptionSet Set { get; }

        /// <summary>Gets the mapping options.</summary>
        internal MappingOptions Options { get; }

        #endregion

        #region device

        /// <summary>Gets the device state.</summary>
        public SignalGeneratorState GetRTTState() => rttState;

        /// <summary>Gets the last failure on the device; false when there is none.</summary>
        public bool GetLastExecutionErrorInfo(ref string info, ref string source, ref string lineNumber)
        {
            if (errorInfo == null)
            {
                return false;
            }
            info = errorInfo;
            source = errorSource;
            lineNumber = "";
            return true;
        }

        /// <summary>Loads the generated sequence file onto the device.</summary>
        public void Download()
        {
            Check("Download", SignalGeneratorState.None, SignalGeneratorState.Download, SignalGeneratorState.DownloadReady, SignalGeneratorState.Stopped);
            if (!File.Exists(BcgFileName))
            {
                throw Fail("Download", "The sequence file '" + BcgFileName + "' does not exist.");
            }
            errorInfo = null;
            RTTController.Instance.DownloadedGenerators.Remove(this);
            RTTController.Instance.DownloadedGenerators.Add(this);
            MoveTo(SignalGeneratorState.Download, "RealTimeTesting");
        }

        /// <summary>Starts the downloaded sequence.</summary>
        public void StartEx()
        {
            Check("StartEx", SignalGeneratorState.Download, SignalGeneratorState.DownloadReady, SignalGeneratorState.Stopped);
            MoveTo(SignalGeneratorState.Running, "RealTimeTesting");
        }

        /// <summary>Pauses the running sequence.</summary>
        public void Pause()
        {
            Check("Pause", SignalGeneratorState.Running);
            MoveTo(SignalGeneratorState.Pause, "RealTimeTesting");
        }

        /// <summary>Continues the paused sequence.</summary>
        public void Continue()
        {
            Check("Continue", SignalGeneratorState.Pause);
            MoveTo(SignalGeneratorState.Running, "RealTimeTesting");
        }

        /// <summary>Stops the running or paused sequence.</summary>
        public void Stop()
        {
            Check("Stop", SignalGeneratorState.Running, SignalGeneratorState.Pause);
            MoveTo(SignalGeneratorState.Stopped, "RealTimeTesting");
        }

        /// <summary>Drops the sequence (from any state).</summary>
        public void Destroy()
        {
            errorInfo = null;
            RTTController.Instance.DownloadedGenerators.Remove(this);
            MoveTo(SignalGeneratorState.None, "RealTimeTesting");
        }

        /// <summary>Removes the sequence from the device (from any state).</summary>
        public void DestroyOnTarget() => Destroy();

        /// <summary>Sets the device state; a change writes a line and raises info.</summary>
        internal void MoveTo(SignalGeneratorState state, string info)
        {
            if (state == rttState)
            {
                return;
            }
            Console.WriteLine("Device: generator '" + Name + "' " + rttState + " -> " + state);
            rttState = state;
            Access?.RaiseGeneratorChanged(this, info);
        }

        /// <summary>Throws when the step is not allowed in the current state.</summary>
        private void Check(string step, params SignalGeneratorState[] allowed)
        {
            if (Array.IndexOf(allowed, rttState) < 0)
            {
                throw Fail(step, step + " is not allowed in state " + rttState + ".");
            }
        }

        /// <summary>Records a failure and makes its exception.</summary>
        private StimulusException Fail(string step, string text)
        {
            errorInfo = text;
            errorSource = step;
            return new StimulusException(text, 3001);
        }

        #endregion
    }

    /// <summary>Mapping options of a generator; changes raise "Option".</summary>
    internal class MappingOptions : IMappingOptions
    {
        private readonly SignalGenerator owner;

        /// <summary>Creates the options of a generator.</summary>
        public MappingOptions(SignalGenerator owner)
        {
            this.owner = owner;
        }

        /// <summary>Gets the options (changed quietly by loading).</summary>
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        /// <summary>Gets an option value, or null.</summary>
        public string this[string name] => GetByName(name);

        /// <summary>Gets an option value, or null.</summary>
        public string GetByName(string name) => Values.TryGetValue(name, out string value) ? value : null;

        /// <summary>Tells whether the option exists.</summary>
        public bool Contains(string name) => Values.ContainsKey(name);

        /// <summary>Adds or replaces an option.</summary>
        public void Add(string name, string value)
        {
            Values[name] = value;
            owner.Access?.RaiseGeneratorChanged(owner, "Option");
        }

        /// <summary>Removes an option.</summary>
        public void Remove(string name)
        {
            if (Values.Remove(name))
            {
                owner.Access?.RaiseGeneratorChanged(owner, "Option");
            }
        }

        /// <summary>Removes all options.</summary>
        public void RemoveAll()
        {
            Values.Clear();
            owner.Access?.RaiseGeneratorChanged(owner, "Option");
        }
    }

    /// <summary>The assignments of a generator; changes made through the interface raise "Link".</summary>
    internal class AssignmentDictionary : Dictionary<string, string>, IDictionary<string, string>
    {
        private readonly SignalGenerator owner;

        /// <summary>Creates the assignments of a generator.</summary>
        public AssignmentDictionary(SignalGenerator owner)
        {
            this.owner = owner;
        }

        /// <summary>Gets or sets an assignment.</summary>
        public new string this[string key]
        {
            get { return base[key]; }
            set
            {
                base[key] = value;
                Changed();
            }
        }

        /// <summary>Adds an assignment.</summary>
        public new void Add(string key, string value)
        {
            base.Add(key, value);
            Changed();
        }

        /// <summary>Removes an assignment.</summary>
        public new bool Remove(string key)
        {
            bool removed = base.Remove(key);
            if (removed)
            {
                Changed();
            }
            return removed;
        }

        /// <summary>Removes all assignments.</summary>
        public new void Clear()
        {
            base.Clear();
            Changed();
        }

        /// <summary>Raises "Link" for the generator.</summary>
        private void Changed() => owner.Access?.RaiseGeneratorChanged(owner, "Link");
    }
}
