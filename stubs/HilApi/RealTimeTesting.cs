// Stand-in for the real-time testing (RTT) server, its tools and the script generator of the
// outside HIL API library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace HILAPI.torneTec.MAPort.Stimulus
{
    /// <summary>The RTT server and its tools.</summary>
    public class RTTController
    {
        /// <summary>The tools of the server.</summary>
        public enum RttTool
        {
            /// <summary>Turns a script into a sequence file.</summary>
            PythonTool = 0
        }

        /// <summary>The parameters of a tool call.</summary>
        public enum RttToolParameter
        {
            /// <summary>The script to convert.</summary>
            InputFileName = 0,
            /// <summary>The device.</summary>
            DeviceName = 1,
            /// <summary>The load type.</summary>
            LoadType = 2
        }

        #region state

        /// <summary>Gets the single instance.</summary>
        public static RTTController Instance { get; } = new RTTController();

        /// <summary>Gets whether the last installation check passed.</summary>
        public bool IsRTTInstallationCorrect { get; private set; }

        /// <summary>Gets whether the server runs.</summary>
        public bool IsServerRunning { get; private set; }

        /// <summary>Gets how often the server was shut down.</summary>
        public int ShutDownCount { get; private set; }

        /// <summary>Gets the generators whose sequence is on a device.</summary>
        public List<SignalGenerator> DownloadedGenerators { get; } = new List<SignalGenerator>();

        #endregion

        #region server

        /// <summary>Checks the installation: the stand-in's tools are built in, so the check marks it correct.</summary>
        public bool RttInstallationCheck()
        {
            IsRTTInstallationCorrect = true;
            Console.WriteLine("RTT: installation checked");
            return IsRTTInstallationCorrect;
        }

        /// <summary>Starts the server when the installation is correct; true when it runs.</summary>
        public bool StartRTTServer()
        {
            IsServerRunning = IsRTTInstallationCorrect;
            Console.WriteLine("RTT: server start, running: " + IsServerRunning);
            return IsServerRunning;
        }

        /// <summary>Checks the server version; only a running server answers.</summary>
        public bool CheckVersion() => IsServerRunning;

        /// <summary>Shuts the server down and counts it.</summary>
        public void ShutDownServer()
        {
            IsServerRunning = false;
            ShutDownCount++;
            Console.WriteLine("RTT: server shut down");
        }

        /// <summary>Removes every downloaded sequence: those generators fall back to None and raise "RTTRemove".</summary>
        public void RemoveAllSequences()
        {
            Console.WriteLine("RTT: removing " + DownloadedGenerators.Count + " sequence(s)");
            List<SignalGenerator> generators = new List<SignalGenerator>(DownloadedGenerators);
            DownloadedGenerators.Clear();
            foreach (SignalGenerator generator in generators)
            {
                generator.MoveTo(ASAM.HILAPI.Interfaces.MAPort.Stimulus.Enum.SignalGeneratorState.None, "RTTRemove");
            }
        }

        #endregion

        #region tools

        /// <summary>Gets the command line switch of a tool parameter.</summary>
        public string GetParameterDescription(RttToolParameter parameter)
        {
            switch (parameter)
            {
                case RttToolParameter.InputFileName:
                    return "--input";
                case RttToolParameter.DeviceName:
                    return "--device";
                default:
                    return "--load";
            }
        }

        /// <summary>Turns the script named after "--input" into a .bcg file beside it; result is its path or the error.</summary>
        public bool CallRttTool(RttTool tool, string arguments, ref string result)
        {
            Console.WriteLine("RTT: " + tool + " " + arguments);
            string key = GetParameterDescription(RttToolParameter.InputFileName) + " \"";
            int start = arguments.IndexOf(key);
            int end = start < 0 ? -1 : arguments.IndexOf('"', start += key.Length);
            string script = end < 0 ? "" : arguments.Substring(start, end - start);
            if (!IsServerRunning || !File.Exists(script))
            {
                result = IsServerRunning ? "The script '" + script + "' does not exist." : "The RTT server is not running.";
                return false;
            }
            result = Path.ChangeExtension(script, ".bcg");
            File.WriteAllText(result, "# sequence compiled from " + Path.GetFileName(script) + Environment.NewLine + File.ReadAllText(script));
            return true;
        }

        #endregion
    }

    /// <summary>Writes the Python script of a generator from its .sti signal file.</summary>
    public class RTScriptGenerator
    {
        private readonly string inputFileName;

        /// <summary>Creates the generator for a .sti file.</summary>
        public RTScriptGenerator(string inputFileName)
        {
            this.inputFileName = inputFileName;
        }

        /// <summary>Writes the .py script beside the .sti file and returns its path.</summary>
        public string Generate()
        {
            XElement root;
            try
            {
                root = XDocument.Load(inputFileName).Root;
            }
            catch (Exception ex)
            {
                throw new RTScriptGeneratorException("The signal file '" + inputFileName + "' cannot be read.", ex);
            }
            if (root.Name != "Sequence")
            {
                throw new RTScriptGeneratorException("The file '" + inputFileName + "' is no signal file.", null);
            }
            StringBuilder script = new StringBuilder();
            script.AppendLine("# real-time test sequence '" + (string)root.Attribute("Name") + "'");
            script.AppendLine("device = \"" + (string)root.Attribute("Device") + "\"");
            script.AppendLine("signals = [");
            foreach (XElement signal in root.Elements("Signal"))
            {
                script.AppendLine("    (\"" + (string)signal.Attribute("Name") + "\", \"" + (string)signal.Attribute("Variable") + "\"),");
            }
            script.AppendLine("]");
            string pyFile = Path.ChangeExtension(inputFileName, ".py");
            File.WriteAllText(pyFile, script.ToString());
            Console.WriteLine("RTT: script written: " + pyFile);
            return pyFile;
        }
    }

    /// <summary>Error of the script generator.</summary>
    public class RTScriptGeneratorException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public RTScriptGeneratorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
