using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SolriVex.ClientStartup.Tests;

/// <summary>
/// The Admin Service stand-in, running for the tests that open the logon form. SolriVex.Location.Config is placed
/// beside ClientStartup.exe as /copy would, and the user's folders point at a folder of the tests' own.
/// </summary>
public sealed class AdminService : IDisposable
{
    private readonly Process _host;

    public AdminService()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        File.Copy(Path.Combine(folder, "SolriVex.Location.Orig.Config"), Path.Combine(folder, "SolriVex.Location.Config"), true);
        string userFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        Environment.SetEnvironmentVariable("APPDATA", userFolder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", userFolder);
        _host = Process.Start(new ProcessStartInfo(Path.Combine(folder, "SolriVex.WindowsService.exe")) { UseShellExecute = false });
        WaitFor(() =>
        {
            try
            {
                using (new TcpClient("localhost", 8085))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        });
    }

    public void Dispose()
    {
        _host.Kill();
    }

    /// <summary>
    /// Waits up to 20 seconds for the condition, for what another process does.
    /// </summary>
    public static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
        {
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// Runs the body in an AppDomain of its own, since the form registers its remoting channel once per domain.
    /// </summary>
    public static void InFreshDomain(CrossAppDomainDelegate body)
    {
        AppDomain domain = AppDomain.CreateDomain("logon form", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
            string failure = runner.Run(body);
            Xunit.Assert.True(failure == null, failure);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    /// <summary>
    /// Runs a body in its domain and hands back how it failed, as the test framework's exceptions don't cross domains.
    /// </summary>
    private sealed class Runner : MarshalByRefObject
    {
        public string Run(CrossAppDomainDelegate body)
        {
            try
            {
                body();
                return null;
            }
            catch (Exception failure)
            {
                return failure.ToString();
            }
        }
    }
}
