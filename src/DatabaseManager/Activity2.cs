using System.Collections;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// The activity figures of a server or of one instance, as a list of ActivityParameter in
	/// display order. Group rows head the figures that follow them.
	/// </summary>
	public abstract class Activity2
	{
		protected ArrayList parameterList = new ArrayList();

		public ArrayList ParameterList
		{
			get {return parameterList;}
		}

		protected void AddGroupParameter(int id, string name)
		{
			parameterList.Add(new ActivityParameter(id, name, string.Empty, true));
		}

		protected void AddParameter(int id, string name, string parameterValue)
		{
			parameterList.Add(new ActivityParameter(id, name, parameterValue, false));
		}

		public abstract string GetEndpoint();

		public abstract Server GetServer();

		public abstract void UpdateParameterList();

		protected abstract void LoadParameterList();
	}
}
