using System;
using System.IO;

namespace PrideNex
{
    /// <summary>
    /// Reads the settings of an ini file ("[section]" lines, then "key=value" lines). Section and
    /// key names match without regard to case, and the file is read again on each call.
    /// </summary>
    public class IniFile
    {
        private string fileName;

        public IniFile(string fileName)
        {
            this.fileName = fileName;
        }

        #region ReadString
        /// <summary>
        /// The trimmed value of key in section, or defaultValue when the file, the section or the
        /// key is missing.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            if (!File.Exists(fileName))
            {
                return defaultValue;
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return defaultValue;
        }
        #endregion
    }
}
