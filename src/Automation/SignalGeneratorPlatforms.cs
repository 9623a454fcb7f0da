using HILAPI.torneTec.MAPort.Stimulus;
using HilSignalGenerator = HILAPI.torneTec.MAPort.Stimulus.SignalGenerator;
using torneTec.SignalEditor.ControlDeskAdapter;
using torneTec.SignalEditor.ViewLibrary;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using torneTec.Common.Automation;

using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    /// <summary>
    /// This class represents a list or collection of the platforms of a given signal generator in the scope
    /// of the automation interface of ControlDesk
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorPlatforms))]
    public class SignalGeneratorPlatforms : torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal,
        torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorPlatforms
    {
        #region private member
        private List<SignalGeneratorPlatform> platformList;

        private int navigatorItemID = -1;

        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

        /// <summary>
        /// Constructor of the SignalGeneratorPlatforms class
        /// </summary>
        /// <param name="navigatorItemID">The ID of the navigator item</param>
        public SignalGeneratorPlatforms(int navigatorItemID)
        {
            try
            {
                // The list is built once; CheckValid compares later states against this snapshot.
                this.platformList = new List<SignalGeneratorPlatform>();
                this.navigatorItemID = navigatorItemID;

                HilSignalGenerator generator = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                if (generator != null)
                {
                    string[] platforms = this.GetAvailablePlatforms(generator);

                    foreach (
                        string platform in platforms)
                    {
                        // Each platform wrapper stores the navigator ID, not the generator, so it
                        // can look the generator up again.
                        this.platformList.Add(new SignalGeneratorPlatform(navigatorItemID, platform));
                    }
                }
            }
            catch (Exception exp)
            {
                MessageAdapter.Instance.SendInternalError("1580", exp.Message);
                throw;
            }
        }
        /// <summary>
        /// Gets all platforms on which the signal generator can be executed. The platforms are names of real-time applications as they are also returned by 
        /// <see cref="torneTec.Desktop.XaFileSet.ToString"/> 
        /// <see cref="torneTec.Desktop.XaFile.Platform"/> or for listing with <see cref="torneTec.Desktop.XaFiles.Item(int)"/>.
        /// <para>
        /// The list of platforms can be used as src or dest parameter in <see cref="torneTec.Desktop.XaFile.DownloadTo"/>) if you want to convert a signal generator file for
        /// a special platform.
        /// </para>
        /// </summary>
        /// <param name="hilapiGen">The signal generator</param>
        /// <returns>The list of availableplatforms as string array</returns>
        private string[] GetAvailablePlatforms(HilSignalGenerator hilapiGen)
        {
            try
            {
                string[] platforms = null;
                // Multiprocessor members list every available device; any other generator has only
                // its own device name.
                if (hilapiGen.IsMPMember)
                {
                    platforms = hilapiGen.AvailableDevices;
                }
                else
                {
                    // Always one element, so such a generator has exactly one platform.
                    platforms = new string[] { hilapiGen.DeviceName };
                }

                return platforms;
            }
            catch (Exception exp)
            {
                MessageAdapter.Instance.SendInternalError("1581", exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Return true when this instance is valid.
        /// Objects are valid, if they have not been deleted before.
        /// </summary>
        private bool CheckValid()
        {
            try
            {
                bool isValid = false;

                HilSignalGenerator generator = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);

                if (generator != null)
                {
                    string[] platforms = this.GetAvailablePlatforms(generator);

                    // Validity checks only the count: a platform swap with the same count still
                    // passes as valid.
                    isValid = (this.platformList.Count == platforms.Length);
                }
      
                // False when the generator can no longer be found, which makes every public member
                // throw "Object is invalid."
                return isValid;
            }
            catch (Exception exp)
            {
                MessageAdapter.Instance.SendInternalError("1582", exp.Message);
                throw;
            }
        }

        internal bool IsValid
        {
            get
            {
                return CheckValid();
            }
        }

        #region IXaSignalGeneratorPlatformsInternal Members

        ///<summary>
        /// Gets the number of items in the collection.
        ///</summary>
        /// <value>
        /// A number, indicating how many items there are in the collection. Subsequently, the range of valid index 
        /// numbers is 0...Count - 1.
        /// </value>
        int torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal.Count
        {
            get
            {
                // Reads the snapshot taken in the constructor and does not ask the generator
                // again.
                return this.platformList.Count;
            }
        }

        /// <summary>
        /// Returns an enumerator that can be used to iterate through the collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"/> that can be used to iterate through the collection.</returns>
        IEnumerator torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal.GetEnumerator()
        {
            try
            {
                // Copies the list first, so enumeration is not affected by later changes to
                // platformList.
                ArrayList arrayList = new ArrayList(this.platformList);
                return arrayList.GetEnumerator();
            }
            catch (Exception exp)
            {
                MessageAdapter.Instance.SendInternalError("1583", exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the platform with the given index.
        /// </summary>
        /// <param name="Index">An index pointing to one special item of the collection. The value must be part of the range [0..n-1].</param>
        /// <returns>The item of the collection with the respective index.</returns>
        IXaSignalGeneratorPlatform torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal.Item(int Index)
        {
            try
            {
                // An out-of-range index throws ArgumentOutOfRangeException, which is reported and
                // then rethrown.
                return this.platformList[Index];
            }
            catch (Exception e)
            {
                MessageAdapter.Instance.SendInternalError("1584", e.Message);
                throw;
            }
        }

        #endregion

        #region IXaSignalGeneratorPlatforms Members

        int IXaSignalGeneratorPlatforms.Count
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> wrapper = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<int>), this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorPlatforms.get_Count");
                    return m_STAInvoker.Call<int>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    // Validity is checked again on every call, so each access looks the generator
                    // up again.
                    if (this.IsValid == true)
                    {
                        return (this as torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal).Count;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        IEnumerator IXaSignalGeneratorPlatforms.GetEnumerator()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> wrapper = (STAInvoker.STACallWrapper<IEnumerator>)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapper<IEnumerator>), this,
                    "torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorPlatforms.GetEnumerator");
                return m_STAInvoker.Call<IEnumerator>(wrapper);
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid == true)
                {
                    return (this as torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal).GetEnumerator();
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IXaSignalGeneratorPlatform IXaSignalGeneratorPlatforms.Item(int Index)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaSignalGeneratorPlatform, int> wrapper = (STAInvoker.STACallWrapper<IXaSignalGeneratorPlatform, int>)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapper<IXaSignalGeneratorPlatform, int>), this,
                    "torneTec.ToolAutomation.ControlDeskNG.IXaSignalGeneratorPlatforms.Item");
                // The index is forwarded as the delegate argument so the STA thread receives the
                // same value.
                return m_STAInvoker.Call<IXaSignalGeneratorPlatform, int>(wrapper, Index);
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid == true)
                {
                    return (this as torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalGeneratorPlatformsInternal).Item(Index);
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }
        #endregion
    }
}
