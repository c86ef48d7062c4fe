using System.Collections;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;

/// <summary>
/// Connection to the game server: joins the room of a call, sends the extension command
/// and hands the answer to the handler of its method, or the failure to the error handlers.
/// </summary>
public class NetworkManager
{
	private static NetworkManager instance;

	public static NetworkManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new NetworkManager();
			}
			return instance;
		}
	}

	public static SmartFoxClient Connection;

	private Hashtable methodHandlers = new Hashtable();
	private ArrayList errorHandlers = new ArrayList();

	public void AddMethodHandler(string method, ResponseDelegate handler)
	{
		methodHandlers[method] = handler;
	}

	public void AddErrorHandler(ErrorDelegate handler)
	{
		errorHandlers.Add(handler);
	}

	// command = "<extension>.<method>", e.g. "Updates.GetLevelsData"
	public void Call(string room, string command, Hashtable parameters)
	{
		if (Connection == null || !Connection.IsConnected)
		{
			Connect();
			if (!Connection.IsConnected)
			{
				return;
			}
		}
		if (Connection.GetActiveRoom() == null || Connection.GetActiveRoom().GetName() != room)
		{
			Connection.JoinRoom(room);
		}
		string[] parts = command.Split('.');
		Connection.SendXtMessage(parts[0], parts[1], parameters);
	}

	public void Disconnect()
	{
		if (Connection != null)
		{
			Connection.Disconnect();
		}
	}

	private void Connect()
	{
		Connection = new SmartFoxClient();
		Connection.onConnection += OnConnection;
		Connection.onExtensionResponse += OnExtensionResponse;
		Connection.Connect();
	}

	private void OnConnection(bool success, string error)
	{
		if (!success)
		{
			foreach (ErrorDelegate handler in errorHandlers)
			{
				handler(error);
			}
		}
	}

	private void OnExtensionResponse(object dataObj, string type)
	{
		SFSObject data = dataObj as SFSObject;
		ResponseDelegate handler = methodHandlers[data.Get("_cmd")] as ResponseDelegate;
		if (handler != null)
		{
			handler(data);
		}
	}
}
