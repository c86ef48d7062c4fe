using System;
using NetworkedCombatEngine.Common;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// Resolves the engine's and the game's model types by their full names.
	/// </summary>
	public class NCETypeResolver : ITypeResolver
	{
		public NCETypeResolver()
		{
		}

		public System.Type ResolveType(string typeName)
		{
			return typeof(NCETypeResolver).Assembly.GetType(typeName);
		}
	}
}
