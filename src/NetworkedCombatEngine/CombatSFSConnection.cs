using SmartFoxClientAPI;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// The combat's SmartFox connection (online play, which this game does not offer).
	/// </summary>
	public class CombatSFSConnection
	{
		private SmartFoxClient smartFox;

		public CombatSFSConnection()
		{
		}

		public SmartFoxClient SmartFox
		{
			get { return smartFox; }
			set { smartFox=value; }
		}

		public void UnregisterCallbacks()
		{
			smartFox=null;
		}
	}
}
