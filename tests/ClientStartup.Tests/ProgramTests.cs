/*
 * Starts ClientStartup.exe as a separate process and checks its exit code for the /v switch and
 * the files it leaves for /copy and /u. The /copy test runs in a private copy of the build folder
 * without the location configs, so /copy must write them itself and /u must then delete them.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SolriVex.ClientStartup.Tests;

public class ProgramTests
{
    private static readonly string BuildFolder = AppDomain.CurrentDomain.BaseDirectory;

    private static Process Start(string folder, string argument)
    {
        return Process.Start(new ProcessStartInfo(Path.Combine(folder, "ClientStartup.exe"), argument) { UseShellExecute = false });
    }

    [Fact]
    public void VersionSwitchExitsZeroOnlyForItsOwnVersion()
    {
        Process same = Start(BuildFolder, "/v10.0.1956");
        Process other = Start(BuildFolder, "/v10.0.1");
        same.WaitForExit();
        other.WaitForExit();

        Assert.Equal(0, same.ExitCode);
        // The exit code is cast to sbyte, so 254 and -2 both compare as -2.
        Assert.Equal(-2, (sbyte)other.ExitCode);
    }

    [Fact]
    public void CopyWritesTheLocationConfigsAndUninstallDeletesThem()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        foreach (string file in Directory.GetFiles(BuildFolder))
        {
            // Location configs are left out so the ones /copy writes can be compared with the
            // shipped file.
            if (!Path.GetFileName(file).StartsWith("SolriVex.Location."))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
        }
        // Install.ini is expected in this folder, which the test creates beforehand.
        Directory.CreateDirectory(Path.Combine(folder, "PDFConverter"));
        string config = Path.Combine(folder, "SolriVex.Location.Config");
        string orig = Path.Combine(folder, "SolriVex.Location.Orig.Config");
        string installIni = Path.Combine(folder, "PDFConverter", "Install.ini");

        // Both end in the message box of the service step, which needs the Windows service manager: ended here.
        Process copy = Start(folder, "/copy");
        // Install.ini appearing is taken as the point where the file steps of /copy are done, so
        // the process is then killed.
        AdminService.WaitFor(() => File.Exists(installIni));
        copy.Kill();
        string shipped = File.ReadAllText(Path.Combine(BuildFolder, "SolriVex.Location.Orig.Config"));
        Assert.Equal(shipped, File.ReadAllText(config));
        Assert.Equal(shipped, File.ReadAllText(orig));
        // Install.ini must name this folder's PDFConverter path, ending with a backslash.
        Assert.Contains("Path=" + folder + @"\PDFConverter\", File.ReadAllText(installIni));

        Process uninstall = Start(folder, "/u");
        AdminService.WaitFor(() => !File.Exists(config) && !File.Exists(orig));
        uninstall.Kill();
        Assert.False(File.Exists(config) || File.Exists(orig));
    }
}
