/*
 * Routes Message objects from senders to subscribers by named queue and integer message type. Each
 * queue is a Hashtable from message type to a multicast MessageDelegate, and AddSubscriber chains
 * subscriber.OnMessage onto the delegate for each type it asks for. A queue must first be made
 * with CreateQueue; calls that name an unknown queue do nothing. SendMessage delivers only while
 * Enabled is true, and Enabled starts false, whereas ForceSendMessage always delivers.
 */
using System.Collections;

namespace MessageBrockerSystem
{
	/// <summary>
	/// The message type selects which subscribers run, and the payload's shape depends on the type,
	/// such as a Hashtable for GameWon or a KillType for Kill in the trackers.
	/// </summary>
	public class Message
	{
		// message ids of the "GameActionMessages" queue (0, 2, 6, 7 and 8 are fixed by the senders)
		public static class Type
		{
			public const int GameRestart = 0;
			public const int GameFinished = 1;
			public const int GameWon = 2;
			public const int GameLost = 3;
			public const int GameDraw = 4;
			public const int TurnStarted = 5;
			public const int Kill = 6;
			public const int SpecialTileActivated = 7;
			public const int Infection = 8;
			public const int Death = 9;
			public const int GameWonOnline = 11;
		}

		object sender;
		int messageType;
		object messageObject;
	
		public Message(object sender, int messageType, object messageObject)
		{
			this.sender = sender;
			this.messageObject = messageObject;
			this.messageType = messageType;
		}
		
		public object Sender
		{
			get { return sender; }
		}
		
		public int MessageType
		{
			get { return messageType; }
		}
		
		public object MessageObject
		{
			get { return messageObject; }
		}
	}

	public class MessageBroker
	{
		/// <summary>
		/// The shared broker returned by Instance; the public constructor still allows separate
		/// brokers with their own queues.
		/// </summary>
		static MessageBroker broker = new MessageBroker();
		
		bool enabled = false;
		Hashtable queues = new Hashtable();
		
		public MessageBroker() {}
		
		//------------------------------------------------------------------

		public static MessageBroker Instance
		{
			get { return broker; }
		}
		
		//------------------------------------------------------------------
		
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		//------------------------------------------------------------------

		public void CreateQueue(string queueName)
		{
			// Creating a queue that already exists keeps the first one and its subscribers.
			if (!queues.ContainsKey(queueName))
			{
				queues.Add(queueName, new Hashtable());
			}
		}

		//------------------------------------------------------------------

		public void AddSubscriber(string queueName, IMessageSubscriber subscriber, ArrayList messageTypes)
		{
			Hashtable queue = queues[queueName] as Hashtable;
			
			if (queue != null)
			{
				foreach(int msgType in messageTypes)
				{
					// Adding to a null delegate starts a new chain; adding the same subscriber
					// twice makes it receive each message twice.
					MessageDelegate d = queue[msgType] as MessageDelegate;
					d += new MessageDelegate(subscriber.OnMessage);
					queue[msgType] = d;
				}
			}
		}

		//------------------------------------------------------------------

		public void RemoveSubscriber(string queueName, IMessageSubscriber subscriber)
		{
			Hashtable queue = queues[queueName] as Hashtable;
			
			Hashtable mapTypeToDelegate = new Hashtable();
			
			if (queue != null)
			{
				foreach(int msgType in queue.Keys)
				{
					MessageDelegate d = queue[msgType] as MessageDelegate;

					// the queue can't be modified while iterating over its keys, so delay storing until after iteration...
					
					d -= new MessageDelegate(subscriber.OnMessage);
					
					mapTypeToDelegate[msgType] = d;
				}
				
				foreach(int msgType in mapTypeToDelegate.Keys)
				{
					MessageDelegate d = mapTypeToDelegate[msgType] as MessageDelegate;
					queue[msgType] = d;
				}
			}
		}

		//------------------------------------------------------------------
		
		public void RemoveAllSubscribers(string queueName)
		{
			Hashtable queue = queues[queueName] as Hashtable;
			
			if (queue != null)
			{
				queue.Clear();
			}			
		}

		//------------------------------------------------------------------

		public void SendMessage(string queueName, Message msg)
		{	
			if (enabled == true)
			{
				// actually do the work...
				ForceSendMessage(queueName, msg);
			}
		}
		
		//------------------------------------------------------------------

		/// <summary>
		/// Delivers the message to the queue's subscribers even when the broker is disabled.
		/// </summary>
		/// <param name="queueName"></param>
		/// <param name="msg"></param>
		
		public void ForceSendMessage(string queueName, Message msg)
		{
			Hashtable queue = queues[queueName] as Hashtable;
			
			if (queue != null)
			{
				MessageDelegate d = queue[msg.MessageType] as MessageDelegate;
				// Types that nobody subscribed to find no delegate, and the message is dropped.
				if (d != null)
				{
					// Subscribers run on the caller's thread in the order they were added; an
					// exception in one of them stops the ones after it.
					d(msg);
				}
			}
		}
	}
}
