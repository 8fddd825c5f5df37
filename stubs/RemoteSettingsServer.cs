// Stand-in of the studio's remote settings server, not the server: it answers a model download with
// the key=value lines of the local file that the REMOTE_SETTINGS_FILE environment variable names,
// the same file for every model version; no file, no values.
using System;
using System.Collections.Generic;
using System.IO;

public static class RemoteSettingsServer
{
    public static Dictionary<string, string> Download(int modelVersion)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        string path = Environment.GetEnvironmentVariable("REMOTE_SETTINGS_FILE");
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return values;
        foreach (string line in File.ReadAllLines(path))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
                values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
        }
        return values;
    }
}
