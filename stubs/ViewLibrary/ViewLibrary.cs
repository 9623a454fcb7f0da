// Stand-in for the signal editor's view library: view controller, message output, selection context, naming helper and the adapter interfaces.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ASAM.HILAPI.Interfaces.Common.Signal;
using ASAM.HILAPI.Interfaces.Common.ValueContainer;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus;
using HILAPI.torneTec.Extensions;
using HILAPI.torneTec.MAPort.Error;
using torneTec.Common.MessageHandler;
using torneTec.SignalEditor.Messages;

namespace torneTec.SignalEditor.ViewLibrary
{
    /// <summary>Handler of a changed element with the kind of change.</summary>
    public delegate void ElementChangedEventHandler<T>(T element, string info);

    #region Adapter interfaces
    /// <summary>The services the adapter offers to the views.</summary>
    public interface IAdapter
    {
        /// <summary>Variable and platform data access.</summary>
        IData Data { get; }
        /// <summary>The property grid.</summary>
        IProperties Properties { get; }
        /// <summary>The licence checks.</summary>
        ICheckFeature CheckFeature { get; }
        /// <summary>The help access.</summary>
        IHelpAccess HelpAccess { get; }
    }

    /// <summary>Licence checks of the views.</summary>
    public interface ICheckFeature
    {
        /// <summary>Whether full editing is licensed.</summary>
        bool CheckFeatureFullHandling();
        /// <summary>Whether read-only handling is licensed.</summary>
        bool CheckFeatureReadOnlyHandling();
        /// <summary>Whether the signal editor is licensed.</summary>
        bool CheckSignalEditorLicense();
    }

    /// <summary>Opens help topics.</summary>
    public interface IHelpAccess
    {
        /// <summary>Shows the help topic.</summary>
        void DisplayHelp(int helpID, int hwnd);
    }

    /// <summary>The host's property grid.</summary>
    public interface IProperties
    {
        /// <summary>Shows the objects in the grid.</summary>
        void SelectObjects(object[] selection);
        /// <summary>Brings the grid to the front.</summary>
        void BringToFront();
        /// <summary>Refreshes the grid.</summary>
        void Refresh();
        /// <summary>Releases the grid.</summary>
        void ShutDown();
    }

    /// <summary>Variable, platform and mapping data the views ask the adapter for.</summary>
    public interface IData
    {
        /// <summary>Whether the drop object carries a signal value.</summary>
        bool CanExtractSignalValue(IDataObject dropObject);
        /// <summary>Whether the drop object carries variable information.</summary>
        bool CanExtractVariableInfo(IDataObject dropObject);
        /// <summary>The signal value of the drop object.</summary>
        ISignalValue GetSignalValueFromDropObject(IDataObject dropObject);
        /// <summary>Replaces the variable macros of a string.</summary>
        bool ReplaceVariableMacros(object variableObject, string macroString, out string resultString);
        /// <summary>The id of a variable object.</summary>
        string GetVariableIDByObject(object variableObject);
        /// <summary>Platform and path of a variable object.</summary>
        bool GetAdditionalVariableInfosByObject(object variableObject, out string platform, out string path);
        /// <summary>The variable object of an id.</summary>
        object GetVariableObjectByID(string variableID);
        /// <summary>The device a signal is mapped to.</summary>
        bool FindDeviceBySignal(ISignalDescription signal, out string device);
        /// <summary>Selects a variable in the variable browser.</summary>
        bool SelectVariableInBrowser(string variableID);
        /// <summary>The variable information of a drop object.</summary>
        bool GetVariableInfoFromDropObject(IDataObject dropObject, out object variableObject, out string variableName, out string variablePath, out string deviceName, out string variableDescriptionFileName, out string platformType);
        /// <summary>Renames a signal after its mapped variable.</summary>
        bool UpdateSignalNameByVariableMacros(IDSSignalDescription signal);
        /// <summary>Mappings that do not fit the target platform.</summary>
        List<string> CheckCurrentMapping(IDSSignalGenerator signalGenerator, string targetPlatformName);
        /// <summary>Platforms a generator may change to.</summary>
        List<string> GetPlatformsForChangePlatform(string currentPlatformName, out string mpParentPlatformName);
        /// <summary>The variable id of a path on a device.</summary>
        string GetVariableIDFromPath(string variablePath, string deviceName);
        /// <summary>Information on a platform.</summary>
        bool GetPlatformInformation(string platformName, out string platformType, out string activeVariableDescriptionName, out bool isMPSystem);
        /// <summary>Information on the platform of a variable path.</summary>
        bool GetPlatformInformationByVariablePath(string variablePath, string platformName, out string platformType, out string activeVariableDescriptionName, out bool isMPChildSystem, out string mpChildPlatformName);
        /// <summary>Whether a platform is a child of a multiprocessor platform.</summary>
        bool IsPlatformMPChildSystem(string platformName, out string parentPlatformName);
        /// <summary>The child platforms of a multiprocessor platform.</summary>
        List<string> GetMPChildPlatforms(string mpPlatformName);
    }
    #endregion

    /// <summary>The view of a signal description set (only its type is used).</summary>
    public class SignalDescriptionSetControl
    {
    }

    /// <summary>Forwards generator changes of the stimulus events to the adapter.</summary>
    public class STAHelper
    {
        private STAHelper()
        {
        }

        /// <summary>The one helper.</summary>
        public static STAHelper Instance { get; } = new STAHelper();

        /// <summary>Raised when a signal generator changed.</summary>
        public event ElementChangedEventHandler<ISignalGenerator> OnSTASignalGeneratorChanged;

        /// <summary>Drops the subscribers when the views shut down.</summary>
        internal void ShutDown()
        {
            OnSTASignalGeneratorChanged = null;
        }

        /// <summary>Raises OnSTASignalGeneratorChanged.</summary>
        internal void Forward(ISignalGenerator generator, string info)
        {
            OnSTASignalGeneratorChanged?.Invoke(generator, info);
        }
    }

    /// <summary>Holds what the views share: adapter, stimulus access and events, active view.</summary>
    public class ViewController
    {
        private IStimulusEvents stimulusEvents;

        private ViewController()
        {
        }

        /// <summary>The one controller.</summary>
        public static ViewController Instance { get; } = new ViewController();

        /// <summary>Raised with the generator as sender when a mapping procedure ends.</summary>
        public event EventHandler OnEndMappingProcedure;

        #region Properties
        /// <summary>The adapter services.</summary>
        public IAdapter Adapter { get; set; }

        /// <summary>The stimulus access.</summary>
        public IStimulusAccess StimulusAccess { get; set; }

        /// <summary>The stimulus events; generator changes are forwarded through STAHelper.</summary>
        public IStimulusEvents StimulusEvents
        {
            get { return stimulusEvents; }
            set
            {
                if (stimulusEvents != null)
                {
                    stimulusEvents.OnSignalGeneratorChanged -= STAHelper.Instance.Forward;
                }
                stimulusEvents = value;
                if (stimulusEvents != null)
                {
                    stimulusEvents.OnSignalGeneratorChanged += STAHelper.Instance.Forward;
                }
            }
        }

        /// <summary>The active view.</summary>
        public SignalDescriptionSetControl ActiveView { get; set; }

        /// <summary>How often SendUpdateMappingEvent was called.</summary>
        public int UpdateMappingEventCount { get; private set; }
        #endregion

        #region Methods
        /// <summary>Raises OnEndMappingProcedure with the generator as sender.</summary>
        public void RaiseEndMappingProcedure(object generator)
        {
            OnEndMappingProcedure?.Invoke(generator, EventArgs.Empty);
        }

        /// <summary>Tells the views that the mappings changed.</summary>
        public void SendUpdateMappingEvent()
        {
            UpdateMappingEventCount++;
            Console.WriteLine("ViewController: mappings updated");
        }

        /// <summary>Drops the active view and the helper's subscribers; the adapter stays, as the controller hands it over only once.</summary>
        public void ShutDown()
        {
            ActiveView = null;
            STAHelper.Instance.ShutDown();
        }
        #endregion
    }

    /// <summary>Writes the messages to the console and keeps them.</summary>
    public class MessageAdapter
    {
        private MessageAdapter()
        {
        }

        /// <summary>The one message adapter.</summary>
        public static MessageAdapter Instance { get; } = new MessageAdapter();

        /// <summary>Every line written, in order.</summary>
        public List<string> Lines { get; } = new List<string>();

        /// <summary>The message objects sent, in order.</summary>
        public List<MessageBase> Messages { get; } = new List<MessageBase>();

        #region Send
        /// <summary>Writes an internal error.</summary>
        public void SendInternalError(string text)
        {
            Write("Internal error", "", text);
        }

        /// <summary>Writes an internal error with its code.</summary>
        public void SendInternalError(string code, string text)
        {
            Write("Internal error", code, text);
        }

        /// <summary>Writes a message.</summary>
        public void SendMessage(MessageBase message)
        {
            lock (Lines)
            {
                Messages.Add(message);
            }
            Write(message.Severity, message.Code, message.Text);
        }

        /// <summary>Writes a message and reads the answer (y/n/c) from standard input; end of input answers cancel.</summary>
        public DialogResultCode SendMessageDialog(MessageBase message)
        {
            SendMessage(message);
            while (true)
            {
                Console.Write("Answer y (yes), n (no) or c (cancel): ");
                string answer = Console.In.ReadLine();
                switch (answer?.Trim().ToLowerInvariant())
                {
                    case "y":
                    case "yes":
                        return DialogResultCode.RESULT_YES;
                    case "n":
                    case "no":
                        return DialogResultCode.RESULT_NO;
                    case null:
                    case "c":
                    case "cancel":
                        return DialogResultCode.RESULT_CANCEL;
                }
            }
        }

        /// <summary>Writes an error to the log.</summary>
        public void SendLogError(string text)
        {
            Write("Log error", "", text);
        }

        /// <summary>Writes a stimulus error.</summary>
        public void SendStimulusError(StimulusException exception, bool showDialog)
        {
            SendStimulusError(exception, null, showDialog);
        }

        /// <summary>Writes a stimulus error after a text.</summary>
        public void SendStimulusError(StimulusException exception, string text, bool showDialog)
        {
            string message = exception.InnerException == null ? exception.Message : exception.Message + " " + exception.InnerException.Message;
            Write("Error", exception.Code.ToString(), string.IsNullOrEmpty(text) ? message : text + " " + message);
        }

        /// <summary>Records the line and writes it to the console.</summary>
        private void Write(string severity, string code, string text)
        {
            string line = severity + " " + code + ": " + text;
            lock (Lines)
            {
                Lines.Add(line);
            }
            Console.WriteLine(line);
        }
        #endregion
    }

    /// <summary>The element the views show.</summary>
    public class CurrentContext
    {
        private CurrentContext()
        {
        }

        /// <summary>The one context.</summary>
        public static CurrentContext Instance { get; } = new CurrentContext();

        /// <summary>Shows the set in the property grid.</summary>
        public void SelectSignalDescriptionSet(IDSSignalDescriptionSet set)
        {
            ViewController.Instance.Adapter.Properties.SelectObjects(new object[] { set });
        }

        /// <summary>Shows the generator in the property grid.</summary>
        public void SelectSignalGenerator(IDSSignalGenerator generator)
        {
            ViewController.Instance.Adapter.Properties.SelectObjects(new object[] { generator });
        }
    }

    /// <summary>Helpers of the views.</summary>
    public static class ViewHelper
    {
        /// <summary>A signal name not yet in the set.</summary>
        public static string GenerateNewSignalName(IDSSignalDescriptionSet set)
        {
            return GenerateNewSignalName(set, "Signal", null);
        }

        /// <summary>The base name followed by the first number that no other signal of the set uses.</summary>
        public static string GenerateNewSignalName(IDSSignalDescriptionSet set, string baseName, IDSSignalDescription signal)
        {
            for (int i = 1; ; i++)
            {
                string name = baseName + "_" + i;
                if (!set.Contains(name) || set.GetByName(name) == signal)
                {
                    return name;
                }
            }
        }
    }
}
