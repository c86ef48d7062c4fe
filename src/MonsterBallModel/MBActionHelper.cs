/*
 * Resolves what happens after Monster Ball moves on a shared model: special tiles, splitting one
 * ball into two, spawning and relocating the white ball, spreading sickness, base capture and
 * deadlock checks. CheckSpecialTiles dispatches on the tile a ball lands on. Its Split, Clone,
 * Catapult and Explode branches reach UnitAction, which can move a ball onto another special tile
 * and call CheckSpecialTiles again, or start a nested AttackAction, all writing into the caller's
 * resultEvents list. When ActionResolver.VirtualMode is set, every broker message and many events
 * and random changes are skipped, while model state changes still apply.
 */
using System;
using System.Collections;
using ActiveModel;
using AchievementsSystem;

namespace MonsterBallModel
{
public static class MBActionHelper
{
    /// <summary>
    /// Static, so it is shared by every model in the process; ResetSplitKills sets it to true and
    /// zeroes SplitKillsCount each time a Split or Clone tile fires.
    /// </summary>
    public static bool SplitActivated = false;
    public static int SplitKillsCount = 0;

    /// <summary>
    /// Single generator behind white-ball spawning, free-tile picks, secret-tile appearance and
    /// secret reveals; all of these paths return before drawing in virtual mode, so simulations
    /// consume no numbers from it.
    /// </summary>
    private static System.Random random = new System.Random();  
    
    /// <summary>
    /// With no living white ball, a draw below whiteBallProbability spawns one; with a probability
    /// of 0.1, a draw of 0.07 spawns and 0.3 does not. An existing white ball is instead moved to a
    /// random free tile, reported as landing on a normal tile, and that tile's special effect is
    /// not run.
    /// </summary>
    public static void ProcessWhiteBall(MBModel model, ArrayList resultEvents)
    {
        if (NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            return;
        MonsterBallUnit whiteBall = FindWhiteBall(model);
        if (whiteBall == null)
        {
            double rand = random.NextDouble();
            if (rand < MonsterBallInit.whiteBallProbability)
            {
                CreateWhiteBall(model, resultEvents);
            }
        }
        else
        {
            MBTileModel tile = GetRandomFreeTile(model) as MBTileModel;
            if (tile != null && tile.Id != whiteBall.TileId)
            {
                NetworkedCombatEngine.TileModel oldTile = model.Grid.GetTile(whiteBall.TileId);
                oldTile.RemoveUnit(whiteBall);
                tile.PoseUnit(whiteBall);
                resultEvents.Add(new CatapultEvent(whiteBall.Id, tile.Id, tile.Type));
                resultEvents.Add(new OnTileEvent(whiteBall, TileType.Normal));
            }
        }
    }
    
    private static MonsterBallUnit FindWhiteBall(MBModel model)
    {
        foreach (MonsterBallUnit unit in model.Units)
        {
            if (unit.Mode == MonsterBallUnitMode.White && !unit.IsDead())
                return unit;
        }
        return null;
    }
    
    /// <summary>
    /// Random.Next excludes its upper bound, so life ranges from 2 to MaxLife inclusive; with
    /// MaxLife 5 it is 2, 3, 4 or 5. The ball is added to the model before a tile is picked, so
    /// with no free tile it stays in the model unplaced and no BallAddedEvent is raised.
    /// </summary>
    private static void CreateWhiteBall(MBModel model, ArrayList resultEvents)
    {
        int life = random.Next(2, MonsterBallUnit.MaxLife + 1);
        MonsterBallUnit whiteBall = model.AddWhiteBall(life);
        NetworkedCombatEngine.TileModel tile = GetRandomFreeTile(model);
        if (tile != null)
        {
            tile.PoseUnit(whiteBall);
            resultEvents.Add(new BallAddedEvent(whiteBall));
        }
    }
    
    /// <summary>
    /// Free means empty and not an obstacle, so special tiles count; the pick is uniform, and null
    /// is returned when no tile qualifies.
    /// </summary>
    private static NetworkedCombatEngine.TileModel GetRandomFreeTile(MBModel model)
    {
        ArrayList free = new ArrayList();
        foreach (MBTileModel tile in model.Grid.Tiles)
        {
            if (tile.IsEmpty() && tile.Type != TileType.Obstacle)
                free.Add(tile);
        }
        if (free.Count == 0)
            return null;
        int randomIndex = random.Next(free.Count);
        return free[randomIndex] as NetworkedCombatEngine.TileModel;
    }

    /// <summary>
    /// Sets unit to size life, creates a second ball of the same owner with full AP and equal life,
    /// and sends each to a tile found around the split tile, where it moves in or attacks the
    /// occupant. A Split tile passes half the life: life 7 yields two balls of life 3.
    /// </summary>
    public static void SplitBall(MBModel model, MonsterBallUnit unit, int size, ArrayList resultEvents, bool clone)
    {
        if (size <= 0)
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
                resultEvents.Add(new TileRefusedEvent());
            return;
        }
        unit.Life = size;
        MonsterBallUnit newBall = model.AddUnit(unit.Owner, MonsterBallInit.maxUnitAP, size);
        MBTileModel splitTile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        
        MBTileModel tileA = GetTileAToSplit(model, splitTile, unit.OwnerId);
        if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
        {
            resultEvents.Add(new UnitSplittedEvent(unit, newBall, size, splitTile, clone));
        }

        // The original unit leaves first, then the new ball is posed on the split tile, and the
        // search for tile B excludes tile A.
        UnitAction(model, unit, tileA, resultEvents);

        splitTile.PoseUnit(newBall);
        MBTileModel tileB = GetTileBToSplit(model, splitTile, unit.OwnerId, tileA);
        
        UnitAction(model, newBall, tileB, resultEvents);
    }
    
    private static MBTileModel GetTileAToSplit(MBModel model, MBTileModel splitTile, int playerId)
    {
        return GetCircularTileToSplit(model, splitTile, playerId, true, null);
    }
    
    private static MBTileModel GetTileBToSplit(MBModel model, MBTileModel splitTile, int playerId, MBTileModel exceptTile)
    {
        return GetCircularTileToSplit(model, splitTile, playerId, false, exceptTile);
    }
    
    /// <summary>
    /// Clears the shared VirtualTile state, marks the split tile busy and starts one step away
    /// (Get0 for tile A, Get3 for tile B, each with its own arrow). The walk turns the arrow until
    /// the next tile has a busy neighbour, so it follows the edge of the busy area. It returns the
    /// first appropriate tile it reaches. If it returns to its start without one, the visited tiles
    /// become busy and the start moves one step further out. Null when AddBusy fails.
    /// </summary>
    private static MBTileModel GetCircularTileToSplit(MBModel model, MBTileModel splitTile, int playerId, bool isTileA, MBTileModel exceptTile)
    {
        VirtualTile.Clear();
        ArrayList hist = new ArrayList();
        VirtualTile currStart = new VirtualTile(splitTile);
        if (!VirtualTile.AddBusy(currStart, model))
            return null;
        if (isTileA)
        {
            VirtualTile.arrow = 2;
            currStart = currStart.Get0();
        }
        else
        {
            VirtualTile.arrow = 5;
            currStart = currStart.Get3();
        }
        VirtualTile currTile;
        while (true)
        {
            currTile = currStart;
            // Stays false only when currStart is itself appropriate, so the check below accepts it
            // with no further pass.
            bool willTurn = false;
            while (!currTile.IsAppropriate(model, playerId, exceptTile))
            {
                willTurn = true;
                VirtualTile testTile = currTile.Get(VirtualTile.arrow);
                while (!testTile.HasBusyNeighbour())
                {
                    VirtualTile.TurnArrow();
                    testTile = currTile.Get(VirtualTile.arrow);
                }
                hist.Add(currTile);
                currTile = testTile;
                if (currTile.Equals(currStart))
                    break;
            }
            // Returning to the start means a full loop held no appropriate tile, so that loop is
            // marked busy and the next loop out is tried.
            if (willTurn && currTile.Equals(currStart))
            {
                if (isTileA)
                    currStart = currStart.Get0();
                else
                    currStart = currStart.Get3();
                foreach (VirtualTile tile in hist)
                {
                    if (!VirtualTile.AddBusy(tile, model))
                        return null;
                }
                hist.Clear();
            }
            else
            {
                break;
            }
        }
        return currTile.GetModel(model);
    }
    
    /// <summary>
    /// Scans left or right from splitTile and returns the first tile IsAppropriateTileForSplit
    /// accepts. At the grid edge, a first scan restarts in the other direction with fromBorder
    /// true; a second edge falls back to the nearest appropriate tile, possibly null.
    /// </summary>
    private static MBTileModel GetTileToSplit(MBModel model, MBTileModel splitTile, bool fromBorder, bool left)
    {
        MBTileModel currTile = splitTile;
        while (true)
        {
            if (left)
                currTile = model.Grid.GetLeft(currTile) as MBTileModel;
            else
                currTile = model.Grid.GetRight(currTile) as MBTileModel;
            if (currTile == null)
            {
                if (fromBorder)
                {
                    return GetNearestTileForSplit(model, splitTile);
                }
                else
                {
                    if (left)
                        return GetRightTileToSplit(model, splitTile, true);
                    else
                        return GetLeftTileToSplit(model, splitTile, true);
                }
            }
            else
            {
                if (IsAppropriateTileForSplit(model, currTile, -1, null))
                    return currTile;
            }
        }
    }
    
    private static MBTileModel GetLeftTileToSplit(MBModel model, MBTileModel splitTile, bool fromBorder)
    {
        return GetTileToSplit(model, splitTile, fromBorder, true);
    }
    
    private static MBTileModel GetRightTileToSplit(MBModel model, MBTileModel splitTile, bool fromBorder)
    {
        return GetTileToSplit(model, splitTile, fromBorder, false);
    }

    /// <summary>
    /// Rejects exceptTile and any tile holding a unit owned by playerId; the callers in this class
    /// pass -1 here. Fortress and Bazooka tiles pass unless their occupant is already in that mode.
    /// Obstacle, Split and Clone tiles fail, and every other tile passes, occupied ones included,
    /// which UnitAction then attacks.
    /// </summary>
    public static bool IsAppropriateTileForSplit(MBModel model, MBTileModel tile, int playerId, MBTileModel exceptTile)
    {
        if (exceptTile != null && exceptTile.Id == tile.Id)
            return false;
        if (!tile.IsEmpty() && model.GetUnit(tile.UnitId).OwnerId == playerId)
            return false;
        if (tile.Type == TileType.Fortress)
        {
            if (!tile.IsEmpty() && model.GetUnit(tile.UnitId).Mode == MonsterBallUnitMode.Fortress)
                return false;
            else
                return true;
        }
        if (tile.Type == TileType.Bazooka)
        {
            if (!tile.IsEmpty() && model.GetUnit(tile.UnitId).Mode == MonsterBallUnitMode.Bazooka)
                return false;
            else
                return true;
        }
        if (tile.Type == TileType.Obstacle || tile.Type == TileType.Split || tile.Type == TileType.Clone)
            return false;
        return true;              
    }
    
    /// <summary>
    /// An occupied tile is also rejected when it holds a white ball or a unit of the same owner;
    /// otherwise the general rule applies without an owner filter.
    /// </summary>
    private static bool IsAppropriateTileForSplitAfterAttack(MBModel model, MBTileModel tile, MonsterBallUnit unit)
    {
        if (!tile.IsEmpty())
        {
            MonsterBallUnit enemy = model.GetUnit(tile.UnitId);
            if (enemy.Mode == MonsterBallUnitMode.White || enemy.OwnerId == unit.OwnerId)
                return false;   
            return IsAppropriateTileForSplit(model, tile, -1, null);                    
        }
        return IsAppropriateTileForSplit(model, tile, -1, null);
    }
    
    /// <summary>
    /// The unit keeps size life and a new ball of equal life is launched at targetTile, or, if that
    /// tile is unsuitable, at the suitable tile nearest to it. Size 0 or less returns with no
    /// change and no event. If no tile qualifies, the new ball is killed, while unit keeps its
    /// reduced life.
    /// </summary>
    public static void SplitBallAfterAttack(MBModel model, MonsterBallUnit unit, MBTileModel targetTile, int size, ArrayList resultEvents)
    {
        if (size <= 0)
            return;
        unit.Life = size;
        MonsterBallUnit newBall = model.AddUnit(unit.Owner, MonsterBallInit.maxUnitAP, size);
        MBTileModel splitTile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        if (!IsAppropriateTileForSplitAfterAttack(model, targetTile, unit))
        {
            targetTile = GetNearestTileForSplitAfterAttack(model, targetTile, splitTile, unit);
        }
        if (targetTile != null)
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                resultEvents.Add(new UnitSplittedEvent(unit, newBall, size));
            }
            // The new ball takes the unit's place on the split tile so UnitAction starts it from
            // there; the unit is posed back afterwards, whether the new ball moved or attacked.
            splitTile.RemoveUnit(unit);
            splitTile.PoseUnit(newBall);
            UnitAction(model, newBall, targetTile, resultEvents);
            splitTile.PoseUnit(unit);
        }
        else
        {
            newBall.KillUnit();
        }
    }
    
    /// <summary>
    /// Does nothing for a null tile or the unit's own tile. An empty tile receives the unit and
    /// then runs its special effect, which may chain further splits, catapults or explosions. An
    /// occupied tile is attacked by a nested AttackAction that writes into the same list.
    /// </summary>
    private static void UnitAction(MBModel model, MonsterBallUnit unit, MBTileModel tile, ArrayList resultEvents)
    {
        MBTileModel ballTile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        if (ballTile == tile || tile == null)
            return;
        if (tile.IsEmpty())
        {
            ballTile.RemoveUnit(unit);
            tile.PoseUnit(unit);
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                resultEvents.Add(new CatapultEvent(unit.Id, tile.Id, tile.Type));
            }
            CheckSpecialTiles(model, unit, tile, resultEvents);
        }
        else
        {
            MonsterBallUnit target = model.GetUnit(tile.UnitId);
            AttackAction attackAction = new AttackAction(unit, target, model);
            attackAction.ExecuteNested(resultEvents);
        }
    }
    
    /// <summary>
    /// The unit does not move; it attacks the nearest eligible enemy directly, and the event
    /// carries both the catapult tile and the target. With no enemy, the tile is refused.
    /// </summary>
    public static void CatapultBall(MBModel model, MonsterBallUnit unit, MBTileModel catapultTile, ArrayList resultEvents)
    {
        MonsterBallUnit target = GetNearestEnemyToAttack(model, unit);
        if (target != null)
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                resultEvents.Add(new CatapultEvent(unit.Id, target.TileId, TileType.Normal, catapultTile.Id, target.Id));
            }
            AttackAction attackAction = new AttackAction(unit, target, model);
            attackAction.ExecuteNested(resultEvents);
        }
        else
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                resultEvents.Add(new TileRefusedEvent());
            }
        }
    }
    
    /// <summary>
    /// Strict &lt; keeps the first unit in model order when distances tie; null means no eligible
    /// enemy, which GetRandomTileType uses to avoid revealing a useless Catapult.
    /// </summary>
    public static MonsterBallUnit GetNearestEnemyToAttack(MBModel model, MonsterBallUnit unit)
    {
        MBTileModel tile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        int minDistance = int.MaxValue;
        MonsterBallUnit nearestUnit = null;
        foreach (MonsterBallUnit anotherUnit in model.Units)
        {
            if (!anotherUnit.IsDead() && !anotherUnit.IsFree() && anotherUnit.OwnerId != unit.OwnerId && anotherUnit.Mode != MonsterBallUnitMode.White && anotherUnit.Mode != MonsterBallUnitMode.Fortress)
            {
                NetworkedCombatEngine.TileModel anotherTile = model.Grid.GetTile(anotherUnit.TileId);
                int distance = anotherTile.Distance(tile);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestUnit = anotherUnit;
                }        
            }
        }
        return nearestUnit;
    }

    /// <summary>
    /// Ties keep the first tile in grid order; tile itself can be returned when it qualifies, and
    /// null when nothing does.
    /// </summary>
    public static MBTileModel GetNearestTileForSplit(MBModel model, MBTileModel tile)
    {
        int minDistance = int.MaxValue;
        MBTileModel nearestTile = null;
        foreach (MBTileModel anotherTile in model.Grid.Tiles)
        {
            if (IsAppropriateTileForSplit(model, anotherTile, -1, null))
            {
                int distance = tile.Distance(anotherTile);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestTile = anotherTile;
                }        
            }
        }
        return nearestTile;
    }
    
    /// <summary>
    /// Distance is measured from the attack target, so the fallback lands as close to it as
    /// possible; exceptTile is skipped by reference.
    /// </summary>
    public static MBTileModel GetNearestTileForSplitAfterAttack(MBModel model, MBTileModel tile, MBTileModel exceptTile, MonsterBallUnit unit)
    {
        int minDistance = int.MaxValue;
        MBTileModel nearestTile = null;
        foreach (MBTileModel anotherTile in model.Grid.Tiles)
        {
            if (anotherTile != exceptTile && IsAppropriateTileForSplitAfterAttack(model, anotherTile, unit))
            {
                int distance = tile.Distance(anotherTile);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestTile = anotherTile;
                }        
            }
        }
        return nearestTile;
    }
    
    /// <summary>
    /// Kills every unit FindUnitsToExplode returns, including the exploding unit itself at distance
    /// 0 and its owner's units. Kill messages are sent only for units of other owners, while the
    /// event lists every unit killed.
    /// </summary>
    public static void ExplodeBall(MBModel model, MonsterBallUnit unit, ArrayList resultEvents)
    {
        MBTileModel explosionTile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        ArrayList unitsToExplode = FindUnitsToExplode(model, explosionTile);
        foreach (MonsterBallUnit unitToExplode in unitsToExplode)
        {
            model.Grid.GetTile(unitToExplode.TileId).RemoveUnit(unitToExplode);
            unitToExplode.KillUnit();
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode && unitToExplode.OwnerId != unit.OwnerId)
            {
			    MessageBrockerSystem.MessageBroker.Instance.SendMessage("GameActionMessages", new MessageBrockerSystem.Message(unit.Owner, MessageBrockerSystem.Message.Type.Kill, KillType.MissileKill));
            }
        }
        if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
        {
            resultEvents.Add(new ExplosionTileEvent(explosionTile, unitsToExplode));
        }
    }
    
    /// <summary>
    /// Living, non-free, non-fortress units within explosionTileRadius of unitTile; with radius 0,
    /// only the unit standing on unitTile qualifies.
    /// </summary>
    public static ArrayList FindUnitsToExplode(MBModel model, MBTileModel unitTile)
    {
        ArrayList units = new ArrayList();
        foreach (MonsterBallUnit anotherUnit in model.Units)
        {
            if (!anotherUnit.IsDead() && !anotherUnit.IsFree() && anotherUnit.Mode != MonsterBallUnitMode.Fortress)
            {
                NetworkedCombatEngine.TileModel anotherTile = model.Grid.GetTile(anotherUnit.TileId);
                int distance = anotherTile.Distance(unitTile);
                if (distance <= MonsterBallInit.explosionTileRadius)
                    units.Add(anotherUnit);
            }
        }
        return units;
    }
    
    /// <summary>
    /// True only when every neighbour is an obstacle and the unit is not a bazooka; a tile with no
    /// neighbours also counts as blocked.
    /// </summary>
    public static bool DetectDeadlock(MBModel model, MonsterBallUnit unit)
    {
        MBTileModel tile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        ArrayList neighbours = tile.GetNeighbours();
        foreach (MBTileModel neighbour in neighbours)
        {
            if (neighbour.Type != TileType.Obstacle)
                return false;
        }
        if (unit.Mode == MonsterBallUnitMode.Bazooka)
            return false;
        return true;
    }
    
    /// <summary>
    /// True when each living unit is deadlocked or a fortress; a player with no living units also
    /// gets true.
    /// </summary>
    public static bool NoMoveAvaliable(MBModel model, NetworkedCombatEngine.Player pl)
    {
        ArrayList units = model.GetAlifeUnitsForPlayer(pl);
        foreach (MonsterBallUnit unit in units)
        {
            if (!DetectDeadlock(model, unit) && unit.Mode != MonsterBallUnitMode.Fortress)
                return false;
        }        
        return true;
    }

    public static void ProcessSecretTileAppear(MBModel model)
    {
        if (NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            return;
        double rand = random.NextDouble();
        if (rand < MonsterBallInit.secretTileProbability)
        {
            AppearSecretTile(model);
        }
    }
    
    /// <summary>
    /// Converts one uniformly chosen empty Normal tile only while fewer than maxSecrets Secret
    /// tiles exist. Occupied secrets count toward that limit, so with a limit of 3 and three
    /// secrets present, nothing changes.
    /// </summary>
    private static void AppearSecretTile(MBModel model)
    {
        ArrayList normalTiles = new ArrayList();
        int secretsCount = 0;
        foreach (MBTileModel tile in model.Grid.Tiles)
        {
            if (tile.Type == TileType.Secret)
                secretsCount++;
            if (tile.IsEmpty() && tile.Type == TileType.Normal)
            {
                normalTiles.Add(tile);
            }
        }
        if (normalTiles.Count > 0 && secretsCount < MonsterBallInit.maxSecrets)
        {
            int index = random.Next(normalTiles.Count);
            MBTileModel secretTile = normalTiles[index] as MBTileModel;
            secretTile.Type = TileType.Secret;
        }        
    }
    
    /// <summary>
    /// Only a living unit that is not already sick is infected, so a running sickness is never
    /// restarted.
    /// </summary>
    public static void MakeBallSick(MBModel model, MonsterBallUnit unit, ArrayList resultEvents)
    {
        if (!unit.IsDead() && !unit.IsSick())
        {        
            unit.MakeSick(MonsterBallInit.sicknessTurnsNumber);
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                resultEvents.Add(new SicknessEvent(unit));
            }
        }
    }
    
    /// <summary>
    /// Sick units are collected before anyone coughs, so units infected during this pass neither
    /// cough nor spread until the next pass.
    /// </summary>
    public static void ProcessSickUnits(MBModel model, ArrayList resultEvents)
    {
        ArrayList sickUnits = new ArrayList();
        foreach (MonsterBallUnit unit in model.Units)
        {
            if (!unit.IsDead() && unit.IsSick())
            {
                sickUnits.Add(unit);
            }
        }
        foreach (MonsterBallUnit sickUnit in sickUnits)
        {
            sickUnit.Cough();
            resultEvents.Add(new CoughEvent(sickUnit));
            if (sickUnit.IsSick())
            {
                ArrayList nearbyUnits = FindNearbyUnits(model, sickUnit, MonsterBallInit.sicknessRadius);
                foreach (MonsterBallUnit nearbyUnit in nearbyUnits)
                {
                    // FindNearbyUnits includes the sick unit itself, hence the self test. The
                    // snapshot test keeps a unit cured by its own cough this pass from being
                    // reinfected by a later one. Fortresses and white balls are immune.
                    if (nearbyUnit != sickUnit && !nearbyUnit.IsSick() && !sickUnits.Contains(nearbyUnit) &&
                        nearbyUnit.Mode != MonsterBallUnitMode.Fortress && nearbyUnit.Mode != MonsterBallUnitMode.White)
                    {
                        MakeBallSick(model, nearbyUnit, resultEvents);
                        if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
                        {
			                MessageBrockerSystem.MessageBroker.Instance.SendMessage("GameActionMessages", new MessageBrockerSystem.Message(sickUnit.Owner, MessageBrockerSystem.Message.Type.Infection, nearbyUnit.Owner));
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The event is raised on every pass for as long as a non-white unit of a different Tag holds
    /// the base.
    /// </summary>
    private static void CheckBaseCapture(MBModel model, MBTileModel targetTile, ArrayList resultEvents)
    {
        if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode && !targetTile.IsEmpty())
        {
            MonsterBallUnit targetUnit = model.GetUnit(targetTile.UnitId);
            if (targetUnit.Mode != MonsterBallUnitMode.White && targetUnit.Owner.Tag != targetTile.Tag)
            {
                resultEvents.Add(new BaseCaptureEvent(targetTile));
            }
        }        
    }
    
    /// <summary>
    /// Only in the BaseCapturing game; each of the red and green bases is checked if the model has
    /// it.
    /// </summary>
    public static void ProcessBaseCapturing(MBModel model, ArrayList resultEvents)
    {
        if (model.Game == MonsterBallGame.BaseCapturing)
        {    
            MBTileModel redBase = model.GetBase("red");
            MBTileModel greenBase = model.GetBase("green");
            if (redBase != null)
            {
                CheckBaseCapture(model, redBase, resultEvents);
            }        
            if (greenBase != null)
            {
                CheckBaseCapture(model, greenBase, resultEvents);
            }
        }
    }
    
    private static ArrayList FindNearbyUnits(MBModel model, MonsterBallUnit unit, int radius)
    {
        ArrayList units = new ArrayList();
        MBTileModel unitTile = model.Grid.GetTile(unit.TileId) as MBTileModel;
        foreach (MonsterBallUnit anotherUnit in model.Units)
        {
            if (!anotherUnit.IsDead() && !anotherUnit.IsFree())
            {
                NetworkedCombatEngine.TileModel anotherTile = model.Grid.GetTile(anotherUnit.TileId);
                int distance = anotherTile.Distance(unitTile);
                if (distance <= radius)
                    units.Add(anotherUnit);
            }
        }
        return units;
    }
    
    private static void ResetSplitKills()
    {
        SplitActivated = true;
        SplitKillsCount = 0;
    }

    /// <summary>
    /// Each living fortress unit of the player advances once, and a FortressTileEvent with false is
    /// raised whenever ProcessFortress returns true, the counterpart of the true event raised on
    /// entry.
    /// </summary>
    public static void ProcessFortresses(MBModel model, NetworkedCombatEngine.Player pl, ArrayList resultEvents)
    {
        ArrayList units = model.GetAlifeUnitsForPlayer(pl);
        foreach (MonsterBallUnit unit in units)
        {
            if (unit.Mode == MonsterBallUnitMode.Fortress)
            {
                if (unit.ProcessFortress())
                {
                    resultEvents.Add(new FortressTileEvent(model.Grid.GetTile(unit.TileId), false));
                }
            }
        }        
    }

    /// <summary>
    /// Every branch except the default sets logToServer, so landing on a plain tile sends no broker
    /// message.
    /// </summary>
    public static void CheckSpecialTiles(MBModel model, MonsterBallUnit unit, MBTileModel targetTile, ArrayList resultEvents)
    {
        bool logToServer = false;
        if (targetTile.Type == TileType.Split)
        {
            ResetSplitKills();
            // Integer halving: life 5 gives two balls of life 2, and life 1 gives 0, which
            // SplitBall refuses.
            SplitBall(model, unit, unit.Life / 2, resultEvents, false);
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Catapult)
        {
            CatapultBall(model, unit, targetTile, resultEvents);
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Fortress)
        {
            unit.Mode = MonsterBallUnitMode.Fortress;
            unit.ModeCounter = 0;
            resultEvents.Add(new FortressTileEvent(targetTile, true));
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Bazooka)
        {
            unit.Mode = MonsterBallUnitMode.Bazooka;
            resultEvents.Add(new OnTileEvent(unit, TileType.Bazooka));
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Explode)
        {
            ExplodeBall(model, unit, resultEvents);
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Clone)
        {
            ResetSplitKills();
            // The tile reverts only after SplitBall, so during the split it still counts as a
            // Clone tile and is rejected as a target; afterwards it never fires again.
            SplitBall(model, unit, unit.Life, resultEvents, true);
            targetTile.Type = TileType.Normal;
            logToServer = true;
        }
        else if (targetTile.Type == TileType.ExtraTurn)
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                unit.Owner.ExtraTurns++;
                resultEvents.Add(new ExtraTurnEvent(targetTile));
            }
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Sickness)
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                MakeBallSick(model, unit, resultEvents);
            }
            logToServer = true;
        }
        else if (targetTile.Type == TileType.Secret)
        {
            if (!NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
            {
                // The revealed type is applied by recursing, which sends its own broker message.
                // Afterwards the tile reverts to Normal, unless it revealed Bazooka or Fortress,
                // which stay and are flagged Secret.
                targetTile.Type = GetRandomTileType(model, unit);
                resultEvents.Add(new SecretRevealEvent(targetTile));
                CheckSpecialTiles(model, unit, targetTile, resultEvents);
                if (targetTile.Type != TileType.Bazooka && targetTile.Type != TileType.Fortress)
                {
                    targetTile.Type = TileType.Normal;
                }
                else
                {
                    targetTile.Secret = true;
                }   
            }
            logToServer = true;
        }
        else
        {
            resultEvents.Add(new OnTileEvent(unit, TileType.Normal));
        }
        // Reports the tile type as it stands after the branch, so a Clone activation is reported
        // as Normal.
        if (logToServer && !NetworkedCombatEngine.Combat.ActionResolver.VirtualMode)
        {
		    MessageBrockerSystem.MessageBroker.Instance.SendMessage("GameActionMessages", new MessageBrockerSystem.Message(unit.Owner, MessageBrockerSystem.Message.Type.SpecialTileActivated, targetTile.Type));
        }
    }
    
    /// <summary>
    /// A Split for a life-1 ball becomes Clone because halving 1 gives 0; a Catapult with no enemy
    /// to hit becomes Bazooka.
    /// </summary>
    private static TileType GetRandomTileType(MBModel model, MonsterBallUnit unit)
    {
        TileType type = GetRandomTileType();
        if (type == TileType.Split)
        {
            if (unit.Life == 1)
                type = TileType.Clone;
        }
        else if (type == TileType.Catapult)
        {
            MonsterBallUnit unitToAttack = GetNearestEnemyToAttack(model, unit);
            if (unitToAttack == null)
                type = TileType.Bazooka;
        }
        return type;
    }

    /// <summary>
    /// The upper bound excludes Secret, so a reveal never yields another secret; values missing
    /// from DemoTileType are drawn again.
    /// </summary>
    private static TileType GetRandomTileType()
    {
        int type = -1;
        while (!Enum.IsDefined(typeof(DemoTileType), type))
        {    // enum for demo is not continious, so we need that
            type = random.Next((int)TileTypeValues.SpecialTilesStart, (int)TileType.Secret);
        }        
        return (TileType)type;
    }
}

}
