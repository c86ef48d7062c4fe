namespace NetworkedCombatEngine
{
	/// <summary>
	/// A side of the combat with its action points.
	/// </summary>
	public class Player
	{
		private int id;
		private string name;
		private string tag;
		private int ap;
		private int maxAP;
		private int extraTurns;
		private bool won;
		private bool lost;
		private bool ready;

		public Player(int id, string name, string tag, int maxAP)
		{
			this.id=id;
			this.name=name;
			this.tag=tag;
			this.maxAP=maxAP;
			this.ap=maxAP;
		}

		public int Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Tag
		{
			get { return tag; }
		}

		public int AP
		{
			get { return ap; }
			set { ap=value; }
		}

		public int MaxAP
		{
			get { return maxAP; }
		}

		public int ExtraTurns
		{
			get { return extraTurns; }
			set { extraTurns=value; }
		}

		public bool Won
		{
			get { return won; }
			set { won=value; }
		}

		public bool Lost
		{
			get { return lost; }
			set { lost=value; }
		}

		public bool Ready
		{
			get { return ready; }
			set { ready=value; }
		}

		public void ResetAP()
		{
			ap=maxAP;
		}
	}
}
