/*
 * Holds the signal generators of the current experiment and exposes them to COM automation
 * clients. Each public interface member first checks whether the call has to go through the
 * STAInvoker, and if so re-enters itself through it. Otherwise it opens an AutomationFlag scope,
 * checks IsValid and delegates to the matching internal interface member, which works on an
 * in-memory list of SignalGenerator objects. Fill rebuilds that list from the generator IDs the
 * AdapterController reports, and until Fill runs the list is empty. Import asks the controller to
 * import a file, refills the list and finds the new generator by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Common.Automation;
using Internal = torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    /// <summary>
    /// Manages the signal generators. 
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaSignalGenerators))]
    public class SignalGenerators : IXaSignalGenerators, Internal.IXaSignalGeneratorsInternal
    {
        /// <summary>
        /// One invoker per collection; its InvokeRequired decides whether a public call is
        /// dispatched through it or runs directly.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Order follows the IDs returned by the controller, so integer indices passed to Item
        /// refer to that order; Fill replaces the contents wholesale.
        /// </summary>
        private List<SignalGenerator> internalList;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SignalGenerators()
        {
            internalList = new List<SignalGenerator>();
        }

        #region IXaSignalGenerators Members 

        /// <summary>
        /// Description see Specification: ControlDeskNGAutomationInterfaceDefinitions5.XaSignalGenerators. 
        /// </summary>
        int IXaSignalGenerators.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired == true)
                {
                    // The wrapper calls this same getter again, so the validity check and
                    // delegation below run inside the invoker's call.
                    return (m_STAInvoker.Call(new STAInvoker.STACallWrapper<int>(() => ((IXaSignalGenerators)this).Count)));
                }
                // The using block disposes the flag when the block exits, whether the value is
                // returned or an exception is thrown.
                using (new AutomationFlag(true))
                {
                    if (IsValid == false)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((Internal.IXaSignalGeneratorsInternal)this).Count;
                }
            }
        }

        /// <summary>
        /// Description see Specification: ControlDeskNGAutomationInterfaceDefinitions5.XaSignalGenerators. 
        /// </summary>
        System.Collections.IEnumerator IXaSignalGenerators.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired == true)
            {
                // Same re-entry pattern as Count, passing the method group instead of a lambda.
                return (m_STAInvoker.Call(new STAInvoker.STACallWrapper<System.Collections.IEnumerator>(((IXaSignalGenerators)this).GetEnumerator)));
            }
            using (new AutomationFlag(true))
            {
                if (IsValid == false)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((Internal.IXaSignalGeneratorsInternal)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Description see Specification: ControlDeskNGAutomationInterfaceDefinitions5.XaSignalGenerators. 
        /// </summary>
        bool IXaSignalGenerators.Contains(string Name)
        {
            if (m_STAInvoker.InvokeRequired == true)
            {
                // Name is passed as the wrapper's extra argument so the re-entered call receives
                // it unchanged.
                return (m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool, string>(((IXaSignalGenerators)this).Contains), Name));
            }
            using (new AutomationFlag(true))
            {
                if (IsValid == false)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((Internal.IXaSignalGeneratorsInternal)this).Contains(Name);
            }
        }

        /// <summary>
        /// Description see Specification: ControlDeskNGAutomationInterfaceDefinitions5.XaSignalGenerators. 
        /// </summary>
        IXaSignalGenerator IXaSignalGenerators.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired == true)
            {
                // Index stays typed as object so both the integer and the name form reach the
                // internal Item.
                return (m_STAInvoker.Call(new STAInvoker.STACallWrapper<IXaSignalGenerator, object>(((IXaSignalGenerators)this).Item), Index));
            }
            using (new AutomationFlag(true))
            {
                if (IsValid == false)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((Internal.IXaSignalGeneratorsInternal)this).Item(Index);
            }
        }

        /// <summary>
        /// Description see Specification: ControlDeskNGAutomationInterfaceDefinitions5.XaSignalGenerators. 
        /// </summary>
        IXaSignalGenerator IXaSignalGenerators.Import(string FullPath)
        {
            if (m_STAInvoker.InvokeRequired == true)
            {
                return (m_STAInvoker.Call(new STAInvoker.STACallWrapper<IXaSignalGenerator, string>(((IXaSignalGenerators)this).Import), FullPath));
            }
            using (new AutomationFlag(true))
            {
                if (IsValid == false)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((Internal.IXaSignalGeneratorsInternal)this).Import(FullPath);
            }
        }

        #endregion

        #region IXasignalGeneratorsInternal

        /// <summary>
        /// See IXaSignalGenerators-interface.
        /// </summary>
        internal bool IsValid
        {
            get
            {
                return CheckContainer();
            }
        }

        /// <summary>
        /// See IXaSignalGenerators-interface.
        /// </summary>
        bool Internal.IXaSignalGeneratorsInternal.Contains(string Name)
        {
            // Comparison uses string equality, which is ordinal and case-sensitive, so "ramp" does
            // not match "Ramp"; a null Name matches only a generator whose Name is null.
            try
            {
                //Search in all signal generators
                foreach (IXaSignalGenerator sg in this.internalList)
                {
                    if (sg.Name == Name)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is reported under code 1590, and the bare throw rethrows it with its
                // original stack trace.
                torneTec.SignalEditor.ViewLibrary.MessageAdapter.Instance.SendInternalError("1590", ex.Message);
                throw;
            }

            // Name cannot be found
            return false;
        }

        /// <summary>
        /// See IXaSignalGenerators-interface.
        /// </summary>
        int Internal.IXaSignalGeneratorsInternal.Count
        {
            get
            {
                return internalList.Count;
            }
        }

        /// <summary>
        /// See IXaSignalGenerators-interface.
        /// </summary>
        System.Collections.IEnumerator Internal.IXaSignalGeneratorsInternal.GetEnumerator()
        {
            try
            {
                // Copies the references into a separate ArrayList, so a later Clear or Fill on
                // internalList does not invalidate an enumerator a client still holds.
                ArrayList arrayList = new ArrayList();
                foreach (SignalGenerator signalgenerator in this.internalList)
                {
                    arrayList.Add(signalgenerator);
                }

                return arrayList.GetEnumerator();
            }
            catch (System.Exception ex)
            {
                torneTec.SignalEditor.ViewLibrary.MessageAdapter.Instance.SendInternalError("1591", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// See IXaSignalGenerators-interface.
        /// </summary>
        IXaSignalGenerator Internal.IXaSignalGeneratorsInternal.Import(string FullPath)
        {
            try
            {
                //adds the generator
                string savepath = AdapterController.Instance.ImportGenerator(FullPath);
                // Reduces the controller's saved path to its base name, e.g. a path ending in
                // "Ramp.xml" becomes "Ramp", which is then compared with generator names.
                savepath = System.IO.Path.GetFileNameWithoutExtension(savepath);
                //clear list completely because of possible renames
                this.internalList.Clear();
                //refills the Generator-Collection automatically
                this.Fill();
                //finds the added generator.
                foreach (IXaSignalGenerator signal in this.internalList)
                {
                    // The first generator in list order whose name equals the base name is
                    // returned; with no match the loop ends and null is returned.
                    if (signal.Name == savepath)
                    {
                        return signal;
                    }
                }
            }
            catch (System.Exception ex)
            {
                torneTec.SignalEditor.ViewLibrary.MessageAdapter.Instance.SendInternalError("1592", ex.Message);
                throw;
            }

            // Reached when the import succeeded but no refilled generator carries the saved file's
            // base name.
            return null;
        }

        /// <summary>
        /// See IXaSignalGenerators-interface.
        /// </summary>
        IXaSignalGenerator Internal.IXaSignalGeneratorsInternal.Item(object Index)
        {
            try
            {
                //if Index is a number: return the correct SignalGenerator
                if (Index.GetType() == typeof(int))
                {
                    // The index is zero-based: with three generators, Index 3 throws
                    // ArgumentOutOfRangeException, which is reported as 1593 and rethrown. The
                    // check is an exact type match, so a boxed short, long or double is treated as
                    // unsupported. A null Index fails at GetType and is reported the same way.
                    return internalList[(int)Index];
                }
                //if Index is a string: search by name
                else if (Index.GetType() == typeof(string))
                {
                    foreach (SignalGenerator sg in internalList)
                    {
                        if (((IXaSignalGenerator)sg).Name == (string)Index)
                            return sg;
                    }
                }
                // Thrown both for an unsupported index type and for a name that matches no
                // generator.
                throw new SystemException("Invalid index specified.");
            }
            catch (System.Exception ex)
            {
                torneTec.SignalEditor.ViewLibrary.MessageAdapter.Instance.SendInternalError("1593", ex.Message);
                throw;
            }
        }
        #endregion

        #region Additional
        //checks wether the container is still valid
        private bool CheckContainer()
        {
            // Returns true unconditionally, so the IsValid checks in the public members do not
            // throw.
            return true;
        }

        //fills the SignalGenerator-list.
        internal void Fill()
        { 
            try
            {
                // Clearing first makes the list hold exactly the controller's current IDs and
                // nothing from an earlier fill.
                this.internalList.Clear();
                List<int> generatorIDsFromController = AdapterController.Instance.GetSignalGeneratorsFromCurrentExperiment();
                // An empty ID list leaves the collection empty, so Count returns 0 and the
                // enumerator yields nothing.
                if(generatorIDsFromController.Count>0)
                {
                    SignalGenerator newSignalGenerator;
                    foreach (int id in generatorIDsFromController)
                    {
                        // One SignalGenerator is created per ID in the order returned; if the same
                        // ID is returned twice, two entries are created.
                        newSignalGenerator = new SignalGenerator(id);
                        this.internalList.Add(newSignalGenerator);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // If an ID fails partway through, the generators added before it remain in the
                // list when the exception is rethrown.
                torneTec.SignalEditor.ViewLibrary.MessageAdapter.Instance.SendInternalError("1594", ex.Message);
                throw;
            }
        }

        #endregion
    }
}
