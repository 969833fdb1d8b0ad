/*
 * Supplies a monitor's server-wide statistics as an Activity2 parameter list. One SQL statement
 * aggregates the per-table rows of system.mtables and another the rows of system.mtransactions.
 * Each result column becomes one named parameter under a group heading, and UpdateParameterList
 * rebuilds the whole list on every call.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Obbetec.Data.ObbetecClient;
using Obbetec.Manager;
using Obbetec.Manager.Data;

namespace Obbetec.DatabaseManager
{
	public class ServerActivity : Activity2
	{
		private Monitor monitor;

		private readonly string tableActivityStmt = 
			"select " + 
			"  sum(deletes_sec) deletes_sec, " +
			"  sum(inserts_sec) inserts_sec, " +
			"  sum(updates_sec) updates_sec, " +
			"  sum(selects_sec) selects_sec, " +
			"  avg(cache_hit_ratio) cache_hit_ratio, " +
			"  sum(cache_page_io_sec) cache_page_io_sec, " +
			"  sum(disk_page_io_sec) disk_page_io_sec, " +
			"  sum(file_size) file_size " +
			"from system.mtables";

		private readonly string transactionActivityStmt = 
			"select " + 
			"  sum(exec_tran) exec_tran, " + 
			"  sum(tran_sec) tran_sec, " + 
			"  sum(commit_sec) commit_sec, " + 
			"  sum(abort_sec) abort_sec " + 
			"from system.mtransactions"; 

		public ServerActivity(Monitor monitor)
		{
			this.monitor = monitor;
		}

		public override string GetEndpoint()
		{
			return "";
		}

		public override Server GetServer()
		{
			return monitor.Server;
		}

		public override void UpdateParameterList()
		{
			LoadParameterList();		
		}

		protected override void LoadParameterList()
		{
			// Clearing first makes each update replace the list instead of appending to it.
			parameterList.Clear();

			// One counter runs across both groups. When each query returns its one row, "Tables
			// Activity" is 1, its eight values are 2 to 9, "Transactions Activity" is 10 and its
			// four values are 11 to 14.
			int index = 0;

			AddGroupParameter(++index, "Tables Activity");

			DataTable table;
			table = DataClass.Select(monitor.Server.Connection_v2, tableActivityStmt);
			// An aggregate with no GROUP BY returns one row, so this loop runs once. Over empty
			// tables the sums are NULL, and DBNull's ToString gives "".
			foreach(DataRow row in table.Rows)
			{
				AddParameter(++index, "Number of deleted rows per second", row["deletes_sec"].ToString());
				AddParameter(++index, "Number of inserted rows per second", row["inserts_sec"].ToString());
				AddParameter(++index, "Number of updated rows per second", row["updates_sec"].ToString());
				AddParameter(++index, "Number of select queries per second", row["selects_sec"].ToString());
				AddParameter(++index, "Cache hit ratio for the DB pages of the table", row["cache_hit_ratio"].ToString());
				AddParameter(++index, "Read DB pages from cache per second", row["cache_page_io_sec"].ToString());
				AddParameter(++index, "Read DB pages from disk per second (since the page not found in the cache)", row["disk_page_io_sec"].ToString());
				AddParameter(++index, "Size of the table in megabytes", row["file_size"].ToString());
			}
			
			AddGroupParameter(++index, "Transactions Activity");

			table = DataClass.Select(monitor.Server.Connection_v2, transactionActivityStmt);

			foreach(DataRow row in table.Rows)
			{
				AddParameter(++index, "Number of active transactions (not yet committed/aborted)", row["exec_tran"].ToString());
				AddParameter(++index, "Number of transactions per second", row["tran_sec"].ToString());
				AddParameter(++index, "Number of commited transactions per second", row["commit_sec"].ToString());
				AddParameter(++index, "Number of aborted transactions per second", row["abort_sec"].ToString());
			}

		}

    }
}
