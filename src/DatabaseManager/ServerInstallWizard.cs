/*
 * Collects a host name, port and node number, then installs a server node on this machine in the
 * background. Next on the settings page, relabelled Finish, moves to the progress page, whose
 * AfterSwitchPages handler locks the wizard's buttons and starts InstallServerThread on a worker
 * thread while a UI timer animates the bar. The worker writes the node's endpoint to the registry,
 * runs the server executable and reports through SetFinishMessage, which fills the finish page on
 * the UI thread. The timer sees when the thread has ended and advances to the finish page.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Win32;
using Obbetec.Manager;

namespace Obbetec.DatabaseManager
{
    /// <summary>
    /// Three-page wizard: settings, progress, finish. Finish registers the new node under
    /// HKLM\software\obbetec\nodes and runs the server executable to install it; Success reports
    /// the outcome once the dialog closes.
    /// </summary>
    public class ServerInstallWizard : System.Windows.Forms.Form
    {
        #region members
        /// <summary>
        /// Set from TheApp.GetServerExecutable in the constructor; an empty string makes
        /// InstallServerThread stop with an error before anything is written to the registry.
        /// </summary>
        string serverExecutable = string.Empty;
        string ipAddress = string.Empty;
        /// <summary>
        /// Null until StartTheTask runs; timer_Tick polls its IsAlive to know when the install is
        /// over.
        /// </summary>
        System.Threading.Thread theTask;
        bool wizardSuccess = true;
        #endregion members

        public ServerInstallWizard()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            this.serverExecutable = TheApp.GetServerExecutable();
            editHostName.Text = Dns.GetHostName();
            editPort.Text = Convert.ToString(Globals.DefaultPortNumber);
            editServerId.Text = Convert.ToString(FirstFreeServerId());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.wizard = new CristiPotlog.Controls.Wizard();
            this.settingsPage = new CristiPotlog.Controls.WizardPage();
            this.labelHostName = new System.Windows.Forms.Label();
            this.editHostName = new System.Windows.Forms.TextBox();
            this.labelPort = new System.Windows.Forms.Label();
            this.editPort = new System.Windows.Forms.TextBox();
            this.labelServerId = new System.Windows.Forms.Label();
            this.editServerId = new System.Windows.Forms.TextBox();
            this.progressPage = new CristiPotlog.Controls.WizardPage();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.finishPage = new CristiPotlog.Controls.WizardPage();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.wizard.SuspendLayout();
            this.settingsPage.SuspendLayout();
            this.progressPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.finishPage);
            this.wizard.Controls.Add(this.progressPage);
            this.wizard.Controls.Add(this.settingsPage);
            this.wizard.Location = new System.Drawing.Point(0, 0);
            this.wizard.Name = "wizard";
            this.wizard.Pages.AddRange(new CristiPotlog.Controls.WizardPage[] {
                                                                                  this.settingsPage,
                                                                                  this.progressPage,
                                                                                  this.finishPage});
            this.wizard.Size = new System.Drawing.Size(488, 358);
            this.wizard.TabIndex = 0;
            this.wizard.AfterSwitchPages += new CristiPotlog.Controls.Wizard.AfterSwitchPagesEventHandler(this.wizard_AfterSwitchPages);
            // 
            // settingsPage
            // 
            this.settingsPage.Controls.Add(this.labelHostName);
            this.settingsPage.Controls.Add(this.editHostName);
            this.settingsPage.Controls.Add(this.labelPort);
            this.settingsPage.Controls.Add(this.editPort);
            this.settingsPage.Controls.Add(this.labelServerId);
            this.settingsPage.Controls.Add(this.editServerId);
            this.settingsPage.Location = new System.Drawing.Point(0, 0);
            this.settingsPage.Name = "settingsPage";
            this.settingsPage.Size = new System.Drawing.Size(488, 310);
            this.settingsPage.Style = CristiPotlog.Controls.WizardPageStyle.Interior;
            this.settingsPage.TabIndex = 10;
            this.settingsPage.Title = "Server Installation";
            this.settingsPage.Description = "Enter the settings of the new server.\nTo continue press the Finish button.";
            // 
            // labelHostName
            // 
            this.labelHostName.Location = new System.Drawing.Point(96, 131);
            this.labelHostName.Size = new System.Drawing.Size(96, 20);
            this.labelHostName.Text = "Host name:";
            // 
            // editHostName
            // 
            this.editHostName.Location = new System.Drawing.Point(200, 128);
            this.editHostName.Size = new System.Drawing.Size(180, 20);
            this.editHostName.TabIndex = 0;
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(96, 161);
            this.labelPort.Size = new System.Drawing.Size(96, 20);
            this.labelPort.Text = "Port:";
            // 
            // editPort
            // 
            this.editPort.Location = new System.Drawing.Point(200, 158);
            this.editPort.Size = new System.Drawing.Size(80, 20);
            this.editPort.TabIndex = 1;
            // 
            // labelServerId
            // 
            this.labelServerId.Location = new System.Drawing.Point(96, 191);
            this.labelServerId.Size = new System.Drawing.Size(96, 20);
            this.labelServerId.Text = "Server ID:";
            // 
            // editServerId
            // 
            this.editServerId.Location = new System.Drawing.Point(200, 188);
            this.editServerId.Size = new System.Drawing.Size(80, 20);
            this.editServerId.TabIndex = 2;
            // 
            // progressPage
            // 
            this.progressPage.Controls.Add(this.progressBar);
            this.progressPage.Location = new System.Drawing.Point(0, 0);
            this.progressPage.Name = "progressPage";
            this.progressPage.Size = new System.Drawing.Size(488, 310);
            this.progressPage.TabIndex = 11;
            this.progressPage.Title = "Installation in Progress...";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(24, 160);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(440, 23);
            this.progressBar.TabIndex = 0;
            // 
            // finishPage
            // 
            this.finishPage.Location = new System.Drawing.Point(0, 0);
            this.finishPage.Name = "finishPage";
            this.finishPage.Size = new System.Drawing.Size(488, 310);
            this.finishPage.Style = CristiPotlog.Controls.WizardPageStyle.Finish;
            this.finishPage.TabIndex = 12;
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // ServerInstallWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(488, 358);
            this.Controls.Add(this.wizard);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerInstallWizard";
            this.Text = "Server Installation Wizard";
            this.wizard.ResumeLayout(false);
            this.settingsPage.ResumeLayout(false);
            this.progressPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code

        #region properties
        public string HostName
        {
            get { return editHostName.Text; }
        }

        public int PortNumber
        {
            get { return Convert.ToInt32(editPort.Text); }
        }

        public int ServerId
        {
            get { return Convert.ToInt32(editServerId.Text); }
        }

        public string IpAddress
        {
            get { return ipAddress; }
        }

        public bool Success
        {
            get { return wizardSuccess; }
        }
        #endregion properties

        #region methods
        /// <summary>
        /// The first N for which HKLM\software\obbetec\nodes\[N] does not exist.
        /// </summary>
        private static int FirstFreeServerId()
        {
            // Example: with keys [0] and [1] present and [2] absent the loop returns 2; with [0]
            // and [2] present it returns 1, since it stops at the first gap.
            int id = 0;
            RegistryKey node;
            while ((node = Registry.LocalMachine.OpenSubKey(string.Format(@"software\obbetec\nodes\[{0}]", id))) != null)
            {
                node.Close();
                id++;
            }
            return id;
        }

        /// <summary>
        /// Writes the node's endpoint "IP:PORT", where the server executable looks for it.
        /// </summary>
        private void RegisterNode()
        {
            // Takes the first IPv4 address DNS returns for the entered host name; if there is
            // none, ipAddress keeps its previous value, empty the first time. A DNS failure throws
            // into the worker's try block.
            foreach (IPAddress address in Dns.GetHostEntry(HostName).AddressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddress = address.ToString();
                    break;
                }
            }
            string endpoint = string.Format("{0}:{1}", ipAddress, PortNumber);
            // CreateSubKey opens the key if it exists and creates the whole path otherwise, so
            // running again with the same ID overwrites the endpoint.
            RegistryKey net = Registry.LocalMachine.CreateSubKey(string.Format(@"software\obbetec\nodes\[{0}]\net", ServerId));
            net.SetValue("endpoint", endpoint);
            net.Close();
        }

        private void StartTheTask()
        {
            timer.Enabled = true;
            this.theTask = new System.Threading.Thread(new System.Threading.ThreadStart(this.InstallServerThread));
            this.theTask.Start();
        }

        /// <summary>
        /// Runs "-startup/instance=ID -startup/console=1 -startup/mode=1"; a failure of any step
        /// goes to the finish page with its message.
        /// </summary>
        public void InstallServerThread()
        {
            if (this.serverExecutable == string.Empty)
            {
                SetFinishMessage(false, "Unknown path to the server executable.");
                return;
            }
            try
            {
                // With ID 2 the arguments read -startup/instance=2 -startup/console=1
                // -startup/mode=1. ServerId and PortNumber parse the text boxes with
                // Convert.ToInt32, so non-numeric input throws here or in RegisterNode and ends as
                // a failure message.
                string paramsString = string.Format("-startup/instance={0} -startup/console=1 -startup/mode=1", ServerId);
                ProcessStartInfo ps = new ProcessStartInfo(this.serverExecutable, paramsString);
                ps.CreateNoWindow = true;
                ps.UseShellExecute = false;
                ps.RedirectStandardError = true;
                // The endpoint is written before the process starts, so it is already in the
                // registry when the executable runs.
                RegisterNode();
                Process p = Process.Start(ps);
                // Standard error is read to the end before WaitForExit: if the child filled the
                // redirected pipe while the parent only waited, both would block. The text becomes
                // the failure message on a nonzero exit code.
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode == 0)
                    SetFinishMessage(true, string.Empty);
                else
                    SetFinishMessage(false, error);
            }
            catch (Exception ex)
            {
                SetFinishMessage(false, ex.Message);
            }
        }

        private void SetFinishMessage(bool success, string message)
        {
            // The worker thread sets the page on the form's own thread.
            if (InvokeRequired)
            {
                // Invoke blocks the worker until the UI thread has run the call, so the finish
                // page is filled before the thread ends and thus before timer_Tick sees IsAlive
                // false.
                Invoke(new Action<bool, string>(SetFinishMessage), success, message);
                return;
            }
            wizardSuccess = success;
            if (success)
            {
                finishPage.Title = "Installation Complete";
                finishPage.Description = "Click OK button to close this page.";
            }
            else
            {
                finishPage.Title = "Installation Failed";
                finishPage.Description = message;
            }
        }
        #endregion methods

        #region event handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Relabels the Next button, which leads from the settings page straight into the
            // install; the ampersand makes Alt+F its access key.
            wizard.NextText = "&Finish";
        }

        private void timer_Tick(object sender, System.EventArgs e)
        {
            // The bar only shows that work is going on: it steps on each tick and jumps back to
            // Minimum on reaching Maximum.
            progressBar.PerformStep();
            if (progressBar.Value == progressBar.Maximum)
                progressBar.Value = progressBar.Minimum;
            // stop the timer once the install task has finished
            if (theTask != null && !theTask.IsAlive)
            {
                timer.Enabled = false;
                this.wizard.Next();
            }
        }

        /// <summary>
        /// The settings are read once, when the progress page starts the install; they can't be
        /// changed while it runs.
        /// </summary>
        private void wizard_AfterSwitchPages(object sender, CristiPotlog.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            CristiPotlog.Controls.WizardPage targetPage = this.wizard.Pages[e.NewIndex];
            if (targetPage == this.progressPage)
            {
                // All three buttons stay disabled until the timer moves on, so the page can't be
                // left through the wizard while the worker runs.
                this.wizard.BackEnabled = false;
                this.wizard.NextEnabled = false;
                this.wizard.CancelEnabled = false;
                this.StartTheTask();
            }
            else if (targetPage == this.finishPage)
            {
                this.wizard.CancelEnabled = true;
            }
        }
        #endregion event handlers

        #region fields
        private CristiPotlog.Controls.Wizard wizard;
        private CristiPotlog.Controls.WizardPage settingsPage;
        private System.Windows.Forms.Label labelHostName;
        private System.Windows.Forms.TextBox editHostName;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.TextBox editPort;
        private System.Windows.Forms.Label labelServerId;
        private System.Windows.Forms.TextBox editServerId;
        private CristiPotlog.Controls.WizardPage progressPage;
        private System.Windows.Forms.ProgressBar progressBar;
        private CristiPotlog.Controls.WizardPage finishPage;
        private System.Windows.Forms.Timer timer;
        private System.ComponentModel.Container components = null;
        #endregion fields
    }
}
