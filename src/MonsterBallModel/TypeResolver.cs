/*
 * Maps type names to System.Type through Type.GetType, which returns null for unknown names.
 */
using SmartFoxClientAPI.Data;
using System;
using NetworkedCombatEngine.Common;

namespace MonsterBallModel
{
	public class TypeResolver : ITypeResolver
	{
		public TypeResolver()
		{
		}


		public System.Type ResolveType(string type)
		{
			return System.Type.GetType(type);
		}
	}
}
