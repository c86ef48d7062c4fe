namespace MessageBrockerSystem
{
	public delegate void MessageDelegate(Message msg);
}
