// Stand-in for the host program's platform automation enums: platform types, information keys and states.
namespace torneTec.PlatformManagement.Automation
{
    /// <summary>Kinds of platforms.</summary>
    public enum PlatformType
    {
        PLATFORM_AUTOSAR,
        PLATFORM_AUTOSAR_OFFLINE,
        PLATFORM_LABCAR_AUTOMATION,
        PLATFORM_RAPID_PROTOTYPING,
        PLATFORM_LABCAR_RT,
        POTBoard,
        POTSimulationCore,
        POTProcessor,
        POTMicroHIL,
        POTSimulationMonitor,
        POTTriCoreBoard
    }

    /// <summary>Information items a platform reports.</summary>
    public enum PlatformInformation
    {
        POCAppProcID,
        POCMDPMicroHILID,
        POCCurrentVarDescName
    }

    /// <summary>States a platform reports.</summary>
    public enum PlatformStates
    {
        CalibrationState,
        MeasurementState
    }

    /// <summary>Calibration state of a platform (disconnected by default).</summary>
    public enum PlatformCalibrationState
    {
        CalibrationStateDisconnected,
        CalibrationStateMeasurementReady
    }

    /// <summary>Measurement state of a platform (stopped by default).</summary>
    public enum MeasurementState
    {
        MeasurementStateStopped,
        MeasurementStateRunning
    }
}
