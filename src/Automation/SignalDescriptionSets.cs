/*
 * Exposes the signal description sets of the current experiment as a COM collection that can be
 * counted, enumerated, searched by name, indexed by position or name, and extended by importing a
 * file. Each public member checks m_STAInvoker first; if InvokeRequired is set, the member
 * re-enters itself through the invoker. Otherwise it holds an AutomationFlag, checks IsValid and
 * forwards to the matching internal member. The internal members read internalList, which starts
 * empty and is filled only by Fill or Import. Internal failures are reported through
 * MessageAdapter and rethrown unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using torneTec.Common.Automation;
using torneTec.SignalEditor.ViewLibrary;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IXaSignalDescriptionSets))]
    public class SignalDescriptionSets : IXaSignalDescriptionSets, IXaSignalDescriptionSetsInternal
    {
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// One wrapper per set ID, in the order AdapterController reported the IDs. Count, Contains
        /// and Item read only this list and do not query the experiment again.
        /// </summary>
        private List<SignalDescriptionSet> internalList;

        public SignalDescriptionSets()
        {
            internalList = new List<SignalDescriptionSet>();
        }

        /// <summary>
        /// Returns true unconditionally, so the public members always forward to the internal ones.
        /// </summary>
        internal bool IsValid
        {
            get
            {
                return true; // always valid
            }
        }

        #region IXaSignalDescriptionSets Members

        #region internal

        /// <summary>
        /// Linear scan using ordinal, case-sensitive string equality. Any exception is reported and
        /// rethrown with its original stack trace.
        /// </summary>
        bool IXaSignalDescriptionSetsInternal.Contains(string Name)
        {
            try
            {
                foreach (IXaSignalDescriptionSet sdset in internalList)
                {
                    if (sdset.Name == Name)
                        return true;
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1530", ex.Message);
                throw;
            }
            return false;
        }

        int IXaSignalDescriptionSetsInternal.Count
        {
            get { return internalList.Count; }
        }

        /// <summary>
        /// Enumerates an ArrayList copy of the list, so a later Fill or Import that clears
        /// internalList does not disturb an enumeration already in progress.
        /// </summary>
        IEnumerator IXaSignalDescriptionSetsInternal.GetEnumerator()
        {
            ArrayList list = new ArrayList();
            try
            {
                foreach (SignalDescriptionSet sds in internalList)
                {
                    list.Add(sds);
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1531", ex.Message);
                throw;
            }
            return list.GetEnumerator();
        }

        /// <summary>
        /// Only the bare name of what AdapterController returns is kept, so "Sets\Brake.sds"
        /// becomes "Brake". The list is then rebuilt, and the first set whose Name matches is
        /// returned. If no set matches after the refresh, the result is null.
        /// </summary>
        IXaSignalDescriptionSet IXaSignalDescriptionSetsInternal.Import(string FullPath)
        {
            try
            {
                string sdsName = AdapterController.Instance.ImportSignalDescriptionSet(FullPath);
                sdsName = System.IO.Path.GetFileNameWithoutExtension(sdsName);
                internalList.Clear();
                // The search below reads only internalList, so the imported set can be found only
                // after this rebuild from the experiment.
                Fill();
                // find the set in list
                foreach (IXaSignalDescriptionSet set in internalList)
                {
                    if (set.Name == sdsName)
                        return set;
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1532", ex.Message);
                throw;
            }

            return null; // set not found in List (import not successfull)
        }

        /// <summary>
        /// Accepts a boxed int as a zero-based position or a string as a set name. The type test is
        /// exact, so a boxed long or short falls through to the throw. An out-of-range position, an
        /// unknown name or a null Index (GetType on null) all end in a reported and rethrown
        /// exception, never a null result.
        /// </summary>
        IXaSignalDescriptionSet IXaSignalDescriptionSetsInternal.Item(object Index)
        {
            try
            {
                if (Index.GetType() == typeof(int))
                {
                    return internalList[(int)Index];
                }
                else if (Index.GetType() == typeof(string))
                {
                    foreach (IXaSignalDescriptionSet sdset in internalList)
                    {
                        if (sdset.Name == (string)Index)
                        {
                            return sdset;
                        }
                    }
                    // No item found! We will fall through to the throw.
                }
                // Reached both for an unsupported index type and for a name that matched no set.
                throw new System.SystemException("Invalid index specified.");
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1533", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Creates one new SignalDescriptionSet per ID from the current experiment, keeping the
        /// reported order. Objects handed out earlier are not reused. An empty ID list leaves the
        /// list empty.
        /// </summary>
        internal void Fill()
        {
            try
            {
                internalList.Clear();
                List<int> list = AdapterController.Instance.GetSignalDescriptionSetsFromCurrentExperiment();
                if (list.Count > 0)
                {
                    foreach (int id in list)
                    {
                        SignalDescriptionSet description = new SignalDescriptionSet(id);
                        internalList.Add(description);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1534", ex.Message);
                throw;
            }
        }

        #endregion

        #region public

        /// <summary>
        /// Every public member follows one pattern: marshal through the invoker when needed, hold
        /// an AutomationFlag for the call (disposed even on exception), check IsValid, then forward
        /// to the internal implementation.
        /// </summary>
        int IXaSignalDescriptionSets.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate targets this same public property, so a marshalled call passes
                    // through the same flag and validity checks as a direct one.
                    STAInvoker.STACallWrapper<int> dlg = new STAInvoker.STACallWrapper<int>(() => ((IXaSignalDescriptionSets)this).Count);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaSignalDescriptionSetsInternal)this).Count;
                    }
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        System.Collections.IEnumerator IXaSignalDescriptionSets.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> dlg = new STAInvoker.STACallWrapper<IEnumerator>(((IXaSignalDescriptionSets)this).GetEnumerator);
                return m_STAInvoker.Call(dlg);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalDescriptionSetsInternal)this).GetEnumerator();
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        bool IXaSignalDescriptionSets.Contains(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, string> dlg = new STAInvoker.STACallWrapper<bool, string>(((IXaSignalDescriptionSets)this).Contains);
                return m_STAInvoker.Call(dlg, Name);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalDescriptionSetsInternal)this).Contains(Name);
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        IXaSignalDescriptionSet IXaSignalDescriptionSets.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaSignalDescriptionSet, object> dlg = new STAInvoker.STACallWrapper<IXaSignalDescriptionSet, object>(((IXaSignalDescriptionSets)this).Item);
                return m_STAInvoker.Call(dlg, Index);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalDescriptionSetsInternal)this).Item(Index);
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// The path is passed through the invoker as the delegate argument. The refresh and the
        /// name lookup both happen inside the internal Import.
        /// </summary>
        IXaSignalDescriptionSet IXaSignalDescriptionSets.Import(string FullPath)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaSignalDescriptionSet, string> dlg = new STAInvoker.STACallWrapper<IXaSignalDescriptionSet, string>(((IXaSignalDescriptionSets)this).Import);
                return m_STAInvoker.Call(dlg, FullPath);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalDescriptionSetsInternal)this).Import(FullPath);
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        #endregion

        #endregion
    }
}
