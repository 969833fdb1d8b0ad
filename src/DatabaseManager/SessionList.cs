/*
 * Loads the current sessions from system.msessions into a list of Session objects and looks them
 * up by id. Each refresh replaces the whole list, using the owning Monitor's server unless a
 * subclass overrides Server.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Obbetec.Manager;
using Obbetec.Manager.Data;

namespace Obbetec.DatabaseManager
{
	public class SessionList
	{
		private Monitor _monitor;
		protected ArrayList _sessions = new ArrayList();

		/// <summary>
		/// Leaves _monitor null, so subclasses built this way must override Server.
		/// </summary>
		protected SessionList()
		{
		}

		public SessionList(Monitor monitor)
		{
			_monitor = monitor;
		}

		public Monitor Monitor
		{
			get
			{
				return _monitor;
			}
		}

		public virtual Server Server
		{
			get
			{
				return _monitor.Server;
			}
		}

		public ArrayList Sessions
		{
			get
			{
				return _sessions;
			}
		}

		/// <summary>
		/// runningStates is a comma-separated list of exec_state codes inserted unchanged: "1,2"
		/// gives where exec_state in (1,2), while an empty string lists every session. Rows are
		/// grouped per id, taking each state's maximum across instances.
		/// </summary>
		public virtual void RefreshSessionList(string runningStates)
		{
			string whereStatement = "";
			if(runningStates != "")
			{
				whereStatement = string.Format("where exec_state in ({0})",runningStates);
			}

			string commandText = string.Format(
				"select   concat(id,'') id,   max(exec_state) running_state,   concat(max(tran_id), '') tran_id,"
				+ "   max(tran_state) tran_state,   concat(max(blocked_by_tran_id),'') blocked_by_tran_id " +
				"from system.msessions {0} " +
				"group by concat(id,'')",
				whereStatement);

			// Cleared before the query, so a failing Select leaves the list empty.
			_sessions.Clear();
			DataTable sessions = Obbetec.Manager.Data.DataClass.Select(this.Server.Connection_v2, commandText);

			foreach (DataRow row in sessions.Rows) 
			{
				Session session = new Session(this, 
					row["id"].ToString(), 
					(Session.RunningState) Convert.ToInt32(row["running_state"]),
					row["tran_id"].ToString(), 
					(Session.TransactionState) Convert.ToInt32(row["tran_state"]),
					row["blocked_by_tran_id"].ToString()
					);
        
				_sessions.Add(session);
			}
		}
		
		public Session SessionByID(string sessionID)
		{
			foreach (Session session in _sessions)
			{
				if (session.ID == sessionID) 
				{
					return session;
				}
			}
			return null;
		}
	}
}
