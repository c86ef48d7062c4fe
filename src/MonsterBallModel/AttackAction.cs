/*
 * Resolves one ball moving onto another ball and attacking it. It changes both units' life, AP,
 * tile placement and death state, and returns the list of events that result. Execute caches the
 * units and tiles in fields and prices the move, either from a path search or, in virtual mode,
 * from a precomputed table. It rejects impossible attacks, then runs one of four outcome handlers,
 * chosen from ownership, defender mode and the life difference. The handlers share those cached
 * fields and GrowBall's capping; in virtual mode they still change the model but add none of their
 * own events and send no messages.
 */
using System.Collections;

using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;
using ActiveModel;
using MessageBrockerSystem;


namespace MonsterBallModel
{
	/// <summary>
	///  Handling attack events in network.
	/// </summary>
	public class AttackAction : BaseAction, IAction
{

        #region Static values

        /// <summary>
        /// A ball that goes over MaxLife by more than this amount after growing is split or
        /// ruptured; going over by exactly 1 only caps its life.
        /// </summary>
        public static readonly int MaxOvergrow = 1;

        #endregion

        #region Local fields

        /// <summary>
        /// Only the two unit ids are stored as model fields; the units themselves are looked up
        /// from the model by id whenever Attacker or Defender is read.
        /// </summary>
        [ModelField]
		protected int attackerId;
		[ModelField]
		protected int defenderId;

        /// <summary>
        /// Precomputed AP costs keyed by tile id, taken from ActionResolver.VirtualData in virtual
        /// mode and read only by GetTileAP.
        /// </summary>
        private Hashtable virtualTiles;
        /// <summary>
        /// Last path found by GetTileAP, later turned into the MoveOKEvent points; it is only set
        /// outside nested and virtual mode.
        /// </summary>
        private ArrayList apath;

        // Short cuts 
        private MBModel mbModel; // Model access
        /// <summary>
        /// These shortcuts are filled at the start of Execute and shared by the Process handlers,
        /// so the handlers depend on Execute having set them first.
        /// </summary>
        private MonsterBallUnit attacker, defender;     //Attacking ball
        private ArrayList resultEvents;                 // Program events
        private MBTileModel attackerTile;
        private MBTileModel defenderTile;
        /// <summary>
        /// Not computed in nested mode, so it keeps its earlier value (zero on a fresh instance),
        /// and the handlers subtract that value.
        /// </summary>
        private int neededAP;                           // Path AP points
        /// <summary>
        /// Positive means the attacker is bigger: 5 against 3 gives 2 and a normal attack.
        /// </summary>
        private int lifeDif;                            // Life difference between balls
        private ArrayList points;


		#endregion

		#region Props

        public MonsterBallUnit Attacker
        {
            get
            {
                return (model as MBModel).GetUnit(attackerId);
            }
        }

        public MonsterBallUnit Defender
        {
            get
            {
                return (model as MBModel).GetUnit(defenderId);
            }
        }

        #endregion

        #region Contructors

        public AttackAction()
		{
		}

		public AttackAction(MonsterBallUnit attacker, MonsterBallUnit defender) : base (attacker.OwnerId)
		{
			attackerId = attacker.Id;
			defenderId = defender.Id;
		}

        public AttackAction(MonsterBallUnit attacker, MonsterBallUnit defender, IActiveModel model)
            : base(attacker.OwnerId, model)
        {
			attackerId = attacker.Id;
			defenderId = defender.Id;
		}
		#endregion

        #region Local Execution Stuff

		/// <summary>
		/// Find virtual tiles
		/// </summary>
		private void SetVirtualTiles()
		{
			if (ActionResolver.VirtualMode)
			{
				virtualTiles = ActionResolver.VirtualData as Hashtable;
			}
		}

		/// <summary>
		/// Calculate AP for tile
		/// </summary>
		private int GetTileAP(TileModel unitTile, TileModel tile, MBModel model)
		{
			// Virtual mode unboxes the stored cost, so the table must hold an int for the target
			// tile id. Otherwise the cost is the path entry count minus one: a 3-entry path costs
			// 2 AP, while one or zero entries give 0 or -1, which Execute treats as a miss.
			if (ActionResolver.VirtualMode)
			{
				return (int)virtualTiles[tile.Id];
			}
			else
			{
				apath = MoveAction.CalculatePath(unitTile, tile, model);
				return apath.Count-1;
			}
		}
		#endregion

        #region Execution logic

		/// <summary>
		/// Execute action
		/// 
        /// All we need to do is to check possibity of attack, update for attacker and
        /// "send" event for both attacker and defender.
		/// </summary>
		override public ArrayList Execute()
		{
			// The units and tiles are cached in fields once, so every handler works on the same
			// objects.
			mbModel = (model as MBModel);
			attacker = Attacker;
			defender = Defender;

			// Ball has been destroyed while this actopm was in queue
			if (!nestedMode && !attacker.CanGo())
				return null;

			// Past this point every rejection returns a list (empty in virtual mode), whereas a
			// unit that cannot go yields null.
			resultEvents = new ArrayList();
			attackerTile = mbModel.Grid.GetTile(attacker.TileId) as MBTileModel;
			defenderTile = mbModel.Grid.GetTile(defender.TileId) as MBTileModel;
		
			SetVirtualTiles();

			// Able to find the path, exists if not
			if (!nestedMode)
				neededAP = GetTileAP(attackerTile, defenderTile, mbModel);

            // cannot attack self, try to find the path, check AP
			if (!nestedMode && ((attacker == defender) || (neededAP <= 0) || (attacker.AP < neededAP)))
			{
				// Reached on self-attack, a cost of zero or less, or AP below the cost; nested
				// mode skips all three checks.
				if (!ActionResolver.VirtualMode)
					resultEvents.Add(new AttackMissedEvent());
				return resultEvents;
			}

			/// Check if there is possibility for attack - dependent on unit mode
			if (attacker.Mode==MonsterBallUnitMode.Bazooka ||
				attacker.Mode==MonsterBallUnitMode.Fortress || defender.Mode==MonsterBallUnitMode.Fortress)
			{
				// Unlike the checks above, this mode check also applies in nested mode.
				if (!ActionResolver.VirtualMode)
					resultEvents.Add(new AttackMissedEvent());
				return resultEvents;
			}

            // make the difference
			lifeDif = attacker.Life - defender.Life;

			// Points exist only when a MoveOKEvent will be added, since both need non-nested,
			// non-virtual mode.
			if (!nestedMode && !ActionResolver.VirtualMode)
				points = MoveAction.GetPointsExceptLast(apath);

            // Branch order matters: a defender owned by the sender always merges whatever the
            // lives are, and a White defender is always eaten; otherwise 5 vs 3 eats, 3 vs 5 fails
            // and 4 vs 4 draws.
            if (senderId == defender.OwnerId)
            {
                ProcessMerge();
            }
            else if (defender.Mode == MonsterBallUnitMode.White || lifeDif > 0)
            {
                ProcessNormalAttack();
            }
            else if (lifeDif < 0)
            {
                ProcessFailedAttack();
            }
            else if (lifeDif == 0)
            {
                ProcessDrawAttack();
            }

            //Check special tiles
            if (!attacker.IsDead())
                MBActionHelper.CheckSpecialTiles(mbModel, attacker, defenderTile, resultEvents);

			return resultEvents;
		}

        /// <summary>
        /// The attacker is absorbed into the defender: the defender grows by the attacker's life
        /// and stays put, while the attacker pays the AP, dies and leaves its tile.
        /// </summary>
        private void ProcessMerge()
        {
            int initialDefLife = defender.Life;
            int defOvergrow = GrowBall(defender, attacker.Life);
            // Uncapped total: with a cap of 10, adding 6 to 7 leaves life 10, overgrow 3 and a
            // total of 13.
            int summaryDefLife = defender.Life + defOvergrow;
            attacker.AP -= neededAP;
            KillBall(attacker);
            attackerTile.RemoveUnit(attacker);

            if (!ActionResolver.VirtualMode)
            {
                if (!nestedMode)
                    resultEvents.Add(new MoveOKEvent(points, TileType.Normal));
                resultEvents.Add(new AttackEvent(attacker, defender, initialDefLife, summaryDefLife, AttackResult.Merge));
            }           
            
            // With overgrow above 1 the helper gets half the uncapped total, rounded down (13
            // gives 6), together with the attacker's vacated tile.
            if (defOvergrow > AttackAction.MaxOvergrow)
            {
                int newDefLife = (summaryDefLife) / 2;
                MBActionHelper.SplitBallAfterAttack(mbModel, defender, attackerTile, newDefLife, resultEvents);
            }
            // Run here for the defender, because the attacker is now dead and Execute's own
            // special-tile check skips dead attackers.
            MBActionHelper.CheckSpecialTiles(mbModel, defender, defenderTile, resultEvents);
        }

        /// <summary>
        /// The bigger attacker, or any attacker of a White ball, eats the defender and moves onto
        /// its tile.
        /// </summary>
        private void ProcessNormalAttack()
        {            
            int attackerCurrentLife = attacker.Life;
            int overgrow = GrowBall(attacker, defender.Life);
            int summaryAttackerLife = attacker.Life + overgrow;
            
            attacker.AP -= neededAP;
            // The defender is removed from its tile before the attacker is posed there.
            KillBall(defender);              
            defenderTile.RemoveUnit(defender);
            attackerTile.RemoveUnit(attacker);

            defenderTile.PoseUnit(attacker);   
            
            if (!ActionResolver.VirtualMode)
            {
                if (!nestedMode)
                    resultEvents.Add(new MoveOKEvent(points, TileType.Normal));

                resultEvents.Add(new AttackEvent(attacker, defender, attackerCurrentLife, summaryAttackerLife, AttackResult.Ok));
            }
            
            // Merges are handled first, so the sender never owns the defender here; this branch is
            // therefore any non-White defender.
            if (senderId != defender.OwnerId && defender.Mode != MonsterBallUnitMode.White)
            {
                if (!ActionResolver.VirtualMode)
                {                   
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(attacker.Owner, Message.Type.Kill, AchievementsSystem.KillType.EatSmallerBall));

                    // SplitKillsCount is static helper state shared across actions: every second
                    // kill while SplitActivated sends a DoubleCloneKill message and resets the
                    // count to 0.
                    if (MBActionHelper.SplitActivated)
                    {                        
                        MBActionHelper.SplitKillsCount = MBActionHelper.SplitKillsCount + 1;
                        if (MBActionHelper.SplitKillsCount >= 2)
                        {
                            MBActionHelper.SplitKillsCount = 0;
                            MessageBroker.Instance.SendMessage("GameActionMessages", new Message(attacker.Owner, Message.Type.Kill, AchievementsSystem.KillType.DoubleCloneKill));
                        }
                    }
                }

                // On this branch, overgrowing by more than 1 makes the attacker rupture on the
                // defender tile it has just moved to.
                if (overgrow > AttackAction.MaxOvergrow)
                {
                    KillBall(attacker);
                    defenderTile.RemoveUnit(attacker);
                    if (!ActionResolver.VirtualMode)
                        resultEvents.Add(new UnitRuptureEvent(attacker));
                }
            }            
            else if (defender.Mode == MonsterBallUnitMode.White)
            {                
                if (!ActionResolver.VirtualMode)
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(attacker.Owner, Message.Type.Kill, AchievementsSystem.KillType.EatPhantomBall));

                if (overgrow > AttackAction.MaxOvergrow)
                {   
                    // attacker.Life is already capped, so this equals summaryAttackerLife; half of
                    // it, rounded down, goes to the split, which uses the attacker's old tile.
                    int summaryAfterAttackLife = attacker.Life + overgrow;
                    int newAttackerLife = (summaryAfterAttackLife) / 2;                   
                    
                    MBActionHelper.SplitBallAfterAttack(mbModel, attacker, attackerTile, newAttackerLife, resultEvents);
                }
            }

            // The attacker catches sickness only if it survived, was healthy and the eaten
            // defender was sick.
            if (!ActionResolver.VirtualMode)
                if (!attacker.IsDead() && !attacker.IsSick() && defender.IsSick())
            {
                MBActionHelper.MakeBallSick(mbModel, attacker, resultEvents);
            }
        }

        /// <summary>
        /// The smaller attacker is destroyed and the defender absorbs its life; the attacker is
        /// still charged the AP.
        /// </summary>
        private void ProcessFailedAttack()
        {
            int defenderCurrentLife = defender.Life;
            int overgrow = GrowBall(defender, attacker.Life);
            int summaryDefenderLife = defender.Life + overgrow;
            attacker.AP -= neededAP;
            
            // Read before KillBall, so the infection check uses the attacker's state from before
            // it was killed.
            bool prevAttIsSick = attacker.IsSick();
            KillBall(attacker);
            
            attackerTile.RemoveUnit(attacker);

            if (!ActionResolver.VirtualMode)
            {
                if (!nestedMode)
                    resultEvents.Add(new MoveOKEvent(points, TileType.Normal));
            
                resultEvents.Add(new AttackEvent(attacker, defender, defenderCurrentLife, 
                    summaryDefenderLife, AttackResult.Fail));
            }

            // Overgrowing by more than 1 ruptures the defender, and the kill is credited to the
            // attacker's owner.
            if (overgrow > AttackAction.MaxOvergrow)
            {
                KillBall(defender);

                defenderTile.RemoveUnit(defender);
                if (!ActionResolver.VirtualMode)
                {
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(attacker.Owner, Message.Type.Kill, AchievementsSystem.KillType.RuptureBiggerBall));
                    resultEvents.Add(new UnitRuptureEvent(defender));
                }
            }
            else if (!ActionResolver.VirtualMode)
            {
                // Only a defender that did not rupture can be infected, and only by a sick
                // attacker.
                if (prevAttIsSick && !defender.IsSick())
                {
                    MBActionHelper.MakeBallSick(mbModel, defender, resultEvents);
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(attacker.Owner, Message.Type.Infection, defender.Owner));
                }
            }
        }

        /// <summary>
        /// Equal lives destroy both balls; the event carries -1 for both lives because nothing
        /// grows.
        /// </summary>
        private void ProcessDrawAttack()
        {
            attacker.AP -= neededAP;   
            KillBall(attacker);
            KillBall(defender);
            attackerTile.RemoveUnit(attacker);
            defenderTile.RemoveUnit(defender);

            if (!ActionResolver.VirtualMode)
            {
                if (!nestedMode)
                    resultEvents.Add(new MoveOKEvent(points, TileType.Normal));

                resultEvents.Add(new AttackEvent(attacker, defender, -1, -1, AttackResult.Draw));
            }
        }

		/// <summary>
		/// Rise the life and return overgrow
		/// </summary>
		private int GrowBall(MonsterBallUnit ball, int life)
		{
			// Life is raised first, then capped: 7 plus 5 against a cap of 10 ends at 10 and
			// returns 2, and a total within the cap returns 0.
			ball.Life += life;
			// Overlife
			if (ball.Life > MonsterBallUnit.MaxLife)
			{
				int overlife = ball.Life - MonsterBallUnit.MaxLife;
				ball.Life = MonsterBallUnit.MaxLife;
				return overlife;
			}

			return 0;
        }

		/// <summary>
		/// Mostly used for zeroing
		/// </summary>
		private void KillBall(MonsterBallUnit ball) 
		{
			ball.KillUnit();
		}
        #endregion
    }
}
