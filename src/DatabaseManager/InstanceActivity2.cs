/*
 * Builds a grouped, numbered list of live performance figures for one server instance by running
 * seven catalog queries against the instance's server connection. Each query string holds a {0}
 * placeholder that LoadParameterList fills with the instance ID before passing it to
 * DataClass.Select, which returns a DataTable. For each query a group header is added first, then
 * every returned row contributes a fixed set of labelled values read from named columns.
 * UpdateParameterList simply reruns the whole load, so each refresh issues all seven queries again
 * and replaces the previous list.
 */
using Obbetec.Manager.Data;
using System.Data;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Represents server instance activity
	/// </summary>
	public class InstanceActivity2 : Activity2
	{
		/// <summary>
		/// Wrapped instance that supplies the endpoint, the server and its connection, and the ID
		/// substituted into every query below.
		/// </summary>
		protected ServerInstance instance;

		/// <summary>
		/// Per-table counters; the query may return several rows, and each row adds its own block
		/// of eleven values under the Tables Activity group. The {0} placeholder is filled by
		/// string.Format with instance.ID.
		/// </summary>
		private readonly string tableActivityStmt = "select	\n"+
			"  instance_id,	\n"+
			"  concat(id,'') id,	\n"+
			"  deletes_sec,	\n"+
			"  inserts_sec,	\n"+
			"  updates_sec,	\n"+
			"  selects_sec,	\n"+
			"  cache_hit_ratio,	\n"+
			"  cache_page_io_sec,	\n"+
			"  disk_page_io_sec,	\n"+
			"  file_size,	\n"+
			"  page_split_sec,	\n"+
			"  page_alloc_sec,	\n"+
			"  page_free_sec	\n"+
			"from system.mtables \n"+
			"where instance_id = {0}";

		/// <summary>
		/// Transaction counters; each row yields four values read by the column names listed here,
		/// so a renamed column would make the DataRow lookup throw.
		/// </summary>
		private readonly string transactionActivityStmt = "select	\n"+
			"  instance_id,	\n"+
			"  exec_tran,	\n"+
			"  tran_sec,	\n"+
			"  commit_sec,	\n"+
			"  abort_sec	\n"+
			"from system.mtransactions \n"+
			"where instance_id = {0}";

		/// <summary>
		/// Transaction log counters; commit_sec and file_size share names with columns of other
		/// queries but are read from this query's own result.
		/// </summary>
		private readonly string transactionLogActivityStmt = "select	\n"+
			"  instance_id,	\n"+
			"  log_bytes_sec,	\n"+
			"  disk_sec,	\n"+
			"  commit_sec,	\n"+
			"  file_size	\n"+
			"from system.mtransactionlog \n"+
			"where instance_id = {0}";

        /// <summary>
        /// Lock counters; four values per returned row.
        /// </summary>
        private readonly string lockActivityStmt = "select	\n" +
            "  instance_id,	\n" +
            "  deadlock_sec,	\n" +
            "  grant_locks,	\n" +
            "  lock_sec,	\n" +
            "  block_tran	\n" +
            "from system.mlocks \n" +
            "where instance_id = {0}";

		/// <summary>
		/// Page cache counters; eight values per returned row.
		/// </summary>
		private readonly string cacheManagerActivityStmt = "select	\n"+
			"  instance_id,	\n"+
			"  free,	\n"+
			"  pinned,	\n"+
			"  dirty,	\n"+
			"  page_faults,	\n"+
			"  checkpoint_pages_sec,	\n"+
			"  checkpoint_group_pages,	\n"+
			"  lwriter_pages_sec,	\n"+
			"  lwriter_group_pages	\n"+
			"from system.mpagecache	\n"+
			"where instance_id = {0}	";

		/// <summary>
		/// Per network layer figures; protocol is bracket-quoted in the SQL, and the code reads it
		/// back from the column named protocol.
		/// </summary>
		private readonly string networkActivityStmt = "select	\n"+
			"  instance_id,	\n"+
			"  id,	\n"+
			"  [protocol],	\n"+
			"  read_bytes_sec,	\n"+
			"  write_bytes_sec,	\n"+
			"  requests_sec	\n"+
			"from system.mnetwork	\n"+
			"where instance_id = {0}";

		/// <summary>
		/// Per process figures; each returned row adds four values.
		/// </summary>
		private readonly string processActivityStmt = "select	\n"+
			"  instance_id,	\n"+
			"  id,	\n"+
			"  busy,	\n"+
			"  total,	\n"+
			"  queue,	\n"+
			"  switch_per_sec,	\n"+
			"  connections	\n"+
			"from system.mprocesses	\n"+
			"where instance_id = {0}";

		public InstanceActivity2(ServerInstance instance)
		{
			this.instance = instance;
		}

		/// <summary>
		/// Forwarded from the wrapped instance; no query is run.
		/// </summary>
		public override string GetEndpoint()
		{
			return instance.EndPoint;
		}

		public override Server GetServer()
		{
			return instance.Server;
		}

		/// <summary>
		/// Rebuilds the list from scratch by rerunning every query in LoadParameterList.
		/// </summary>
		public override void UpdateParameterList()
        {
            LoadParameterList();
        }

		protected override void LoadParameterList() 
		{
			// Cleared first so a refresh replaces, rather than appends to, the earlier figures.
			parameterList.Clear() ;
			// Running index shared by all groups: pre-increment makes numbering start at 1 and
			// stay consecutive across groups. Example: with one table row, Tables Activity gets 1,
			// its eleven values 2 to 12, and Transactions Activity 13; with no rows, Transactions
			// Activity gets 2.
			int i=0 ;

			// The header is added before querying, so a group appears even when its query returns
			// no rows.
			AddGroupParameter(++i, "Tables Activity");
			// string.Format puts instance.ID into the WHERE clause before the query is sent.
			DataTable dt = DataClass.Select(instance.Server.Connection_v2, string.Format(tableActivityStmt, instance.ID));
			// One block of eleven values per table row; values are converted with ToString, so a
			// database null becomes an empty string.
			foreach(DataRow drow in dt.Rows)
			{
				AddParameter(++i,"Number of deleted rows per second",drow["deletes_sec"].ToString());
				AddParameter(++i,"Number of inserted rows per second",drow["inserts_sec"].ToString());
				AddParameter(++i,"Number of updated rows per second",drow["updates_sec"].ToString());
				AddParameter(++i,"Number of select queries per second",drow["selects_sec"].ToString());
				AddParameter(++i,"Cache hit ratio for the DB pages of the table",drow["cache_hit_ratio"].ToString());
				AddParameter(++i,"Read DB pages from cache per second",drow["cache_page_io_sec"].ToString());
				AddParameter(++i,"Read DB pages from disk per second (since the page not found in the cache)", drow["disk_page_io_sec"].ToString()); 
				AddParameter(++i,"Size of the table in megabytes",drow["file_size"].ToString());
				AddParameter(++i,"DB page splits per second, during B+TREE split",drow["page_split_sec"].ToString());
				AddParameter(++i,"Allocated new DB pages per second",drow["page_alloc_sec"].ToString());
				AddParameter(++i,"Released DB pages per second",drow["page_free_sec"].ToString());
			}
			
			AddGroupParameter(++i, "Transactions Activity");
			dt = DataClass.Select(instance.Server.Connection_v2, string.Format(transactionActivityStmt, instance.ID));
			foreach(DataRow drow in dt.Rows)
			{
				AddParameter(++i,"Number of active transactions (not yet committed/aborted)",drow["exec_tran"].ToString());
				AddParameter(++i,"Number of transactions per second",drow["tran_sec"].ToString());
				AddParameter(++i,"Number of commited transactions per second",drow["commit_sec"].ToString());
				AddParameter(++i,"Number of aborted transactions per second",drow["abort_sec"].ToString());
			}

			AddGroupParameter(++i, "Transaction Log Activity");
			dt = DataClass.Select(instance.Server.Connection_v2, string.Format(transactionLogActivityStmt, instance.ID));
			foreach(DataRow drow in dt.Rows)
			{
				AddParameter(++i,"Number of bytes written to transaction log per second",drow["log_bytes_sec"].ToString());
				AddParameter(++i,"Number of write operations to transaction log per second",drow["disk_sec"].ToString());
				AddParameter(++i,"Number of request to write transaction log buffer to disk",drow["commit_sec"].ToString());
				AddParameter(++i,"Size of the transaction log file in megabytes",drow["file_size"].ToString());
			}

			AddGroupParameter(++i, "Locks Activity");
			dt = DataClass.Select(instance.Server.Connection_v2, string.Format(lockActivityStmt, instance.ID));
			foreach(DataRow drow in dt.Rows)
			{
				AddParameter(++i,"Number of deadlocks discovered & resolved per second",drow["deadlock_sec"].ToString());
				AddParameter(++i,"Number of row-level locks currently granted",drow["grant_locks"].ToString());
				AddParameter(++i,"Number of granted locks per second",drow["lock_sec"].ToString());
				AddParameter(++i,"Number of blocked transactions (waiting for the lock)",drow["block_tran"].ToString());
			}

			AddGroupParameter(++i, "Cache Manager Activity");
			dt = DataClass.Select(instance.Server.Connection_v2, string.Format(cacheManagerActivityStmt, instance.ID));
			foreach(DataRow drow in dt.Rows)
			{
				AddParameter(++i,"Number of free elements (each holds one DB page) in DB page cache",drow["free"].ToString());
				AddParameter(++i,"Number of cached DB pages and locked in memory",drow["pinned"].ToString());
				AddParameter(++i,"Number of modified DB pages in the cache",drow["dirty"].ToString());
				AddParameter(++i,"Number of page faults per second",drow["page_faults"].ToString());
				AddParameter(++i,"Checkpoint process write dirty pages to disk (DB pages)",drow["checkpoint_pages_sec"].ToString());
				AddParameter(++i,"Checkpoint process write dirty pages to disk (DB pages grouped together)",drow["checkpoint_group_pages"].ToString());
				AddParameter(++i,"Number of dirty pages written to disk in single IO (DB pages)",drow["lwriter_pages_sec"].ToString());
				AddParameter(++i,"Number of dirty pages written to disk in single IO (DB pages grouped together)",drow["lwriter_group_pages"].ToString());
			}

			AddGroupParameter(++i, "Network Activity");
			dt = DataClass.Select(instance.Server.Connection_v2, string.Format(networkActivityStmt, instance.ID));
			foreach(DataRow drow in dt.Rows)
			{
				// Each network layer row adds its ID and name alongside its three rates.
				AddParameter(++i,"Network layer unique ID",drow["id"].ToString());
				AddParameter(++i,"Name of the network layer",drow["protocol"].ToString());
				AddParameter(++i,"Number of bytes the particular net layer received per second",drow["read_bytes_sec"].ToString());
				AddParameter(++i,"Number of bytes the particular net layer send per second",drow["write_bytes_sec"].ToString());
				AddParameter(++i,"Number of requests per second",drow["requests_sec"].ToString());
			}
			
			AddGroupParameter(++i, "Process Activity");
			dt = DataClass.Select(instance.Server.Connection_v2, string.Format(processActivityStmt, instance.ID));
			foreach(DataRow drow in dt.Rows)
			{
				// Each process row adds four values, and this group ends the list, so its last
				// value carries the highest index.
				AddParameter(++i,"Number of busy worker threads per process",drow["busy"].ToString());
				AddParameter(++i,"Number of queued SQL requests",drow["queue"].ToString());
				AddParameter(++i,"Context switches between worker threads per second per process",drow["switch_per_sec"].ToString());
				AddParameter(++i,"Number of connections on the process",drow["connections"].ToString());
			}
		}
	}
}
