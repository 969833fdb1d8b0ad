/*
 * Stands for one table of a Database, known by name, catalog id and path, and reads its figures
 * from the server's system catalogs through the owning database's Connection_v2. GetStatistics
 * sums row and data-page counts from system.mtables joined to system.systables,
 * GetPerformanceCounters sums per-second activity and file size from system.mtables, and
 * UpdateStatistics asks the server to generate fresh statistics. Every query selects by the
 * table's id, so the results only mean something for a table that already exists on the server.
 */
using System;
using Obbetec.Manager.Data;
using System.Data.SqlClient;
using System.Data;
using Obbetec.Manager.Properties;
using Obbetec.Manager.Forms;
using System.Windows.Forms;

namespace Obbetec.DatabaseManager
{
	public class Table
	{
        private Database _db;
		private string _name = "";
		private long _id = -1;
		private string _path = "";
		private System.Collections.ArrayList _columns = new System.Collections.ArrayList();
		private System.Collections.ArrayList _indexes = new System.Collections.ArrayList();

		/// <summary>
		/// Leaves the id at -1, so IsNew stays true for a table made this way.
		/// </summary>
		public Table(Database db)
		{
            _db = db;
		}

		public Table(string name, long id, string path, Database db)
		{
			_name = name;
			_id = id;
			_path = path;
            _db = db;
		}

		public bool IsSystemTable
		{
			get
			{
				// A table counts as a system table exactly when its database has DatabaseId 0.
				if ( _db.DatabaseId != 0 ) 
					return false;

				return true;
			}
		}

		public string Name
		{ 
            get { return _name;}
		}

		public long ID
		{ 
            get { return _id;}
		}

		public string Path
		{ 
            get { return _path;}
		}

		public Database Database
		{
            get { return _db;}
		}

		public bool IsNew
		{
			get{ if(_id == -1) return true; return false;}
		}

		/// <summary>
		/// The three ref values are overwritten only when the query returns a row; otherwise the
		/// caller's values stay as passed in.
		/// </summary>
		public void GetStatistics(ref int approxRowsNum, ref int leafPages, ref DateTime lastGenerated)
		{
			string sSql = string.Format("select " +
				"  sum(m.ncount) approx_rows, " +
				"  sum(m.dpages) approx_dpages, " +
				"  max(s.stats_timestamp) stats_generated " +
				"from " +
				"  system.systables s join system.mtables m on (s.id = m.id) " +
				"where s.id = {0}", _id);
			DataTable dtStat = DataClass.Select(_db.DatabaseServer.Connection_v2, sSql);
			if(dtStat.Rows.Count > 0)
			{
				DataRow rdStat = dtStat.Rows[0];
				approxRowsNum = Convert.ToInt32(rdStat["approx_rows"]);
				leafPages = Convert.ToInt32(rdStat["approx_dpages"]);
				lastGenerated = Convert.ToDateTime(rdStat["stats_generated"]);
			}

		}

		public void UpdateStatistics()
		{
            // Runs in the context of the owning database. Both names go into the statement quoted,
            // "]" doubled.
            string sSql = string.Format("use [{0}] gen stats for table [{1}]", _db.DatabaseName.Replace("]", "]]"), _name.Replace("]", "]]"));
			DataClass.Execute(_db.DatabaseServer.Connection_v2, sSql);
		}

		public PerformanceCounters GetPerformanceCounters()
		{
			PerformanceCounters pc = new PerformanceCounters();
			string sSql = string.Format("select " +
				"  sum(inserts_sec) inserts, " +
				"  sum(deletes_sec) deletes, " +
				"  sum(updates_sec) updates, " +
				"  avg(cache_hit_ratio) cache_hit_ratio, " +
				"  sum(cache_page_io_sec) memory_page_io, " +
				"  sum(disk_page_io_sec) disk_page_io, " +
				"  sum(file_size) size " +
				"from system.mtables where id = {0}", _id );
			DataTable dt = DataClass.Select(_db.DatabaseServer.Connection_v2, sSql);
			// With no rows to sum the one row the query gives holds nulls; the counters stay zero.
			if(dt.Rows.Count > 0 && dt.Rows[0]["inserts"] != DBNull.Value)
			{
				DataRow rd = dt.Rows[0];
				// Convert.ToInt32 rounds the averaged ratio to the nearest integer with ties going
				// to even, so 92.5 becomes 92 and 93.5 becomes 94.
				pc.CacheHitRatio = Convert.ToInt32(rd["cache_hit_ratio"]);
				pc.DeletesNum = Convert.ToInt32(rd["deletes"]);
				pc.FileSize = Convert.ToInt32(rd["size"]);
				pc.InsertsNum = Convert.ToInt32(rd["inserts"]);
				pc.ReadsCache = Convert.ToInt32(rd["memory_page_io"]);
				pc.ReadsDisk = Convert.ToInt32(rd["disk_page_io"]);
				pc.UpdatesNum = Convert.ToInt32(rd["updates"]);
			}
			return pc;
		}

		public void AddIndex()
		{

		}

		public void DropIndex()
		{

		}

		public void ModifyIndex()
		{

		}

		public void AddColumn()
		{

		}

		public void DropColumn()
		{

		}

		public void ModifyColumn()
		{ 

		}
    }
}
