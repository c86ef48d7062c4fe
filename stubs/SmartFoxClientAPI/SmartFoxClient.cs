// Stands for the SmartFox 1.x client (SmartFoxClientAPI.SmartFoxClient): it connects to the game's map server
// stand-in (MapServer, in this process), joins its rooms, sends extension messages and hands back the answers.
using System.Collections;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
	public class SmartFoxClient
	{
		public delegate void OnConnectionDelegate(bool success, string error);
		public delegate void OnExtensionResponseDelegate(object dataObj, string type);

		public event OnConnectionDelegate onConnection;
		public event OnExtensionResponseDelegate onExtensionResponse;

		private MapServer server;
		private Room activeRoom;
		private static int lastUserId = 0;

		public bool IsConnected
		{
			get { return server != null; }
		}

		// Connects to the map server named by MapServer.MapsDir; an unset or missing folder is an unreachable server.
		public void Connect()
		{
			server = MapServer.Open();
			if (onConnection != null)
			{
				onConnection(server != null, server != null ? "" : "Connection refused");
			}
		}

		public void JoinRoom(string roomName)
		{
			activeRoom = server.GetRoom(roomName);
			lastUserId++;
			activeRoom.AddUser(new User(lastUserId, "guest_" + lastUserId));
		}

		public Room GetActiveRoom()
		{
			return activeRoom;
		}

		public void SendXtMessage(string xtName, string cmd, Hashtable paramObj)
		{
			SFSObject answer = server.HandleRequest(activeRoom.GetName(), xtName, cmd, paramObj);
			if (onExtensionResponse != null)
			{
				onExtensionResponse(answer, "xml");
			}
		}

		public void Disconnect()
		{
			server = null;
			activeRoom = null;
		}
	}
}
