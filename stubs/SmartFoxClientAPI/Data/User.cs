// Stands for the SmartFox 1.x client's User (SmartFoxClientAPI.Data): a user in a room, with its variables.
using System.Collections;

namespace SmartFoxClientAPI.Data
{
	public class User
	{
		private int id;
		private string name;
		private Hashtable variables = new Hashtable();

		public User(int id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public int GetId()
		{
			return id;
		}

		public string GetName()
		{
			return name;
		}

		public object GetVariable(string varName)
		{
			return variables[varName];
		}
	}
}
