namespace NetworkedCombatEngine.Common
{
	/// <summary>
	/// Turns a type name written in the model XML into a type.
	/// </summary>
	public interface ITypeResolver
	{
		System.Type ResolveType(string typeName);
	}
}
