/*
 * Game state for a match: a grid submodel, the game mode stored as an int, and the unit list, with
 * a Hashtable from unit id to unit. Every event class resolves its ids through GetUnit, so the
 * hash must match the list. AddUnit and AddWhiteBall update both, and the hash is rebuilt from the
 * list after synchronization. OnFinishTurn runs the end-of-turn rules in a fixed order.
 */
using System.Collections;
using ActiveModel;
using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;

namespace	MonsterBallModel
{
	public class MBModel : BaseModel, IActiveModel, IVirtualModel
	{
		[Submodel]
		private GridModel grid = null;
		[ModelField]
		private int game = 0;
		[ModelArray]
		private ArrayList units = new ArrayList( );
		/// <summary>
		/// This field is not marked like the ones above; it is a cache derived from units and
		/// rebuilt by PrecacheUnits.
		/// </summary>
		private Hashtable unitsHash = new Hashtable( );
		public MBModel( )
		{}
		public MonsterBallGame Game
		{
			get { return (MonsterBallGame)game; }
			set { game = (int)value; }
		}
		public GridModel Grid
		{
			get
			{ return grid; }
			set
			{ grid = value; }
		}
		public ArrayList Units
		{
			get
			{ return units; }
			// Replacing the list does not refresh unitsHash, so GetUnit answers from the old cache
			// until PrecacheUnits runs again.
			set
			{ units = value; }
		}
		public Hashtable UnitsHash
		{
			get
			{ return unitsHash; }
		}
		private void PrecacheUnits( )
		{
			unitsHash = new Hashtable( );
			foreach( MonsterBallUnit unit in units )
			{
				unitsHash[ unit.Id ] = unit;
			}
		}
		override protected void AfterSynchronization( )
		{
			PrecacheUnits( );
		}
		public ArrayList GetUnitsForPlayer( Player pl )
		{
			ArrayList units = new ArrayList( );
			foreach( MonsterBallUnit unit in this.units )
			{
				if ( unit.OwnerId == pl.Id )
					units.Add( unit );
			}
			return units;
		}
		public ArrayList GetAlifeUnitsForPlayer( Player pl )
		{
			ArrayList units = new ArrayList( );
			foreach( MonsterBallUnit unit in this.units )
			{
				if ( unit.OwnerId == pl.Id && !unit.IsDead( ) )
					units.Add( unit );
			}
			return units;
		}
		public ArrayList GetAlifeUnits( )
		{
			ArrayList units = new ArrayList( );
			foreach( MonsterBallUnit unit in this.units )
			{
				if ( !unit.IsDead( ) )
					units.Add( unit );
			}
			return units;
		}
		
		public ArrayList GetWhiteUnits( )
		{
			ArrayList units = new ArrayList( );
			foreach( MonsterBallUnit unit in this.units )
			{
				if ( unit.Mode == MonsterBallUnitMode.White && !unit.IsDead( ) )
					units.Add( unit );
			}
			return units;
		}
		public MonsterBallUnit GetUnit( int id )
		{
			// A Hashtable returns null for a missing key, so an unknown id yields null instead of
			// throwing.
			return unitsHash[ id ] as MonsterBallUnit;
		}
		
		public IVirtualModel CloneVirtual( )
		{
			MBModel vmodel = new MBModel( );
			vmodel.grid = new GridModel( );
			vmodel.grid.M = grid.M;
			vmodel.grid.N = grid.N;
			vmodel.grid.Tiles = new ArrayList( );
			foreach( MBTileModel tile in grid.Tiles )
			{
				vmodel.grid.Tiles.Add( tile.CloneVirtual( ) as MBTileModel );
			}
			vmodel.units = new ArrayList( );
			foreach( MonsterBallUnit unit in units )
			{
				MonsterBallUnit vunit = unit.CloneVirtual( ) as MonsterBallUnit;
				vmodel.units.Add( vunit );
				// The clone's hash is filled here, keyed by the original id, because PrecacheUnits
				// is never called on the clone.
				vmodel.UnitsHash[ unit.Id ] = vunit;
			}
			vmodel.Game = Game;
			return vmodel;
		}
		
		public MonsterBallUnit AddUnit( Player owner, int maxUnitAP, int life )
		{
			int id = GenerateUnitId( owner );
			MonsterBallUnit mbUnit = new MonsterBallUnit( id, owner.Name + "_" + id.ToString( ),  life, maxUnitAP, owner.Id );
			Units.Add( mbUnit );
			unitsHash[ id ] = mbUnit;
			return mbUnit;
		}
		public MonsterBallUnit AddWhiteBall( int life )
		{
			// White balls have no owner: GenerateUnitId gets null, and the unit gets 0 AP and
			// owner id -1.
			int id = GenerateUnitId( null );
			MonsterBallUnit mbUnit = new MonsterBallUnit( id, "white_" + id.ToString(),  life, 0, -1 );
			mbUnit.Mode = MonsterBallUnitMode.White;
			Units.Add( mbUnit );
			unitsHash[ id ] = mbUnit;
			return mbUnit;
		}
		/// <summary>
		/// An id is the unit count plus one, offset by the owner value times 100, and is bumped
		/// until it is unused. Example: with two units present, owner 2 starts at 3 + 200 = 203,
		/// and tries 204 if 203 is taken. In test mode the owner value comes from the tag, 1 for
		/// "green" and 2 otherwise.
		/// </summary>
		private int GenerateUnitId( Player owner )
		{
			int counter = units.Count + 1;
			int ownerId = 0;
			if ( !MonsterBallInit.TestMode )
			{	
				ownerId = owner == null ? 666 : owner.Id; }
			else
			{
				if ( owner == null )
					ownerId = 666;
				else 
					ownerId = owner.Tag == "green" ? 1 : 2;
			}
			int id = counter + ownerId * 100;
			// Uniqueness is checked only against unitsHash, so the hash must be current for the
			// ids to stay unique.
			while( !IsUniqueUnitId( id ) )
			{
				counter++;
				id = counter + ownerId * 100;
			}
			return id;
		}
		private bool IsUniqueUnitId( int id )
		{
			return unitsHash[ id ] == null;
		}
		public void OnFinishTurn( Player oldPlayer, Player newPlayer, bool forced, ArrayList resultEvents )
		{
			// The turn-finished message is sent only when the player whose turn ended is the one
			// held by the achievements system.
			if ( AchievementsSystem.Achievement.achievementsPlayer == oldPlayer )
			{
				MessageBrockerSystem.MessageBroker.Instance.SendMessage( "GameActionMessages" , new MessageBrockerSystem.Message( null, (int)ActionMessageTypes.EXTRAINFO_TURNFINISHED, null ) );
			}
			
			MBActionHelper.SplitActivated = false;
			
			MBActionHelper.ProcessBaseCapturing( this, resultEvents );
			
			MBActionHelper.ProcessFortresses( this, newPlayer, resultEvents );
			
			MBActionHelper.ProcessWhiteBall( this, resultEvents );
			
			MBActionHelper.ProcessSecretTileAppear( this );
			
			MBActionHelper.ProcessSickUnits( this, resultEvents );
			
		}
		
		/// <summary>
		/// Returns the first Base tile whose tag matches, or null if none does.
		/// </summary>
		public MBTileModel GetBase( string tag )
		{
			foreach( MBTileModel tile in grid.Tiles )
			{
				if ( tile.Type == TileType.Base && tile.Tag == tag )
					return tile;
			}
			return null;
		}
	}
}
