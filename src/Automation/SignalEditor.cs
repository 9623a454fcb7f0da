/*
 * Gives COM automation clients one shared signal editor object, whose two properties return the
 * collections of signal description sets and signal generators. Each public getter re-dispatches
 * through m_STAInvoker when required. Otherwise it sets an automation flag, checks IsValid and
 * forwards to the internal getter. The internal getters refill the collection before returning it,
 * and they report failures under codes 1540 and 1541 before rethrowing.
 */
using System;

using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.SignalEditor.ViewLibrary;
using HILAPI.torneTec.Common.Signal;

namespace torneTec.SignalEditor.ControlDeskAdapter.Automation
{
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaSignalEditor))]
  public class SignalEditor : IXaSignalEditor, IXaSignalEditorInternal
  {
    #region Attributes
    /// <summary>
    /// Holds the single instance that Instance creates on first use.
    /// </summary>
    private static SignalEditor instance = null;
    /// <summary>
    /// Both collections are built once in the constructor and reused; each access refills them
    /// rather than creating new objects.
    /// </summary>
    private SignalDescriptionSets signalDescriptionSets;
    private SignalGenerators signalGenerators;

    private STAInvoker m_STAInvoker = new STAInvoker();
    #endregion

    #region Properties
    IXaSignalGenerators IXaSignalEditor.SignalGenerators
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // The string must equal the explicit implementation's name, the interface's full name
          // plus get_SignalGenerators, for CreateDelegate to bind it.
          STAInvoker.STACallWrapper<IXaSignalGenerators> dlg =
            (STAInvoker.STACallWrapper<IXaSignalGenerators>)Delegate.CreateDelegate(
            typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapper<IXaSignalGenerators>), this,
            "torneTec.ToolAutomation.ControlDeskNG.IXaSignalEditor.get_SignalGenerators");
          return m_STAInvoker.Call<IXaSignalGenerators>(dlg);
        }
        else
        {
          using (new torneTec.Common.Automation.AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaSignalEditorInternal)this).SignalGenerators;
            }
            else
            {
              throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
          }
        }
      }
    }

    IXaSignalDescriptionSets IXaSignalEditor.SignalDescriptionSets
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<IXaSignalDescriptionSets>
            dlg = (STAInvoker.STACallWrapper<IXaSignalDescriptionSets>)Delegate.CreateDelegate(
                typeof(global::torneTec.Common.Automation.STAInvoker.STACallWrapper<IXaSignalDescriptionSets>), this,
                "torneTec.ToolAutomation.ControlDeskNG.IXaSignalEditor.get_SignalDescriptionSets");
          return m_STAInvoker.Call<IXaSignalDescriptionSets>(dlg);
        }
        else
        {
          using (new torneTec.Common.Automation.AutomationFlag(true))
          {
            if (IsValid)
            {
              return ((IXaSignalEditorInternal)this).SignalDescriptionSets;
            }
            else
            {
              throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Always true, so the public getters here pass straight through to the internal ones.
    /// </summary>
    internal bool IsValid
    {
      get
      {
        return true;
      }
    }
    #endregion

    #region Static Methods
    /// <summary>
    /// Lazily creates the editor on first read and returns that same object afterwards. The
    /// constructor is private, so this property is the only way to get an instance.
    /// </summary>
    public static SignalEditor Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new SignalEditor();
        }
        return instance;
      }
    }
    #endregion

    private SignalEditor()
    {
      signalDescriptionSets = new SignalDescriptionSets();
      signalGenerators = new SignalGenerators();
    }

    #region IXaSignalEditor Implementation
    IXaSignalDescriptionSets IXaSignalEditorInternal.SignalDescriptionSets
    {
      get
      {
        try
        {
          // Fill runs on every read, so a client holding an earlier reference sees the same object
          // with its contents refreshed.
          signalDescriptionSets.Fill();

          return signalDescriptionSets;
        }
        catch (Exception e)
        {
          MessageAdapter.Instance.SendInternalError("1540", e.Message);
          throw;
        }
      }
    }

    IXaSignalGenerators IXaSignalEditorInternal.SignalGenerators
    {
      get
      {
        try
        {
          signalGenerators.Fill();

          return signalGenerators;
        }
        catch (Exception e)
        {
          MessageAdapter.Instance.SendInternalError("1541", e.Message);
          throw;
        }
      }
    }
    #endregion
  }
}
