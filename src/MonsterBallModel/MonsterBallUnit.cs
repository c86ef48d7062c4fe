/*
 * A ball unit that adds persisted mode, mode counter and sickness counter fields to the base unit.
 * Sickness drains life on each Cough, fortress mode ends on its second processing, and the unit
 * can copy itself for virtual models.
 */
using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;

namespace MonsterBallModel
{	
	/// <summary>
    /// Класс мяча.
    /// </summary>
	public class MonsterBallUnit : BaseUnit, IUnit, IVirtualModel
	{
        /// <summary> Максимальное количество жизни мяча. </summary>
		public static readonly int MaxLife = 10;
		
        [ActiveModel.ModelField]
        protected int mode;
        public MonsterBallUnitMode Mode {
            get { return (MonsterBallUnitMode)mode; } 
            set { this.mode = (int)value; }
        }
		
        [ActiveModel.ModelField]
        protected int modeCounter;
        public int ModeCounter {
            get {return this.modeCounter;}
            set {this.modeCounter = value;}
        }
		
        [ActiveModel.ModelField]
        protected int sicknessCounter;
        public int SicknessCounter {
            get { return this.sicknessCounter; }
            set { this.sicknessCounter = value; }
        }
		
		
		
		
		public MonsterBallUnit() {
        }
        
        public MonsterBallUnit(int id, string name, int life, int maxAP, int ownerId)
			: base(id, name, life, maxAP, ownerId)
        {
        }
		
		public void MakeSick(int sicknessTurns)
		{
			sicknessCounter = sicknessTurns;
		}
		
		public bool IsSick()
		{
			return sicknessCounter > 0;
		}
		
		public void Cough()
		{
			// Each Cough while sick costs one life but never takes it below 1, and counts one turn
			// off. A ball with 3 lives and sicknessCounter 2 ends at 1 life and a counter of 0
			// after two coughs.
			if (IsSick())
			{
				if (Life > 1)
					Life -= 1;
				
				sicknessCounter--;
			}
		}
				
		public IVirtualModel CloneVirtual()
		{
			MonsterBallUnit clone = new MonsterBallUnit(Id, Name, Life, MaxAP, OwnerId);
			clone.TileId = TileId;
			// White balls keep the AP set by the constructor instead of copying the current AP.
			if (Mode != MonsterBallUnitMode.White)
				clone.SetAP(AP);
			
			clone.Mode = Mode;
			clone.SicknessCounter = SicknessCounter;
			clone.ModeCounter = ModeCounter;
			
			return clone;
		}
		
		public bool ProcessFortress()
		{
			if (Mode == MonsterBallUnitMode.Fortress)
			{
				// Starting from ModeCounter 0, the first call returns false and the second
				// restores Normal mode and returns true; a secret tile underneath turns Normal,
				// which also clears its flag.
				ModeCounter++;
				
				if (ModeCounter > 1)
				{
					Mode = MonsterBallUnitMode.Normal;
					MBTileModel tile = (Combat.Model as MBModel).Grid.GetTile(TileId) as MBTileModel;
					if (tile.Secret)
					{
						tile.Type = TileType.Normal;
					}
					return true;
				}
				return false;
			}
			return false;
		}
	}
}
