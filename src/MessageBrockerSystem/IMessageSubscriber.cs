namespace MessageBrockerSystem
{
	public interface IMessageSubscriber
	{
		void OnMessage(Message msg);
	}
}
