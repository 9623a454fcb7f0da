/*
 * Exposes one signal description set, identified by its navigation item ID, to COM automation
 * clients. Each public IXaSignalDescriptionSet member first checks whether it must re-dispatch
 * through m_STAInvoker. Otherwise it sets an automation flag, checks IsValid and forwards to the
 * matching IXaSignalDescriptionSetInternal member. The internal members call
 * AdapterController.Instance with the stored ID, report any exception to MessageAdapter under a
 * per-member error code and rethrow it. After a successful Remove the ID becomes -1, and from then
 * on every public call throws a COMException.
 */
using System;
using System.Collections.Generic;

using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.SignalEditor.ViewLibrary;

using torneTec.Common.Automation;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet))]
  public class SignalDescriptionSet : IXaSignalDescriptionSetInternal, IXaSignalDescriptionSet
  {
    #region Backing Fields
    /// <summary>
    /// -1 means no item; Remove sets it after success, and IsValid checks for it.
    /// </summary>
    private int navItemID = -1;
    private bool isValid = true;
    #endregion

    #region Properties
    /// <summary>
    /// False whenever navItemID is -1, which is the state Remove leaves behind; otherwise reports
    /// isValid.
    /// </summary>
    internal bool IsValid
    {
      get
      {
        if (navItemID == -1)
        {
          return false;
        }
        return isValid;
      }
    }


    /// <summary>
    /// Each instance owns its own invoker, and the public members consult it before doing any work
    /// to decide whether the call must be re-dispatched.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();
    #endregion

    /// <summary>
    /// The ID is stored as given and is not checked, so passing -1 creates an object that is
    /// invalid from the start.
    /// </summary>
    public SignalDescriptionSet(int id)
    {
      this.navItemID = id;
    }

    #region IXaSignalDescriptionSetInternal Implementation
    /// <summary>
    /// A thrown exception is reported under code 1520 and then rethrown with throw;, which keeps
    /// its original stack trace for the caller. The other internal members follow the same pattern,
    /// each with its own code.
    /// </summary>
    void IXaSignalDescriptionSetInternal.Close(bool SaveChanges)
    {
      try
      {
        AdapterController.Instance.Close(navItemID, false, SaveChanges);
      }
      catch (Exception e)
      {
        MessageAdapter.Instance.SendInternalError("1520", e.Message);
        throw;
      }
    }

    void IXaSignalDescriptionSetInternal.Export(string FullPath)
    {
      try
      {
        AdapterController.Instance.Export(navItemID, false, FullPath);
      }
      catch (Exception e)
      {
        MessageAdapter.Instance.SendInternalError("1521", e.Message);
        throw;
      }
    }

    string IXaSignalDescriptionSetInternal.Name
    {
      get
      {
        try
        {
          // Looks the set up through the controller on every read instead of caching the name, so
          // the name comes from the controller's current state. If the lookup yields null, the
          // getter falls through to return an empty string.
          global::HILAPI.torneTec.Common.Signal.SignalDescriptionSet signalDescriptionSet = AdapterController.Instance.GetSignalDescriptionSetByNavItemID(navItemID);

          if (signalDescriptionSet != null)
            return signalDescriptionSet.Name;
        }
        catch (Exception e)
        {
          MessageAdapter.Instance.SendInternalError("1522", e.Message);
          throw;
        }
        return "";
      }

      set 
      {
        try
        {
          // Renaming goes through the controller by ID, and the Name getter reads the new name
          // back from the looked-up set.
          AdapterController.Instance.Rename(navItemID, false, value);
        }
        catch (Exception e)
        {
          MessageAdapter.Instance.SendInternalError("1523", e.Message);
          throw;
        }
      }
    }

    void IXaSignalDescriptionSetInternal.Open()
    {
      try
      {
        AdapterController.Instance.Open(navItemID, false);
      }
      catch (Exception e)
      {
        MessageAdapter.Instance.SendInternalError("1524", e.Message);
        throw;
      }
    }

    void IXaSignalDescriptionSetInternal.Remove(bool RemoveFromHardDisk)
    {
      try
      {
        AdapterController.Instance.Remove(navItemID, false, RemoveFromHardDisk);
      }
      catch (Exception e)
      {
        MessageAdapter.Instance.SendInternalError("1525", e.Message);
        throw;
      }
      // Reached only if the controller call did not throw, so a failed remove keeps the object
      // usable. After a success, the -1 makes IsValid false.
      this.navItemID = -1;
    }

    void IXaSignalDescriptionSetInternal.Save()
    {
      try
      {
        AdapterController.Instance.Save(navItemID, false);
      }
      catch (Exception e)
      {
        MessageAdapter.Instance.SendInternalError("1526", e.Message);
        throw;
      }
    }
    #endregion

    #region IXaSignalDescriptionSet Implementation
    string IXaSignalDescriptionSet.Name
    {
      get
      {
        // When the invoker reports InvokeRequired, the getter builds a delegate to itself and
        // hands it to m_STAInvoker.Call, so the work below happens in that re-entered call.
        if (m_STAInvoker.InvokeRequired)
        {
          // CreateDelegate binds by method name, and an explicit interface implementation is named
          // with the interface's full name plus get_Name. If the interface or member is renamed,
          // this string no longer matches and CreateDelegate throws ArgumentException at run time.
          STAInvoker.STACallWrapper<string>
            dlg = (STAInvoker.STACallWrapper<string>)System.Delegate.CreateDelegate(
                typeof(STAInvoker.STACallWrapper<string>), this,
                "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.get_Name");
          return m_STAInvoker.Call<string>(dlg);
        }
        else
        {
          // The flag object lives for the using block and is disposed on the way out, including
          // when the COMException below is thrown.
          using (new torneTec.Common.Automation.AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaSignalDescriptionSetInternal)this).Name;
            }
            else
            {
              throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
          }
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapperVoid<string> dlg = (STAInvoker.STACallWrapperVoid<string>)System.Delegate.CreateDelegate(
              typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<string>), this,
              "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.set_Name");
          m_STAInvoker.Call<string>(dlg, value);
          // Returns right after dispatch so the setter body does not also run on this thread.
          return;
        }
        else
        {
          using (new global::torneTec.Common.Automation.AutomationFlag(true))
          {
            if (IsValid)
            {
              ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalDescriptionSetInternal)this).Name = value;
            }
            else
            {
              throw new global::System.Runtime.InteropServices.COMException("Object is invalid.");
            }
          }
        }
      }
    }

    void IXaSignalDescriptionSet.Close(bool SaveChanges)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        // Same re-dispatch pattern as Name; the bool is passed to Call so the re-entered Close
        // gets the caller's SaveChanges value.
        STAInvoker.STACallWrapperVoid<bool> dlg = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
            typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this,
            "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.Close");
        m_STAInvoker.Call<bool>(dlg, SaveChanges);
        return;
      }
      else
      {
        using (new global::torneTec.Common.Automation.AutomationFlag(true))
        {
          if (IsValid)
          {
            ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalDescriptionSetInternal)this).Close(SaveChanges);
          }
          else
          {
            throw new global::System.Runtime.InteropServices.COMException("Object is invalid.");
          }
        }
      }
    }

    void IXaSignalDescriptionSet.Export(string FullPath)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid<string> dlg = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(
            typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<string>), this,
            "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.Export");
        m_STAInvoker.Call<string>(dlg, FullPath);
        return;
      }
      else
      {
        using (new global::torneTec.Common.Automation.AutomationFlag(true))
        {
          if (IsValid)
          {
            ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalDescriptionSetInternal)this).Export(FullPath);
          }
          else
          {
            throw new global::System.Runtime.InteropServices.COMException("Object is invalid.");
          }
        }
      }
    }

    void IXaSignalDescriptionSet.Open()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid dlg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(
            typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapperVoid), this,
            "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.Open");
        m_STAInvoker.Call(dlg);
        return;
      }
      else
      {
        using (new global::torneTec.Common.Automation.AutomationFlag(true))
        {
          if (IsValid)
          {
            ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalDescriptionSetInternal)this).Open();
          }
          else
          {
            throw new global::System.Runtime.InteropServices.COMException("Object is invalid.");
          }
        }
      }
    }

    void IXaSignalDescriptionSet.Remove(bool RemoveFromHardDisk)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        STAInvoker.STACallWrapperVoid<bool> dlg = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
            typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this,
            "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.Remove");
        m_STAInvoker.Call<bool>(dlg, RemoveFromHardDisk);
        return;
      }
      else
      {
        using (new global::torneTec.Common.Automation.AutomationFlag(true))
        {
          // Validity is checked before removing, so a second Remove throws a COMException instead
          // of passing -1 to the controller.
          if (IsValid)
          {
            ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalDescriptionSetInternal)this).Remove(RemoveFromHardDisk);
          }
          else
          {
            throw new global::System.Runtime.InteropServices.COMException("Object is invalid.");
          }
        }
      }

    }

    void IXaSignalDescriptionSet.Save()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        // Save and Open take no arguments, so they use the non-generic wrapper and Call overload.
        STAInvoker.STACallWrapperVoid dlg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(
            typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapperVoid), this,
            "torneTec.ToolAutomation.ControlDeskNG.IXaSignalDescriptionSet.Save");
        m_STAInvoker.Call(dlg);
        return;
      }
      else
      {
        using (new global::torneTec.Common.Automation.AutomationFlag(true))
        {
          if (IsValid)
          {
            ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaSignalDescriptionSetInternal)this).Save();
          }
          else
          {
            throw new global::System.Runtime.InteropServices.COMException("Object is invalid.");
          }
        }
      }
    }
    #endregion
  }
}
