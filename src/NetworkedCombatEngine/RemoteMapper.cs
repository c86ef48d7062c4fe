using System;
using System.Collections;
using SmartFoxClientAPI.Data;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// Maps remote call names to methods, and calls the other side.
	/// </summary>
	public class RemoteMapper
	{
		private Hashtable methods=new Hashtable();

		public RemoteMapper()
		{
		}

		protected void Add(string name, InvokeMethod method)
		{
			methods[name]=method;
		}

		protected int GetInt(object value)
		{
			return Convert.ToInt32(value);
		}

		public void InvokeRemote(string name, Hashtable args)
		{
			if(Combat.Connection != null && Combat.Connection.SmartFox != null)
				Combat.Connection.SmartFox.SendXtMessage("NCE", name, args);
		}

		public static Hashtable MapObject(SFSObject obj)
		{
			Hashtable h=new Hashtable();
			foreach(object key in obj.Keys())
				h[key]=obj.Get(key);

			return h;
		}
	}
}
