/*
 * Holds a set of integer counters as public fields, with no logic or checks of its own.
 */
namespace Obbetec.DatabaseManager
{
	public class PerformanceCounters
	{
		public int CacheHitRatio;
		public int ReadsCache;
		public int ReadsDisk;
		public int FileSize;
		public int InsertsNum;
		public int DeletesNum;
		public int UpdatesNum;
	}
}
