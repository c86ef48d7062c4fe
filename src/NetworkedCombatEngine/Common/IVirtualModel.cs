namespace NetworkedCombatEngine.Common
{
	/// <summary>
	/// A model object that can give a detached copy of itself.
	/// </summary>
	public interface IVirtualModel
	{
		IVirtualModel CloneVirtual();
	}
}
