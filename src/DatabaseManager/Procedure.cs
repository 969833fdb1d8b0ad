/*
 * Holds the name, numeric ID, SQL text and owning database of a stored procedure as read-only
 * values set once by the constructor, with no validation or queries of its own.
 */
namespace Obbetec.DatabaseManager
{
    /// <summary>
    /// Represents a database stored procedure
    /// </summary>
    public class Procedure
    {
        private string procedureName;
        private long procedureId;
        private string procedureSql;
        private Database database;

        public string ProcedureName
        {
            get { return procedureName; }
        }
        public long ProcedureId
        {
            get { return procedureId; }
        }
        public string ProcedureSql
        {
            get { return procedureSql; }
        }
        public Database ProcedureDatabase
        {
            get { return database; }
        }

        /// <summary>
        /// Arguments are stored as given; a null name, SQL text or database is accepted.
        /// </summary>
        public Procedure(string procedureName, long procedureId, string procedureSql, Database database)
        {
            this.procedureName = procedureName;
            this.procedureId = procedureId;
            this.procedureSql = procedureSql;
            this.database = database;
        }
    }
}
