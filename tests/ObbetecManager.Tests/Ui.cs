using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObbetecManager.Tests
{
	/// <summary>
	/// Helpers for driving the program's forms from a test: the modal dialogs an action opens are
	/// answered from a timer on the test's own thread, inside the dialog's modal loop.
	/// </summary>
	static class Ui
	{
		/// <summary>The port of the stand-in server the README's test command started.</summary>
		public static int Port
		{
			get { return Convert.ToInt32(Environment.GetEnvironmentVariable("OBBETEC_TEST_PORT") ?? "5990"); }
		}

		/// <summary>The port of the second stand-in server it started, for the cluster test.</summary>
		public static int Port2
		{
			get { return Convert.ToInt32(Environment.GetEnvironmentVariable("OBBETEC_TEST_PORT2") ?? (Port + 1).ToString()); }
		}

		/// <summary>The modal form on top (a dialog or a message box), or null.</summary>
		static Form TopDialog()
		{
			Form dialog = null;
			foreach (Form form in Application.OpenForms)
				if (form.Modal && form.Visible)
					dialog = form;
			return dialog;
		}

		/// <summary>Calls answer with the next modal form (a dialog or a message box) that opens.</summary>
		public static void OnNextDialog(Action<Form> answer)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form dialog = TopDialog();
				if (dialog == null)
					return;
				timer.Dispose();
				answer(dialog);
			};
			timer.Start();
		}

		/// <summary>
		/// Runs the steps on the next modal form that opens, each in a timer tick of its own (as a
		/// user's clicks come, with the form's own loop running in between) and only while that form
		/// is open and on top; tells how many ran.
		/// </summary>
		public static Func<int> Steps(params Action<Form>[] steps)
		{
			int done = 0;
			Form dialog = null;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form top = TopDialog();
				if (dialog == null)
					dialog = top;
				if (dialog == null || top != dialog)
				{
					if (dialog != null && !dialog.Visible)
						timer.Dispose();
					return;
				}
				steps[done++](dialog);
				if (done == steps.Length)
					timer.Dispose();
			};
			timer.Start();
			return () => done;
		}

		/// <summary>Answers the next modal form with the given result, keeping its text.</summary>
		public static void Answer(DialogResult result, Action<string> text = null)
		{
			OnNextDialog(dialog =>
			{
				if (text != null)
					text(MessageText(dialog));
				dialog.DialogResult = result;
			});
		}

		/// <summary>The text of a message box, or the title of any other form.</summary>
		public static string MessageText(Form form)
		{
			FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return field != null ? (string)field.GetValue(form) : form.Text;
		}

		public static object Call(object target, string method, params object[] args)
		{
			try
			{
				return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
					.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>Runs a menu or button handler of the form, as a click does.</summary>
		public static void Click(object target, string handler)
		{
			Call(target, handler, target, EventArgs.Empty);
		}

		public static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>Lets the form's messages run until the condition holds, or fails after 30 s.</summary>
		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Where the program looks for the files that lie beside it.</summary>
		public static string BesideProgram(string name)
		{
			return Path.Combine(Application.StartupPath, name);
		}

		/// <summary>
		/// Puts the syntax files beside the program as the test host runs it; the build copies
		/// them next to the tests.
		/// </summary>
		public static void InstallProgramFiles()
		{
			foreach (string name in new string[] { "Syntax.SQL.xml", "Syntax.DQL.xml" })
				File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Ui).Assembly.CodeBase).LocalPath), name), BesideProgram(name), true);
		}
	}
}
