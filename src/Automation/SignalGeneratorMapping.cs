using torneTec.Common.Automation;
using torneTec.SignalEditor.ControlDeskAdapter;
using torneTec.SignalEditor.ViewLibrary;

using HILAPI.torneTec.MAPort.Error;
using HILAPI.torneTec.MAPort.Stimulus;
using HilSignalGenerator = HILAPI.torneTec.MAPort.Stimulus.SignalGenerator;

using System;
using System.Runtime.InteropServices;

using CmnDSResources = torneTec.Common.ManagedResources.Resource;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    /// <summary>
    /// This class represents a signal generator mapping.
    /// <para>
    /// The mapping in the context of ControlDesk means the one-and-only variable which is
    /// assigned to external hardware channels which are used by the signal generator.
    /// So an active cable port declared in a signal generator is connected to specific io channels.
    /// </para>
    /// <para>
    /// The mapping is a variable within the variable browser and indicated with a respective icon.
    /// This mapping is automatically assigned to a signal generator during hardware configuration.
    /// </para>
    /// <para>
    /// Note: You cannot add or delete a mapping variables of a signal generator.
    /// </para>
    /// </summary>
    [ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping))]
    [ComVisible(true)]
    public class SignalGeneratorMapping : torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping,
        torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorMappingInternal
    {
        #region private members
        private string symbolName;

        /// <summary>
        /// Each mapping owns its invoker, which decides whether a call must be moved onto the STA
        /// thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Only the navigator item ID is stored, not the generator, so every access looks the
        /// generator up again and sees its current state.
        /// </summary>
        private int navigatorItemID = -1;
        #endregion

        #region Automation Public
        /// <summary>
        /// Gets the symbol name of the mapping variable.
        /// </summary>
        string torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping.SymbolName
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The method name string must match the explicit interface accessor exactly,
                    // or CreateDelegate throws at run time when the call is marshalled.
                    STAInvoker.STACallWrapper<string> wrapper = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<string>), this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping.get_SymbolName");
                    // The call comes back into this same getter on the STA thread, where
                    // InvokeRequired is false.
                    return m_STAInvoker.Call<string>(wrapper);
                }

                // The automation flag stays set only for the duration of the call and is reset
                // when the using block is left.
                using (new AutomationFlag(true))
                {
                    // CheckValid always returns true here, so the invalid branch is never taken.
                    if (this.IsValid == true)
                    {
                        return (this as torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorMappingInternal).SymbolName;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the variable which the cable port is mapped to. This variable can be a
        /// slave variable of a <see cref="torneTec.Desktop.XaCheckedIoChannel"/> or
        /// a <see cref="torneTec.Desktop.XaCheckedComSignal"/>.
        /// </summary>
        object torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping.Variable
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> wrapper = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<object>), this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping.get_Variable");
                    return m_STAInvoker.Call<object>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        return (this as torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorMappingInternal).Variable;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> wrapper = (STAInvoker.STACallWrapperVoid<object>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<object>), this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorMapping.set_Variable");
                    // The setter forwards to itself on the STA thread and returns, so the body
                    // below never runs on the calling thread.
                    m_STAInvoker.Call<object>(wrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        (this as torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorMappingInternal).Variable = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion

        #region internal Members
        /// <summary>
        /// Return true when this instance is valid.
        /// Objects are valid, if they have not been deleted before.
        /// </summary>
        internal bool IsValid
        {
            get
            {
                return CheckValid();
            }
        }

        /// <summary>
        /// Check this instance is valid.
        /// </summary>
        /// <returns>true if this instance is valid.</returns>
        private bool CheckValid()
        {
            // There is no deletion check here, so the mapping counts as valid even after its
            // generator is gone.
            bool isValid = true;

            return isValid;
        }
        #endregion

        #region COM related members
        /// <summary>
        /// Constructor for the SignalGeneratorMapping class
        /// </summary>
        /// <param name="navigatorItemID">The ID of the navigator item</param>
        public SignalGeneratorMapping(int navigatorItemID, string symbolname)
        {
            this.symbolName = symbolname;
            this.navigatorItemID = navigatorItemID;
        }
        #endregion

        #region IXaSignalGeneratorMappingInternal Members

        /// <summary>
        /// Gets the symbol name of the mapping variable.
        /// </summary>
        string torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorMappingInternal.SymbolName
        {
            get
            {
                return this.symbolName;
            }
        }

        /// <summary>
        /// Gets or sets the variable which the cable port is mapped to. This variable can be a
        /// slave variable of a <see cref="torneTec.Desktop.XaCheckedIoChannel"/> or
        /// a <see cref="torneTec.Desktop.XaCheckedComSignal"/>.
        /// </summary>
        object torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorMappingInternal.Variable
        {
            get
            {
                try
                {
                    // If no generator matches the ID, the getter returns an empty string instead
                    // of throwing.
                    HilSignalGenerator generator = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                    string variableName = "";

                    if (generator != null)
                    {
                        AdapterController.Instance.GetMapping(generator, symbolName, out variableName);
                    }

                    return variableName;
                }
                catch (Exception e)
                {
                    // The error is reported and then rethrown unchanged, so automation clients
                    // still receive the original exception.
                    MessageAdapter.Instance.SendInternalError("1550", e.Message);
                    throw;
                }
            }

            set
            {
                try
                {
                    // Read-only product handling blocks writes before the generator is looked up.
                    if ((AdapterController.Instance.CheckFeatureReadOnlyHandling()))
                    {
                        throw new InvalidOperationException(CmnDSResources.InvalidOperation);
                    }

                    SetNewVariable(value);
                }
                catch (Exception e)
                {
                    MessageAdapter.Instance.SendInternalError("1551", e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// The variable set of the given variable index.
        /// This method is called by public setter method and the setter method of the property VariableMapping{index}.Variable.
        /// </summary>
        /// <param name="variableObj">The new variable object.</param>
        private void SetNewVariable(object variableObj)
        {
            try
            {
                HilSignalGenerator generator = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);

                if (generator != null)
                {
                    // SetMapping may write the symbol name back through the out argument, so this
                    // mapping can change its own symbol name.
                    if (!AdapterController.Instance.SetMapping(generator, symbolName, variableObj, out symbolName))
                    {
                        // A failed mapping is reported as a stimulus exception with its own code;
                        // a missing generator is silently ignored.
                        throw new StimulusException("Mapping failed!", 4765ul);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1552", ex.Message);
                throw;
            }
        }
        #endregion
    }
}
