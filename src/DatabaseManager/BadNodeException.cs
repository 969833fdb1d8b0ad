/*
 * Thrown by the tree view code when a searched-for node is absent.
 */
using System;

namespace Obbetec.DatabaseManager
{
	public class BadNodeException: Exception
	{
		public BadNodeException()
		{
		}
	}
}
