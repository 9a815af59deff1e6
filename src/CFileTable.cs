using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads "key=value" lines (spaces around either side are trimmed) into a table; lines without
/// '=' are skipped and a later key replaces an earlier one.
/// </summary>
public class CFileTable
{
    /// <summary>
    /// A missing file gives an empty table.
    /// </summary>
    public static Dictionary<string, string> getFileTableAtPath(string path)
    {
        if (!File.Exists(path))
        {
            return new Dictionary<string, string>();
        }
        using (StringReader reader = new StringReader(File.ReadAllText(path)))
        {
            return getFileTable(reader);
        }
    }

    public static Dictionary<string, string> getFileTable(StringReader reader)
    {
        Dictionary<string, string> table = new Dictionary<string, string>();
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            int pos = line.IndexOf('=');
            if (pos > 0)
            {
                table[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
        }
        return table;
    }
}
