/*
 * Adapts hex grid tiles to an A* search. Each node wraps one tile, compares with other nodes by
 * row and column, and estimates the remaining distance to the goal tile with
 * GridModel.HexPointDistance. Its successors cost one more than itself and are limited to
 * in-range, non-Block tiles that are either empty or the goal, never stepping straight back to the
 * parent.
 */
using NetworkedCombatEngine;
using AStar;
using System.Collections;

namespace MonsterBallModel
{
    /// <summary>
    /// Класс клетки.
    /// </summary>
    public class HexNode : AStarNode
    {
        private GridModel grid;
        private TileModel tile;

        public HexNode(TileModel tile, GridModel grid, AStarNode AParent, AStarNode AGoalNode, double cost)
            : base(AParent, cost) {
            this.grid = grid;
            this.tile = tile;
            GoalNode = AGoalNode;
        }

        public int IPos { get { return tile.IPos; } }
        public int JPos { get { return tile.JPos; } }
        public TileModel Tile { get { return tile; } }

        public override bool IsSameState(AStarNode ANode) {
            if (ANode == null) {
                return false;
            }

            HexNode AHex = ANode as HexNode;
            return (AHex.IPos == IPos && AHex.JPos == JPos);
        }

        public override void Calculate() {
            if (GoalNode != null) {
                HexNode AGoal = GoalNode as HexNode;
                GoalEstimate = GridModel.HexPointDistance(tile, AGoal.Tile);
            } else {
                GoalEstimate = 0;
            }
        }

        public override void GetSuccessors(ArrayList ASuccessors) {
            ASuccessors.Clear();
            InternalAddSuccessor(ASuccessors, IPos, JPos - 1);
            InternalAddSuccessor(ASuccessors, IPos, JPos + 1);
            // Rows are offset by parity: in odd rows the diagonal neighbours sit one column
            // further right. At (3,4) mod is 1, giving (2,4),(2,5),(4,4),(4,5); at (2,4) mod is 0,
            // giving (1,3),(1,4),(3,3),(3,4).
            int mod = IPos % 2;
            InternalAddSuccessor(ASuccessors, IPos - 1, JPos - 1 + mod);
            InternalAddSuccessor(ASuccessors, IPos - 1, JPos + mod);
            InternalAddSuccessor(ASuccessors, IPos + 1, JPos - 1 + mod);
            InternalAddSuccessor(ASuccessors, IPos + 1, JPos + mod);
        }

        private void InternalAddSuccessor(ArrayList ASuccessors, int i, int j) {
            if ((i >= 0 && i < grid.M) && (j >= 0 && j < grid.N)) {
                TileModel tile = grid.GetTile(i, j);
                HexNode newNode = new HexNode(tile, grid, this, GoalNode, 1 + Cost);
                // An occupied tile is accepted only when it is the goal, so a path may end on a
                // unit but never pass through one.
                if (!newNode.IsSameState(Parent) && tile.Type != (int)TileType.Block
                    && (tile.IsEmpty() || newNode.IsSameState(GoalNode))) {
                    ASuccessors.Add(newNode);
                }
            }
        }

        public override void PrintNodeInfo() {
        }
    }
}
