/*
 * Exposes one signal generator, identified by a navigation item ID, to COM automation clients.
 * Each public IXaSignalGenerator member first re-dispatches itself through an STAInvoker when
 * InvokeRequired is true. It then opens an AutomationFlag scope, checks IsValid and forwards to
 * the matching IXaSignalGeneratorInternal member. Internal members pass the stored ID to the
 * AdapterController singleton, and on any exception they report a per-member error code to
 * MessageAdapter and rethrow. A successful Remove sets the ID to -1, after which every public
 * member throws a COMException.
 */
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.SignalEditor.ViewLibrary;
using torneTec.Common.Automation;
using System.Runtime.InteropServices;
using HILAPI.torneTec.MAPort.Stimulus;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum;
using SignalGeneratorState = torneTec.ToolAutomation.ControlDeskNG.SignalGeneratorState;
using HilSignalGeneratorState = ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum.SignalGeneratorState;
using HilSignalGenerator = HILAPI.torneTec.MAPort.Stimulus.SignalGenerator;


namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    /// <summary>
    /// COM clients get IXaSignalGenerator as the default interface; both interfaces are implemented
    /// explicitly, so members are reachable only through a cast to one of them.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaSignalGenerator))]
    public class SignalGenerator : IXaSignalGeneratorInternal, IXaSignalGenerator
    {
        #region Constructor


		/// <summary>
		/// Key passed to every AdapterController call; -1 means no generator is bound, either from
		/// construction or after a successful Remove.
		/// </summary>
		private int navItemID = -1;
        private bool isValid = true;
		
        /// <summary>
        /// False whenever navItemID is -1, regardless of isValid; otherwise isValid decides.
        /// </summary>
        internal bool IsValid
        {
            get
            {
                if (navItemID == -1)
                    return false;
                return isValid;
            }
        }

        /// <summary>
        /// The ID is stored unchecked, so constructing with -1 yields an object whose public
        /// members all throw from the start.
        /// </summary>
        public SignalGenerator(int id)
        {
            navItemID = id;
        }
        #endregion
        #region IXaSignalGeneratorInternal Members

		/// <summary>
		/// Every internal member follows this pattern: forward with navItemID, and on failure send
		/// its own error code string with the exception message, then rethrow. The codes differ
		/// from member to member, so a reported failure points back to one operation.
		/// </summary>
		void IXaSignalGeneratorInternal.Close(bool SaveChanges)
		{
			try
			{
				AdapterController.Instance.Close(navItemID, true, SaveChanges);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1513", ex.Message);
				// A bare throw keeps the original exception and stack trace for the public caller
				// after the error has been reported.
				throw;
			}
		}

		void IXaSignalGeneratorInternal.Download()
		{
			try
			{
				// Generation and download happen in one controller call; no separate generate step
				// exists here.
				AdapterController.Instance.GenerateAndDownload(navItemID);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1500", ex.Message);
				throw;
			}
		}

		void IXaSignalGeneratorInternal.Export(string FullPath)
		{
			try
			{
				AdapterController.Instance.Export(navItemID, true, FullPath);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1510", ex.Message);
				throw;
			}
		}

		string IXaSignalGeneratorInternal.Name
		{
			get
			{
				try
				{
					// The lookup may return null, for example if the ID no longer matches a
					// generator.
					HilSignalGenerator signalGenerator = AdapterController.Instance.GetSignalGeneratorByNavItemID(navItemID);
					// Casting to object makes this a plain reference comparison, so any ==
					// operator defined on the generator type is not involved.
					if ((object)signalGenerator != null)
						return signalGenerator.Name;
				}
				catch (System.Exception ex)
				{
					MessageAdapter.Instance.SendInternalError("1512", ex.Message);
					throw;
				}

				// Reached only when the lookup returned null; callers get an empty name, not an
				// exception.
				return "";

			}
			set
			{
				try
				{
					// The new name goes straight to the controller; no value is cached here, so
					// the getter reads it back from the controller's generator.
					AdapterController.Instance.Rename(navItemID, true, value);
				}
				catch (System.Exception ex)
				{
					MessageAdapter.Instance.SendInternalError("1511", ex.Message);
					throw;
				}

			}
		}

		void IXaSignalGeneratorInternal.Open()
		{
			try
			{
				AdapterController.Instance.Open(navItemID, true);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1514", ex.Message);
				throw;
			}
		}

		void IXaSignalGeneratorInternal.Pause()
		{
			try
			{
				AdapterController.Instance.Pause(navItemID);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1502", ex.Message);
				throw;
			}
		}

		IXaSignalGeneratorPlatforms IXaSignalGeneratorInternal.Platforms
		{
			get
			{
				try
				{
					// A new wrapper is built on every access and receives a copy of the current
					// int ID, so a wrapper obtained earlier still holds the old ID after this
					// object's Remove.
					return new SignalGeneratorPlatforms(navItemID);
				}
				catch (System.Exception ex)
				{
					MessageAdapter.Instance.SendInternalError("1509", ex.Message);
					throw;
				}
			}
		}

		void IXaSignalGeneratorInternal.Remove(bool RemoveFromHardDisk)
		{
			try
			{
				AdapterController.Instance.Remove(navItemID, true, RemoveFromHardDisk);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1507", ex.Message);
				throw;
			}
			// Runs only if Remove did not throw; on failure the ID is kept and the object stays
			// valid for a retry.
			navItemID = -1;
		}

		void IXaSignalGeneratorInternal.Save()
		{
			try
			{
				AdapterController.Instance.Save(navItemID,true);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1506", ex.Message);
				throw;
			}
		}

		IXaSignalGeneratorMappings IXaSignalGeneratorInternal.SignalMappings
		{
			get
			{
				try
				{
					// Like Platforms, each access builds a fresh wrapper over a copy of the
					// current ID.
					return new SignalGeneratorMappings(navItemID);
				}
				catch (System.Exception ex)
				{
					MessageAdapter.Instance.SendInternalError("1508", ex.Message);
					throw;
				}
			}
		}

		void IXaSignalGeneratorInternal.Start()
		{
			try
			{
				AdapterController.Instance.Start(navItemID);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1501", ex.Message);
				throw;
			}
		}

		SignalGeneratorState IXaSignalGeneratorInternal.State
		{
			get
			{
				try
				{
					// Fallback for any controller state not listed below.
					SignalGeneratorState result = SignalGeneratorState.sgsNotLoadedNotRunning;
					HilSignalGeneratorState state = AdapterController.Instance.GetState(navItemID);
					// Maps the controller's state enum onto the automation enum one to one; e.g.
					// RunningPaused becomes sgsRunningPaused, while any value outside the six
					// cases falls to default and is reported as sgsNotLoadedNotRunning.
					switch (state)
					{
						case HilSignalGeneratorState.Downloaded:
							result = SignalGeneratorState.sgsDownloaded;
							break;
						case HilSignalGeneratorState.NotLoadedNotRunning:
							result = SignalGeneratorState.sgsNotLoadedNotRunning;
							break;
						case HilSignalGeneratorState.NotLoadedPaused:
							result = SignalGeneratorState.sgsNotLoadedPaused;
							break;
						case HilSignalGeneratorState.NotLoadedRunning:
							result = SignalGeneratorState.sgsNotLoadedRunning;
							break;
						case HilSignalGeneratorState.RunningPaused:
							result = SignalGeneratorState.sgsRunningPaused;
							break;
						case HilSignalGeneratorState.RunningRunning:
							result = SignalGeneratorState.sgsRunningRunning;
							break;
						default:
							break;
					}
					return result;
				}
				catch (System.Exception ex)
				{
					MessageAdapter.Instance.SendInternalError("1505", ex.Message);
					throw;
				}
			}
		}

		void IXaSignalGeneratorInternal.Stop()
		{
			try
			{
				AdapterController.Instance.Stop(navItemID);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1503", ex.Message);
				throw;
			}
		}
		void IXaSignalGeneratorInternal.Continue()
		{
			try
			{
				AdapterController.Instance.Continue(navItemID);
			}
			catch (System.Exception ex)
			{
				MessageAdapter.Instance.SendInternalError("1504", ex.Message);
				throw;
			}
		}
        #endregion
        #region IXaSignalGenerator implementation
        /// <summary>
        /// One invoker per instance; InvokeRequired tells whether the current call must be
        /// re-dispatched before touching the controller.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        string IXaSignalGenerator.Name
        {
            get
            {
                // The lambda calls this same public getter again through the invoker. That
                // re-entry goes through the branch below, with the flag, the validity check and
                // the forwarding, once InvokeRequired is false there.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> d = new STAInvoker.STACallWrapper<string>(() => ((IXaSignalGenerator)this).Name);
                    return m_STAInvoker.Call<string>(d);
                }

                // The flag object lives for the forwarded call and is disposed when the using
                // block ends, including when the COMException or a forwarded exception leaves it.
                using (new AutomationFlag(true))
                {
                    // The cast selects the explicit internal implementation; calling the public
                    // member here instead would loop back into this getter.
                    if (IsValid)
                        return ((IXaSignalGeneratorInternal)this).Name;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The setter needs the void wrapper form that carries an argument, and the
                    // value is handed to Call separately rather than captured.
                    STAInvoker.STACallWrapperVoid<string> d = new STAInvoker.STACallWrapperVoid<string>(newName => ((IXaSignalGenerator)this).Name = newName);
                    m_STAInvoker.Call<string>(d, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // An invalid object rejects the rename before any controller call, so no error
                    // code is reported for it.
                    if (IsValid)
                        ((IXaSignalGeneratorInternal)this).Name = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        IXaSignalGeneratorPlatforms IXaSignalGenerator.Platforms
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same re-dispatch as Name; the platforms wrapper is created on the invoker's
                    // thread.
                    STAInvoker.STACallWrapper<IXaSignalGeneratorPlatforms> d = new STAInvoker.STACallWrapper<IXaSignalGeneratorPlatforms>(() => ((IXaSignalGenerator)this).Platforms);
                    return m_STAInvoker.Call<IXaSignalGeneratorPlatforms>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaSignalGeneratorInternal)this).Platforms;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        SignalGeneratorState IXaSignalGenerator.State
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The state is read and mapped on the invoker's thread, so the caller gets
                    // only the mapped enum value.
                    STAInvoker.STACallWrapper<SignalGeneratorState> d = new STAInvoker.STACallWrapper<SignalGeneratorState>(() => ((IXaSignalGenerator)this).State);
                    return m_STAInvoker.Call<SignalGeneratorState>(d);
                }

                using (new AutomationFlag(true))
                {
                    // Validity is checked before the controller is asked, so a removed object
                    // throws a COMException instead of querying state for ID -1.
                    if (IsValid)
                        return ((IXaSignalGeneratorInternal)this).State;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        IXaSignalGeneratorMappings IXaSignalGenerator.SignalMappings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same re-dispatch pattern; the mappings wrapper returned is the one built by
                    // the internal getter.
                    STAInvoker.STACallWrapper<IXaSignalGeneratorMappings> d = new STAInvoker.STACallWrapper<IXaSignalGeneratorMappings>(() => ((IXaSignalGenerator)this).SignalMappings);
                    return m_STAInvoker.Call<IXaSignalGeneratorMappings>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IXaSignalGeneratorInternal)this).SignalMappings;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }


        void IXaSignalGenerator.Close(bool SaveChanges)
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // A method group of the public Close is wrapped, and SaveChanges is passed through
                // Call, so the re-entered call receives the caller's value.
                STAInvoker.STACallWrapperVoid<bool> d = new STAInvoker.STACallWrapperVoid<bool>(((IXaSignalGenerator)this).Close);
                m_STAInvoker.Call<bool>(d, SaveChanges);
                return;
            }

            using (new AutomationFlag(true))
            {
                // Close does not reset navItemID, so the object stays valid and can be opened
                // again.
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Close(SaveChanges);
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Export(string FullPath)
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // FullPath is forwarded unchanged; any path checking is left to the controller's
                // Export.
                STAInvoker.STACallWrapperVoid<string> d = new STAInvoker.STACallWrapperVoid<string>(((IXaSignalGenerator)this).Export);
                m_STAInvoker.Call<string>(d, FullPath);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Export(FullPath);
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Open()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // The parameterless wrapper form is used for members without arguments.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Open);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Open();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Remove(bool RemoveFromHardDisk)
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // After this call succeeds, the internal Remove has set navItemID to -1, and every
                // later public call on this object throws a COMException.
                STAInvoker.STACallWrapperVoid<bool> d = new STAInvoker.STACallWrapperVoid<bool>(((IXaSignalGenerator)this).Remove);
                m_STAInvoker.Call<bool>(d, RemoveFromHardDisk);
                return;
            }

            using (new AutomationFlag(true))
            {
                // If the internal Remove throws, its error is reported and rethrown from inside
                // the using block, and the ID is left unchanged.
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Remove(RemoveFromHardDisk);
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Save()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // Save forwards without arguments; unlike Close, it never removes or closes the
                // generator.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Save);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Save();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Download()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // Download re-dispatches like the other parameterless members before generation
                // and download run on the invoker's thread.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Download);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Download();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Start()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // Start, Stop, Pause and Continue each forward directly to the controller; no
                // state check is done here before the call.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Start);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Start();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Stop()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // Stop follows the same re-dispatch, flag and validity sequence as Start.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Stop);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Stop();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Pause()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // Pause is forwarded even if the generator is not running; whether that is allowed
                // is up to the controller.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Pause);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Pause();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        void IXaSignalGenerator.Continue()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                // Continue is the counterpart of Pause and is forwarded the same way, with error
                // code handling in the internal member.
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(((IXaSignalGenerator)this).Continue);
                m_STAInvoker.Call(d);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                    ((IXaSignalGeneratorInternal)this).Continue();
                else
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }
        #endregion
    }
}
