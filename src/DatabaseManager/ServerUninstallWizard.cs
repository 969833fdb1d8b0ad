/*
 * Runs a wizard that uninstalls one database server instance by launching the server executable
 * with startup flags on a worker thread. On load, the finish page is set to success text and the
 * welcome text is built from an instance-count query. When that query finds a cluster, a
 * confirmation checkbox must be ticked before Finish is enabled. Entering the progress page locks
 * navigation and starts both the worker and a timer, and the timer moves to the finish page once
 * the worker thread has ended. Failures reach the finish page through SetFinishMessage, which also
 * records the outcome returned by Success.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Obbetec.Manager;

namespace Obbetec.DatabaseManager
{
    public class ServerUninstallWizard : System.Windows.Forms.Form
    {
        #region members
        /// <summary>
        /// Its ServerId becomes the instance flag, and its connection is used for the cluster
        /// check.
        /// </summary>
        Server server;
        /// <summary>
        /// An empty value means the path is unknown, and the worker stops at once in that case.
        /// </summary>
        string serverExecutable = string.Empty;
        /// <summary>
        /// Stays null until the progress page is shown, which is why timer_Tick checks it for null.
        /// </summary>
        System.Threading.Thread theTask;
        /// <summary>
        /// Starts true and is set false by any failure path.
        /// </summary>
        bool wizardSuccess = true;
        #endregion members

        #region event handlers - events raised by the form, not by the controls of the form
        public ServerUninstallWizard(Server server)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            this.server = server;
            this.serverExecutable = TheApp.GetServerExecutable();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion event handlers - events raised by the form, not by the controls of the form

        #region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.wizard = new CristiPotlog.Controls.Wizard();
			this.welcomePage = new CristiPotlog.Controls.WizardPage();
			this.checkProceed = new System.Windows.Forms.CheckBox();
			this.finishPage = new CristiPotlog.Controls.WizardPage();
			this.progressPage = new CristiPotlog.Controls.WizardPage();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.wizard.SuspendLayout();
			this.welcomePage.SuspendLayout();
			this.progressPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizard
			// 
			this.wizard.Controls.Add(this.finishPage);
			this.wizard.Controls.Add(this.progressPage);
			this.wizard.Controls.Add(this.welcomePage);
			this.wizard.Location = new System.Drawing.Point(0, 0);
			this.wizard.Name = "wizard";
			this.wizard.Pages.AddRange(new CristiPotlog.Controls.WizardPage[] {
																				  this.welcomePage,
																				  this.progressPage,
																				  this.finishPage});
			this.wizard.Size = new System.Drawing.Size(488, 358);
			this.wizard.TabIndex = 0;
			this.wizard.AfterSwitchPages += new CristiPotlog.Controls.Wizard.AfterSwitchPagesEventHandler(this.wizard_AfterSwitchPages);
			// 
			// welcomePage
			// 
			this.welcomePage.Controls.Add(this.checkProceed);
			this.welcomePage.Location = new System.Drawing.Point(0, 0);
			this.welcomePage.Name = "welcomePage";
			this.welcomePage.Size = new System.Drawing.Size(488, 310);
			this.welcomePage.Style = CristiPotlog.Controls.WizardPageStyle.Interior;
			this.welcomePage.TabIndex = 10;
			this.welcomePage.Title = "Server Uninstallation";
			// 
			// checkProceed
			// 
			this.checkProceed.BackColor = System.Drawing.Color.White;
			this.checkProceed.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkProceed.Location = new System.Drawing.Point(176, 280);
			this.checkProceed.Name = "checkProceed";
			this.checkProceed.Size = new System.Drawing.Size(240, 24);
			this.checkProceed.TabIndex = 0;
			this.checkProceed.Text = "Yes, proceed to uninstallation of this server";
			this.checkProceed.Visible = false;
			this.checkProceed.CheckedChanged += new System.EventHandler(this.checkProceed_CheckedChanged);
			// 
			// finishPage
			// 
			this.finishPage.Location = new System.Drawing.Point(0, 0);
			this.finishPage.Name = "finishPage";
			this.finishPage.Size = new System.Drawing.Size(488, 310);
			this.finishPage.Style = CristiPotlog.Controls.WizardPageStyle.Finish;
			this.finishPage.TabIndex = 11;
			// 
			// progressPage
			// 
			this.progressPage.Controls.Add(this.progressBar);
			this.progressPage.Location = new System.Drawing.Point(0, 0);
			this.progressPage.Name = "progressPage";
			this.progressPage.Size = new System.Drawing.Size(488, 310);
			this.progressPage.TabIndex = 12;
			this.progressPage.Title = "Uninstallation in Progress...";
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(24, 160);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(440, 23);
			this.progressBar.TabIndex = 0;
			// 
			// ServerUninstallWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 358);
			this.Controls.Add(this.wizard);
			this.Name = "ServerUninstallWizard";
			this.Text = "ServerUninstallWizard";
			this.wizard.ResumeLayout(false);
			this.welcomePage.ResumeLayout(false);
			this.progressPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion Windows Form Designer generated code

        #region properties
        /// <summary>
        /// Meant to be read after the dialog closes; it is true unless some step called
        /// SetFinishMessage with false.
        /// </summary>
        public bool Success
        {
            get { return wizardSuccess; }
        }
        #endregion properties


        #region methods
        private void StartTheTask()
        {
            // Ticks run on the UI thread, which is busy in this method, so no tick can see the
            // thread before it is assigned and started.
            timer.Enabled = true;
            this.theTask = new System.Threading.Thread(new System.Threading.ThreadStart(this.UninstallServerThread));
            this.theTask.Start();
        }

        public void UninstallServerThread()
        {
            // Aborting the current thread ends the worker here; timer_Tick then finds it not alive
            // and moves on, with the failure text already set.
            if (this.serverExecutable == string.Empty) 
            {
                SetFinishMessage(false,	"Unknown path to the server executable.");
                theTask.Abort();
            }

            // For ServerId 3 the arguments become "-startup/instance=3 -startup/console=1
            // -startup/mode=2".
            string instanceFlag = string.Format("-startup/instance={0}", server.ServerId);
            
            string console = string.Format("-startup/console=1");
            
            string modeFlag = string.Format("-startup/mode=2");
            string paramsString = string.Format("{0} {1} {2}", instanceFlag, console, modeFlag);

            Process p = new Process();
            ProcessStartInfo ps = new ProcessStartInfo(this.serverExecutable, paramsString);
            ps.CreateNoWindow = true;
            ps.WindowStyle = ProcessWindowStyle.Hidden;
            // Standard error can only be redirected when UseShellExecute is false.
            ps.UseShellExecute = false;
            ps.RedirectStandardError = true;
            p.StartInfo = ps;
            try
            {
                p.Start();
            }
            catch (Exception ex)
            {
                // A launch failure, such as a missing file, is shown as the failure text;
                // returning ends the thread.
                SetFinishMessage(false, ex.Message);
                return;
            }
            // Reading all of stderr before WaitForExit keeps the child from stalling on a full
            // pipe buffer.
            string error = p.StandardError.ReadToEnd();
            // Blocks this worker thread until the server program exits. The thread then stops, and
            // timer_Tick picks that up. On exit code 0 the finish page keeps the success text set
            // in OnLoad; any other code puts the program's error output there as a failure.
            p.WaitForExit();
            if (p.ExitCode != 0)
                SetFinishMessage(false, error);
            p.Dispose();
        }

        private void SetFinishMessage(bool success, string message)
        {
            // The worker thread sets the page on the form's own thread.
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the worker waits here until the page has been updated.
                Invoke(new Action<bool, string>(SetFinishMessage), success, message);
                return;
            }
            // On success the message argument is ignored and fixed text is used.
            if (success)
            {
                wizardSuccess = true;
                finishPage.Title = "Uninstallation Complete";
                finishPage.Description = "Click OK button to close this page.";
            }
            else
            {
                finishPage.Title = "Uninstallation Failed";
                finishPage.Description = message;
                wizardSuccess = false;
            }
        }

        private bool CheckServerInCluster()
        {
            // A count of exactly 1 means this instance is alone; any other count, including 0, is
            // treated as a cluster.
            string sql = string.Format("select count() cnt from system.sysinstances");
            // Connects only if needed; a failure here surfaces through SetWelcomeMessage's catch.
            if (server.IsConnected == false)
                server.Connect();
            Obbetec.Data.ObbetecClient.ObbetecCommand cmd = new Obbetec.Data.ObbetecClient.ObbetecCommand();
			cmd.Connection = server.Connection_v2;
            cmd.CommandText = sql;
            int instancesNumber = Convert.ToInt32(cmd.ExecuteScalar());
            if (instancesNumber == 1)
                return false;

            return true;
        }

        private void SetWelcomeMessage()
        {
            try
            {
                welcomePage.Description = string.Format("You are about to uninstall the \"{0}\" server.\nTo continue press the Finish button.", server.Label);
                if (CheckServerInCluster())
                {
                    welcomePage.Description = string.Format("{0}\n\n\nWARNING! This server is part of a cluster, if you uninstall the server the cluster will not work properly.",
                        welcomePage.Description);
                    // The box starts unticked, so Finish stays disabled (OnLoad disabled it) until
                    // checkProceed_CheckedChanged enables it.
                    checkProceed.Visible = true;
                    checkProceed.Checked = false;
                }
                else
                {
                    checkProceed.Visible = false;
                    wizard.NextEnabled = true;
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COMException from the connection or query skips straight to the finish page
                // showing the error, and Success becomes false.
                SetFinishMessage(false, ex.Message);
                wizard.SelectedPage = finishPage;
            }
        }
        #endregion methods

        #region EVENTS
        /// <summary>
        /// Fires event that sets common message for the WelcomePage
        /// </summary>
        override protected void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false; //the maximize button
            this.MinimizeBox = false; //the minimize button
            this.Text = "Server Uninstallation Wizard";
            // Only the welcome page waits for user input, so its Next button is labelled Finish.
            wizard.NextText = "&Finish";
            wizard.NextEnabled = false;
            // This runs before SetWelcomeMessage so that a failure there can overwrite the success
            // text.
            SetFinishMessage(true, "");
            this.checkProceed.Visible = false;
            SetWelcomeMessage();
        }
        #endregion overrides EVENTS
        #region event handlers - events raised by the wizard's controls
        private System.Windows.Forms.ProgressBar progressBar;
        private void checkProceed_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unticking the box disables Finish again.
            wizard.NextEnabled = checkProceed.Checked;
        }        
        #endregion event handlers - events raised by the wizard's controls

        #region fields
        private CristiPotlog.Controls.Wizard wizard;
        private CristiPotlog.Controls.WizardPage welcomePage;
        private System.Windows.Forms.CheckBox checkProceed;
        private CristiPotlog.Controls.WizardPage finishPage;
        private System.Windows.Forms.Timer timer;
		private CristiPotlog.Controls.WizardPage progressPage;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        private void timer_Tick(object sender, System.EventArgs e)
        {
            // The bar wraps back to Minimum at Maximum, so it only shows activity, not real
            // progress.
            progressBar.PerformStep();
            if (progressBar.Value == progressBar.Maximum)
            {
                progressBar.Value = progressBar.Minimum;
            }
            // stop the timer once the uninstall task has finished (under Mono a thread that
            // aborted itself reads "Stopped, AbortRequested", never plain Stopped)
            if (theTask != null && !theTask.IsAlive)
            {
                timer.Enabled = false;
                // Moves from the progress page to the finish page, where wizard_AfterSwitchPages
                // enables Cancel again.
                this.wizard.Next();
            }
        }
        #endregion fields

        private void wizard_AfterSwitchPages(object sender, CristiPotlog.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            // NewIndex refers to Pages in the order welcome, progress, finish.
            CristiPotlog.Controls.WizardPage targetPage = this.wizard.Pages[e.NewIndex];
            if (targetPage == this.progressPage)
            {
                // With all navigation disabled, the user cannot leave or cancel while the worker
                // runs; only timer_Tick advances the wizard.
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
    }
}
