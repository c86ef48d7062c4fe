/*
 * Static helpers shared by the AI plans and their tasks while one decision is made. They read the
 * model, the A* search and the player through the AI property, so a plan sets AI, calls Reset,
 * runs its tasks and then clears AI again. Reset fills the own and enemy unit lists, their counts
 * and the two base tiles that later helpers read. Path helpers run the AI's A* search over the hex
 * grid, and life helpers predict fights by comparing two lives and their sum against MaxOvergrow
 * plus MaxLife. The remaining helpers turn a chosen tile into a move, attack or bazooka action,
 * and score how close an enemy stands to either base.
 */
using System;
using System.Collections;
using MonsterBallModel;
using AStar;
using NetworkedCombatEngine;

namespace MonsterBallAI
{
    public static class AIHelper
    {
        /// <summary>
        /// Backing field for AI; every helper reads AI.Model, AI.astar or AI.Player through it, so
        /// it must be set before any call.
        /// </summary>
        private static MBAI ai;

        /// <summary>
        /// Set by Reset to the sizes and contents of the unit lists below, which hold only living,
        /// non-White units split by whether their owner is AI.Player.
        /// </summary>
        public static int MyUnitsCount;
        public static int EnemyUnitsCount;
        public static ArrayList EnemyUnits;
        public static ArrayList MyUnits;
    
        /// <summary>
        /// Found by Reset under the fixed names "red" for our base and "green" for the enemy's; the
        /// accessibility helpers and base tasks check both for null.
        /// </summary>
        public static MonsterBallModel.MBTileModel myBase;
        public static MonsterBallModel.MBTileModel enemyBase;
    

        public static MBAI AI
        {
            get { return ai; }
            set { ai = value; }
        }
        #region Units
        /// <summary>
        /// A White unit never counts as a killer; otherwise a kill counts whether both balls die
        /// (equal lives, or a sum above the cap) or only the enemy dies.
        /// </summary>
        public static bool UnitCanKillEnemy(MonsterBallUnit unit, MonsterBallUnit enemyUnit)
        {
            if (unit.Mode == MonsterBallUnitMode.White)
            {
                return false;
            }
            return BothBallsAreKilled(unit, enemyUnit) || FirstBallKillsSecond(unit, enemyUnit);
        }
        /// <summary>
        /// Leaves out the mutual-kill case, so it is true only when the unit has more life and the
        /// two lives together stay within the cap.
        /// </summary>
        public static bool UnitCanKillEnemyAndStayAlife(MonsterBallUnit unit, MonsterBallUnit enemyUnit)
        {
            if (unit.Mode == MonsterBallUnitMode.White)
            {
                return false;
            }
            return FirstBallKillsSecond(unit, enemyUnit);
        }
        #endregion Units
    
        #region Path
        /// <summary>
        /// Looks up both units' tiles on the grid and hands them to GetPathBetweenTiles.
        /// </summary>
        public static ArrayList GetPath(MonsterBallModel.MonsterBallUnit unit1, MonsterBallModel.MonsterBallUnit unit2)
        {
            MBModel model = AI.Model;
            TileModel tile1 = model.Grid.GetTile(unit1.TileId);
            TileModel tile2 = model.Grid.GetTile(unit2.TileId);
            return GetPathBetweenTiles(tile1, tile2);
        }
        public static ArrayList GetPath(MonsterBallModel.MonsterBallUnit unit1, TileModel tile2)
        {
            MBModel model = AI.Model;
            TileModel tile1 = model.Grid.GetTile(unit1.TileId);
            return GetPathBetweenTiles(tile1, tile2);
        }
        /// <summary>
        /// Builds the end node first because the start node takes it as its goal, then runs the
        /// shared A* instance and returns its Solution list as read right after FindPath.
        /// </summary>
        public static ArrayList GetPathBetweenTiles(TileModel tile1, TileModel tile2)
        {
            MBModel model = AI.Model;

            HexNode endNode = new HexNode(tile2, model.Grid, null, null, 0.0);
            HexNode startNode = new HexNode(tile1, model.Grid, null, endNode, 0.0);

            AI.astar.FindPath(startNode, endNode);
            return AI.astar.Solution;
        }
    
        /// <summary>
        /// Reachable means a nonempty path of at most 3 nodes; the path counts the start tile too
        /// (the tasks store Count - 1 as the distance), so this allows at most two steps.
        /// </summary>
        public static bool CanReach(MonsterBallModel.MonsterBallUnit unit1, MonsterBallModel.MonsterBallUnit unit2)
        {
            ArrayList path = GetPath(unit1, unit2);
            return path.Count > 0 && path.Count <= 3;
        }
        public static bool CanReach(MonsterBallModel.MonsterBallUnit unit1, TileModel tile2)
        {
            ArrayList path = GetPath(unit1, tile2);
            return path.Count > 0 && path.Count <= 3;
        }
        /// <summary>
        /// Plain grid distance from TileModel.Distance, with no path search, unlike CanReach.
        /// </summary>
        public static int GetDistance(MonsterBallModel.MonsterBallUnit unit1, MonsterBallModel.MonsterBallUnit unit2)
        {
            MBModel model = AI.Model;
            TileModel tile1 = model.Grid.GetTile(unit1.TileId);
            TileModel tile2 = model.Grid.GetTile(unit2.TileId);
            return tile1.Distance(tile2);
        }
        #endregion Path

        #region Life
        public static bool FirstBallKillsSecond(MonsterBallModel.MonsterBallUnit unit1, MonsterBallModel.MonsterBallUnit unit2)
        {
            int myLife = unit1.Life;
            int enemyLife = unit2.Life;
            return FirstBallKillsSecond(myLife, enemyLife);
        }
        /// <summary>
        /// If MaxOvergrow plus MaxLife were 12, lives 7 and 4 give true (7 &gt; 4 and 11 &lt;= 12),
        /// while 7 and 6 give false because 13 exceeds the cap.
        /// </summary>
        public static bool FirstBallKillsSecond(int myLife, int enemyLife)
        {
            // The sum is taken in int and only then widened to double.
            double summaryLife = myLife + enemyLife;
            double overgrow = MonsterBallModel.AttackAction.MaxOvergrow + MonsterBallModel.MonsterBallUnit.MaxLife;
            if (myLife > enemyLife && summaryLife <= overgrow)
            {
                return true;
            }
            return false;
        }
        public static bool BothBallsAreKilled(MonsterBallModel.MonsterBallUnit unit1, MonsterBallModel.MonsterBallUnit unit2)
        {
            int myLife = unit1.Life;
            int enemyLife = unit2.Life;
            return BothBallsAreKilled(myLife, enemyLife);
        }
        /// <summary>
        /// With the same cap of 12, lives 6 and 6 or 7 and 6 both give true; a lower life whose sum
        /// stays within the cap gives false here and in FirstBallKillsSecond alike.
        /// </summary>
        public static bool BothBallsAreKilled(int myLife, int enemyLife)
        {
            double summaryLife = myLife + enemyLife;
            double overgrow = MonsterBallModel.AttackAction.MaxOvergrow + MonsterBallModel.MonsterBallUnit.MaxLife;
            if (myLife == enemyLife || summaryLife > overgrow)
            {
                return true;
            }
            return false;
        }
        #endregion Life

        #region G_Moves
        /// <summary>
        /// Lets the chosen step land on any occupant, own or enemy.
        /// </summary>
        public static MonsterBallModel.MBTileModel GetLongestTileToMove(ArrayList path)
        {
            return GetLongestTileToMove(path, false);
        }
        /// <summary>
        /// Picks the tile to step to along a path whose first node is the unit's own tile. The path
        /// must be nonempty, since its last node is read without a check. Paths of up to 3 nodes
        /// return their last tile; with avoidMyUnit, an own unit there makes it fall back to
        /// path[1] when there are 3 nodes, or null when there are fewer. Longer paths look only at
        /// the first two steps, preferring ExtraTurn, then the non-modifying types, and the farther
        /// step before the nearer; null means neither step is acceptable.
        /// </summary>
        public static MonsterBallModel.MBTileModel GetLongestTileToMove(ArrayList path, bool avoidMyUnit)
        {
            MBModel model = AI.Model;
            if (path.Count <= 3)
            {
                if (!avoidMyUnit)
                {
                    return ((HexNode)path[path.Count - 1]).Tile as MonsterBallModel.MBTileModel;   
                }
                else
                {
                    MBTileModel newTile = ((HexNode)path[path.Count - 1]).Tile as MonsterBallModel.MBTileModel;
                    if (newTile.IsEmpty())
                    {
                        return newTile;
                    }
                    // The tile holds a unit: only one owned by our player is stepped around, an
                    // enemy there is returned as the target.
                    MonsterBallUnit unitToSkip = model.GetUnit(newTile.UnitId);
                    if (unitToSkip.OwnerId == AI.Player.Id)
                    {
                        if (path.Count == 3)
                        {
                            return ((HexNode)path[1]).Tile as MonsterBallModel.MBTileModel;
                        }
                        return null;
                    }
                    else
                    {
                        return newTile;
                    }                  
                }
            }

            // path[0] is the unit's own tile, so path[1] and path[2] are the first and second
            // step.
            MBTileModel tile1 = ((HexNode)path[1]).Tile as MonsterBallModel.MBTileModel;
            MBTileModel tile2 = ((HexNode)path[2]).Tile as MonsterBallModel.MBTileModel;
            
            if (tile2.Type == TileType.ExtraTurn)
            {
                return tile2;
            }
            if (tile1.Type == TileType.ExtraTurn)
            {
                return tile1;
            }
            if (IsNonModifyingTile(tile2))
            {
                return tile2;
            }
            if (IsNonModifyingTile(tile1))
            {
                return tile1;
            }
            return null;
        }
        /// <summary>
        /// Every type not named here, such as Split, Explode or Obstacle, is rejected by the move
        /// helper; ExtraTurn is handled before this check.
        /// </summary>
        public static bool IsNonModifyingTile(MonsterBallModel.MBTileModel tile)
        {
            return tile.Type == TileType.Default || tile.Type == TileType.Base || tile.Type == TileType.Bazooka || tile.Type == TileType.Secret || tile.Type == TileType.Fortress;
        }
        #endregion G_Moves

        #region Decision

        /// <summary>
        /// An empty tile gives a move; an occupied tile gives an attack on its occupant, or a
        /// bazooka action when the unit is in Bazooka mode, whoever owns the occupant.
        /// </summary>
        public static Decision GetDecision(MonsterBallModel.MonsterBallUnit unit, TileModel tile)
        {
            MBModel model = AI.Model;
            IAction action = null;
            if (tile.IsEmpty())
            {
                action = new MoveAction(unit, tile, model);
            }
            else
            {
                MonsterBallUnit tileUnit = model.GetUnit(tile.UnitId);
                if (unit.Mode == MonsterBallUnitMode.Bazooka)
                {
                    action = new BazookaAction(unit, tileUnit, model);
                }
                else
                {
                    action = new AttackAction(unit, tileUnit, model);
                }
            }
            Decision decision = new Decision(action);
            return decision;
        }
        #endregion Decision

        #region Additional
        /// <summary>
        /// Rebuilds the lists, counts and bases from the model; it must run after AI is set and
        /// before tasks are gathered, since task checks read these fields. Dead and White units go
        /// into neither list.
        /// </summary>
        public static void Reset()
        {
            MBModel model = AI.Model;

            MyUnits = new ArrayList();
            EnemyUnits = new ArrayList();

            foreach (MonsterBallUnit unit in model.Units)
            {
                if (!unit.IsDead() &&  unit.Mode != MonsterBallUnitMode.White)
                {
                    if (unit.OwnerId == AI.Player.Id)
                    {
                        MyUnits.Add(unit);
                    }
                    else
                    {
                        EnemyUnits.Add(unit);
                    }
                }
            }
            MyUnitsCount = MyUnits.Count;
            EnemyUnitsCount = EnemyUnits.Count;
            myBase = model.GetBase("red");
            enemyBase = model.GetBase("green");
        }

        /// <summary>
        /// Reads the model afresh instead of the Reset lists, summing life over living, non-White
        /// enemy units.
        /// </summary>
        public static int GetEnemyLife()
        {
            MBModel model = AI.Model;
            int life = 0;
            foreach (MonsterBallUnit unit in model.Units)
            {
                if (!unit.IsDead() && unit.Mode != MonsterBallUnitMode.White && unit.OwnerId != AI.Player.Id)
                {
                    life += unit.Life;
                }
            }
            return life;
        }
        public static int GetMyLife()
        {
            MBModel model = AI.Model;
            int life = 0;
            foreach (MonsterBallUnit unit in model.Units)
            {
                if (!unit.IsDead() && unit.Mode != MonsterBallUnitMode.White && unit.OwnerId == AI.Player.Id)
                {
                    life += unit.Life;
                }
            }
            return life;
        }
        /// <summary>
        /// Keeps non-obstacle tiles at distance 1 through range, so fromTile itself (distance 0)
        /// never appears and a range below 1 gives an empty array.
        /// </summary>
        public static TileModel[] GetTilesInRange(TileModel fromTile, int range)
        {
            MBModel model = AI.Model;
            ArrayList tiles = new ArrayList();
            foreach (MBTileModel currentTile in model.Grid.Tiles)
            {
                if (currentTile.Type != TileType.Obstacle)
                {
                    int distance = fromTile.Distance(currentTile);
                    if (distance > 0 && distance <= range)
                    {
                        tiles.Add(currentTile);
                    }
                } 
            }
            return (TileModel[])tiles.ToArray(typeof(TileModel));
        }
        /// <summary>
        /// With MaxLife 10 and MaxOvergrow 5, lives 7 and 6 give 10 and not doubled, since 13 is
        /// clamped; 9 and 8 give 17 and doubled, left unclamped because it exceeds 15.
        /// </summary>
        public static void GetMergeResult(MonsterBallUnit unit1, MonsterBallUnit unit2, out int summaryLife, out bool doubled)
        {
            summaryLife = unit1.Life + unit2.Life;
            doubled = false;
            if (summaryLife > AttackAction.MaxOvergrow + MonsterBallUnit.MaxLife)
            {
                doubled = true;
            }
            else if (summaryLife > MonsterBallUnit.MaxLife)
            {
                summaryLife = MonsterBallUnit.MaxLife;
            }
        }
        /// <summary>
        /// Adds 5 when only one enemy remains, then both base scores, so the total runs from 0 to 5
        /// + 10 + 6 = 21.
        /// </summary>
        public static double ModifyAttackPriority(MonsterBallUnit enemyUnit)
        {
            double priority = 0;
            if (EnemyUnitsCount == 1)
            {
                priority += 5;
            }
            priority += GetEnemyBaseAccessibility(enemyUnit);
            priority += GetMyBaseAccessibility(enemyUnit);
            return priority;
        }
        /// <summary>
        /// The cheap straight-distance cutoff of 6 runs before any path search; within it a path of
        /// at most 3 nodes scores 6, at most 5 nodes scores 4, and no path or a longer one scores
        /// 0.
        /// </summary>
        public static double GetMyBaseAccessibility(MonsterBallUnit unit)
        {
            if (myBase == null)
            {
                return 0;
            }
            MBModel model = AI.Model;
            TileModel tile = model.Grid.GetTile(unit.TileId);
            int distance = tile.Distance(myBase);
            if (distance > 6)
            {
                return 0d;
            }
            ArrayList path = GetPath(unit, myBase);
            if (path.Count != 0)
            {
                if (path.Count <= 3)
                {
                    return 6;
                }
                if (path.Count <= 5)
                {
                    return 4;
                }
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Same scheme as GetMyBaseAccessibility with a cutoff of 5; a unit already on enemyBase
        /// scores 10 before any search, then 5 or 2 by path length.
        /// </summary>
        public static double GetEnemyBaseAccessibility(MonsterBallUnit unit)
        {
            if (enemyBase == null)
            {
                return 0;
            }
            MBModel model = AI.Model;
            TileModel tile = model.Grid.GetTile(unit.TileId);
            int distance = tile.Distance(enemyBase);
            if (distance > 5)
            {
                return 0d;
            }
            if (enemyBase.Id == unit.TileId)
            {
                return 10;
            }
            ArrayList path = GetPath(unit, enemyBase);
            if (path.Count != 0)
            {
                if (path.Count <= 3)
                {
                    return 5;
                }
                if (path.Count <= 5)
                {
                    return 2;
                }
                return 0;
            }
            return 0;
        }
        #endregion Additional
    }
}
