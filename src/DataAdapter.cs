/*
 * Bridges the signal editor's data interface to the host's variable access and platform services.
 * It recognises dragged variables by clipboard format, turns a dropped measurement variable into a
 * signal value, and resolves variables, devices, platforms and description files for mapped
 * signals. Dropped data goes through GetVariablesFromDropObject, which asks the variable access
 * manager for a variable data object, and only the first variable in it is used.
 * GetSignalValueFromDropObject brackets the creation of a VariableAdapter with start and end
 * connection-modification notices, then polls that adapter until it has read the value or about
 * two seconds pass. Variable lookups by ID go through GetVariableObjectByID, which macro
 * expansion, browser selection and GetRequiredInfoFromVariableObj all rely on, while most platform
 * questions go straight to the adapter controller singleton.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.SignalEditor.ViewLibrary;
using ASAM.HILAPI.Interfaces.Common.ValueContainer;
using ASAM.HILAPI.Implementation.Common.ValueContainer;
using HILAPI.torneTec.Signal;
using ASAM.HILAPI.Interfaces.Common.Signal;
using torneTec.Common.VariableServicesInterfaces;
using torneTec.Common.BasicVarDesc;
using HILAPI.torneTec.Extensions;
using torneTec.InterfaceDefinitions.PlatformManagement;
using HILAPI.torneTec.MAPort.Stimulus;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// Holds no variable data of its own; the two service fields are filled on demand and reused
    /// across calls.
    /// </summary>
    internal class DataAdapter : torneTec.SignalEditor.ViewLibrary.IData
    {
        /// <summary>
        /// Clipboard format names checked by the two CanExtract methods; a drop offers a variable
        /// only when it carries the matching named format.
        /// </summary>
        string variableDescription = "torneTec Variable Description Element";
        /// <summary>
        /// The measurement format is the one required before a signal value is read from a drop.
        /// </summary>
        string measurementVariable = "torneTec Measurement Variable Description Element";
        /// <summary>
        /// Variable access manager, fetched again from the adapter controller by every method that
        /// uses it, so a missing service is looked up anew on the next call.
        /// </summary>
        IVaVariableAccessManager vaAccessManager;
        /// <summary>
        /// Resolved lazily on the first drop that asks for a signal value and then kept; while it
        /// is null the start/end notices are skipped but the drop is still processed.
        /// </summary>
        torneTec.Common.IConnectionModificationNotifier connectionNotify;

        #region IData Members

        /// <summary>
        /// Returns true only for a non-null drop carrying the measurement format; a drop with only
        /// the description format gives false here.
        /// </summary>
        public bool CanExtractSignalValue(IDataObject dropObject)
        {
            if (dropObject != null)
            {
                if (dropObject.GetDataPresent(this.measurementVariable))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counterpart of CanExtractSignalValue keyed on the description format; a null drop gives
        /// false instead of an exception.
        /// </summary>
        public bool CanExtractVariableInfo(IDataObject dropObject)
        {
            if (dropObject != null)
            {
                if (dropObject.GetDataPresent(this.variableDescription))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the current value of the first dropped variable as a signal value; returns null
        /// when nothing usable was dropped, the list is empty, an error occurs or the value does
        /// not arrive in time.
        /// </summary>
        public ISignalValue GetSignalValueFromDropObject(IDataObject dropObject)
        {
            bool modificationStart = false;
            ISignalValue resultSignalValue = null;
            IVaVariableInfo varInfo = null;
            IVaVariableAccessor varAccessor = null;
            VariableAdapter adapter = null;
            try
            {
                // Looked up once and kept in the field, so later drops reuse it.
                if (this.connectionNotify == null)
                {
                    this.connectionNotify = AdapterController.Instance.GetService<torneTec.Common.IConnectionModificationNotifier>();
                }
                IVaVariableInfos varInfos = null;
                IVaVariableDataObject dataObject = null;

                //Extracting Variables
                dataObject = this.GetVariablesFromDropObject(dropObject);
                // A null data object (no manager, or a conversion failure already reported by the
                // helper) skips everything and returns null without a user message.
                if (dataObject != null)
                {
                    varInfos = dataObject.VariableInfos;
                    if (varInfos != null && varInfos.Count > 0)
                    {
                        // Start and End enclose only the accessor lookup and adapter creation; the
                        // waiting loop below runs after End has been sent.
                        if (this.connectionNotify != null)
                        {
                            //Starting Connection Modification
                            this.connectionNotify.StartConnectionModification(torneTec.Common.ConnectionModificationType.ConnectionModificationTypePeriodicalSignalVariableAccess);
                        }
                        // Set whether or not a notifier exists; the catch block checks the
                        // notifier again before sending End.
                        modificationStart = true;
                        // Only the first dropped variable is used, even when several were dragged.
                        varInfo = varInfos.Item(0);
                        varAccessor = this.GetVariableAccessor(varInfo);
                        // The constructor computes the value at once if the store already holds
                        // data; otherwise it waits for the accessor's change event.
                        adapter = new VariableAdapter(varAccessor, varInfo);
                        // Attached after construction, so when the value was already present the
                        // constructor finished without this handler running for it.
                        adapter.OnAdapterValueChanged += new AdapterEventHandler<VariableAdapter>(this.adapter_OnAdapterValueChanged);
                        if (this.connectionNotify != null)
                        {
                            //Ending Connection Modification
                            this.connectionNotify.EndConnectionModification(torneTec.Common.ConnectionModificationType.ConnectionModificationTypePeriodicalSignalVariableAccess);
                        }
                        modificationStart = false;
                        // Polls the flag every 10 ms for at most 200 rounds, about 2 seconds; if
                        // it never turns true, ComputedSignalValue is still null and null is
                        // returned.
                        for (int i = 0; adapter.ComputationFinished == false && i < 200; i++)
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                        resultSignalValue = adapter.ComputedSignalValue;
                        // The result is taken before Destroy detaches the accessor event and
                        // clears the adapter's references.
                        adapter.Destroy();
                        adapter = null;
                    }
                    else
                    {
                        // A data object with no variables is reported to the user as a missing
                        // measurement, unlike a null data object, which returns silently above.
                        MessageAdapter.Instance.SendMessage(new torneTec.SignalEditor.Messages.E_NOMEASUREMENT());
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported with this internal error code and not rethrown; the method
                // then returns resultSignalValue, which is null unless the value had already been
                // read.
                MessageAdapter.Instance.SendInternalError("1100", ex.ToString());
                // The flag is set right after Start and cleared after the normal End, so End is
                // only repeated when Start was reached and the normal End was not.
                if (modificationStart || adapter != null)
                {
                    // A partly built adapter is destroyed so its subscription on the accessor does
                    // not outlive this call.
                    if (adapter != null)
                    {
                        adapter.Destroy();
                    }
                    adapter = null;
                    if (modificationStart && this.connectionNotify != null)
                    {    //Ending Connection Modification
                        this.connectionNotify.EndConnectionModification(torneTec.Common.ConnectionModificationType.ConnectionModificationTypePeriodicalSignalVariableAccess);
                    }
                }
            }
            return resultSignalValue;
        }

        /// <summary>
        /// Substitutes the placeholders {%VARIABLE%}, {%PATH%}, {%BLOCK%}, {%DATATYPE%}, {%DEVICE%}
        /// and {%UNIT%} with properties of the variable; for example "Sig_{%VARIABLE%}" with a
        /// variable named "speed" gives "Sig_speed". Always returns true.
        /// </summary>
        public bool ReplaceVariableMacros(object variableObject, string macroString, out string resultString)
        {
            IVaVariableInfo varInfo = variableObject as IVaVariableInfo;
            StringBuilder sbResult = new StringBuilder(macroString);
            if (varInfo != null)
            {
                sbResult.Replace("{%VARIABLE%}", varInfo.VariableName);
                sbResult.Replace("{%PATH%}", varInfo.VariablePath);
                sbResult.Replace("{%BLOCK%}", varInfo.GetVariableName(8));
                sbResult.Replace("{%DATATYPE%}", varInfo.DataTypeName);
                // {%DEVICE%} and {%UNIT%} are replaced only when the device interface or the
                // converted info exists; otherwise the placeholder text stays in the result.
                IVaDeviceVariableInfo dVarInfo = varInfo as IVaDeviceVariableInfo;
                if (dVarInfo != null)
                {
                    sbResult.Replace("{%DEVICE%}", dVarInfo.DeviceName);
                }
                IVaModeDependentVariableInfo dVarInfoEx = varInfo.ConvertedInfo;
                if (dVarInfoEx != null)
                {
                    sbResult.Replace("{%UNIT%}", dVarInfoEx.Unit);
                }
            }
            else
            {
                // Without a variable every placeholder is removed, so a caption made only of
                // placeholders becomes an empty string, which UpdateSignalNameByVariableMacros
                // handles separately.
                sbResult.Replace("{%VARIABLE%}", "");
                sbResult.Replace("{%PATH%}", "");
                sbResult.Replace("{%BLOCK%}", "");
                sbResult.Replace("{%DATATYPE%}", "");
                sbResult.Replace("{%DEVICE%}", "");
                sbResult.Replace("{%UNIT%}", "");
            }
            resultString = sbResult.ToString();
            return true;
        }

        /// <summary>
        /// Returns the variable's full internal identifier, or an empty string for null or any
        /// other type; GetVariableObjectByID performs the reverse lookup.
        /// </summary>
        public string GetVariableIDByObject(object variableObject)
        {
            if (variableObject != null && variableObject is IVaVariableInfo)
            {
                return ((IVaVariableInfo)variableObject).FullInternalIdentifier;
            }
            return "";
        }

        /// <summary>
        /// Fills platform with the device name and path with the variable path through
        /// GetRequiredInfoFromVariableObj; the helper's result is not used, so true is returned
        /// even when both outputs stay empty.
        /// </summary>
        public bool GetAdditionalVariableInfosByObject(object variableObject, out string platform, out string path)
        {
            object varInfoObj = null;
            string varId, varName;
            string varDescFileName = "";
            this.GetRequiredInfoFromVariableObj(variableObject, out varInfoObj, out varId, out varName, out path, out platform, out varDescFileName);
            return true;
        }

        /// <summary>
        /// Returns null when the manager is missing, the ID is unknown, or the variable has an
        /// unknown data type, no original element or access-only characteristics.
        /// </summary>
        public object GetVariableObjectByID(string variableID)
        {
            IVaVariableInfo varInfo = null;
            // Refreshes the shared manager field on each call.
            vaAccessManager = AdapterController.Instance.GetService<IVaVariableAccessManager>();
            if (vaAccessManager != null)
            {
                varInfo = vaAccessManager.GetVariableInfo(variableID);
                if (varInfo != null && ((varInfo.DataType == torneTec.Common.DataTypes.BaseType.BasetypeUnknown
                    || varInfo.OriginalElement == null || (varInfo.VariableCharacteristics == torneTec.Common.VariableAccessLib.VaVariableCharacteristicsConstants.VarCharacteristicsAccessOnly))))
                {
                    return null;
                }
            }
            return varInfo;
        }

        /// <summary>
        /// Only a concrete SignalDescriptionSet whose parent generator exists yields a device name;
        /// device is an empty string whenever false is returned.
        /// </summary>
        public bool FindDeviceBySignal(ISignalDescription signal, out string device)
        {
            device = "";
            IDSSignalDescriptionSet set = HILAPI.torneTec.Signal.DataController.Instance.GetParentSet(signal);
            if (set != null && set is HILAPI.torneTec.Common.Signal.SignalDescriptionSet)
            {
                HILAPI.torneTec.Common.Signal.SignalDescriptionSet realSet = (HILAPI.torneTec.Common.Signal.SignalDescriptionSet)set;
                HILAPI.torneTec.MAPort.Stimulus.SignalGenerator generator = realSet.Parent;
                if (generator != null)
                {
                    device = generator.DeviceName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each link of the chain (variable, services manager, variables management, browser,
        /// original element) is checked, and any missing one returns false before the browser is
        /// called.
        /// </summary>
        public bool SelectVariableInBrowser(string variableID)
        {
            IVaVariableInfo varInfo = GetVariableObjectByID(variableID) as IVaVariableInfo;
            if (varInfo == null)
            {
                return false;
            }

            IVsVariableServicesManager serviceProvider = AdapterController.Instance.GetService<IVsVariableServicesManager>();
            if (serviceProvider == null)
            {
                return false;
            }
            IVsVariablesManagement variableManagement = serviceProvider.VariablesManagement;
            if (variableManagement == null)
            {
                return false;
            }
            torneTec.Common.VariableServicesInterfaces.VariableBrowser.IVsVariableBrowser browser = variableManagement.VariableBrowser;
            if (browser == null)
            {
                return false;
            }
            // The browser takes a collection, so the single variable is wrapped in a new
            // one-element collection.
            Variables vars = new VariablesClass();
            IVDVariable var = varInfo.OriginalElement as IVDVariable;
            if (var == null)
            {
                return false;
            }
            vars.Add(var);
            browser.SelectVariables(vars);
            return true;
        }

        /// <summary>
        /// Accepts either a variable ID string or a variable info object and fills ID, name, path,
        /// device and description file name; all outputs start empty, so every early return leaves
        /// defined values.
        /// </summary>
        internal bool GetRequiredInfoFromVariableObj(object variableObj, out object vaVariableInfoObj, out string variableID, out string variableName, out string variablePath,
            out string deviceName, out string variableDescriptionFileName)
        {
            bool retVal = true;
            IVaVariableInfo varInfo = null;
            vaVariableInfoObj = null;
            variableID = "";
            variableName = "";
            variablePath = "";
            deviceName = "";
            variableDescriptionFileName = "";
            
            // A string is treated as an ID and resolved; an unknown or filtered ID leaves varInfo
            // null and ends in false below, with only variableID filled.
            if (variableObj is string)
            {
                variableID = (string)variableObj;
                varInfo = GetVariableObjectByID(variableID) as IVaVariableInfo;
                vaVariableInfoObj = varInfo;
            }
            else if (variableObj is IVaVariableInfo)
            {
                variableID = GetVariableIDByObject(variableObj);
                varInfo = (IVaVariableInfo)variableObj;
                vaVariableInfoObj = varInfo;
            }
            else
            {
                // Any other type, including null, gives false with all outputs empty.
                return false;
            }

            if (varInfo == null)
            {
                return false;
            }

            variableName = varInfo.VariableName;
            variablePath = varInfo.VariablePath;
                
            // Name and path are already filled when a variable without device information returns
            // false here.
            IVaDeviceVariableInfo vaInfo = varInfo as IVaDeviceVariableInfo;
            if (vaInfo == null)
            {
                return false;
            }
            deviceName = vaInfo.DeviceName;
            // The result becomes the device-type check, but the later steps still run and can turn
            // it into false.
            retVal = this.CheckDeviceType(deviceName);
            bool isPlatfMPChild;
            string mPChildPlatfName;
            variableDescriptionFileName = AdapterController.Instance.GetVariableDescriptionNameByDevice(deviceName, out isPlatfMPChild, out mPChildPlatfName);
            // A device without a description file gives false even when its platform type was
            // accepted.
            if (string.IsNullOrEmpty(variableDescriptionFileName))
            {
                return false;
            }
            if (isPlatfMPChild)
            {
                // For a multiprocessor child platform, the child platform name is put directly in
                // front of the path, with no separator added here.
                variablePath = mPChildPlatfName + variablePath;
            }
            return retVal;
        }

        /// <summary>
        /// Fills the details of the first dropped variable plus the platform type of its device; an
        /// error while reading the variable is reported and gives false.
        /// </summary>
        public bool GetVariableInfoFromDropObject(IDataObject dropObject, out object variableObject, out string variableName, out string variablePath, out string deviceName,
            out string variableDescriptionFileName, out string platformType)
        {
            string varId;
            variableName = "";
            variablePath = "";
            deviceName = "";
            variableDescriptionFileName = "";
            platformType = "";
            variableObject = null;

            IVaVariableInfos varInfos = null;

            IVaVariableDataObject dataObject = null;
            dataObject = GetVariablesFromDropObject(dropObject);
            IVaVariableInfo varInfo = null;
            // When no data object could be made, the method goes straight to the platform lookup
            // with an empty device name and can still return true with empty outputs.
            if (dataObject != null)
            {
                varInfos = dataObject.VariableInfos;
                if (varInfos != null && varInfos.Count > 0)
                {
                    try
                    {
                        varInfo = varInfos.Item(0);
                        if (!GetRequiredInfoFromVariableObj(varInfo, out variableObject, out varId, out variableName, out variablePath, out deviceName, out variableDescriptionFileName))
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageAdapter.Instance.SendInternalError("1101", ex.ToString());
                        return false;
                    }
                }
                else
                {
                    // A data object that lists no variables is passed to the caller as a bare
                    // exception instead of a false result.
                    throw new Exception();
                }
            }

            //Getting the Platform Type using the deviceName
            torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess platformAccess = AdapterController.Instance.GetService<torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess>();
            // platformType is the enum's text form of the provided platform type; it stays empty
            // when the service or the platform is missing.
            if (platformAccess != null)
            {
                torneTec.InterfaceDefinitions.PlatformManagement.IPlatformObject prov = platformAccess.GetPlatform(deviceName);
                if (prov != null)
                {
                    platformType = prov.ProvidedPlatformType.ToString();
                }
            }
            return true;
        }

        /// <summary>
        /// Derives the signal name from its caption by expanding variable macros while keeping
        /// names unique in the parent set; always returns true.
        /// </summary>
        public bool UpdateSignalNameByVariableMacros(HILAPI.torneTec.Extensions.IDSSignalDescription signal)
        {
            // Keeps the mapped object and its ID in step: an existing object refreshes the ID;
            // otherwise a stored ID is resolved back to an object, which may be null for an
            // unknown or filtered variable.
            if (signal.MappedVariable != null)
            {
                signal.MappedVariableID = this.GetVariableIDByObject(signal.MappedVariable);
            }
            else if (!string.IsNullOrEmpty(signal.MappedVariableID))
            {
                signal.MappedVariable = this.GetVariableObjectByID(signal.MappedVariableID);
            }
            string resultString = "";
            this.ReplaceVariableMacros(signal.MappedVariable, signal.Caption, out resultString);

            HILAPI.torneTec.Extensions.IDSSignalDescriptionSet set = AdapterController.Instance.StimulusAccess.GetParentSet(signal);

            // An empty expansion (for example caption "{%VARIABLE%}" with no mapped variable)
            // keeps the current name if this signal owns it in the set; otherwise a newly
            // generated name is used.
            if (resultString == "")
            {
                if (signal == set.GetByName(signal.Name))
                {
                    resultString = signal.Name;
                }
                else
                {
                    resultString = ViewHelper.GenerateNewSignalName(set);
                }
            }
            else
            {
                // A non-empty result already held by another signal is made unique by the view
                // helper; if this signal itself holds the name it is kept.
                if (set.Contains(resultString) && signal != set.GetByName(resultString))
                {
                    resultString = ViewHelper.GenerateNewSignalName(set, resultString, signal);
                }
            }
            signal.Name = resultString;
            return true;
        }

        /// <summary>
        /// Pass-through to the adapter controller; this and the following platform methods add no
        /// logic of their own.
        /// </summary>
        public List<string> CheckCurrentMapping(HILAPI.torneTec.Extensions.IDSSignalGenerator signalGenerator, string targetPlatformName)
        {
            return AdapterController.Instance.CheckMapping(signalGenerator, targetPlatformName);
        }

        /// <summary>
        /// The empty assignment is replaced by the controller's out value.
        /// </summary>
        public List<string> GetPlatformsForChangePlatform(string currentPlatformName, out string mpParentPlatformName)
        {
            mpParentPlatformName = "";
            List<string> platformList = AdapterController.Instance.GetPlatformsForChangePlatform(currentPlatformName, out mpParentPlatformName);
            return platformList;
        }

        public string GetVariableIDFromPath(string variablePath, string deviceName)
        {
            string variableID = AdapterController.Instance.GetVariableIDFromPath(variablePath, deviceName);
            return variableID;
        }

        public bool GetPlatformInformation(string platformName, out string platformType, out string activeVariableDescriptionName, out bool isMPSystem)
        {
            return AdapterController.Instance.GetPlatformInformation(platformName, out platformType, out activeVariableDescriptionName, out isMPSystem);
        }

        /// <summary>
        /// Forwards to the controller's child-platform lookup, which has a different method name.
        /// </summary>
        public bool GetPlatformInformationByVariablePath(string variablePath, string platformName, out string platformType, out string activeVariableDescriptionName, out bool isMPChildSystem, out string mpChildPlatformName)
        {
            return AdapterController.Instance.GetChildPlatformInformationByVariablePath(variablePath, platformName, out platformType, out activeVariableDescriptionName, out isMPChildSystem, out mpChildPlatformName);
        }

        public bool IsPlatformMPChildSystem(string platformName, out string parentPlatformName)
        {
            return AdapterController.Instance.IsMPChild(platformName, out parentPlatformName);
        }

        public List<string> GetMPChildPlatforms(string mpPlatformName)
        {
            return AdapterController.Instance.GetMPChildPlatformsList(mpPlatformName);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Casts the Windows Forms data object to the COM IDataObject the access manager expects; a
        /// drop that does not implement it throws on the cast, which is reported and gives null.
        /// </summary>
        IVaVariableDataObject GetVariablesFromDropObject(IDataObject dropObject)
        {
            IVaVariableDataObject dataObject = null;
            try
            {
                vaAccessManager = AdapterController.Instance.GetService<IVaVariableAccessManager>();
                if (vaAccessManager != null)
                {
                    System.Runtime.InteropServices.ComTypes.IDataObject ido = (System.Runtime.InteropServices.ComTypes.IDataObject)dropObject;
                    dataObject = vaAccessManager.GetVariableDataObject(ido);
                }
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1106", ex.ToString());
            }
            return dataObject;
        }

        /// <summary>
        /// Requests a source-value accessor, whose VariableSourceValue VariableAdapter reads;
        /// errors are reported and give null, which makes the VariableAdapter constructor throw
        /// into the caller's catch block.
        /// </summary>
        IVaVariableAccessor GetVariableAccessor(IVaVariableInfo varInfo)
        {
            IVaVariableAccessor accessor = null;
            try
            {
                vaAccessManager = AdapterController.Instance.GetService<IVaVariableAccessManager>();
                if (vaAccessManager != null)
                {
                    accessor = vaAccessManager.GetVariableAccessor(varInfo, VaVariableAccessType.VaVariableAccessSource);
                }
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1105", ex.ToString());
            }
            return accessor;
        }

        /// <summary>
        /// Sends an immediate start/end pair of the plain variable-access type whenever an adapter
        /// reports a value; failures are only reported.
        /// </summary>
        private void adapter_OnAdapterValueChanged(VariableAdapter item)
        {
            if (this.connectionNotify != null)
            {
                try
                {
                    //Starting Connection Modification
                    this.connectionNotify.StartConnectionModification(torneTec.Common.ConnectionModificationType.ConnectionModificationTypeVariableAccess);
                    //Ending Connection Modification
                    this.connectionNotify.EndConnectionModification(torneTec.Common.ConnectionModificationType.ConnectionModificationTypeVariableAccess);
                }
                catch (Exception ex)
                {
                    MessageAdapter.Instance.SendInternalError("1104", ex.ToString());
                }
            }
        }

        /// <summary>
        /// True for the five listed platform types; false for all others, for a missing service or
        /// platform, and on error.
        /// </summary>
        private bool CheckDeviceType(string deviceName)
        {
            bool retVal = false;
            try
            {
                torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess access = AdapterController.Instance.GetService<torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess>();
                if (access != null)
                {
                    torneTec.InterfaceDefinitions.PlatformManagement.IPlatformObject prov = access.GetPlatform(deviceName);
                    if (prov != null)
                    {
                        switch (prov.ProvidedPlatformType)
                        {
                            case torneTec.PlatformManagement.Automation.PlatformType.PLATFORM_AUTOSAR:
                            case torneTec.PlatformManagement.Automation.PlatformType.PLATFORM_AUTOSAR_OFFLINE:
                            case torneTec.PlatformManagement.Automation.PlatformType.PLATFORM_LABCAR_AUTOMATION:
                            case torneTec.PlatformManagement.Automation.PlatformType.PLATFORM_RAPID_PROTOTYPING:
                            case torneTec.PlatformManagement.Automation.PlatformType.PLATFORM_LABCAR_RT:
                                retVal = true;
                                break;
                            default:
                                retVal = false;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1103", ex.ToString());
            }
            return retVal;
        }
        #endregion
    }

}
