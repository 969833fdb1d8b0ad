// Stand-in for Obbetec.Data.ObbetecClient.ObbetecTransaction (the Obbetec client library's
// transaction), over Npgsql 4.1.
using Npgsql;

namespace Obbetec.Data.ObbetecClient
{
	public class ObbetecTransaction
	{
		readonly NpgsqlTransaction transaction;

		internal ObbetecTransaction(NpgsqlTransaction transaction)
		{
			this.transaction = transaction;
		}

		public void Commit()
		{
			ObbetecConnection.Run(delegate { transaction.Commit(); return 0; });
		}

		public void Rollback()
		{
			ObbetecConnection.Run(delegate { transaction.Rollback(); return 0; });
		}
	}
}
