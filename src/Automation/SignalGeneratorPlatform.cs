/*
 * Represents one named platform that a signal generator, identified by its navigator item ID, can
 * be connected to. A COM client can read the name, ask whether this platform is the connected one,
 * and make it the connected one. Both values are fixed at construction, and the generator is
 * looked up through AdapterController on every call rather than held. Each public member marshals
 * through m_STAInvoker when required, holds an AutomationFlag, requires IsValid and forwards to
 * the internal member.
 */
using torneTec.Common.Automation;
using torneTec.SignalEditor.ViewLibrary;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using HILAPI.torneTec.MAPort.Stimulus;
using HilSignalGenerator = HILAPI.torneTec.MAPort.Stimulus.SignalGenerator;
using torneTec.ToolAutomation.ControlDeskNG;
using System;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IXaSignalGeneratorPlatform))]
    public class SignalGeneratorPlatform : IXaSignalGeneratorPlatform, IXaSignalGeneratorPlatformInternal
    {
        private STAInvoker m_STAInvoker = new STAInvoker();
        private string platformName;
        private int navigatorItemID = -1;

        public SignalGeneratorPlatform(int navigatorItemID, string platformName)
        {
            this.platformName = platformName;
            this.navigatorItemID = navigatorItemID;
        }


        #region IXaSignalGeneratorPlatform Members

        /// <summary>
        /// Valid exactly while AdapterController finds a generator for the stored ID. The platform
        /// name itself is not checked.
        /// </summary>
        internal bool IsValid
        {
            get
            {
                try
                {
                    HilSignalGenerator gen = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                    return gen != null;
                }
                catch (System.Exception ex)
                {
                    MessageAdapter.Instance.SendInternalError("1570", ex.Message);
                    throw;
                }

            }
        }
        #region internal

        /// <summary>
        /// Connects the generator to this platform by name. If the lookup returns null, nothing
        /// happens and no error is raised.
        /// </summary>
        void IXaSignalGeneratorPlatformInternal.Activate()
        {
            try
            {
                HilSignalGenerator gen = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                if (gen != null)
                {
                    AdapterController.Instance.SetConnectedPlatform(gen, platformName);
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1571", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// True when the generator's DeviceName equals the stored name under ordinal,
        /// case-sensitive comparison. False when no generator is found.
        /// </summary>
        bool IXaSignalGeneratorPlatformInternal.Active
        {
            get
            {
                try
                {
                    HilSignalGenerator gen = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                    if (gen != null)
                    {
                        return this.platformName == gen.DeviceName;
                    }
                }
                catch (System.Exception ex)
                {
                    MessageAdapter.Instance.SendInternalError("1572", ex.Message);
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the stored name boxed as object, without contacting the generator.
        /// </summary>
        object IXaSignalGeneratorPlatformInternal.Platform
        {
            get { return platformName; }
        }
        #endregion

        #region public

        /// <summary>
        /// The public members share one pattern: marshal through the invoker when required, hold an
        /// AutomationFlag, require IsValid, then forward to the internal member or throw
        /// COMException.
        /// </summary>
        object IXaSignalGeneratorPlatform.Platform
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> dlg = new STAInvoker.STACallWrapper<object>(() => ((IXaSignalGeneratorPlatform)this).Platform);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaSignalGeneratorPlatformInternal)this).Platform;
                    }
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }

        }

        bool IXaSignalGeneratorPlatform.Active
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> dlg = new STAInvoker.STACallWrapper<bool>(() => ((IXaSignalGeneratorPlatform)this).Active);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaSignalGeneratorPlatformInternal)this).Active;
                    }
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }

        }

        void IXaSignalGeneratorPlatform.Activate()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid dlg = new STAInvoker.STACallWrapperVoid(((IXaSignalGeneratorPlatform)this).Activate);
                 m_STAInvoker.Call(dlg);
                 // Without this return, Activate would run again directly on the calling path
                 // after the marshalled call.
                 return;
            }
            using (new AutomationFlag(true))
            {
                // The validity check and the lookup inside Activate are separate AdapterController
                // calls, which is why Activate repeats the null check.
                if (IsValid)
                {
                    ((IXaSignalGeneratorPlatformInternal)this).Activate();
                }
                else
                {
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        #endregion

        #endregion
    }
}
