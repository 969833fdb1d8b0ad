// Stand-in for Obbetec.Data.ObbetecClient.ObbetecUnmanaged (the Obbetec client library's native
// helpers).
using System;
using System.IO;

namespace Obbetec.Data.ObbetecClient
{
	public static class ObbetecUnmanaged
	{
		/// <summary>
		/// Throws UnauthorizedAccessException unless the program runs as root (effective uid 0,
		/// read from /proc/self/status; Mono's Environment.UserName follows $USER).
		/// </summary>
		public static void CheckUserAdmin()
		{
			const string status = "/proc/self/status";
			if (File.Exists(status))
			{
				foreach (string line in File.ReadAllLines(status))
				{
					string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (fields.Length > 2 && fields[0] == "Uid:" && fields[2] == "0")
						return;
				}
			}
			throw new UnauthorizedAccessException("The program does not run as an administrator (root).");
		}
	}
}
