using System;
using System.IO;

using HILAPI.torneTec.MAPort.Error;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// Helper class for files and directories i/o.
    /// </summary>
    internal class IOHelper
    {
        #region Public Methods

        /// <summary>
        /// Formats the given stimulus exception as string.
        /// </summary>
        /// <param name="ex">The exception to format.</param>
        /// <returns>The formated exception as string.</returns>
        public static string FormatStimulusException(StimulusException ex)
        {
            string exceptionDescription = "[StimulusException ";

            exceptionDescription += "ID: ";
            exceptionDescription += ex.Code;
            exceptionDescription += " Description: " + ex.CodeDescription;
            exceptionDescription += " VendorCode: " + ex.VendorCode;
            exceptionDescription += " VendorCodedescription: " + ex.VendorCodeDescription;

            if (ex.InnerException != null)
            {
                exceptionDescription += " Trace: ";
                exceptionDescription += ex.InnerException.ToString();
            }

            exceptionDescription += "]";

            return exceptionDescription;
        }

        /// <summary>
        /// Returns a unique file name by extending the given file name with a running number.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <param name="baseName">The name of the file without path and extension.</param>
        /// <param name="extension">The extension of the file.</param>
        /// <param name="newName">Out parameter: the new name the file should have.</param>
        /// <returns>The unique file name.</returns>
        public static string GetUniqueFileName(string path, string baseName, string extension, out string newName)
        {
            newName = baseName;

            // Only a backslash counts as an existing separator, matching Windows paths.
            if (!path.EndsWith("\\"))
            {
                path += Path.DirectorySeparatorChar;
            }
            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }

            // The plain name is used as is when free; numbering starts at 1 only on a collision.
            if (File.Exists(path + baseName + extension) == false)
            {
                return path + baseName + extension;
            }

            int i = 1;
            // The number is appended with no separator: "Sig" gives "Sig1", "Sig2", and so on.
            newName = baseName + i.ToString();
            string testName = path + newName + extension;

            while (File.Exists(testName) == true)
            {
                i++;
                newName = baseName + i.ToString();
                testName = path + newName + extension;

                // After 1000 tries, names become base_ticks, for example "Sig_638000000000000000".
                // The loop then tries a fresh tick value each time until one is free.
                if (i > 1000)
                {
                    newName = baseName + "_" + DateTime.Now.Ticks.ToString();
                    testName = path + newName + extension;
                }
            }

            return testName;
        }

        #endregion Public Methods
    }
}
