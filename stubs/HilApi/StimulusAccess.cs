// Stand-in for the stimulus access of the outside HIL API library: creates sets and generators,
// reads and writes their .sdf files and raises their change events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ASAM.HILAPI.Interfaces.Common.Signal;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus;
using HILAPI.torneTec.Common.Signal;
using HILAPI.torneTec.Extensions;
using HILAPI.torneTec.MAPort.Error;
using HILAPI.torneTec.Signal;

namespace HILAPI.torneTec.MAPort.Stimulus
{
    /// <summary>The stimulus access: element factory, file reader/writer and event source.</summary>
    public class StimulusAccess : IStimulusAccess, IStimulusEvents
    {
        #region events

        /// <summary>A set changed ("Name", "Signals").</summary>
        public event ObjectChangedEventHandler<ISignalDescriptionSet> OnSignalSetChanged;

        /// <summary>A generator changed ("Name", "Option", "Link", "RealTimeTesting", "RTTRemove" or a notified info).</summary>
        public event ObjectChangedEventHandler<ISignalGenerator> OnSignalGeneratorChanged;

        /// <summary>An info text.</summary>
        public event StimulusErrorEventHandler<string> OnStimulusInfo;

        /// <summary>A warning text.</summary>
        public event StimulusErrorEventHandler<string> OnStimulusWarning;

        /// <summary>Raises OnSignalSetChanged.</summary>
        internal void RaiseSetChanged(ISignalDescriptionSet set, string info) => OnSignalSetChanged?.Invoke(set, info);

        /// <summary>Raises OnSignalGeneratorChanged.</summary>
        internal void RaiseGeneratorChanged(ISignalGenerator generator, string info) => OnSignalGeneratorChanged?.Invoke(generator, info);

        /// <summary>Raises a generator change.</summary>
        public void NotifySignalGeneratorChanged(ISignalGenerator generator, string info) => RaiseGeneratorChanged(generator, info);

        #endregion

        #region elements

        /// <summary>Creates an empty set.</summary>
        public ISignalDescriptionSet CreateSignalDescriprionSet() => new SignalDescriptionSet(this, null);

        /// <summary>Creates an empty generator.</summary>
        public ISignalGenerator CreateSignalGenerator() => new SignalGenerator(this);

        /// <summary>Gets the mapping options of a generator.</summary>
        public IMappingOptions GetMappingOptions(ISignalGenerator generator) => ((SignalGenerator)generator).Settings;

        /// <summary>Gets the set that holds a signal.</summary>
        public IDSSignalDescriptionSet GetParentSet(ISignalDescription signal) => DataController.Instance.GetParentSet(signal);

        /// <summary>Gets the symbolic parameters of the signals: the stand-in's signals hold none.</summary>
        public List<string> GetAllLinkableSymbols(ISignalDescriptionSet set) => new List<string>();

        /// <summary>Copies the signals of source into target (clashing names made unique) and raises "Signals".</summary>
        public void AddSignalDescriptions(ISignalDescriptionSet source, ISignalDescriptionSet target)
        {
            SignalDescriptionSet to = (SignalDescriptionSet)target;
            foreach (IDSSignalDescription signal in source.Cast<IDSSignalDescription>().ToList())
            {
                SignalDescription copy = to.Insert(new SignalDescription { Name = signal.Name, Caption = signal.Caption, MappedVariable = signal.MappedVariable, MappedVariableID = signal.MappedVariableID });
                if (copy.Name != signal.Name)
                {
                    OnStimulusWarning?.Invoke("Signal '" + signal.Name + "' was added as '" + copy.Name + "'.");
                }
            }
            OnStimulusInfo?.Invoke(source.Count + " signal(s) added to '" + to.Name + "'.");
            RaiseSetChanged(to, "Signals");
        }

        #endregion

        #region files

        /// <summary>Loads a set file and names the set after the file.</summary>
        public ISignalDescriptionSet LoadSignalSetFromFile(string fileName, ref List<string> messages)
        {
            return Load(fileName, "SignalDescriptionSet", root =>
            {
                SignalDescriptionSet set = new SignalDescriptionSet(this, null);
                ReadSignals(root, set);
                set.Rename(Path.GetFileNameWithoutExtension(fileName));
                return set;
            });
        }

        /// <summary>Loads a generator file and names the generator after the file.</summary>
        public ISignalGenerator LoadSignalGeneratorFromFile(string fileName, ref List<string> messages)
        {
            return Load(fileName, "SignalGenerator", root =>
            {
                SignalGenerator generator = new SignalGenerator(this);
                ReadSignals(root.Element("SignalDescriptionSet"), generator.Set);
                foreach (XElement setting in root.Elements("Setting"))
                {
                    generator.Options.Values[(string)setting.Attribute("Name")] = (string)setting.Attribute("Value");
                }
                foreach (XElement assignment in root.Elements("Assignment"))
                {
                    ((Dictionary<string, string>)generator.Mapping).Add((string)assignment.Attribute("Symbol"), (string)assignment.Attribute("Path"));
                }
                generator.Set.Rename(Path.GetFileNameWithoutExtension(fileName));
                return generator;
            });
        }

        /// <summary>Names the set after the file and writes it.</summary>
        public bool SaveSignalDescriptionSet(ISignalDescriptionSet set, string fileName, ref List<string> messages)
        {
            SignalDescriptionSet s = (SignalDescriptionSet)set;
            s.Rename(Path.GetFileNameWithoutExtension(fileName));
            Write(fileName, SetElement(s));
            return true;
        }

        /// <summary>Names the generator after the file, writes it and its signals as &lt;folder&gt;/&lt;base&gt;/&lt;base&gt;.sti.</summary>
        public bool SaveSignalGenerator(ISignalGenerator generator, string fileName, ref List<string> messages)
        {
            SignalGenerator g = (SignalGenerator)generator;
            string baseName = Path.GetFileNameWithoutExtension(fileName);
            g.Set.Rename(baseName);
            Write(fileName, new XElement("SignalGenerator", SetElement(g.Set),
                g.Options.Values.Select(o => new XElement("Setting", new XAttribute("Name", o.Key), new XAttribute("Value", o.Value ?? ""))),
                g.Mapping.Select(a => new XElement("Assignment", new XAttribute("Symbol", a.Key), new XAttribute("Path", a.Value ?? "")))));
            Write(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), baseName, baseName + ".sti"),
                new XElement("Sequence", new XAttribute("Name", baseName), new XAttribute("Device", g.DeviceName),
                    g.Set.Cast<SignalDescription>().Select(s => new XElement("Signal", new XAttribute("Name", s.Name), new XAttribute("Caption", s.Caption ?? ""),
                        new XAttribute("Variable", g.Mapping.TryGetValue(s.Name, out string path) ? path : s.MappedVariableID ?? "")))));
            return true;
        }

        /// <summary>Reads a file of the given kind; a wrong kind or unreadable file throws StimulusException.</summary>
        private static T Load<T>(string fileName, string kind, Func<XElement, T> read)
        {
            try
            {
                XElement root = XDocument.Load(fileName).Root;
                if (root.Name != kind)
                {
                    throw new StimulusException("The file '" + fileName + "' holds no " + kind + ".", 2002);
                }
                return read(root);
            }
            catch (Exception ex) when (!(ex is StimulusException))
            {
                throw new StimulusException("The file '" + fileName + "' cannot be read.", 2001, ex);
            }
        }

        /// <summary>Writes an XML file, creating its folder; a failure throws StimulusException.</summary>
        private static void Write(string fileName, XElement root)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                root.Save(fileName);
            }
            catch (Exception ex)
            {
                throw new StimulusException("The file '" + fileName + "' cannot be written.", 2003, ex);
            }
        }

        /// <summary>Makes the XML element of a set.</summary>
        private static XElement SetElement(SignalDescriptionSet set)
        {
            return new XElement("SignalDescriptionSet", new XAttribute("Name", set.Name ?? ""),
                set.Cast<SignalDescription>().Select(s => new XElement("Signal", new XAttribute("Name", s.Name),
                    new XAttribute("Caption", s.Caption ?? ""), new XAttribute("MappedVariableID", s.MappedVariableID ?? ""))));
        }

        /// <summary>Appends the signals of a set element quietly.</summary>
        private static void ReadSignals(XElement element, SignalDescriptionSet set)
        {
            foreach (XElement s in element.Elements("Signal"))
            {
                set.Insert(new SignalDescription { Name = (string)s.Attribute("Name"), Caption = (string)s.Attribute("Caption") ?? "", MappedVariableID = (string)s.Attribute("MappedVariableID") ?? "" });
            }
        }

        #endregion
    }
}
