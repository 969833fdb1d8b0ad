/*
 * Starts the application with visual styles by running MainForm on an STA thread. It reads the
 * server executable path from a local-machine registry value, and gives an empty string when the
 * key or value is absent.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Obbetec.Manager;
using Obbetec.Data.ObbetecClient;
using Obbetec.Manager.Forms;

namespace Obbetec.Manager
{
	public class TheApp
	{
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		public static string GetServerExecutable()
		{
			RegistryKey machineKey = Registry.LocalMachine;
			RegistryKey obbetecKey = machineKey.OpenSubKey(Properties.Resources.ObbetecKeyName);
			String serverFullPath = String.Empty;
			if(obbetecKey != null)
			{
				serverFullPath = obbetecKey.GetValue(
					Properties.Resources.RegNameExecutable, String.Empty).ToString();
				// The key is closed once its value has been read.
				obbetecKey.Close();
			}
			return serverFullPath;
		}

		public static string GetVersion()
		{
			return Application.ProductVersion;
		}

	}
}
