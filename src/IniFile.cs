using System.Collections.Generic;
using System.IO;

/// <summary>
/// Settings in ini form: "[section]" lines and "key=value" lines; keys before the first section go
/// under the empty section name. Each open adds to what is held, a later file overriding the same
/// keys.
/// </summary>
public class IniFile
{
    private Dictionary<string, Dictionary<string, string>> m_dicSection = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// A missing file adds nothing.
    /// </summary>
    public void open(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader reader = new StreamReader(path))
        {
            open(reader);
        }
    }

    public void open(StreamReader reader)
    {
        string section = string.Empty;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            int pos = line.IndexOf('=');
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                section = line.Substring(1, line.Length - 2).Trim();
                getSectionToWrite(section);
            }
            else if (pos > 0)
            {
                setString(section, line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim());
            }
        }
    }

    public void clean()
    {
        m_dicSection.Clear();
    }

    public string getString(string section, string key, string defaultValue = "")
    {
        string value;
        if (m_dicSection.ContainsKey(section) && m_dicSection[section].TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public int getInt(string section, string key, int defaultValue)
    {
        int value;
        return int.TryParse(getString(section, key), out value) ? value : defaultValue;
    }

    /// <summary>
    /// An unknown section gives an empty table.
    /// </summary>
    public Dictionary<string, string> getSection(string section)
    {
        return m_dicSection.ContainsKey(section) ? m_dicSection[section] : new Dictionary<string, string>();
    }

    public void setString(string section, string key, string value)
    {
        getSectionToWrite(section)[key] = value;
    }

    /// <summary>
    /// Writes every section in the form open reads.
    /// </summary>
    public void save(string path)
    {
        using (StreamWriter writer = new StreamWriter(path))
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> section in m_dicSection)
            {
                writer.WriteLine("[" + section.Key + "]");
                foreach (KeyValuePair<string, string> kvp in section.Value)
                {
                    writer.WriteLine(kvp.Key + "=" + kvp.Value);
                }
            }
        }
    }

    private Dictionary<string, string> getSectionToWrite(string section)
    {
        if (!m_dicSection.ContainsKey(section))
        {
            m_dicSection.Add(section, new Dictionary<string, string>());
        }
        return m_dicSection[section];
    }
}
