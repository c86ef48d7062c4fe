/*
 * Moves a ball to a chosen tile at an AP cost. Only unitId and tileId are model fields, and
 * Execute resolves them against the model. The cost is path length, read from the precomputed
 * distances in ActionResolver.VirtualData in virtual mode or taken from an A* path otherwise.
 * Balls in Bazooka or Fortress mode are refused, as are moves costing nothing or more than the
 * ball's AP. Otherwise AP is deducted, the ball is moved, the path is reported and the landing
 * tile goes to MBActionHelper.CheckSpecialTiles.
 */
using System;
using System.Collections;
using ActiveModel;

namespace MonsterBallModel
{
public class MoveAction : NetworkedCombatEngine.BaseAction, NetworkedCombatEngine.IAction
{
	public MoveAction()
	{
    }
    
    [ModelField()]
    protected int unitId;
    [ModelField()]
    protected int tileId;
    // in virtual mode data with 'distance to tile' is got from virtual data
    private Hashtable virtualTiles;    
    // the path is only calculated in nonvirtual mode
    private ArrayList apath;
    
    public static readonly int Cost = 1;
    
    public MonsterBallUnit Ball
    {
        get { return (model as MBModel).GetUnit(unitId); }
    }
    
    public MBTileModel Tile
    {
        get { return (model as MBModel).Grid.GetTile(tileId) as MBTileModel; }
    }
    
    public MoveAction(MonsterBallUnit unit, NetworkedCombatEngine.TileModel tile) : base(unit.OwnerId)
    {
        unitId = unit.Id;    
        tileId = tile.Id;    
    }    

    public MoveAction(MonsterBallUnit unit, NetworkedCombatEngine.TileModel tile, NetworkedCombatEngine.Common.IActiveModel model) : base(unit.OwnerId, model)
    {
        unitId = unit.Id;    
        tileId = tile.Id;    
    }    

    /// <summary>
    /// Returns the shared A* engine's Solution, a HexNode list whose first entry is the start tile.
    /// </summary>
    public static ArrayList CalculatePath(NetworkedCombatEngine.TileModel startTile, NetworkedCombatEngine.TileModel goalTile, MBModel model)
    {
        AStar.AStar engine = MonsterBallHelper.Astar;
        HexNode goalNode = new HexNode(goalTile, model.Grid, null, null, 0);
        HexNode startNode = new HexNode(startTile, model.Grid, null, goalNode, 0);
        engine.FindPath(startNode, goalNode);
        return engine.Solution;
    }
    
    // apath is nodes path, we need points path
    public static ArrayList GetPoints(ArrayList apath)
    {
        ArrayList points = new ArrayList();
        // Index 0 is the start tile, so the path [S, A, B, G] becomes the points A, B, G.
        for (int i = 1; i < apath.Count; i++)
        {
            HexNode hn = apath[i] as HexNode;
            MovePoint point = new MovePoint();
            point.TileId = hn.Tile.Id;
            points.Add(point);
        }
        return points;
    }
    
    /// <summary>
    /// Drops the goal too, giving A, B for that path; it needs at least two nodes, since
    /// RemoveAt(-1) throws on an empty list.
    /// </summary>
    public static ArrayList GetPointsExceptLast(ArrayList apath)
    {
        ArrayList points = GetPoints(apath);
        points.RemoveAt(points.Count - 1);
        return points;
    }
    
    /// <summary>
    /// Walks back from the node before the goal to the start: [S, A, B, G] gives B, A, S.
    /// </summary>
    public static ArrayList GetRevertedPoints(ArrayList apath)
    {
        ArrayList points = new ArrayList();
        for (int i = apath.Count - 2; i >= 0; i--)
        {
            HexNode hn = apath[i] as HexNode;
            MovePoint point = new MovePoint();
            point.TileId = hn.Tile.Id;
            points.Add(point);
        }
        return points;
    }

    private void SetVirtualTiles()
    {
        if (NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
        {
            virtualTiles = NetworkedCombatEngine.Combat.ActionResolver.VirtualData as Hashtable;
        }
    }
    
    /// <summary>
    /// Cost is the number of steps: a four-node path costs 3 AP, and a move onto the ball's own
    /// tile costs 0 and is rejected. apath is kept only outside virtual mode, which is why Execute
    /// builds points only there.
    /// </summary>
    private int GetTileAP(NetworkedCombatEngine.TileModel unitTile, NetworkedCombatEngine.TileModel tile, MBModel model)
    {
        if (NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
        {
            return (int)virtualTiles[tile.Id];
        }
        apath = CalculatePath(unitTile, tile, model);
        return apath.Count - 1; // path starts with current node (AP - 0)
    }

    public override ArrayList Execute()
    {
        MBModel mbmodel = model as MBModel;
        MonsterBallUnit unit = mbmodel.GetUnit(unitId);
        MBTileModel unitTile = mbmodel.Grid.GetTile(unit.TileId) as MBTileModel;
        MBTileModel tile = mbmodel.Grid.GetTile(tileId) as MBTileModel;
        ArrayList result = new ArrayList();
        SetVirtualTiles();
        if (unit.CanGo())
        {
            // Must run before GetPoints below, since it is what fills apath.
            int tileAP = GetTileAP(unitTile, tile, mbmodel);
            if (unit.Mode == MonsterBallUnitMode.Bazooka || unit.Mode == MonsterBallUnitMode.Fortress || (tileAP <= 0) || tileAP > unit.AP)
            {
                if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
                {
                    result.Add(new MoveIllegalEvent());
                }
            }
            else
            {                      
                unit.AP -= tileAP;
                unitTile.RemoveUnit(unit);
                tile.PoseUnit(unit);
                if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
                {
                    ArrayList points = GetPoints(apath);
                    MoveOKEvent moveEvent = new MoveOKEvent(points, tile.Type);
                    result.Add(moveEvent);
                }           
	            MBActionHelper.CheckSpecialTiles(mbmodel, unit, tile, result);
            }
            return result;
        }
        return null;
    }
}

}
