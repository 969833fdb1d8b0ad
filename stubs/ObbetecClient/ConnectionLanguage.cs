// Stand-in for Obbetec.Data.ObbetecClient.ConnectionLanguage (the Obbetec client library's
// statement languages).
namespace Obbetec.Data.ObbetecClient
{
	public enum ConnectionLanguage
	{
		Sql,
		Dql
	}
}
