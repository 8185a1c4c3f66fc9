using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// Settings kept in an INI file ([section] lines, then key=value lines; ';' starts a comment).
    /// Sections and keys ignore case. A missing file reads as empty; a write saves the file.
    /// </summary>
    public class IniConfig
    {
        private readonly string fileName;
        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniConfig(string fileName)
        {
            this.fileName = fileName;
            if (File.Exists(fileName))
            {
                Dictionary<string, string> section = null;
                foreach (string raw in File.ReadAllLines(fileName))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                        continue;
                    if (line[0] == '[' && line[line.Length - 1] == ']')
                    {
                        section = GetSection(line.Substring(1, line.Length - 2).Trim(), true);
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (section != null && eq > 0)
                        section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public string FileName
        {
            get { return fileName; }
        }

        private Dictionary<string, string> GetSection(string name, bool create)
        {
            Dictionary<string, string> section;
            if (!sections.TryGetValue(name, out section) && create)
            {
                section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections.Add(name, section);
            }
            return section;
        }

        public string ReadValue(string section, string key, string defaultValue)
        {
            lock (sections)
            {
                Dictionary<string, string> values = GetSection(section, false);
                string value;
                if (values != null && values.TryGetValue(key, out value))
                    return value;
                return defaultValue;
            }
        }

        /// <summary>
        /// "1"/"0" and "true"/"false" are read; anything else gives the default.
        /// </summary>
        public bool ReadBool(string section, string key, bool defaultValue)
        {
            string value = ReadValue(section, key, null);
            bool result;
            int number;
            if (bool.TryParse(value, out result))
                return result;
            if (int.TryParse(value, out number))
                return number != 0;
            return defaultValue;
        }

        public void WriteValue(string section, string key, string value)
        {
            lock (sections)
            {
                GetSection(section, true)[key] = value ?? string.Empty;
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, Dictionary<string, string>> s in sections)
                {
                    builder.Append('[').Append(s.Key).AppendLine("]");
                    foreach (KeyValuePair<string, string> v in s.Value)
                        builder.Append(v.Key).Append('=').AppendLine(v.Value);
                }
                string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
                Directory.CreateDirectory(directory);
                File.WriteAllText(fileName, builder.ToString());
            }
        }
    }
}
