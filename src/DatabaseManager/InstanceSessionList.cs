/*
 * Loads the sessions of one server instance from system.msessions into the inherited session list,
 * optionally filtered by execution state. RefreshSessionList builds the query, clears the list,
 * then adds one Session per returned row with itself as owner.
 */
using System;
using System.Collections.Generic;
using Obbetec.Manager.Data;
using System.Data;

namespace Obbetec.DatabaseManager
{
    public class InstanceSessionList : SessionList
    {
        private ServerInstance _instance;

        public InstanceSessionList(ServerInstance instance)
        {
            _instance = instance;
        }

        public ServerInstance ServerInstance
        {
            get { return _instance; }
        }

        public override Server Server
        {
            get { return _instance.Server; }
        }

        public override void RefreshSessionList(string runningStates)
        {
            string runningStatesQuery = "";
            // runningStates is comma-separated; entries that don't parse as integers are dropped,
            // and survivors are rewritten from the parsed value so only numbers reach the SQL.
            // Example: " 1, x,3" gives "and exec_state in (1,3)"; if nothing parses, no filter is
            // added.
            if (!string.IsNullOrEmpty(runningStates))
            {
                List<string> states = new List<string>();
                foreach (string state in runningStates.Split(','))
                {
                    int value;
                    if (int.TryParse(state.Trim(), out value))
                        states.Add(value.ToString());
                }
                if (states.Count > 0)
                    runningStatesQuery = string.Format("and exec_state in ({0})", string.Join(",", states.ToArray()));
            }

            string query =
                "select \n" +
                "  concat(id,'') id, \n" +
                "  (exec_state) running_state, \n" +
                "  concat(tran_id, '') tran_id, \n" +
                "  tran_state, \n" +
                "  concat(blocked_by_tran_id,'') blocked_by_tran_id \n" +
                "from system.msessions \n" +
                "where instance_id = {1} {0}";
            // {1} takes the instance ID and {0} the optional filter, appended after the WHERE
            // condition.
            query = string.Format(query, runningStatesQuery, _instance.ID);

            // Cleared before the query runs, so if Select throws the list is left empty.
            _sessions.Clear();
            DataTable dtSessions = DataClass.Select(this.Server.Connection_v2, query);
            foreach (DataRow row in dtSessions.Rows)
            {
                // Numeric states are cast to the Session enums; a value with no matching member is
                // kept without error.
                Session session = new Session(
                    this,
                    row["id"].ToString(),
                    (Session.RunningState)Convert.ToInt32(row["running_state"]),
                    row["tran_id"].ToString(),
                    (Session.TransactionState)Convert.ToInt32(row["tran_state"]), 
                    row["blocked_by_tran_id"].ToString());
                _sessions.Add(session);
            }
        }
    }
}
