// Stand-in for the host program's platform management: the platforms of the experiment that the host side adds.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;

namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces
{
    /// <summary>A platform with states.</summary>
    public interface IBasePlatform
    {
        /// <summary>Gives the value of a state.</summary>
        object GetPlatformState(PlatformStates state);
    }

    /// <summary>A platform that can be a child of a multiprocessor platform.</summary>
    public interface ICommonPlatform
    {
    }

    /// <summary>A platform made of child platforms.</summary>
    public interface IMultiprocessorPlatform
    {
        /// <summary>The child platforms.</summary>
        IEnumerable Platforms { get; }
    }

    /// <summary>A platform that reports information items.</summary>
    public interface IPlatformInformation
    {
        /// <summary>Gives an information item.</summary>
        object GetPlatformInformation(PlatformInformation information);
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>Scopes of a platform listing.</summary>
    public enum ExperimentPlatformAccessScope
    {
        Scope_Experiment
    }

    /// <summary>A platform object.</summary>
    public interface IPlatformObject
    {
        /// <summary>The platform type.</summary>
        PlatformType ProvidedPlatformType { get; }
        /// <summary>The platform object name.</summary>
        string PoName { get; }
        /// <summary>The name of the platform in the experiment.</summary>
        string PoExperimentName { get; }
    }

    /// <summary>Access to the platforms of the experiment.</summary>
    public interface IExperimentPlatformAccess
    {
        /// <summary>Finds a platform by experiment name.</summary>
        IPlatformObject GetPlatform(string name);
        /// <summary>Lists the platforms of a scope.</summary>
        IEnumerable<IPlatformObject> GetPlatforms(ExperimentPlatformAccessScope scope);
    }

    /// <summary>The platforms the host side added.</summary>
    public class PlatformAccess : IExperimentPlatformAccess
    {
        /// <summary>The top-level platforms.</summary>
        public List<Platform> Platforms { get; } = new List<Platform>();

        /// <summary>Raised with each top-level platform the host side adds.</summary>
        public event Action<Platform> PlatformAdded;

        /// <summary>Adds a top-level platform (a multiprocessor one when asked).</summary>
        public Platform AddPlatform(string name, PlatformType type, bool multiprocessor = false)
        {
            Platform platform = multiprocessor ? new MultiprocessorPlatform() : new Platform();
            platform.PoName = platform.PoExperimentName = name;
            platform.ProvidedPlatformType = type;
            Platforms.Add(platform);
            PlatformAdded?.Invoke(platform);
            return platform;
        }

        /// <summary>Finds a top-level or child platform by experiment name; null when unknown.</summary>
        public IPlatformObject GetPlatform(string name)
        {
            foreach (Platform platform in Platforms)
            {
                if (platform.PoExperimentName == name)
                {
                    return platform;
                }
                MultiprocessorPlatform mp = platform as MultiprocessorPlatform;
                Platform child = mp == null ? null : mp.Children.Find(p => p.PoExperimentName == name);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>Lists the top-level platforms.</summary>
        public IEnumerable<IPlatformObject> GetPlatforms(ExperimentPlatformAccessScope scope)
        {
            return Platforms.ToArray();
        }
    }

    /// <summary>A platform the host side added; its fields are what the adapter reads.</summary>
    public class Platform : IPlatformObject, IBasePlatform, ICommonPlatform, IPlatformInformation
    {
        /// <summary>The platform type.</summary>
        public PlatformType ProvidedPlatformType { get; set; }
        /// <summary>The platform object name.</summary>
        public string PoName { get; set; }
        /// <summary>The name of the platform in the experiment (the device name).</summary>
        public string PoExperimentName { get; set; }
        /// <summary>The current variable description name.</summary>
        public string VariableDescriptionName { get; set; }
        /// <summary>The application processor id.</summary>
        public string AppProcId { get; set; }
        /// <summary>The micro-HIL id.</summary>
        public string MicroHilId { get; set; }
        /// <summary>The calibration state.</summary>
        public PlatformCalibrationState CalibrationState { get; set; }
        /// <summary>The measurement state.</summary>
        public MeasurementState MeasurementState { get; set; }

        /// <summary>Gives the calibration or measurement state.</summary>
        public object GetPlatformState(PlatformStates state)
        {
            return state == PlatformStates.CalibrationState ? (object)CalibrationState : MeasurementState;
        }

        /// <summary>Gives the application processor id, micro-HIL id or variable description name.</summary>
        public object GetPlatformInformation(PlatformInformation information)
        {
            switch (information)
            {
                case PlatformInformation.POCAppProcID:
                    return AppProcId;
                case PlatformInformation.POCMDPMicroHILID:
                    return MicroHilId;
                default:
                    return VariableDescriptionName;
            }
        }
    }

    /// <summary>A multiprocessor platform holding child platforms.</summary>
    public class MultiprocessorPlatform : Platform, IMultiprocessorPlatform
    {
        /// <summary>The child platforms.</summary>
        public List<Platform> Children { get; } = new List<Platform>();

        /// <summary>The child platforms.</summary>
        public IEnumerable Platforms
        {
            get { return Children; }
        }

        /// <summary>Adds a child platform.</summary>
        public Platform AddPlatform(string name, PlatformType type)
        {
            Platform child = new Platform { PoName = name, PoExperimentName = name, ProvidedPlatformType = type };
            Children.Add(child);
            return child;
        }
    }
}
