/*
 * Holds one session row from system.msessions and, on demand, its full detail. SessionInfo picks a
 * per-instance query when the owning list is exactly an InstanceSessionList, and a cluster-wide
 * aggregate otherwise. It runs the query on the list's server connection and copies the first row
 * into a SessionInformation struct. The enums hold the integer codes the table returns, and the
 * string tables describe them by ordinal.
 */
using System;
using System.Data;
using Obbetec.Manager;
using Obbetec.Manager.Data;
using Obbetec.Data.ObbetecClient;

namespace Obbetec.DatabaseManager
{
	public class Session
	{
		public enum RunningState {Pending = 0, WaitingNET, WaitingIO, WaitingGrantLock, WaitingGrantLatchLock };
		public enum TransactionState {UNKNOWN=0, READONLY, DIRTY, COMMIT, ROLLBACK,
										PRECOMMIT_DIRTY, PRECOMMIT_READ, PREABORT,
										COMMITTING, ROLLINGBACK};
		public enum TransactionIsolationLevel {READ_COMMITED = 0, READ_REPEATABLE, WRITE_REPEATABLE, SERIALIZABLE };

		/// <summary>
		/// A value type; fields absent from the result keep their defaults, such as instanceID 0
		/// from the cluster query.
		/// </summary>
		public struct SessionInformation
		{
			public int instanceID;
			public string sessionID;
			public RunningState runningState;
			public long diskPages;
			public long memoryPages;
			public string transactionID;
			public TransactionState transactionState;
			public TransactionIsolationLevel transactionIsolationLevel;
			public bool autoCommit;
			public int locks;
			public string blockedByTransactionID;
			public string errorMessage;
			public string executingSQL;

			/// <summary>
			/// Indexes by the enum's numeric value, so only codes 0 to 4 have text; any other code
			/// throws IndexOutOfRangeException.
			/// </summary>
			public string RunningStateToString()
			{ 
				return RunningStateStrings[(int)runningState];
			}

			/// <summary>
			/// Likewise only codes 0 to 9 have text.
			/// </summary>
			public string TransactionStateToString()	
			{ 
				return TransactionStateStrings[(int)transactionState];
			}

			public string ExecutingSQLToString()
			{
				return executingSQL;
			}

		};

		/// <summary>
		/// The owning list decides which query SessionInfo runs and supplies its connection.
		/// </summary>
		private SessionList _sessions;
		private string _id;
		private RunningState _runningState;
		private string _transactionID;
		private TransactionState _transactionState;
		private string _blockedByTransactionID;

		public Session(SessionList sessions, string id, RunningState runningState, string transactionID, 
			TransactionState transactionState, string blockedByTransactionID)
		{
			_sessions = sessions;
			_id = id;
			_runningState = runningState;
			_transactionID = transactionID;
			_transactionState = transactionState;
			_blockedByTransactionID = blockedByTransactionID;
		}

		public string ID
		{
			get
			{
				return _id;
			}
		}

		public RunningState SessionRunningState
		{
			get
			{
				return _runningState;
			}
		}

		public string TransactionID
		{
			get
			{
				return _transactionID;
			}
		}

		public TransactionState SessionTransactionState
		{
			get
			{
				return _transactionState;
			}
		}

		public string BlockedByTransactionID
		{
			get
			{
				return _blockedByTransactionID;
			}
		}

		/// <summary>
		/// Collapses the session's rows across instances into one: pages and locks are summed and
		/// other columns take their maximum, so locks 1 and 2 on two instances report 3. The ID is
		/// placed in the text as is, without quotes.
		/// </summary>
		private string GetClusterSessionInfoCommandText()
		{
			return string.Format("SELECT CONCAT(MAX(id),'') id, MAX(exec_state) running_state, SUM(ph_pages_io) disk_pages, SUM(lg_pages_io) mem_pages, " +
											"CONCAT(MAX(tran_id),'') tran_id, MAX(tran_state) tran_state, MAX(tran_iso) tran_iso, MAX(tran_auto_commit) auto_commit, " + 
											"SUM(locks) locks, CONCAT(MAX(blocked_by_tran_id),'') blocked_by_tran_id, " +
											"MAX(error) error, MAX([sql]) [sql] " +
											"FROM system.msessions WHERE id = {0}",
										this.ID);
		}

		/// <summary>
		/// Returns one row per instance and per distinct combination of the grouped columns;
		/// SessionInfo reads only the first.
		/// </summary>
		private string GetServerSessionInfoCommandText()
		{
			return string.Format("SELECT instance_id, CONCAT(max(id),'') id, exec_state running_state, ph_pages_io disk_pages, lg_pages_io mem_pages, " +
				"CONCAT(tran_id,'') tran_id, tran_state tran_state, tran_iso tran_iso, tran_auto_commit auto_commit, locks locks, " + 
				"CONCAT(blocked_by_tran_id,'') blocked_by_tran_id, error error, [sql] [sql] " +
				"FROM system.msessions WHERE id = {0} " +
				"GROUP BY instance_id, exec_state, ph_pages_io, lg_pages_io, CONCAT(tran_id,''), tran_state, tran_auto_commit, locks, CONCAT(blocked_by_tran_id,''), blocked_by_tran_id, error, [sql], tran_iso",
				this.ID);
		}

		public SessionInformation SessionInfo()
		{
			string commandText = string.Empty;
			// The type test is exact, so any subclass of InstanceSessionList would get the cluster
			// query.
			if(_sessions.GetType() == typeof(InstanceSessionList))
			{
				commandText = GetServerSessionInfoCommandText();
			}
			else
			{
				commandText = GetClusterSessionInfoCommandText();
			}
		
			SessionInformation sessInfo;
			sessInfo = new SessionInformation();

			try
			{
				DataTable info = Obbetec.Manager.Data.DataClass.Select(_sessions.Server.Connection_v2,commandText);

				// With no rows, or the cluster aggregate's one all-null row of a session that has
				// ended, the default struct is returned: null strings, zero counts, Pending,
				// UNKNOWN, READ_COMMITED and autoCommit false.
				if (info.Rows.Count > 0 && info.Rows[0]["running_state"] != DBNull.Value)
				{
					DataRow row = info.Rows[0];
					// Only the per-instance query returns instance_id.
					if (info.Columns.Contains("instance_id"))
						sessInfo.instanceID = Convert.ToInt32(row["instance_id"]);
					sessInfo.sessionID = row["id"].ToString();
					// Integer codes are cast straight to the enums, so an unknown code is stored
					// as is and fails only later in the string lookups.
					sessInfo.runningState = (RunningState)Convert.ToInt32(row["running_state"]);
					sessInfo.diskPages = Convert.ToInt64(row["disk_pages"]);
					sessInfo.memoryPages = Convert.ToInt64(row["mem_pages"]);
					sessInfo.transactionID = row["tran_id"].ToString();
					sessInfo.transactionState = (TransactionState)Convert.ToInt32(row["tran_state"]);
					sessInfo.transactionIsolationLevel = (TransactionIsolationLevel)Convert.ToInt32(row["tran_iso"]);
					sessInfo.autoCommit = Convert.ToBoolean(row["auto_commit"]);
					sessInfo.locks = Convert.ToInt32(row["locks"]);
					sessInfo.blockedByTransactionID = row["blocked_by_tran_id"].ToString();
					sessInfo.errorMessage = row["error"].ToString();
					sessInfo.executingSQL = row["sql"].ToString();
				}
			}
			catch(Exception)
			{
				throw;
			}
			
			return sessInfo;
		}

		/// <summary>
		/// Order must follow RunningState: entry n describes code n.
		/// </summary>
		private static string[] RunningStateStrings = new string[] 
			{
				"Pending (ready to process new statements, or return recordset to the client)", 
				"Waiting for NET messages from another DB instance",
				"Waiting for DISK IO to complete", 
				"Waiting to grant the lock", 
				"Waiting to grant latch lock on the DB page"
			};

		/// <summary>
		/// Order must follow TransactionState, one entry per code from UNKNOWN to ROLLINGBACK.
		/// </summary>
		private static string[] TransactionStateStrings = new string[] 
			{
				"Transaction has not began yet",
				"Transaction has not modified any data",
				"Transaction has modified some data",
				"Transaction has been committed",
				"Transaction has been aborted",
				"Transaction in precommit 2PC phase, one of ther db instances modified data",
				"Transaction in precommit 2PC phase, non of the instances modified any data",
				"Transaction in precommit 2PC phase, at least one instance failed transaction",
				"Transaction will be committed, all instances is commiting the changes",
				"Transaction will be aborted, all instances is rolling back the changes"
			};

	}
}
