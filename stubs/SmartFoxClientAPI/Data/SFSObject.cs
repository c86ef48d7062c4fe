// Stands for the SmartFox 1.x client's SFSObject (SmartFoxClientAPI.Data): the key/value object of extension messages.
using System.Collections;

namespace SmartFoxClientAPI.Data
{
	public class SFSObject
	{
		private Hashtable data = new Hashtable();

		public void Put(object key, object val)
		{
			data[key] = val;
		}

		public object Get(object key)
		{
			return data[key];
		}

		public ICollection Keys()
		{
			return data.Keys;
		}

		public int Size()
		{
			return data.Count;
		}
	}
}
