/*
 * Plan with the same flow as the base-capture plan, without its base tasks. MakeDecision binds
 * AIHelper to this plan's AI, runs Reset, gathers attack, defence, merge, White-ball and tile
 * tasks, then lets BasePlan pair them with units and pick one before unbinding AIHelper. Its
 * priorities come only from those tasks, since nothing here targets a base tile directly.
 */
using System;
using System.Collections;
using MonsterBallModel;

namespace MonsterBallAI
{
    public class MonsterBallSimplePlan : BasePlan
    {
        #region Public

        public MonsterBallSimplePlan()
        {
        }
        public override Decision MakeDecision()
        {
            // Binding must precede Reset and task gathering, which both read AIHelper.AI.
            AIHelper.AI = AI;
            AIHelper.Reset();
            GatherTasks();
            GeneratePossibleAssignments();
            Decision decision = ChoseTheBestAssignment();
            // Unbinds the static helper; later AIHelper calls that read the model throw until the
            // next bind.
            AIHelper.AI = null;
            return decision;
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Starts a fresh list each call; gather order only sets the assignment order before
        /// sorting.
        /// </summary>
        private void GatherTasks()
        {
            tasks = new ArrayList();
            GatherAttackAndDefenceTasks();
            GatherMergeTasks();
            GatherWhiteBallTasks();
            GatherTileTasks();
        }
        /// <summary>
        /// Pairs an attack and a defence task with every living, non-White enemy from Reset.
        /// </summary>
        private void GatherAttackAndDefenceTasks()
        {
            foreach (MonsterBallUnit enemyUnit in AIHelper.EnemyUnits)
            {
                tasks.Add(new UnitAttackTask(new Target(enemyUnit)));
                tasks.Add(new UnitDefenceTask(new Target(enemyUnit)));
            }
        }
        /// <summary>
        /// The break keeps this to one task, for the first living White unit in model order that is
        /// not on an Explode tile.
        /// </summary>
        private void GatherWhiteBallTasks()
        {
            foreach (MonsterBallUnit unit in AI.Model.Units)
            {
                if (!unit.IsDead() && unit.Mode == MonsterBallUnitMode.White)
                {
                    MBTileModel tile = AI.Model.Grid.GetTile(unit.TileId) as MonsterBallModel.MBTileModel;
                    if (tile.Type != TileType.Explode)
                    {
                        tasks.Add(new WhiteBallTask(new Target(unit)));
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Adds a task for each Clone, Split, Bazooka, Secret, Fortress, Explode or Catapult tile;
        /// other types add nothing.
        /// </summary>
        private void GatherTileTasks()
        {
            MBModel model = AIHelper.AI.Model;
            foreach (MBTileModel tile in model.Grid.Tiles)
            {
                switch (tile.Type)
                {
                       
                    case TileType.Clone:
                        {
                            tasks.Add(new CloneTileTask(new Target(tile)));
                            break;
                        }
                    case TileType.Split:
                        {
                            tasks.Add(new SplitTileTask(new Target(tile)));
                            break;
                        }
                    case TileType.Bazooka:
                        {
                            tasks.Add(new BazookaTileTask(new Target(tile)));
                            break;
                        }
                    case TileType.Secret:
                        {
                            tasks.Add(new SecretTileTask(new Target(tile)));
                            break;
                        }
                    case TileType.Fortress:
                        {
                            tasks.Add(new FortressTileTask(new Target(tile)));
                            break;
                        }
                    case TileType.Explode:
                        {
                            tasks.Add(new ExplodeTileTask(new Target(tile)));
                            break;
                        }
                    case TileType.Catapult:
                        {
                            tasks.Add(new CatapultTileTask(new Target(tile)));
                            break;
                        }
                }
            }   
        }
        /// <summary>
        /// One merge task per own unit listed by Reset, with that unit as its target.
        /// </summary>
        private void GatherMergeTasks()
        {
            foreach (MonsterBallUnit unit in AIHelper.MyUnits)
            {
                tasks.Add(new UnitMergeTask(new Target(unit)));
            }
        }

        #endregion Private
    }
}
