// Stand-in for Obbetec.Data.ObbetecClient.ObbetecCommand (the Obbetec client library's command),
// over Npgsql 4.1 and the stand-in server (stubs/obbetec-server).
using System;
using System.Threading;
using System.Windows.Forms;
using Npgsql;

namespace Obbetec.Data.ObbetecClient
{
	/// <summary>
	/// Runs Obbetec statements (rewritten by SqlRewriter). ExecuteAsynchronous runs one on a
	/// worker thread and posts WM_ASYNC_EXECUTE_DONE or WM_ASYNC_EXECUTE_ERROR to a window.
	/// </summary>
	public class ObbetecCommand : IDisposable
	{
		public const int WM_ASYNC_EXECUTE_DONE = 0x0400 + 101;
		public const int WM_ASYNC_EXECUTE_ERROR = 0x0400 + 102;

		string commandText = string.Empty;
		ObbetecConnection connection;
		string asyncErrorMessage = string.Empty;
		NpgsqlCommand running;
		Thread worker;
		volatile bool cancelled;

		public ObbetecCommand()
		{
		}

		public ObbetecCommand(string commandText, ObbetecConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
		}

		public string CommandText
		{
			get { return commandText; }
			set { commandText = value ?? string.Empty; }
		}

		public ObbetecConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		/// <summary>
		/// The error text of the last asynchronous execution.
		/// </summary>
		public string AsyncErrorMessage
		{
			get { return asyncErrorMessage; }
		}

		NpgsqlCommand Build()
		{
			if (connection == null)
				throw new InvalidOperationException("The command has no connection.");
			return SqlRewriter.Build(commandText, connection.Npgsql, false);
		}

		public int ExecuteNonQuery()
		{
			using (NpgsqlCommand command = Build())
				return ObbetecConnection.Run(delegate { return command.ExecuteNonQuery(); });
		}

		public object ExecuteScalar()
		{
			using (NpgsqlCommand command = Build())
				return ObbetecConnection.Run(delegate { return command.ExecuteScalar(); });
		}

		public ObbetecDataReader ExecuteReader()
		{
			ObbetecDataReader reader = new ObbetecDataReader();
			NpgsqlCommand command = Build();
			ObbetecConnection.Run(delegate { reader.Load(command); return 0; });
			return reader;
		}

		/// <summary>
		/// Returns the reader at once; it is filled when the window gets WM_ASYNC_EXECUTE_DONE.
		/// Meanwhile the connection's State is Executing.
		/// </summary>
		public ObbetecDataReader ExecuteAsynchronous(int window)
		{
			ObbetecDataReader reader = new ObbetecDataReader();
			NpgsqlCommand command = Build();
			ObbetecConnection owner = connection;
			asyncErrorMessage = string.Empty;
			cancelled = false;
			running = command;
			owner.Running = this;
			worker = new Thread(delegate()
			{
				int message = WM_ASYNC_EXECUTE_DONE;
				try
				{
					reader.Load(command);
				}
				catch (Exception e)
				{
					asyncErrorMessage = ObbetecConnection.ErrorText(e);
					message = WM_ASYNC_EXECUTE_ERROR;
				}
				running = null;
				owner.Running = null;
				if (!cancelled)
					Post(window, message);
			});
			worker.IsBackground = true;
			worker.Start();
			return reader;
		}

		/// <summary>
		/// Delivers the message to the window's WndProc on its own thread.
		/// </summary>
		static void Post(int window, int message)
		{
			IntPtr handle = new IntPtr(window);
			Control control = Control.FromHandle(handle);
			if (control == null)
				return;
			control.BeginInvoke((MethodInvoker)delegate
			{
				Message m = Message.Create(handle, message, IntPtr.Zero, IntPtr.Zero);
				control.WindowTarget.OnMessage(ref m);
			});
		}

		/// <summary>
		/// Cancels the asynchronous execution and waits for it to stop; nothing is posted then.
		/// </summary>
		public void Cancel()
		{
			NpgsqlCommand command = running;
			Thread thread = worker;
			if (command == null || thread == null)
				return;
			cancelled = true;
			ObbetecConnection.Run(delegate { command.Cancel(); return 0; });
			thread.Join();
		}

		public void Dispose()
		{
			Cancel();
		}
	}
}
