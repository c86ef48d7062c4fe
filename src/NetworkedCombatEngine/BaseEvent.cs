using ActiveModel;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// Base of the result events; they are models, so they can be written to XML.
	/// </summary>
	public abstract class BaseEvent : BaseModel
	{
		public BaseEvent()
		{
		}
	}
}
