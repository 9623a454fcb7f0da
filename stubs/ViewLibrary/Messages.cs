// Stand-in for the signal editor's message classes: each builds a short English text from its arguments.
namespace torneTec.SignalEditor.Messages
{
    /// <summary>A message with severity, code and text.</summary>
    public abstract class MessageBase
    {
        /// <summary>Keeps the code (the class name when null) and the text.</summary>
        protected MessageBase(string code, string text)
        {
            Code = code ?? GetType().Name;
            Text = text;
        }

        /// <summary>Error, Warning, Question or Info, from the class name's prefix.</summary>
        public string Severity
        {
            get
            {
                switch (GetType().Name[0])
                {
                    case 'E': return "Error";
                    case 'W': return "Warning";
                    case 'Q': return "Question";
                    default: return "Info";
                }
            }
        }

        /// <summary>The message code.</summary>
        public string Code { get; }

        /// <summary>The message text.</summary>
        public string Text { get; }

        /// <summary>The head alone, or head and detail when there is a detail.</summary>
        protected static string Join(string head, string detail)
        {
            return string.IsNullOrEmpty(detail) ? head : head + " " + detail;
        }
    }

    /// <summary>Signals could not be added to a signal generator.</summary>
    public class E_ADDSIGNALSTOGENERATORERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_ADDSIGNALSTOGENERATORERROR(string code, string text) : base(code, Join("The signals could not be added to the signal generator.", text))
        {
        }
    }

    /// <summary>An import failed.</summary>
    public class E_IMPORTERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_IMPORTERROR(string code, string text) : base(code, Join("The import failed.", text))
        {
        }
    }

    /// <summary>Loading a file failed.</summary>
    public class E_LOADERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_LOADERROR(string code, string text) : base(code, Join("Loading failed.", text))
        {
        }
    }

    /// <summary>A new element could not be created.</summary>
    public class E_NEWELEMENTERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_NEWELEMENTERROR(string code, string text) : base(code, Join("The new element could not be created.", text))
        {
        }
    }

    /// <summary>A dropped variable has no measured data.</summary>
    public class E_NOMEASUREMENT : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_NOMEASUREMENT() : base(null, "The dropped variable has no measured data.")
        {
        }
    }

    /// <summary>Pausing a signal generator failed.</summary>
    public class E_PAUSEFAILED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_PAUSEFAILED(string code, string text) : base(code, Join("Pausing the signal generator failed.", text))
        {
        }
    }

    /// <summary>Generating the real-time script failed.</summary>
    public class E_PYFILEGENERATEFAILED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_PYFILEGENERATEFAILED(string code, string text) : base(code, Join("Generating the real-time script failed.", text))
        {
        }
    }

    /// <summary>Removing an element failed.</summary>
    public class E_REMOVEERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_REMOVEERROR(string code, string text) : base(code, Join("Removing the element failed.", text))
        {
        }
    }

    /// <summary>Renaming an element failed.</summary>
    public class E_RENAMEERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_RENAMEERROR(string code, string text) : base(code, Join("Renaming the element failed.", text))
        {
        }
    }

    /// <summary>A signal generator stopped with an error.</summary>
    public class E_RTT_ERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_RTT_ERROR(string errorInfo, string name) : base(null, Join("Signal generator '" + name + "' stopped with an error.", errorInfo))
        {
        }
    }

    /// <summary>The real-time testing installation is not correct.</summary>
    public class E_RTT_INSTALLATION_INCORRECT : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_RTT_INSTALLATION_INCORRECT() : base(null, "The real-time testing installation is not correct.")
        {
        }
    }

    /// <summary>Saving an element failed.</summary>
    public class E_SAVEERROR : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_SAVEERROR(string code, string name, string text) : base(code, Join("Saving '" + name + "' failed.", text))
        {
        }
    }

    /// <summary>Starting a signal generator failed.</summary>
    public class E_STARTFAILED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_STARTFAILED(string code, string text) : base(code, Join("Starting the signal generator failed.", text))
        {
        }
    }

    /// <summary>Stopping a signal generator failed.</summary>
    public class E_STOPFAILED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public E_STOPFAILED(string code, string text) : base(code, Join("Stopping the signal generator failed.", text))
        {
        }
    }

    /// <summary>A signal generator is configured.</summary>
    public class I_RTT_CONFIGURED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_CONFIGURED(string name) : base(null, "Signal generator '" + name + "' is configured.")
        {
        }
    }

    /// <summary>A signal generator is downloaded.</summary>
    public class I_RTT_DOWNLOAD : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_DOWNLOAD(string name) : base(null, "Signal generator '" + name + "' is downloaded.")
        {
        }
    }

    /// <summary>A signal generator has finished.</summary>
    public class I_RTT_FINISHED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_FINISHED(string name) : base(null, "Signal generator '" + name + "' has finished.")
        {
        }
    }

    /// <summary>The real-time script of a signal generator is generated.</summary>
    public class I_RTT_GENERATION_FINISHED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_GENERATION_FINISHED(string name) : base(null, "The real-time script of '" + name + "' is generated.")
        {
        }
    }

    /// <summary>A signal generator is paused.</summary>
    public class I_RTT_PAUSED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_PAUSED(string name) : base(null, "Signal generator '" + name + "' is paused.")
        {
        }
    }

    /// <summary>A signal generator is running.</summary>
    public class I_RTT_RUNNING : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_RUNNING(string name) : base(null, "Signal generator '" + name + "' is running.")
        {
        }
    }

    /// <summary>A signal generator is stopped.</summary>
    public class I_RTT_STOPPED : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_RTT_STOPPED(string name) : base(null, "Signal generator '" + name + "' is stopped.")
        {
        }
    }

    /// <summary>A plain information.</summary>
    public class I_SIMPLE : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public I_SIMPLE(string text) : base(null, text)
        {
        }
    }

    /// <summary>Asks whether to save a changed element.</summary>
    public class Q_SAVECHANGES : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public Q_SAVECHANGES(string name) : base(null, "'" + name + "' has changed. Save the changes?")
        {
        }
    }

    /// <summary>A plain warning.</summary>
    public class W_SIMPLE : MessageBase
    {
        /// <summary>Builds the text from the arguments.</summary>
        public W_SIMPLE(string text) : base(null, text)
        {
        }
    }
}
