/*
 * Moves a suitable unit toward the enemy base tile. The constructor fixes a general priority of
 * -1, or -26 when the base has no occupant at that moment. IsSuitable filters the unit and caches
 * its path, step tile and distance, and GetPriorityModifier reads the cached step tile, so
 * IsSuitable must run for that unit first.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
    public class AttackBaseTask : UnitTask
    {
        private double generalPriorityModifier;
        public AttackBaseTask(Target target)
            : base(target)
        {
            generalPriorityModifier = 0;
            // AIHelper.enemyBase must be set here; the plans create this task only when Reset
            // found it.
            if (AIHelper.enemyBase.IsEmpty())
            {
                generalPriorityModifier = 25;
            }
        }

        public override double GetGeneralPriority()
        {
            return -1 - generalPriorityModifier;
        }

        public override bool IsSuitable(MonsterBallUnit unit)
        {
            if (unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Bazooka)
            {
                return false;
            }
            // An occupied target tile is only accepted when its occupant is a White unit.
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
                // The step count leaves out the start tile that begins the path.
                cachedDistance = cachedPath.Count - 1;
                return true;
            }
            return false;
        }

        public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
        {
            countDistance = true;

            // Adds 100 when the chosen step lands right on the enemy base; countDistance stays
            // true in both cases.
            if (cachedDecisionTile.Id == AIHelper.enemyBase.Id)
            {
                return 100;
            }
            return 0;
        }
    }
}
