/*
 * Runs a logon launcher. The constructor works out the admin service address and group from
 * location config files, command-line pairs or the SolriVex environment variable, registers
 * remoting client types, checks versions and binds the returned service list to the combo box.
 * Picking a service reloads cached credentials; OK stores them, builds credential arguments whose
 * form depends on the client version, starts the client executable and exits. Main instead handles
 * a single maintenance switch without showing the form. xmlPath and _adminGroup, set in the
 * constructor, are reused when launching.
 */
using SolriVex.Common;
using SolriVex.Common.ExtensionMethods;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;

namespace SolriVex.ClientStartup;

/// <summary>
/// Summary description for FormClientStartupLogon.
/// </summary>
public class frmClientStartupLogon : Form
{
    /// <summary>
    /// Shared logger passed to the debug log calls in btnOK_Click.
    /// </summary>
    private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Per-service credential store keyed by the combo box display text: loaded in
    /// comboBox1_SelectedValueChanged and written in btnOK_Click.
    /// </summary>
    private readonly CredentialCache _credentialCache = new CredentialCache();
    /// <summary>
    /// Group name used to fetch the service list from the admin service; set once in the
    /// constructor and forwarded to newer clients as /admingroup.
    /// </summary>
    private string _adminGroup;
    /// <summary>
    /// Options from the previous cache load, or null; the selection handler compares the text boxes
    /// against these to tell whether the user has edited them since they were filled in.
    /// </summary>
    private CredentialCache.CredentialOptions _lastLoadedCredentials;

    private Label lblUsername;
    private DevExpress.XtraEditors.TextEdit txtUsername;
    private GroupBox grpLine;
    private PictureBox picSolriVex;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private Container components = null;

    private DevExpress.XtraEditors.TextEdit txtPassword;
    private ComboBox comboBox1;
    private Label lblDatabase;
    private Label lblPassword;
    /// <summary>
    /// Service list returned by the admin service; its BusinessLayer table feeds the combo box and
    /// is searched again on OK by UniqueName.
    /// </summary>
    private SolriVexClient dsXmlConfig;
    /// <summary>
    /// Location config data; each ClientRecord row can move xmlPath and rename the config file, and
    /// the last row wins.
    /// </summary>
    private SolriVexLocation dsXmlLocation;
    private RadioButton rbWindowsAuthentication;
    private RadioButton rbUserAuthentication;
    private Button btnCancel;
    private Button btnOK;
    private Label lblCopyright;
    private GroupBox groupBox1;

    private string xmlPath;
    private CheckBox checkBoxRememberCredentials;
    private Label labelRememberCredentials;

    /// <summary>
    /// Every failure here is raised as ApplicationStartupException, which Main catches and shows
    /// before returning -1; the form never opens in that case.
    /// </summary>
    public frmClientStartupLogon(string[] inputArguments)
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();
        AssemblyName CurrentAssembly;
        string strMessage;
        string strConfigFileName, commandLineConfigFileName, commandLineGroupName;
        // The service pack check runs only when the runtime version string contains 1.1.4322; on
        // any other runtime it is skipped.
        if (System.Environment.Version.ToString().IndexOf("1.1.4322") > -1) //check if framework version is 1.1 SP1
        {
            try
            {
                // A missing registry key makes OpenSubKey return null and a missing SP value makes
                // GetValue return null, so either one fails with NullReferenceException; that, and
                // the explicit throw for an SP below 1, all end in the catch below.
                string s = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v1.1.4322").GetValue("SP").ToString();
                if (s == null || int.Parse(s) < 1)
                {

                    throw new NullReferenceException("Incorrect Service Pack Installed");
                }
            }
            catch (NullReferenceException)
            {
                throw new ApplicationStartupException("DOTNET V1.1 Service Pack 1 has not been installed." + Environment.NewLine + Environment.NewLine + "The Service Pack is available from www.microsoft.com or via www.vendor.example");
            }
        }
        // Get version info from the executing assembly
        CurrentAssembly = System.Reflection.AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        // Example: assembly version 10.0.2355.0 gives a title ending "10.0.2355"; a revision of 3
        // would extend it to "10.0.2355.3".
        strMessage = $@"SolriVex Client Startup/Logon {CurrentAssembly.Version.Major}.{CurrentAssembly.Version.Minor}.{CurrentAssembly.Version.Build}";
        if (CurrentAssembly.Version.Revision > 0)
        {
            strMessage += $".{CurrentAssembly.Version.Revision}";
        }
        Text = strMessage;

        LoadLogo();
        ShowCopyright("1990");

        // Default file name, kept only if no location row or command-line value replaces it.
        strConfigFileName = "SolriVex.Admin.ApplicationService.config";
        xmlPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        commandLineConfigFileName = "";
        dsXmlLocation = new SolriVexLocation();
        try
        {
            var devSettings = new SolriVex.Common.DevelopmentSettings();
            var ClientStartupConfigPath = devSettings.ClientStartupConfigPath;
            var defaultConfigFile = xmlPath + @"\SolriVex.Location.Config";
            // Only a null development setting falls back to SolriVex.Location.Config beside the
            // executable; the ?? operator does not treat an empty string as missing.
            var filePath = ClientStartupConfigPath ?? defaultConfigFile;

            dsXmlLocation.ReadXml(filePath);
            // Each row overwrites both values, so with several rows the last one wins; a
            // ConfigFileLocation of "." leaves xmlPath at the executable folder.
            foreach (SolriVexLocation.ClientRecordRow Row in dsXmlLocation.ClientRecord)
            {
                if (Row.ConfigFileLocation != ".")
                {
                    xmlPath = Row.ConfigFileLocation;
                }

                strConfigFileName = Row.SolriVexListConfigFileName;
            }
        }
        catch (Exception e)
        {
            throw new ApplicationStartupException("Unable to read config file:(1) " + xmlPath + @"\SolriVex.Location.Config" + Environment.NewLine + e.Message);
        }

        // Arguments are read as switch/value pairs, so an odd count is rejected here. Main sends a
        // single argument down its own path, so this code sees either no arguments or at least
        // two.
        if (inputArguments.Length % 2 != 0)
        {
            throw new ApplicationStartupException("Valid command line arguments are:\n ClientStartup [/configfile <filename>] [/group <groupname>]\n\n /configfile <name of config file(including path)> /v10.0.nnnn \n\t\tConfig file may be another Location.Config or a Admin.ApplicationService.Config\n\t\tThis may also be the URL to SolriVex Admin Service\n\n /group <name of group(used when talking to SolriVex Admin Service)>\n\n\n If  No command line arguments exist, program will search for 'SolriVex'\n\t\tEnvironment Variable. This provides another way to input /configfile\n\n /v10.0.nnnn  where nnnn = version no. eg: /v10.0.2355 (Returns errorlevel -2 if version is different)\n\n");
        }

        commandLineGroupName = "";
        if (inputArguments.Length != 0)
        {
            // Later pairs overwrite earlier ones; for example, two /group pairs keep the second
            // value.
            for (int i = 0; i < inputArguments.Length; i += 2)
            {
                switch (inputArguments[i])
                {
                    case "/configfile":
                        commandLineConfigFileName = inputArguments[i + 1];
                        break;
                    case "/group":
                        commandLineGroupName = inputArguments[i + 1];
                        break;
                    // Any other switch, including a /v version switch mixed with other arguments,
                    // ends startup with the usage text.
                    default:
                        throw new ApplicationStartupException("Valid command line arguments are:\n ClientStartup [/configfile <filename>] [/group <groupname>]\n\n /configfile <name of config file(including path)> \n\t\tConfig file may be another Location.Config or a Admin.ApplicationService.Config\n\t\tThis may also be the URL to SolriVex Admin Service\n\n /group <name of group(used when talking to SolriVex Admin Service)>\n\n\n If  No command line arguments exist, program will search for 'SolriVex'\n\t\tEnvironment Variable. This provides another way to input /configfile\n\n /v10.0.nnnn  where nnnn = version no. eg: /v10.0.2355 (Returns errorlevel -2 if version is different)\n\n");
                }
            }
        }
        else
        {
            // Only with no arguments at all does the SolriVex environment variable supply the
            // /configfile value.
            string EnvVar;
            EnvVar = Environment.GetEnvironmentVariable("SolriVex");
            if (EnvVar != null)
            {
                commandLineConfigFileName = EnvVar;
            }
        }

        // A value with a directory part is split into folder and file name. A bare value with no
        // directory is taken as a group name instead, overriding any /group value given.
        if (commandLineConfigFileName != "")
        {
            if (Path.GetDirectoryName(commandLineConfigFileName) != "")
            {
                string tmpXmlPath = Path.GetDirectoryName(commandLineConfigFileName);
                if (tmpXmlPath != null)
                {
                    string[] tmpSplitPath = tmpXmlPath.Split('\\');
                    if (tmpSplitPath.GetLength(0) > 1)
                    {
                        // When the second backslash-separated segment is empty, the folder is cut
                        // back to its first segment; for example, a folder text with a doubled
                        // separator such as a\\b splits into "a", "" and "b" and is reduced to
                        // "a".
                        if (tmpSplitPath[1] == "")
                        {
                            tmpXmlPath = tmpSplitPath[0];
                        }
                    }

                    // Folder and file name replace xmlPath and strConfigFileName only together,
                    // and only when the value has a file-name part.
                    if (Path.GetFileName(commandLineConfigFileName) != "")
                    {
                        string tmpstrConfigFileName = Path.GetFileName(commandLineConfigFileName);
                        if (tmpstrConfigFileName != null)
                        {
                            xmlPath = tmpXmlPath;
                            strConfigFileName = tmpstrConfigFileName;
                        }
                    }
                }
            }
            else
            {
                commandLineGroupName = commandLineConfigFileName;
            }
        }

        // A name containing ".Location.Config" (case-sensitive, with text before it) is a further
        // location file: it is read like the first one, and its last row again sets xmlPath and
        // the file name.
        if (strConfigFileName.IndexOf(".Location.Config") > 0)
        {
            dsXmlLocation = new SolriVexLocation();
            try
            {
                dsXmlLocation.ReadXml(xmlPath + "\\" + strConfigFileName);
                foreach (SolriVexLocation.ClientRecordRow Row in dsXmlLocation.ClientRecord)
                {
                    if (Row.ConfigFileLocation != ".")
                    {
                        xmlPath = Row.ConfigFileLocation;
                    }

                    strConfigFileName = Row.SolriVexListConfigFileName;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationStartupException("Unable to read config file:(2) " + xmlPath + @"\" + strConfigFileName + Environment.NewLine + e.Message);
            }
        }

        int intPosTCP, intPosHTTP, intPosSHTTP, intPos;
        intPosTCP = xmlPath.IndexOf(@"tcp://");
        intPosHTTP = xmlPath.IndexOf(@"http://");
        intPosSHTTP = xmlPath.IndexOf(@"https://");
        intPos = strConfigFileName.IndexOf(@".");
        if ((intPosTCP > -1) || (intPosHTTP > -1) || (intPosSHTTP > -1))
        {
            if (intPos == -1)
            {
                try
                {
                    string strFullFileName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    // Registers remoting client types listed in a config embedded in
                    // SolriVex.Admin.ApplicationService.dll beside the executable, pointed at
                    // xmlPath. Remoting only redirects new to a proxy for types registered
                    // beforehand, so this call has to come before any of those types is created.
                    GetEmbeddedFile(strFullFileName + @"\SolriVex.Admin.ApplicationService.dll", @"SolriVex.WindowsService.exe.Config", xmlPath);
                    string AppVersion = System.Reflection.AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetExecutingAssembly().Location).Version.ToString();
                    string ProductVersion = "10.0.1956";
                    // An explicit /group value overrides the group name taken from the config.
                    if (commandLineGroupName != "")
                    {
                        strConfigFileName = commandLineGroupName;
                    }

                    _adminGroup = strConfigFileName;
                    SolriVex.Admin.ApplicationService.Versions VersionsWebService = new SolriVex.Admin.ApplicationService.Versions();
                    // Any failure from the version check, as from GetGroupsDataSet, lands in the
                    // catches below and stops startup.
                    VersionsWebService.CheckVersions(AppVersion, ProductVersion);
                    dsXmlConfig = VersionsWebService.GetGroupsDataSet(strConfigFileName);

                    checkBoxRememberCredentials.Checked = true;
                    // DisplayMember and ValueMember are set before DataSource so the bound list
                    // uses them from the start: users see CommonName, while SelectedValue returns
                    // UniqueName.
                    comboBox1.DisplayMember = "CommonName";
                    comboBox1.ValueMember = "UniqueName";
                    comboBox1.DataSource = dsXmlConfig.BusinessLayer;
                }
                catch (RemotingException)
                {
                    throw new ApplicationStartupException("Unable to connect to 'SolriVex Admin' service. Contact your System Administrator.");
                }
                catch (Exception e)
                {
                    throw new ApplicationStartupException("Unable to get Group Info from Admin Service:" + Environment.NewLine + e.Message);
                }
            }
            else
            {
                // Reached when the address is a URL but the config name still contains a dot, so
                // no group name is known.
                throw new ApplicationStartupException("Could not determine address of Admin Service from config file: " + xmlPath + @"\" + strConfigFileName);
            }
        }
        else
        {
            // Reached when neither the location files nor the arguments produced a tcp, http or
            // https address.
            throw new ApplicationStartupException("Could not determine address of Admin Service from config file: " + xmlPath + @"\" + strConfigFileName);
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmClientStartupLogon));
        this.lblUsername = new System.Windows.Forms.Label();
        this.txtUsername = new DevExpress.XtraEditors.TextEdit();
        this.txtPassword = new DevExpress.XtraEditors.TextEdit();
        this.lblPassword = new System.Windows.Forms.Label();
        this.grpLine = new System.Windows.Forms.GroupBox();
        this.picSolriVex = new System.Windows.Forms.PictureBox();
        this.comboBox1 = new System.Windows.Forms.ComboBox();
        this.lblDatabase = new System.Windows.Forms.Label();
        this.rbWindowsAuthentication = new System.Windows.Forms.RadioButton();
        this.rbUserAuthentication = new System.Windows.Forms.RadioButton();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnOK = new System.Windows.Forms.Button();
        this.lblCopyright = new System.Windows.Forms.Label();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.checkBoxRememberCredentials = new System.Windows.Forms.CheckBox();
        this.labelRememberCredentials = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.txtUsername.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.picSolriVex)).BeginInit();
        this.SuspendLayout();
        // 
        // lblUsername
        // 
        this.lblUsername.Location = new System.Drawing.Point(64, 248);
        this.lblUsername.Name = "lblUsername";
        this.lblUsername.Size = new System.Drawing.Size(64, 23);
        this.lblUsername.TabIndex = 0;
        this.lblUsername.Text = "User name:";
        this.lblUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // txtUsername
        // 
        this.txtUsername.Location = new System.Drawing.Point(184, 248);
        this.txtUsername.Name = "txtUsername";
        this.txtUsername.Size = new System.Drawing.Size(200, 20);
        this.txtUsername.TabIndex = 4;
        this.txtUsername.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        // 
        // txtPassword
        // 
        this.txtPassword.Location = new System.Drawing.Point(184, 280);
        this.txtPassword.Name = "txtPassword";
        this.txtPassword.Properties.PasswordChar = '*';
        this.txtPassword.Size = new System.Drawing.Size(200, 20);
        this.txtPassword.TabIndex = 5;
        this.txtPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        // 
        // lblPassword
        // 
        this.lblPassword.Location = new System.Drawing.Point(64, 280);
        this.lblPassword.Name = "lblPassword";
        this.lblPassword.Size = new System.Drawing.Size(64, 23);
        this.lblPassword.TabIndex = 2;
        this.lblPassword.Text = "Password:";
        this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // grpLine
        // 
        this.grpLine.Location = new System.Drawing.Point(8, 347);
        this.grpLine.Name = "grpLine";
        this.grpLine.Size = new System.Drawing.Size(416, 8);
        this.grpLine.TabIndex = 4;
        this.grpLine.TabStop = false;
        // 
        // picSolriVex
        // 
        this.picSolriVex.BackColor = System.Drawing.SystemColors.Window;
        this.picSolriVex.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.picSolriVex.Image = global::SolriVex.ClientStartup.Properties.Resources.solrivex_login_logo;
        this.picSolriVex.Location = new System.Drawing.Point(8, 8);
        this.picSolriVex.Name = "picSolriVex";
        this.picSolriVex.Size = new System.Drawing.Size(132, 128);
        this.picSolriVex.TabIndex = 7;
        this.picSolriVex.TabStop = false;
        // 
        // comboBox1
        // 
        this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBox1.Location = new System.Drawing.Point(184, 160);
        this.comboBox1.Name = "comboBox1";
        this.comboBox1.Size = new System.Drawing.Size(216, 21);
        this.comboBox1.TabIndex = 1;
        this.comboBox1.SelectedValueChanged += new System.EventHandler(this.comboBox1_SelectedValueChanged);
        this.comboBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        // 
        // lblDatabase
        // 
        this.lblDatabase.Location = new System.Drawing.Point(40, 160);
        this.lblDatabase.Name = "lblDatabase";
        this.lblDatabase.Size = new System.Drawing.Size(136, 23);
        this.lblDatabase.TabIndex = 9;
        this.lblDatabase.Text = "Application Service Name";
        this.lblDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // rbWindowsAuthentication
        // 
        this.rbWindowsAuthentication.Location = new System.Drawing.Point(40, 192);
        this.rbWindowsAuthentication.Name = "rbWindowsAuthentication";
        this.rbWindowsAuthentication.Size = new System.Drawing.Size(144, 24);
        this.rbWindowsAuthentication.TabIndex = 2;
        this.rbWindowsAuthentication.Text = "Windows Authentication";
        this.rbWindowsAuthentication.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        this.rbWindowsAuthentication.CheckedChanged += new System.EventHandler(this.rbWindowsAuthentication_CheckedChanged);
        // 
        // rbUserAuthentication
        // 
        this.rbUserAuthentication.Checked = true;
        this.rbUserAuthentication.Location = new System.Drawing.Point(40, 216);
        this.rbUserAuthentication.Name = "rbUserAuthentication";
        this.rbUserAuthentication.Size = new System.Drawing.Size(144, 24);
        this.rbUserAuthentication.TabIndex = 3;
        this.rbUserAuthentication.TabStop = true;
        this.rbUserAuthentication.Text = "User Authentication";
        this.rbUserAuthentication.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        this.rbUserAuthentication.CheckedChanged += new System.EventHandler(this.rbUserAuthentication_CheckedChanged);
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnCancel.Location = new System.Drawing.Point(336, 363);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(80, 24);
        this.btnCancel.TabIndex = 11;
        this.btnCancel.Text = "&Cancel";
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.btnCancel.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        // 
        // btnOK
        // 
        this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnOK.Location = new System.Drawing.Point(248, 363);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(80, 24);
        this.btnOK.TabIndex = 10;
        this.btnOK.Text = "&OK";
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        this.btnOK.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Control_KeyUp);
        // 
        // lblCopyright
        // 
        this.lblCopyright.Location = new System.Drawing.Point(152, 18);
        this.lblCopyright.Name = "lblCopyright";
        this.lblCopyright.Size = new System.Drawing.Size(248, 88);
        this.lblCopyright.TabIndex = 12;
        // 
        // groupBox1
        // 
        this.groupBox1.Location = new System.Drawing.Point(9, 144);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(416, 8);
        this.groupBox1.TabIndex = 13;
        this.groupBox1.TabStop = false;
        // 
        // checkBoxRememberCredentials
        // 
        this.checkBoxRememberCredentials.AutoSize = true;
        this.checkBoxRememberCredentials.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.checkBoxRememberCredentials.Location = new System.Drawing.Point(184, 318);
        this.checkBoxRememberCredentials.Name = "checkBoxRememberCredentials";
        this.checkBoxRememberCredentials.Size = new System.Drawing.Size(15, 14);
        this.checkBoxRememberCredentials.TabIndex = 14;
        this.checkBoxRememberCredentials.UseVisualStyleBackColor = true;
        // 
        // labelRememberCredentials
        // 
        this.labelRememberCredentials.Location = new System.Drawing.Point(63, 314);
        this.labelRememberCredentials.Name = "labelRememberCredentials";
        this.labelRememberCredentials.Size = new System.Drawing.Size(121, 21);
        this.labelRememberCredentials.TabIndex = 15;
        this.labelRememberCredentials.Text = "Remember Password:";
        this.labelRememberCredentials.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // frmClientStartupLogon
        // 
        this.AcceptButton = this.btnOK;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(434, 398);
        this.Controls.Add(this.labelRememberCredentials);
        this.Controls.Add(this.checkBoxRememberCredentials);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.lblCopyright);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.rbUserAuthentication);
        this.Controls.Add(this.rbWindowsAuthentication);
        this.Controls.Add(this.lblDatabase);
        this.Controls.Add(this.comboBox1);
        this.Controls.Add(this.picSolriVex);
        this.Controls.Add(this.grpLine);
        this.Controls.Add(this.txtPassword);
        this.Controls.Add(this.lblPassword);
        this.Controls.Add(this.txtUsername);
        this.Controls.Add(this.lblUsername);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = SolriVex.ClientStartup.Properties.Resources.lm_WhiteOutlineIcon256x256;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmClientStartupLogon";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "SolriVex Client Startup/Logon";
        ((System.ComponentModel.ISupportInitialize)(this.txtUsername.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.picSolriVex)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion


    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static int Main(string[] args)
    {
        // Exit codes are 0 for success, -1 after showing an error box, and -2 when a /v version
        // switch does not match this build.
        try
        {
            // Exactly one argument selects a maintenance action that runs without the form; no
            // arguments, or two or more, start the logon form.
            if ((args.Length != 0) && (args.Length < 2))
            {
                try
                {
                    string sourceDirectory;
                    string strTmp;
                    string strVersions;
                    sourceDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    // Switches are compared lowercased, so /COPY and /U also match.
                    if (args[0].ToLower() == "/copy")
                    {
                        // /copy makes sure SolriVex.Location.Config exists, preferring a copy of
                        // the .Orig file and otherwise writing the embedded default; an existing
                        // config is never overwritten.
                        if (!File.Exists(sourceDirectory + "\\SolriVex.Location.Config"))
                        {
                            if (File.Exists(sourceDirectory + "\\SolriVex.Location.Orig.Config"))
                            {
                                File.Copy(sourceDirectory + "\\SolriVex.Location.Orig.Config", sourceDirectory + "\\SolriVex.Location.Config", false);
                            }
                            else
                            {
                                File.WriteAllText(sourceDirectory + "\\SolriVex.Location.Config", SolriVex.ClientStartup.Properties.Resources.SolriVex_Location_Orig);
                            }
                        }

                        // The .Orig file is also written from the embedded default if it is
                        // missing, so both files exist after /copy.
                        if (!File.Exists(sourceDirectory + "\\SolriVex.Location.Orig.Config"))
                        {
                            File.WriteAllText(sourceDirectory + "\\SolriVex.Location.Orig.Config", SolriVex.ClientStartup.Properties.Resources.SolriVex_Location_Orig);
                        }

                        if (Directory.Exists(sourceDirectory + "\\PDFConverter"))
                        {
                            if (File.Exists(sourceDirectory + "\\PDFConverter\\Install.ini"))
                            {
                                File.Delete(sourceDirectory + "\\PDFConverter\\Install.ini");
                            }

                            // Install.ini is always recreated with a single Parameters section
                            // whose Path points at the PDFConverter folder with a trailing
                            // backslash.
                            StreamWriter PDFConfigFile = new StreamWriter(sourceDirectory + @"\PDFConverter\Install.ini");
                            PDFConfigFile.WriteLine("[Parameters]");
                            PDFConfigFile.WriteLine(@"Path=" + sourceDirectory + @"\PDFConverter\");
                            PDFConfigFile.WriteLine("");
                            PDFConfigFile.Flush();
                            PDFConfigFile.Close();
                        }
                        // After the files are in place, the message broker service is reinstalled
                        // and started; its failures reach the catch below and give -1.
                        InstallService(@"SolriVexOutlookMessageBroker\\SolriVexOutlookMessageBroker.exe", "/I");
                    }
                    else if (args[0].ToLower() == "/u")
                    {
                        // /u deletes both location config files, then stops and uninstalls the
                        // broker service.
                        if (File.Exists(sourceDirectory + "\\SolriVex.Location.Config"))
                        {
                            File.Delete(sourceDirectory + "\\SolriVex.Location.Config");
                        }

                        if (File.Exists(Path.Combine(sourceDirectory, "SolriVex.Location.Orig.Config")))
                        {
                            File.Delete(Path.Combine(sourceDirectory, "SolriVex.Location.Orig.Config"));
                        }

                        InstallService(@"SolriVexOutlookMessageBroker\\SolriVexOutlookMessageBroker.exe", "/U");
                    }
                    else
                    {
                        strTmp = args[0].ToLower();
                        // A single argument starting with /v is compared with "/v" plus the
                        // assembly's Major.Minor.Build, so "/v10.0.2355" matches build 10.0.2355.x
                        // and returns 0, while any other value returns -2. A one-character
                        // argument makes Substring throw and returns -1. Other single arguments
                        // just return 0.
                        if (strTmp.Substring(0, 2) == "/v")
                        {
                            strVersions = "/v" + System.Reflection.AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetExecutingAssembly().Location).Version.Major.ToString() + "." + System.Reflection.AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetExecutingAssembly().Location).Version.Minor.ToString() + "." + System.Reflection.AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetExecutingAssembly().Location).Version.Build.ToString();

                            if (strTmp != strVersions)
                            {
                                Application.Exit();
                                return -2;
                            }
                        }
                    }

                    Application.Exit();
                    return 0;
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "ClientStartup 'Copy Config File'/'Uninstall' Exception.");
                    return -1;
                }
            }
            else
            {
                // Exceptions thrown by the constructor surface here before Run starts and are
                // handled by the typed catches below.
                Application.Run(new frmClientStartupLogon(args));
                return 0;
            }
        }
        catch (SolriVex.Admin.ApplicationService.Exception.ServiceException e)
        {
            MessageBox.Show(e.Message, "Service Exception.");
            return -1;
        }
        catch (ApplicationStartupException e)
        {
            MessageBox.Show(e.Message, "Application Startup Error.");
            return -1;
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "ClientStartup Error.");
            return -1;
        }
    }

    /// <summary>
    /// Works on the service named "SolriVex Outlook Message Broker". "/U" only uninstalls it; any
    /// other value uninstalls and then reinstalls and starts it. It always returns 1, and errors
    /// outside the ignored cases propagate to the caller.
    /// </summary>
    private static int InstallService(string strLMServiceDirectory, string strInstall)
    {
        System.Collections.IDictionary mySavedState = new System.Collections.Hashtable();
        // Passed to every AssemblyInstaller so that install and uninstall output goes to
        // ServiceInstall.log.
        string[] commandlines = { "/LogFile=ServiceInstall.log" };
        // Both the stop and start waits give up after 30 seconds; WaitForStatus then throws
        // System.ServiceProcess.TimeoutException, which is not caught here.
        System.TimeSpan mytimeout = new System.TimeSpan(0, 0, 30);
        if (strInstall == "/U") //user is after uninstall
        {
            try
            {
                // Reading Status raises InvalidOperationException when the service is not
                // installed, which is the case the catch below ignores.
                System.ServiceProcess.ServiceController sc = new ServiceController("SolriVex Outlook Message Broker");
                if (sc.Status.Equals(ServiceControllerStatus.Running))
                {
                    sc.Stop();
                }
                sc.WaitForStatus(ServiceControllerStatus.Stopped, mytimeout);
                AssemblyInstaller ai = new AssemblyInstaller(strLMServiceDirectory, commandlines);
                ai.Uninstall(mySavedState);
            }
            catch (System.InvalidOperationException)
            {
                //the service is not installed: there is nothing to uninstall
            }
            return 1;
        }
        else
        {
            //uninstall if it is already installed; nb: service may or may not be running at the time
            try
            {
                // Same stop-and-uninstall as the /U branch, so a reinstall never runs over an
                // existing registration; a missing service is ignored.
                System.ServiceProcess.ServiceController sc1 = new ServiceController("SolriVex Outlook Message Broker");

                if (sc1.Status.Equals(ServiceControllerStatus.Running))
                {
                    sc1.Stop();
                }
                sc1.WaitForStatus(ServiceControllerStatus.Stopped, mytimeout);

                AssemblyInstaller ai1 = new AssemblyInstaller(strLMServiceDirectory, commandlines);
                ai1.Uninstall(mySavedState);
                // A fresh dictionary means Install and Commit start from an empty saved state
                // rather than the one Uninstall filled.
                mySavedState = new System.Collections.Hashtable();
            }
            catch (System.InvalidOperationException)
            {

            }
            // Install and Commit have to share the same state dictionary.
            AssemblyInstaller ai = new AssemblyInstaller(strLMServiceDirectory, commandlines) { UseNewContext = true };
            ai.Install(mySavedState);
            ai.Commit(mySavedState);
            ServiceController sc = new ServiceController("SolriVex Outlook Message Broker");
            // The service is started only if it is stopped after installation; the code then waits
            // until it is Running.
            if (sc.Status.Equals(ServiceControllerStatus.Stopped))
            {
                sc.Start();
            }
            sc.WaitForStatus(ServiceControllerStatus.Running, mytimeout);
            return 1;
        }
    }

    /// <summary>
    /// Starts filename inside exepath, with exepath as the working directory and the two argument
    /// strings joined by a space, then ends this form's message loop. Any start failure becomes an
    /// ApplicationStartupException whose text includes the base arguments but not
    /// strAuthentication.
    /// </summary>
    private static void StartIt(string exepath, string filename, string arguments, string strAuthentication)
    {
        string strArguments;
        strArguments = arguments + " " + strAuthentication;
        try
        {
            ProcessStartInfo oProcInfo;
            oProcInfo = new ProcessStartInfo(exepath + "\\" + filename, strArguments);
            oProcInfo.WorkingDirectory = exepath;
            System.Diagnostics.Process.Start(oProcInfo);
            Application.Exit();
        }
        catch
        {
            throw new ApplicationStartupException("****Failed to start process at:  " + exepath + "\\" + filename + "\n\r with arguments = " + arguments);
        }
    }

    /// <summary>
    /// Shows a single year when firstYear is the current year, otherwise a range from firstYear to
    /// the current year, followed by the company line and a warning paragraph.
    /// </summary>
    private void ShowCopyright(string firstYear)
    {
        string strDateRange = "";
        if (firstYear != DateTime.Today.Year.ToString())
        {
            strDateRange = "Copyright © " + firstYear + "-" + DateTime.Today.Year.ToString();
        }
        else
        {
            strDateRange = "Copyright © " + firstYear;
        }

        string strCopyrightWarning = "\n\nWarning: This computer program is protected by copyright law. Unauthorised reproduction or distribution of this program or any portion of it may result in severe civil and criminal penalties.";

        strDateRange = $"{strDateRange} SolriVex Pty Ltd. All rights reserved. {strCopyrightWarning}";
        lblCopyright.Text = strDateRange;
    }

    private void rbWindowsAuthentication_CheckedChanged(object sender, EventArgs e)
    {
        UpdateControlsEnabledStates();
    }

    private void rbUserAuthentication_CheckedChanged(object sender, EventArgs e)
    {
        UpdateControlsEnabledStates();
    }

    /// <summary>
    /// Windows authentication disables the user name, password and remember boxes, and the other
    /// choice enables them. Both radio handlers call this, so it runs again whenever either button
    /// changes.
    /// </summary>
    private void UpdateControlsEnabledStates()
    {
        if (rbWindowsAuthentication.Checked)
        {
            txtUsername.Enabled = false;
            txtPassword.Enabled = false;
            checkBoxRememberCredentials.Enabled = false;
        }
        else
        {
            txtUsername.Enabled = true;
            txtPassword.Enabled = true;
            checkBoxRememberCredentials.Enabled = true;
        }
    }

    /// <summary>
    /// Loads the logo bitmap from the Properties resources of the calling assembly. On failure, the
    /// error lists that assembly's manifest resource names in sorted order to show what is present.
    /// </summary>
    private void LoadLogo()
    {
        try
        {
            System.Resources.ResourceManager rManager = new System.Resources.ResourceManager("SolriVex.ClientStartup.Properties.Resources", System.Reflection.Assembly.GetCallingAssembly());
            System.Drawing.Bitmap b = (System.Drawing.Bitmap)rManager.GetObject("solrivex_login_logo");
            picSolriVex.Image = b;
        }
        catch (Exception e)
        {
            string[] tmpEmbeddedFiles = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceNames();
            Array.Sort(tmpEmbeddedFiles);
            string tmpStrMessage = "";

            foreach (string Filename in tmpEmbeddedFiles)
            {
                tmpStrMessage += "\n" + Filename;
            }
            throw new ApplicationStartupException("Unable to locate SolriVex.ClientStartup.SolriVex.Resources within " + System.Reflection.Assembly.GetCallingAssembly().GetName() + ".\n\nThis assembly contains the following embedded files:" + tmpStrMessage + "\n\nProduced error: " + e.Message);
        }
    }

    /// <summary>
    /// UTF-8 encodes the text, hashes it with SHA-1 and returns the 20 hash bytes as 40 uppercase
    /// hex characters, two per byte; for example, bytes 0x0A and 0xFF become "0AFF".
    /// </summary>
    private string HashPasswordForStoringInConfigFile(string password)
    {
        var passwordBytes = Encoding.UTF8.GetBytes(password);
        byte[] hashedPasswordBytes = System.Security.Cryptography.SHA1.Create().ComputeHash(passwordBytes);

        var hashedPasswordForStoringInConfigFile = "";
        for (int i = 0; i < hashedPasswordBytes.Length; i++)
        {
            hashedPasswordForStoringInConfigFile += hashedPasswordBytes[i].ToString("x2").ToUpperInvariant();
        }
        return hashedPasswordForStoringInConfigFile;
    }
    /// <summary>
    /// With nothing selected, the form simply closes with OK and launches nothing. Otherwise every
    /// BusinessLayer row whose UniqueName equals the selected value is launched, and errors are
    /// shown while the form stays open.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
        try
        {
            if (comboBox1.SelectedIndex == -1)
            {
                this.ExitApplication(DialogResult.OK);
                return;
            }
            // SelectedValue is UniqueName and Text is CommonName, from the bindings set in the
            // constructor; the credential cache is keyed by the display text.
            string Business = comboBox1.SelectedValue.ToString();
            string BusinessName = comboBox1.Text;
            string hashedPasswordForStoringInConfigFile = string.Empty;
            foreach (SolriVexClient.BusinessLayerRow Row in dsXmlConfig.BusinessLayer)
            {
                if (Row.UniqueName == Business)
                {
                    //Set the client startup path
                    string strDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                    //Original code blindly assumes that the client startup is located beside the SolriVex folder; Note that this is NOT true in some scenarios such as running client startup from the command line (mainly developers); This code adds the ability to use a dev setting to set the full client startup path;
                    string strClientPath = string.Format("{0}\\{1}\\Versions\\{2}", strDirectory, Row.ProductName, Row.ClientVersionNo);
                    // A non-empty development setting replaces the computed folder, which
                    // otherwise has the form <exe folder>\ProductName\Versions\ClientVersionNo.
                    var clientPath = new SolriVex.Common.DevelopmentSettings().ClientStartupClientExePath;
                    if (clientPath.IsNotNullOrEmpty())
                    {
                        strClientPath = clientPath;
                    }

                    if (!File.Exists(strClientPath + @"\" + Row.ClientExecutableName))
                    {
                        String[] tmpSplit;
                        tmpSplit = strClientPath.Split('\\');
                        throw new ApplicationStartupException("You need to install '" + tmpSplit[tmpSplit.Length - 3] + " Client v" + tmpSplit[tmpSplit.Length - 1] + "' on this machine.");
                    }
                    try
                    {
                        // Credentials are cached before launch whatever the authentication mode; a
                        // failed update is only logged and does not stop the launch.
                        _credentialCache.Update(BusinessName, rbWindowsAuthentication.Checked, checkBoxRememberCredentials.Checked, txtUsername.Text, txtPassword.Text);
                        SolriVex.LogProvider.LMLogger.WriteDebugLog($"Credential Cache updated for {Business}; WindowsAuthentication: {rbWindowsAuthentication.Checked}; UserName: {txtUsername.Text}", _logger);
                    }
                    catch
                    {
                        SolriVex.LogProvider.LMLogger.WriteDebugLog($"Credential Cache update failed for {Business}; WindowsAuthentication: {rbWindowsAuthentication.Checked}; UserName: {txtUsername.Text}", _logger);
                    }

                    string strUsername, arguments, clearTextPassword;
                    strUsername = "";
                    arguments = "";
                    clearTextPassword = string.Empty;
                    // With Windows authentication, strUsername, clearTextPassword, the hash and
                    // arguments all stay empty.
                    if (rbUserAuthentication.Checked)
                    {
                        strUsername = txtUsername.Text.Trim();
                        clearTextPassword = txtPassword.Text;
                        // Passwords longer than 128 characters are cut to the first 128 before
                        // hashing and encoding.
                        if (clearTextPassword.Length > 128)
                        {
                            clearTextPassword = clearTextPassword.Substring(0, 128);
                        }

                        //Hash the password using the same method for storing valid username/hashed-password credentials in the configuration file so we can match the password for validation
                        hashedPasswordForStoringInConfigFile = this.HashPasswordForStoringInConfigFile(strUsername.ToUpper() + clearTextPassword.Trim());
                        // The hashed text is the uppercased user name followed by the trimmed
                        // password; for example, user "user" with password "pw " hashes "USERpw".
                        // Double quotes inside the user name are backslash-escaped so the quoted
                        // argument stays intact.
                        arguments = "/username \"" + strUsername.Replace("\"", "\\\"") + "\" /password \"" + hashedPasswordForStoringInConfigFile + "\"";
                    }

                    // Branches are tested from newest to oldest, so each client version takes the
                    // first threshold it exceeds in its first three parts. Above 10.13.383 it gets
                    // an encrypted login key from the encoded password; above 10.9.225, one built
                    // from the hash; above 10.2.3169, the hash in /password plus admin details;
                    // above 10.0.1749, only /url; anything older gets a written remoting file.
                    if (LargerThan(Row.ClientVersionNo, "10.13.383.0"))
                    {
                        var store = SolriVex.Protect.ProtectLibrary.Store.DataProtection;
                        var protect = new SolriVex.Protect.ProtectLibrary(store);
                        //Clear text password and encode as example_1234 becomes ZXh
                        clearTextPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(clearTextPassword));
                        // The encrypted payload is a local yyyyMMddHHmmss timestamp, a space and
                        // the Base64 password, passed to Encrypt together with the machine name;
                        // it replaces the /password argument built above.
                        string strEncodedData = protect.Encrypt(DateTime.Now.ToString("yyyyMMddHHmmss") + " " + clearTextPassword, System.Environment.MachineName);
                        arguments = "/username \"" + strUsername.Replace("\"", "\\\"") + "\" /loginkey \"" + strEncodedData + "\"";
                        StartIt(strClientPath, Row.ClientExecutableName, "/url \"" + Row.ClientURL + "\" /adminurl \"" + xmlPath + "\" /admingroup \"" + _adminGroup + "\" /servicename \"" + Row.CommonName + "\"", arguments);
                    }
                    else if (LargerThan(Row.ClientVersionNo, "10.9.225.0"))
                    {
                        var store = SolriVex.Protect.ProtectLibrary.Store.DataProtection;
                        var protect = new SolriVex.Protect.ProtectLibrary(store);
                        // Same login key format as above, but carrying the SHA-1 hex hash instead
                        // of the encoded clear text.
                        string strEncodedData = protect.Encrypt(DateTime.Now.ToString("yyyyMMddHHmmss") + " " + hashedPasswordForStoringInConfigFile, System.Environment.MachineName);
                        arguments = "/username \"" + strUsername.Replace("\"", "\\\"") + "\" /loginkey \"" + strEncodedData + "\"";
                        StartIt(strClientPath, Row.ClientExecutableName, "/url \"" + Row.ClientURL + "\" /adminurl \"" + xmlPath + "\" /admingroup \"" + _adminGroup + "\" /servicename \"" + Row.CommonName + "\"", arguments);

                    }
                    else if (LargerThan(Row.ClientVersionNo, "10.2.3169.0"))
                    {
                        // The hash is passed in the arguments built above, with the admin address,
                        // group and service name added.
                        StartIt(strClientPath, Row.ClientExecutableName, "/url \"" + Row.ClientURL + "\" /adminurl \"" + xmlPath + "\" /admingroup \"" + _adminGroup + "\" /servicename \"" + Row.CommonName + "\"",
                                arguments);
                    }
                    else if (LargerThan(Row.ClientVersionNo, "10.0.1749.0"))
                    {
                        // Clients in this range receive only the service URL and the credential
                        // arguments.
                        StartIt(strClientPath, Row.ClientExecutableName, "/url \"" + Row.ClientURL + "\"", arguments);
                    }
                    else
                    {
                        // The oldest clients get a client remoting config written to
                        // %APPDATA%\SolriVex\<ProductName>\<UniqueName with spaces as
                        // underscores>.config, built from the config embedded in their own
                        // assembly, and that path is passed in /remoting.
                        string strConfigPath = Environment.GetEnvironmentVariable("APPDATA");

                        string strConfigFileName = Row.UniqueName.Replace(" ", "_");
                        GetEmbeddedFile(string.Concat(strClientPath, "\\", Row.ClientEmbeddedAssemblyName), Row.ClientEmbeddedFileName, string.Concat(strConfigPath, "\\SolriVex\\", Row.ProductName, "\\", strConfigFileName, ".config"), Row.ClientURL, Row.ProductName);
                        StartIt(strClientPath, Row.ClientExecutableName, "/remoting \"" + strConfigPath + "\\SolriVex\\" + Row.ProductName + "\\" + strConfigFileName + ".config\"", arguments);
                    }
                }
            }
            // Also reached when no row matched, which closes the form without starting anything.
            this.ExitApplication(DialogResult.OK);

        }
        catch (ApplicationStartupException error)
        {
            // Both catches keep the form open so the user can change the choice and try again.
            MessageBox.Show(error.Message, "Application Exception.");
        }
        catch (Exception error)
        {
            MessageBox.Show(error.Message, "System Exception.");
        }

    }

    /// <summary>
    /// Sets the dialog result and stops the message loop that Main started with Application.Run.
    /// </summary>
    private void ExitApplication(DialogResult okCancel)
    {
        this.DialogResult = okCancel;
        Application.Exit();
    }
    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.ExitApplication(DialogResult.Cancel);
    }
    /// <summary>
    /// Public overload used by the constructor. It finds the embedded resource whose name contains
    /// "." plus strFileNameinManifest after its first character, registers a remoting channel for
    /// the scheme of strURL, and registers each wellknown entry as a client type at
    /// strURL/&lt;class&gt;.rem. An empty assembly name means the running executable.
    /// </summary>
    public void GetEmbeddedFile(string strFullAssemblyName, string strFileNameinManifest, string strURL)
    {
        var tmpEmbeddedFile = "";
        try
        {
            if (strFullAssemblyName == "")
            {
                strFullAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            }

            System.Reflection.Assembly Asm;
            int i;

            try
            {
                if (!File.Exists(strFullAssemblyName))
                {
                    throw new ApplicationStartupException("Cannot find file : " + strFullAssemblyName);
                }
                Asm = System.Reflection.Assembly.LoadFrom(strFullAssemblyName);
            }
            catch (Exception e)
            {
                Asm = null;
                throw new ApplicationStartupException("Unable to load assembly file : " + strFullAssemblyName + "\n" + e.Message);
            }

            string[] tmpEmbeddedFiles;
            tmpEmbeddedFiles = Asm.GetManifestResourceNames();
            Array.Sort(tmpEmbeddedFiles);
            for (i = 0; i < tmpEmbeddedFiles.Length; i++)
            {
                // IndexOf > 0 requires the dotted name past position 0, and with the names sorted,
                // the last match in sorted order is the one used.
                if (tmpEmbeddedFiles[i].IndexOf("." + strFileNameinManifest) > 0)
                {
                    tmpEmbeddedFile = tmpEmbeddedFiles[i];
                }
            }

            if (tmpEmbeddedFile == "")
            {
                string strMessage = "\n\nAssembly file name " + strFullAssemblyName;
                strMessage += "\ncontains the following embedded files:";
                for (i = 0; i < tmpEmbeddedFiles.Length; i++)
                {
                    strMessage = strMessage + "\n" + tmpEmbeddedFiles[i];
                }
                Asm = null;
                throw new ApplicationStartupException(strMessage + Environment.NewLine + "Unable to find : ." + strFileNameinManifest + " within this Assembly.");
            }
            StreamReader sr = null;
            Stream stream = null;
            try
            {
                stream = Asm.GetManifestResourceStream(tmpEmbeddedFile);
                sr = new StreamReader(stream);
            }
            catch (Exception ex)
            {
                Asm = null;
                sr?.Close();
                stream?.Close();
                throw new ApplicationStartupException(ex.Message);

            }

            // A URL containing tcp: gets a TcpChannel and one containing http: or https: gets an
            // HttpChannel; other schemes register no channel.
            if (strURL.IndexOf("tcp:") > -1)
            {
                ChannelServices.RegisterChannel(new TcpChannel(), false);
            }

            if (strURL.IndexOf("http:") > -1 || strURL.IndexOf("https:") > -1)
            {
                ChannelServices.RegisterChannel(new HttpChannel(), false);
            }

            bool blnProcess;
            blnProcess = true;
            // Ends at end of stream or at the first line that fails to parse; types registered
            // before that point stay registered.
            while (blnProcess)
            {
                try
                {
                    string strLine;
                    strLine = sr.ReadLine();
                    if (strLine == null)
                    {
                        break;
                    }
                    if (strLine.IndexOf("<wellknown ") > 0)
                    {
                        int intPos1, intPos2, intPos3;
                        string strTypeName, strObjURI;
                        // Parsing is positional. For <wellknown mode="Singleton"
                        // type="A.B.Versions, A.B" objectUri="Versions.rem" />, skipping 6
                        // characters past type= gives "A.B.Versions" up to the first comma.
                        // strObjURI is the text from two characters past that comma to the next
                        // quote, "A.B", which fills the assembly-name argument of
                        // WellKnownClientTypeEntry. The URL becomes strURL + "/Versions.rem".
                        intPos1 = strLine.IndexOf(@"type=");
                        intPos2 = strLine.IndexOf(@",");
                        intPos3 = strLine.IndexOf("\"", intPos2);
                        strTypeName = strLine.Substring(intPos1 + 6, intPos2 - (intPos1 + 6)).Trim();
                        string[] strName = strTypeName.Split('.');
                        string strClassName = strName[strName.Length - 1];
                        strObjURI = strLine.Substring(intPos2 + 2, intPos3 - (intPos2 + 2)).Trim().Trim('\t');
                        RemotingConfiguration.RegisterWellKnownClientType(new WellKnownClientTypeEntry(strTypeName, strObjURI, strURL + "/" + strClassName + ".rem"));
                    }
                }
                catch
                {
                    break;
                }
            }
            sr.Close();
            stream.Close();
            Asm = null;
        }
        catch (ApplicationStartupException e)
        {
            // Startup errors keep their own message; any other exception is wrapped with the
            // assembly and resource names.
            throw new ApplicationStartupException(e.Message);
        }
        catch (Exception ex)
        {
            throw new ApplicationStartupException("Error reading embedded file (" + strFullAssemblyName + ":" + tmpEmbeddedFile + ")" + Environment.NewLine + ex.Message);
        }
    }

    private bool LargerThan(string v1, string v2)
    {
        if (v1 == v2)
        {
            return false;
        }

        string[] sep = new string[1] { "." };
        string[] v1Split = v1.Split(sep, StringSplitOptions.None);
        if (v1Split.Length == 1)
        {
            return true;
        }

        string[] v2Split = v2.Split(sep, StringSplitOptions.None);

        int v1Number;
        int v2Number;
        for (int i = 0; i <= 2; i++)
        {
            v1Number = int.Parse(v1Split[i]);
            v2Number = int.Parse(v2Split[i]);
            if (v1Number > v2Number)
            {
                return true;
            }
            else if (v1Number < v2Number)
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes a client remoting config to strFullSaveName from the config embedded in a client
    /// assembly, pointing each wellknown entry at strURL and leaving out channel lines. It is
    /// called only for the oldest clients in btnOK_Click.
    /// </summary>
    private void GetEmbeddedFile(string strFullAssemblyName, string strFileNameinManifest, string strFullSaveName, string strURL, string strProductName)
    {
        try
        {
            if (strFullAssemblyName == "")
            {
                strFullAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            }

            System.Reflection.Assembly Asm;
            string strMessage, strEmbeddedFile;
            StreamReader sr;
            Stream stream;
            StreamWriter sw;
            bool blnProcess;
            string strLine;
            bool blnMissingEntry;

            try
            {
                Asm = System.Reflection.Assembly.LoadFrom(strFullAssemblyName);
            }
            catch (Exception e)
            {
                Asm = null;
                // A missing assembly is reported as an uninstalled client: for a path ending
                // \Sales\Versions\10.0.1000.0\Client.dll, the fourth-last segment gives "Sales"
                // and the second-last gives the version.
                if (File.Exists(strFullAssemblyName))
                {
                    throw new ApplicationStartupException("Fatal Streaming Error:" + Environment.NewLine + e.Message);
                }
                else
                {
                    String[] tmpSplit;
                    tmpSplit = strFullAssemblyName.Split('\\');
                    throw new ApplicationStartupException("You need to install '" + tmpSplit[tmpSplit.Length - 4] + " Client v" + tmpSplit[tmpSplit.Length - 2] + "' on this machine.");
                }
            }

            string[] tmpEmbeddedFiles;
            strMessage = "\n\nAssembly file name " + strFullAssemblyName;
            strMessage += "\ncontains the following embedded files:";
            tmpEmbeddedFiles = Asm.GetManifestResourceNames();
            Array.Sort(tmpEmbeddedFiles);
            strEmbeddedFile = "";

            // As in the public overload, the last sorted name containing "." plus the file name
            // wins; every name is also collected for the error text.
            foreach (string Filename in tmpEmbeddedFiles)
            {
                if (Filename.IndexOf("." + strFileNameinManifest) > 0)
                {
                    strEmbeddedFile = Filename;
                }
                strMessage = strMessage + "\n" + Filename;
            }

            if (strEmbeddedFile == "")
            {
                Asm = null;

                throw new ApplicationStartupException(strMessage + Environment.NewLine + "Unable to find : ." + strFileNameinManifest + " within this Assembly.");
            }

            sr = null;
            stream = null;
            try
            {
                stream = Asm.GetManifestResourceStream(strEmbeddedFile);
                sr = new StreamReader(stream);
            }
            catch (Exception ex)
            {
                Asm = null;
                sr?.Close();
                stream?.Close();
                throw new ApplicationStartupException(ex.Message);

            }

            // The target folder is created first because StreamWriter does not create missing
            // directories.
            CreateDirectoryStructure(strFullSaveName);
            sw = new StreamWriter(strFullSaveName);
            blnProcess = true;
            blnMissingEntry = false;
            // End of stream is detected when ReadLine returns null and the following IndexOf
            // throws; the catch then clears blnProcess. Any other failure on a line also ends the
            // copy without an error.
            while (blnProcess)
            {
                try
                {
                    strLine = sr.ReadLine();
                    blnMissingEntry = false;

                    // Every "service" on a line containing a service> tag becomes "client", so
                    // <service> and </service> turn into <client> and </client>.
                    if (strLine.IndexOf("service>") > 0)
                    {
                        strLine = strLine.Replace("service", "client");
                    }
                    if (strLine.IndexOf("<wellknown ") > 0)
                    {
                        int intIndexOfMode, intIndexOfType, intIndexOfObjectUri;
                        intIndexOfMode = strLine.IndexOf(" mode=");
                        intIndexOfType = strLine.IndexOf(" type=");
                        intIndexOfObjectUri = strLine.IndexOf(" objectUri=");
                        string strLeftOfUrl;
                        // Example: <wellknown mode="Singleton" type="A.B.C, A.B" objectUri="C.rem"
                        // /> keeps the text before " mode=" and the " type=..." part up to "
                        // objectUri=". It then appends url="<strURL>/ plus whatever follows the
                        // 12-character ' objectUri="', giving <wellknown type="A.B.C, A.B"
                        // url="<strURL>/C.rem" />.
                        strLeftOfUrl = strLine.Substring(0, intIndexOfMode) + strLine.Substring(intIndexOfType, intIndexOfObjectUri - intIndexOfType);
                        strLine = strLeftOfUrl + " url=\"" + strURL + "/" + strLine.Substring(intIndexOfObjectUri + 12);
                        sw.WriteLine(strLine);
                        // Setting blnMissingEntry here stops the final check from writing the
                        // rewritten line a second time.
                        blnMissingEntry = true;
                    }

                    // Lines containing <channel, <channels> or </channels> are marked so they are
                    // never written, which leaves the client config without a channel section.
                    if ((strLine.IndexOf("<channel ") > 0) && (!blnMissingEntry))
                    {
                        blnMissingEntry = true;
                    }

                    if ((strLine.IndexOf("<channels>") > 0) || (strLine.IndexOf("</channels>") > 0))
                    {
                        if (!blnMissingEntry)
                        {
                            blnMissingEntry = true;
                        }
                    }
                    if (!blnMissingEntry)
                    {
                        sw.WriteLine(strLine);
                    }
                }
                catch
                {
                    //Eof
                    blnProcess = false;
                }
            }
            sr.Close();
            stream.Close();
            sw.Flush();
            sw.Close();
            Asm = null;
        }
       catch (ApplicationStartupException e)
        {
            throw new ApplicationStartupException(e.Message);
        }
        catch (Exception e)
        {
            throw new ApplicationStartupException("Fatal Streaming Error:(E)" + e.Message);
        }
    }

    /// <summary>
    /// Joins all backslash-separated segments except the last and creates that folder with its
    /// parents; for example, A\B\C\file.config creates A\B\C. A name without a backslash leaves an
    /// empty path, which Directory.CreateDirectory rejects.
    /// </summary>
    private void CreateDirectoryStructure(string strFullFileName)
    {
        string strDirectory;
        string[] strSplit;
        int intMax;

        strSplit = strFullFileName.Split('\\');
        intMax = strSplit.GetLength(0);
        strDirectory = "";
        for (int j = 0; j <= intMax - 2; j++)
        {
            if (j > 0)
            {
                strDirectory = strDirectory + "\\" + strSplit[j];
            }
            else
            {
                strDirectory = strSplit[j];
            }
        }
        Directory.CreateDirectory(strDirectory);
    }

    /// <summary>
    /// Pressing F2 in any control wired to this handler acts like pressing OK.
    /// </summary>
    private void Control_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.F2)
        {
            btnOK_Click(sender, e);
        }
    }

    /// <summary>
    /// Fills the fields from the cache only while they are empty or still hold what the previous
    /// load put there, so values the user typed survive a change of service. With no cached entry,
    /// it selects Windows authentication, clears the fields and ticks remember.
    /// </summary>
    private void comboBox1_SelectedValueChanged(object sender, EventArgs e)
    {
        CredentialCache.CredentialOptions options = null;
        try
        {
            // Load is keyed by the display text; an exception is treated like having no entry.
            options = _credentialCache.Load(comboBox1.Text);
        }
        catch
        {
            // won't work until credentials have been saved for the first time
        }

        string currentUserName = txtUsername.Text;
        string currentPassword = txtPassword.Text;
        if (currentUserName == _lastLoadedCredentials?.UserName || currentUserName == "" || currentUserName == null)
        {
            if (currentPassword == _lastLoadedCredentials?.Password || currentPassword == "" || currentPassword == null)
            {
                bool useWindows;
                if (options == null)
                {
                    useWindows = true;
                    txtUsername.Text = "";
                    txtPassword.Text = "";
                    checkBoxRememberCredentials.Checked = true;
                }
                else
                {
                    useWindows = options.UseWindowsAuth;
                    txtUsername.Text = options.UserName;
                    txtPassword.Text = options.Password == null ? string.Empty : options.Password;
                    checkBoxRememberCredentials.Checked = options.RememberCredentials;
                }
                // Setting both radio buttons fires their CheckedChanged handlers, which re-apply
                // the enabled states.
                rbWindowsAuthentication.Checked = useWindows;
                rbUserAuthentication.Checked = !useWindows;
            }
        }

        // Updated even when the fields were left alone, so the next comparison uses this service's
        // entry.
        _lastLoadedCredentials = options;
    }
}
