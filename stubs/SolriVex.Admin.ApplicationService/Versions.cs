// Stand-in for the SolriVex Admin Service (a Windows service of the maker that can't be had here): the remoting
// object that ClientStartup asks for the application services of a group. Not the maker's code.
using System;
using System.IO;
using SolriVex.Admin.ApplicationService.Exception;
using SolriVex.Common;

namespace SolriVex.Admin.ApplicationService;

public class Versions : MarshalByRefObject
{
    /// <summary>
    /// Refuses a client whose major.minor version is not the service's own.
    /// </summary>
    public void CheckVersions(string appVersion, string productVersion)
    {
        Version serviceVersion = typeof(Versions).Assembly.GetName().Version;
        Version clientVersion = new Version(appVersion);
        if (clientVersion.Major != serviceVersion.Major || clientVersion.Minor != serviceVersion.Minor)
        {
            throw new ServiceException($"Client version {appVersion} (product {productVersion}) does not match the Admin Service version {serviceVersion}.");
        }
    }

    /// <summary>
    /// The application services of the group, from the group's file (&lt;group&gt;.xml) beside the service.
    /// </summary>
    public SolriVexClient GetGroupsDataSet(string group)
    {
        string groupFile = Path.Combine(Path.GetDirectoryName(typeof(Versions).Assembly.Location), group + ".xml");
        if (!File.Exists(groupFile))
        {
            throw new ServiceException($"Unknown group '{group}'.");
        }

        SolriVexClient groups = new SolriVexClient();
        groups.ReadXml(groupFile);
        return groups;
    }
}
