/*
 * Sends a unit toward a Bazooka tile. Fortress and Bazooka units are refused, as is a tile held by
 * a non-White unit, and the path, step tile and distance are cached exactly as the base attack
 * does. The general priority is 2, dropping to -2 when only one enemy remains; the per-unit
 * modifier is always 0 with distance counted.
 */
using MonsterBallModel;

namespace MonsterBallAI
{
    public class BazookaTileTask : UnitTask
    {
        public BazookaTileTask(Target target)
            : base(target)
        {
        }

        public override double GetGeneralPriority()
        {
            if (AIHelper.EnemyUnitsCount == 1)
            {
                return -2;
            }
            return 2;
        }

        public override bool IsSuitable(MonsterBallUnit unit)
        {
            if (unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Bazooka)
            {
                return false;
            }
            // An occupied tile is only a target when its occupant is a White unit.
            if (!taskTarget.Tile.IsEmpty())
            {
                MonsterBallUnit enemyToAttack = AIHelper.AI.Model.GetUnit(taskTarget.Tile.UnitId);
                if (enemyToAttack.Mode != MonsterBallUnitMode.White)
                {
                    return false;
                }
            }
            cachedPath = AIHelper.GetPath(unit, taskTarget.Tile);
            if (cachedPath.Count > 0)
            {
                cachedDecisionTile = AIHelper.GetLongestTileToMove(cachedPath);
                if (cachedDecisionTile == null)
                {
                    return false;
                }
                // Distance in steps, leaving out the start tile.
                cachedDistance = cachedPath.Count - 1;
                return true;
            }
            return false;
        }

        public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
        {
            countDistance = true;
            return 0;
        }
    }
}
