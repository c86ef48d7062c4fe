public delegate void ResponseDelegate(SmartFoxClientAPI.Data.SFSObject data);
