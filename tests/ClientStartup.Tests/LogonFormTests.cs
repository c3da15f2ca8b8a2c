/*
 * Drives the logon form against the Admin Service that the AdminService fixture runs, each test
 * inside a fresh AppDomain. Private controls and btnOK_Click are reached through reflection, and a
 * launched client is observed through the arguments file it writes beside itself under
 * <product>\Versions\<version>. The tests cover the listed services, refused arguments and an
 * unreachable service, a current client started with an encrypted login key, a legacy client's
 * remoting config, and credentials restored by a second form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SolriVex.ClientStartup.Tests;

public class LogonFormTests : IClassFixture<AdminService>
{
    /// <summary>
    /// Reads a private instance field by name; a wrong name makes GetField return null and the call
    /// throw, and a field of another type fails the cast.
    /// </summary>
    private static T Control<T>(frmClientStartupLogon form, string name)
    {
        return (T)typeof(frmClientStartupLogon).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    /// <summary>
    /// Selects user authentication, fills name and password, then calls the OK handler directly
    /// with the form as sender, as a click would.
    /// </summary>
    private static void LogOn(frmClientStartupLogon form, string userName, string password)
    {
        Control<RadioButton>(form, "rbUserAuthentication").Checked = true;
        Control<TextBox>(form, "txtUsername").Text = userName;
        Control<TextBox>(form, "txtPassword").Text = password;
        typeof(frmClientStartupLogon).GetMethod("btnOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
    }

    /// <summary>
    /// The old record is deleted first so the wait can only see this start's file; the file holds
    /// the working directory and then the arguments, and if nothing appears within the 20-second
    /// wait, ReadAllLines throws.
    /// </summary>
    private static string[] RecordedArguments(string productName, string clientVersionNo, Action start)
    {
        string recorded = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, productName, "Versions", clientVersionNo, "SolriVex.Client.Arguments.txt");
        File.Delete(recorded);
        start();
        AdminService.WaitFor(() => File.Exists(recorded) && File.ReadAllLines(recorded).Length > 2);
        return File.ReadAllLines(recorded);
    }

    [Fact]
    public void ListsTheGroupsApplicationServices()
    {
        AdminService.InFreshDomain(() =>
        {
            frmClientStartupLogon form = new frmClientStartupLogon(new string[0]);

            ComboBox services = Control<ComboBox>(form, "comboBox1");
            Assert.Equal("SolriVex Client Startup/Logon 10.0.1956", form.Text);
            // The combo shows each service's name, while SelectedValue is checked against a
            // different value, so the value member is not the shown text.
            Assert.Equal(new[] { "Ledger (current client)", "Payroll (legacy client)" }, services.Items.Cast<object>().Select(services.GetItemText));
            Assert.Equal("Ledger Live", services.SelectedValue);
        });
    }

    [Fact]
    public void RefusesBadArgumentsAndAnUnreachableService()
    {
        AdminService.InFreshDomain(() =>
        {
            string unreachable = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".Location.Config");
            // A copy of the shipped location config whose admin URL points at port 1 instead of
            // 8085, so the form cannot reach the service.
            File.WriteAllText(unreachable, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolriVex.Location.Orig.Config")).Replace("tcp://localhost:8085", "tcp://localhost:1"));

            // Both argument lists are expected to fail with the usage message rather than reach
            // the service.
            Assert.StartsWith("Valid command line arguments", Assert.Throws<ApplicationStartupException>(() => new frmClientStartupLogon(new[] { "/group", "Default", "/configfile" })).Message);
            Assert.StartsWith("Valid command line arguments", Assert.Throws<ApplicationStartupException>(() => new frmClientStartupLogon(new[] { "/server", "Default" })).Message);
            Assert.Equal("Unable to connect to 'SolriVex Admin' service. Contact your System Administrator.", Assert.Throws<ApplicationStartupException>(() => new frmClientStartupLogon(new[] { "/configfile", unreachable })).Message);
        });
    }

    [Fact]
    public void OkStartsACurrentClientWithALoginKey()
    {
        AdminService.InFreshDomain(() =>
        {
            frmClientStartupLogon form = new frmClientStartupLogon(new string[0]);

            // Index 0 is the client's working directory, then eleven fixed arguments, then the
            // login key at index 12.
            string[] arguments = RecordedArguments("Ledger", "10.14.100.0", () => LogOn(form, "alice", "example_1234"));
            Assert.EndsWith("10.14.100.0", arguments[0]);
            Assert.Equal(new[] { "/url", "tcp://localhost:8086", "/adminurl", "tcp://localhost:8085", "/admingroup", "Default", "/servicename", "Ledger (current client)", "/username", "alice", "/loginkey" }, arguments.Skip(1).Take(11));
            // Unprotected at machine scope with the machine name as entropy, matching
            // ProtectLibrary.Encrypt; the text holds space-separated fields whose second is the
            // base64 password.
            byte[] loginKey = ProtectedData.Unprotect(Convert.FromBase64String(arguments[12]), Encoding.UTF8.GetBytes(Environment.MachineName), DataProtectionScope.LocalMachine);
            Assert.Equal("example_1234", Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(loginKey).Split(' ')[1])));
        });
    }

    [Fact]
    public void OkWritesALegacyClientsRemotingConfig()
    {
        AdminService.InFreshDomain(() =>
        {
            frmClientStartupLogon form = new frmClientStartupLogon(new string[0]);
            // Index 1 is the second listed service, Payroll (legacy client).
            Control<ComboBox>(form, "comboBox1").SelectedIndex = 1;
            string appData = Environment.GetEnvironmentVariable("APPDATA");

            string[] arguments = RecordedArguments("Payroll", "10.0.1500.0", () => LogOn(form, "alice", "example_1234"));
            // A legacy client gets a /remoting file under APPDATA and a /password switch in place
            // of /loginkey.
            Assert.Equal(new[] { "/remoting", appData + @"\SolriVex\Payroll\Payroll_Archive.config", "/username", "alice", "/password" }, arguments.Skip(1).Take(5));
            string config = File.ReadAllText(Path.Combine(appData, "SolriVex", "Payroll", "Payroll_Archive.config"));
            Assert.Contains("<client>", config);
            Assert.Contains("<wellknown type=\"SolriVex.Payroll.Ledgers, SolriVex.Payroll\" url=\"tcp://localhost:8087/Ledgers.rem\" />", config);
            // The written file lists client well-known types but declares no channel.
            Assert.DoesNotContain("<channel", config);
        });
    }

    [Fact]
    public void RemembersTheCredentialsOfAService()
    {
        // The first domain logs on as bob; the second builds a new form in a new domain, which
        // must restore bob's credentials from the cache.
        AdminService.InFreshDomain(() => RecordedArguments("Ledger", "10.14.100.0", () => LogOn(new frmClientStartupLogon(new string[0]), "bob", "secret")));
        AdminService.InFreshDomain(() =>
        {
            frmClientStartupLogon form = new frmClientStartupLogon(new string[0]);

            Assert.True(Control<RadioButton>(form, "rbUserAuthentication").Checked);
            Assert.Equal("bob", Control<TextBox>(form, "txtUsername").Text);
            Assert.Equal("secret", Control<TextBox>(form, "txtPassword").Text);
            Assert.True(Control<CheckBox>(form, "checkBoxRememberCredentials").Checked);
        });
    }
}
