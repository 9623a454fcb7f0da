// Stand-in for the standard HIL API interfaces and value containers of the outside HIL API library.
using System.Collections;
using System.Collections.Generic;

namespace ASAM.HILAPI.Interfaces.Common.Signal
{
    /// <summary>A named signal description.</summary>
    public interface ISignalDescription
    {
        /// <summary>Gets or sets the signal name.</summary>
        string Name { get; set; }
    }

    /// <summary>A named list of signal descriptions.</summary>
    public interface ISignalDescriptionSet : IEnumerable
    {
        /// <summary>Gets or sets the set name.</summary>
        string Name { get; set; }

        /// <summary>Gets the number of signals.</summary>
        int Count { get; }

        /// <summary>Gets the signal at an index.</summary>
        ISignalDescription GetByIndex(int index);

        /// <summary>Gets the signal of a name, or null.</summary>
        ISignalDescription GetByName(string name);

        /// <summary>Tells whether a signal of that name exists.</summary>
        bool Contains(string name);

        /// <summary>Gets the signal names.</summary>
        IEnumerable<string> Names { get; }
    }
}

namespace ASAM.HILAPI.Interfaces.Common.ValueContainer
{
    /// <summary>A vector of floating point values.</summary>
    public interface IFloatVectorValue
    {
        /// <summary>Gets the values.</summary>
        IList<double> Value { get; }
    }

    /// <summary>A signal value (x and y vectors).</summary>
    public interface ISignalValue
    {
    }
}

namespace ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum
{
    /// <summary>States of a signal generator: the real-time testing states and the standard states.</summary>
    public enum SignalGeneratorState
    {
        /// <summary>Nothing on the target.</summary>
        None = 0,
        /// <summary>Downloaded, not started.</summary>
        Download = 1,
        /// <summary>Paused.</summary>
        Pause = 2,
        /// <summary>Download ready (sequence finished).</summary>
        DownloadReady = 3,
        /// <summary>Running.</summary>
        Running = 4,
        /// <summary>Stopped.</summary>
        Stopped = 5,
        /// <summary>Standard: loaded on the target, not running.</summary>
        Downloaded = 6,
        /// <summary>Standard: not loaded, not running.</summary>
        NotLoadedNotRunning = 7,
        /// <summary>Standard: not loaded, paused.</summary>
        NotLoadedPaused = 8,
        /// <summary>Standard: not loaded, running.</summary>
        NotLoadedRunning = 9,
        /// <summary>Standard: loaded and paused.</summary>
        RunningPaused = 10,
        /// <summary>Standard: loaded and running.</summary>
        RunningRunning = 11
    }
}

namespace ASAM.HILAPI.Interfaces.MAPort.Stimulus
{
    using ASAM.HILAPI.Interfaces.Common.Signal;
    using ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum;

    /// <summary>A signal generator: a set of signals played on a real-time device.</summary>
    public interface ISignalGenerator
    {
        /// <summary>Gets the standard state.</summary>
        SignalGeneratorState State { get; }

        /// <summary>Gets the signals.</summary>
        ISignalDescriptionSet SignalDescriptionSet { get; }

        /// <summary>Gets the assignments signal name to variable path.</summary>
        IDictionary<string, string> Assignments { get; }

        /// <summary>Stops the running sequence.</summary>
        void Stop();

        /// <summary>Pauses the running sequence.</summary>
        void Pause();

        /// <summary>Removes the sequence from the target.</summary>
        void DestroyOnTarget();
    }
}

namespace ASAM.HILAPI.Implementation.Common.ValueContainer
{
    using ASAM.HILAPI.Interfaces.Common.ValueContainer;

    /// <summary>A growable vector of floating point values.</summary>
    public class FloatVectorValue : IFloatVectorValue
    {
        /// <summary>Creates the vector with a copy of the values.</summary>
        public FloatVectorValue(double[] values)
        {
            Value = new List<double>(values);
        }

        /// <summary>Gets the values.</summary>
        public IList<double> Value { get; }
    }

    /// <summary>A signal value made of x and y vectors.</summary>
    public class SignalValue : ISignalValue
    {
        /// <summary>Creates the value.</summary>
        public SignalValue(IFloatVectorValue xValues, IFloatVectorValue yValues)
        {
            SetValues(xValues, yValues);
        }

        /// <summary>Gets the x values.</summary>
        public IFloatVectorValue XValues { get; private set; }

        /// <summary>Gets the y values.</summary>
        public IFloatVectorValue YValues { get; private set; }

        /// <summary>Replaces both vectors.</summary>
        public void SetValues(IFloatVectorValue xValues, IFloatVectorValue yValues)
        {
            XValues = xValues;
            YValues = yValues;
        }
    }
}
