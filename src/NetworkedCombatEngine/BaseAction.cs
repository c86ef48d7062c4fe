using System.Collections;
using ActiveModel;
using NetworkedCombatEngine.Common;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// Base of the players' actions. An action is a model, so it can be sent and logged as XML.
	/// </summary>
	public abstract class BaseAction : BaseModel, IAction
	{
		[ModelField]
		protected int senderId=-1;
		protected IActiveModel model;
		// nested: run from inside another action (catapult, split), without its own checks and cost
		protected bool nestedMode;

		public BaseAction()
		{
		}

		public BaseAction(int senderId)
		{
			this.senderId=senderId;
		}

		public BaseAction(int senderId, IActiveModel model)
		{
			this.senderId=senderId;
			this.model=model;
		}

		public int SenderId
		{
			get { return senderId; }
			set { senderId=value; }
		}

		public IActiveModel Model
		{
			get { return model; }
			set { model=value; }
		}

		protected static ActionResolver ActionResolver
		{
			get { return Combat.ActionResolver; }
		}

		// returns the result events, or null when the unit cannot act
		public abstract ArrayList Execute();

		public void ExecuteNested(ArrayList resultEvents)
		{
			nestedMode=true;
			ArrayList results=Execute();
			if(results != null)
				resultEvents.AddRange(results);
		}
	}
}
