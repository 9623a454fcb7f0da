/*
 * Presents the symbol mappings of one signal generator, identified by its navigator item ID, as a
 * COM collection. The constructor creates one SignalGeneratorMapping per symbol that
 * GetAllLinkableSymbols returns for the generator's signal description set, and that list is not
 * rebuilt afterwards. Each public member marshals through m_STAInvoker when required and holds an
 * AutomationFlag. It then calls IsValid, which fetches the generator again and compares its
 * current symbols with the stored mappings before the internal member runs. Failures are reported
 * through MessageAdapter with a per-member code and rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Automation;
using torneTec.SignalEditor.ViewLibrary;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using HILAPI.torneTec.MAPort.Stimulus;
using HilSignalGenerator = HILAPI.torneTec.MAPort.Stimulus.SignalGenerator;
using ASAM.HILAPI.Interfaces.Common.Signal;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IXaSignalGeneratorMappings))]
    public class SignalGeneratorMappings : IXaSignalGeneratorMappings, IXaSignalGeneratorMappingsInternal
    {
        private STAInvoker m_STAInvoker = new STAInvoker();
        private List<SignalGeneratorMapping> mappingList;
        /// <summary>
        /// Key passed to AdapterController whenever the generator is needed. The generator object
        /// itself is never stored, so each call sees the generator's current state.
        /// </summary>
        private int navigatorItemID = -1;


        public SignalGeneratorMappings(int navigatorItemID)
        {
            try
            {
                mappingList = new List<SignalGeneratorMapping>();
                this.navigatorItemID = navigatorItemID;
                // If the lookup returns null, reading gen.SignalDescriptionSet throws. The
                // exception is reported and rethrown, so no instance is created.
                HilSignalGenerator gen = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                List<string> allsymbols = this.GetAllLinkableSymbols(gen.SignalDescriptionSet);                
                // Mapping order follows the symbol list: linkable symbols first, then the set's
                // own names. Integer indices in Item refer to this order.
                foreach (string symbol in allsymbols)
                {
                    mappingList.Add(new SignalGeneratorMapping(navigatorItemID, symbol));
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1562", ex.Message);
                throw;
            }
        }

        #region IXaSignalGeneratorMappings Members

        internal bool IsValid
        {
            get
            {
                return CheckValid();
            }
        }

        /// <summary>
        /// Returns false when the generator is gone. Otherwise it returns true only if the current
        /// symbol list has the same length as mappingList and each stored SymbolName still appears
        /// in it. For example, stored A, B against current A, B, C fails the length test; stored A,
        /// B against current A, C fails membership for B. This runs on every public call, and its
        /// cost grows with the product of both list sizes.
        /// </summary>
        private bool CheckValid()
        {
            bool valid = false;
            try
            {
                HilSignalGenerator gen = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                if (gen != null)
                {
                    valid = true;
                    IXaSignalGeneratorMappingInternal mapping;
                    List<string> allsymbols = this.GetAllLinkableSymbols(gen.SignalDescriptionSet);
                    valid &= allsymbols.Count == mappingList.Count();
                    for (int i = 0; i < mappingList.Count(); ++i)
                    {
                        mapping = (IXaSignalGeneratorMappingInternal)mappingList[i];
                        valid &= allsymbols.Contains(mapping.SymbolName);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1560", ex.Message);
                throw;
            }
            return valid;
        }

        /// <summary>
        /// Takes the linkable symbols reported by StimulusAccess and appends the set's own names
        /// after them. The list is requested anew on each call, so the constructor and CheckValid
        /// both see the generator's state at that moment.
        /// </summary>
        private List<string> GetAllLinkableSymbols(ISignalDescriptionSet set)
        {
            try
            {
                List<string> symbols = AdapterController.Instance.StimulusAccess.GetAllLinkableSymbols(set);
                symbols.AddRange(set.Names);
                return symbols;
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1561", ex.Message);
                throw;
            }
        }

        #region internal

        /// <summary>
        /// Ordinal, case-sensitive linear search by SymbolName. It returns true at the first match.
        /// </summary>
        bool IXaSignalGeneratorMappingsInternal.Contains(string Name)
        {
            try
            {
                foreach (IXaSignalGeneratorMapping mapping in mappingList)
                {
                    if (mapping.SymbolName == Name)
                        return true;
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1563", ex.Message);
                throw;
            }
            return false;

        }

        int IXaSignalGeneratorMappingsInternal.Count
        {
            get { return mappingList.Count; }
        }


        /// <summary>
        /// Enumerates an ArrayList copy, so later changes to mappingList do not affect an
        /// enumeration already handed out.
        /// </summary>
        System.Collections.IEnumerator IXaSignalGeneratorMappingsInternal.GetEnumerator()
        {
            try
            {
                ArrayList list = new ArrayList(mappingList);
                return list.GetEnumerator();
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1564", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// An unknown name, an unsupported index type or a null Index returns null instead of
        /// throwing, since both type tests fail for null. An int outside the list range still
        /// throws from the List indexer and is reported and rethrown.
        /// </summary>
        IXaSignalGeneratorMapping IXaSignalGeneratorMappingsInternal.Item(object Index)
        {
            try
            {
                if (Index is string)
                {
                    string sym = (string)Index;
                    foreach (IXaSignalGeneratorMapping mapping in mappingList)
                    {
                        if (mapping.SymbolName == sym)
                            return mapping;
                    }
                }
                else if (Index is int)
                {
                    return mappingList[(int)Index];
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1565", ex.Message);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Asks AdapterController to reset the generator's mapping and does nothing when the lookup
        /// finds no generator. mappingList is left as it is, so the stored mapping objects stay the
        /// same.
        /// </summary>
        void IXaSignalGeneratorMappingsInternal.Reset()
        {
            try
            {
                HilSignalGenerator gen = AdapterController.Instance.GetSignalGeneratorByNavItemID(this.navigatorItemID);
                if (gen != null)
                {
                    AdapterController.Instance.ResetMapping(gen);
                }
            }
            catch (System.Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1566", ex.Message);
                throw;
            }
        }
        #endregion

        #region public

        /// <summary>
        /// Each public member marshals through the invoker when required, holds an AutomationFlag
        /// for the call and requires IsValid. Because of that check, a changed symbol list on the
        /// generator makes these members throw COMException.
        /// </summary>
        int IXaSignalGeneratorMappings.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate targets this same public property, so a marshalled call passes
                    // through the same flag and validity checks.
                    STAInvoker.STACallWrapper<int> dlg = new STAInvoker.STACallWrapper<int>(() => ((IXaSignalGeneratorMappings)this).Count);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaSignalGeneratorMappingsInternal)this).Count;
                    }
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }

        }

        System.Collections.IEnumerator IXaSignalGeneratorMappings.GetEnumerator()
        {

            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> dlg = new STAInvoker.STACallWrapper<IEnumerator>(((IXaSignalGeneratorMappings)this).GetEnumerator);
                return m_STAInvoker.Call(dlg);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalGeneratorMappingsInternal)this).GetEnumerator();
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        bool IXaSignalGeneratorMappings.Contains(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, string> dlg = new STAInvoker.STACallWrapper<bool, string>(((IXaSignalGeneratorMappings)this).Contains);
                return m_STAInvoker.Call(dlg, Name);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalGeneratorMappingsInternal)this).Contains(Name);
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        IXaSignalGeneratorMapping IXaSignalGeneratorMappings.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaSignalGeneratorMapping, object> dlg = new STAInvoker.STACallWrapper<IXaSignalGeneratorMapping, object>(((IXaSignalGeneratorMappings)this).Item);
                return m_STAInvoker.Call(dlg, Index);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IXaSignalGeneratorMappingsInternal)this).Item(Index);
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Uses the void wrapper because Reset returns nothing to pass back to the caller.
        /// </summary>
        void IXaSignalGeneratorMappings.Reset()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid dlg = new STAInvoker.STACallWrapperVoid(((IXaSignalGeneratorMappings)this).Reset);
                m_STAInvoker.Call(dlg);
                // Without this return, the body below would run a second time on the calling path
                // after the marshalled call.
                return;
            }
            using (new AutomationFlag(true))
            {
                // With no value to return, the invalid case needs an explicit else branch to raise
                // the COMException.
                if (IsValid)
                {
                    ((IXaSignalGeneratorMappingsInternal)this).Reset();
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
