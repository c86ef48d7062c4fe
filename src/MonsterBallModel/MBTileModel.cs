/*
 * A board tile that adds a persisted secret flag to the hex tile, exposes its stored integer type
 * as TileType, and copies itself for virtual models.
 */
using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;

namespace MonsterBallModel
{	
    /// <summary>
    /// Модель клетки игрового поля.
    /// </summary>
	public class MBTileModel : HexTileModel, ITile, IVirtualModel
	{
        [ActiveModel.ModelField]
        protected bool secret;
        public bool Secret { get { return this.secret; } set { this.secret = value; } }
		
		public MBTileModel() {
        }
		
		public TileType Type { 
			get { return (TileType)type; } 
			set { 
				type = (int)value; 
				// Making a tile Normal also clears Secret, which is why CloneVirtual assigns Type
				// before Secret.
				if (type == (int)TileType.Normal) {
					Secret = false;
				}
			} 
		}
		
		public IVirtualModel CloneVirtual()
		{
			MBTileModel clone = new MBTileModel();
			clone.IPos = IPos;
			clone.JPos = JPos;
			clone.Id = Id;
			clone.UnitId = UnitId;
			clone.Type = Type;
			clone.Tag = Tag;
			clone.Secret = Secret;
			
			return clone;
		}
	}
    
    
    /// <summary>
    /// Типы специальных клеток.
    /// </summary>
    public static class TileTypeValues {
        public readonly static TileType SpecialTilesStart = TileType.Split;
        public readonly static TileType SpecialEffectsStart = TileType.Sickness;
    }
}
