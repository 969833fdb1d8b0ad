using System;
using System.Windows.Forms;

namespace Obbetec.Manager.Forms
{
	// Has ability to save user settings for the form like size, location and window state.
	public class SavingSettingsForm : BaseForm
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Every derived form shares the same Size, Location and WindowState entries, so whichever
		/// form closes last decides how the next one opens.
		/// </summary>
		Obbetec.Manager.Properties.Settings formSettings = Obbetec.Manager.Properties.Settings.Default;

		public SavingSettingsForm()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs ea)
		{
			base.OnLoad(ea);

			// Unfortunately, the .NET framework forces windows to always start in a visible state.  The
			// only solution is to make it invisible during the setting of window properties, and then set
			// it back to visible when we're all done.
			Visible = false;
			try
			{
				FormWindowState state = formSettings.WindowState;

				// Never start up minimized -- pick a better default if that's what was saved.
				if (state == FormWindowState.Minimized)  state = FormWindowState.Normal;
				// The window state is applied first. Size and location apply only in Normal state,
				// and the first run uses the defaults of 500 x 400 at 0,0.
				this.WindowState = state;
				if (state == FormWindowState.Normal)
				{
					Size = formSettings.Size;
					Location = formSettings.Location;
				}
			}
			finally
			{
				// And make the window visible again.
				Visible = true;
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs ea)
		{
			FormWindowState state = this.WindowState;
			// Bounds are saved only in Normal state, so the remembered normal bounds survive
			// closing while maximized.
			if (state == FormWindowState.Normal)
			{
				formSettings.Size = Size;
				formSettings.Location = Location;
			}

			// Like above, never save the minimized option - default to something better.
			if (state == FormWindowState.Minimized)  state = FormWindowState.Normal;
			formSettings.WindowState = state;
			
			formSettings.Save();
			base.OnClosing(ea);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
