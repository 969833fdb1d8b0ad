/*
 * Pairs a group name with an integer index; the constructor sets both, and plain get/set
 * properties replace them later without checks.
 */
namespace Obbetec.DatabaseManager
{
	public class ServerGroup
	{

		private string groupName;
		private int groupIndex;

		public string GroupName 
		{ 
			get
			{
				return groupName;
			}
			set
			{
				groupName = value;
			}
		}
		
		public int GroupIndex 
		{ 
			get
			{
				return groupIndex;
			}
			set
			{
				groupIndex = value;
			}
		}
		

		public ServerGroup( string groupName, int groupIndex )
		{
			this.groupName = groupName;
			this.groupIndex = groupIndex;
		}
		

		
	}
	
}
