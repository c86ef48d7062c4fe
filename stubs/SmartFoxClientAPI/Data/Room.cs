// Stands for the SmartFox 1.x client's Room (SmartFoxClientAPI.Data): a room and the users in it (id -> User).
using System.Collections;

namespace SmartFoxClientAPI.Data
{
	public class Room
	{
		private string name;
		private Hashtable userList = new Hashtable();

		public Room(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return name;
		}

		public Hashtable GetUserList()
		{
			return userList;
		}

		public void AddUser(User user)
		{
			userList[user.GetId()] = user;
		}
	}
}
