public delegate void ErrorDelegate(string msg);
