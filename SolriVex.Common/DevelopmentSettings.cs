using System.Configuration;

namespace SolriVex.Common;

/// <summary>
/// Settings a developer puts in the running program's appSettings; null where a setting is absent or empty.
/// </summary>
public class DevelopmentSettings
{
    public string ClientStartupConfigPath => Read("ClientStartupConfigPath");

    public string ClientStartupClientExePath => Read("ClientStartupClientExePath");

    private static string Read(string name)
    {
        string value = ConfigurationManager.AppSettings[name];
        return string.IsNullOrEmpty(value) ? null : value;
    }
}
