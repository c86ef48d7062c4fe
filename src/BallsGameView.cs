using System;
using System.Collections;
using UnityEngine;
using MonsterBallAI;
using MonsterBallModel;
using NetworkedCombatEngine;

// Sits on "Game" next to GameController: shows the board of the model with a BallView per
// ball, turns the player's clicks into actions, plays the results one at a time, plays the
// computer's turns, shows whose turn it is and goes to the game-over screen at the end.
public class BallsGameView : MonoBehaviour
{
	public static string DontUpdateTag = "DontUpdate";

	public GameObject greenBallPrefab;
	public GameObject redBallPrefab;
	public GameObject whiteBallPrefab;
	public float bazookaHeight = 1.5f;
	public string selectedState = "selected";
	public string targetState = "target";

	private GameController controller;
	private MBModel model;
	private Grid grid;
	private GridView gridView;
	private Hashtable balls = new Hashtable();
	private ArrayList events = new ArrayList();
	private int pendingAnimations;
	private bool busy;
	private bool started;
	private bool inputDisabled;
	private bool gameOver;
	private BallView selected;
	private GridTile hoverTile;
	private Player shownPlayer;

	public bool Started
	{
		get { return started; }
	}

	public bool InputDisabled
	{
		set { inputDisabled = value; }
	}

	//================================================================================
	// Board
	//================================================================================

	private void InitView(GameController controller)
	{
		this.controller = controller;
		model = Combat.Model as MBModel;
		grid = GameObject.Find("grid").GetComponent("Grid") as Grid;
		grid.CreateGrid(model.Grid);
		gridView = grid.GetComponent(typeof(GridView)) as GridView;
		grid.SendMessage("SetGrid", grid);
		grid.SendMessage("UpdateTileObjects");
		foreach (MBTileModel tile in model.Grid.Tiles)
		{
			if (tile.Secret)
			{
				// a revealed Secret tile is drawn by its reveal event, which a resumed board has not had
				gridView.UpdateTileObject(tile);
			}
		}
		foreach (MonsterBallUnit unit in model.Units)
		{
			if (!unit.IsDead() && unit.TileId != -1)
			{
				AddBall(unit, grid.GetTile(unit.TileId));
			}
		}
		started = true;
	}

	private void ClearView()
	{
		StopAllCoroutines();
		foreach (GameObject ball in balls.Values)
		{
			Destroy(ball);
		}
		balls.Clear();
		events.Clear();
		pendingAnimations = 0;
		busy = false;
		selected = null;
		hoverTile = null;
		shownPlayer = null;
		gameOver = false;
		started = false;
		if (grid != null)
		{
			grid.ClearGrid();
		}
	}

	private void AddBall(MonsterBallUnit unit, GridTile tile)
	{
		GameObject prefab = greenBallPrefab;
		if (unit.Mode == MonsterBallUnitMode.White)
		{
			prefab = whiteBallPrefab;
		}
		else if (unit.Owner.Tag == "red")
		{
			prefab = redBallPrefab;
		}
		GameObject ball = Instantiate(prefab, tile.GetObjectPosition(), Quaternion.identity) as GameObject;
		ball.name = unit.Name;
		BallView view = ball.GetComponent(typeof(BallView)) as BallView;
		view.InitBall(unit);
		view.SetBallsView(this);
		tile.PoseObject(ball);
		balls[unit.Id] = ball;
		view.UpdateView();
		view.UpdateMode();
	}

	private BallView GetView(MonsterBallUnit unit)
	{
		if (unit == null)
		{
			return null;
		}
		GameObject ball = balls[unit.Id] as GameObject;
		if (ball == null)
		{
			return null;
		}
		return ball.GetComponent(typeof(BallView)) as BallView;
	}

	private GameObject GetBall(MonsterBallUnit unit)
	{
		return balls[unit.Id] as GameObject;
	}

	public GameObject GetNearestEnemyObject(MonsterBallUnit unit)
	{
		MonsterBallUnit enemy = MBActionHelper.GetNearestEnemyToAttack(model, unit);
		if (enemy == null)
		{
			return null;
		}
		return GetBall(enemy);
	}

	public void BallKilled(GameObject ball)
	{
		GridTile tile = grid.GetObjectTile(ball);
		if (tile != null && tile.GetPosedObject() == ball)
		{
			tile.RemoveObject();
		}
		grid.ForgetObject(ball);
		BallView view = ball.GetComponent(typeof(BallView)) as BallView;
		balls.Remove(view.Unit.Id);
		if (selected == view)
		{
			selected = null;
		}
		Destroy(ball);
	}

	public void AjustObjectPosition(GameObject obj, GridTile tile, TileType t)
	{
		obj.transform.position = AjustPosition(tile.GetObjectPosition(), tile, t);
	}

	// a ball in a bazooka sits up in the tank
	public Vector3 AjustPosition(Vector3 pos, GridTile tile, TileType t)
	{
		if (t == TileType.Bazooka)
		{
			return pos + Vector3.up * bazookaHeight;
		}
		return pos;
	}

	// brings every ball to its unit's tile, size and mode, and the tile objects to the tiles' types
	private void UpdateBalls()
	{
		foreach (MonsterBallUnit unit in model.Units)
		{
			GameObject ball = GetBall(unit);
			if (ball == null)
			{
				if (!unit.IsDead() && unit.TileId != -1)
				{
					AddBall(unit, grid.GetTile(unit.TileId));
				}
				continue;
			}
			BallView view = ball.GetComponent(typeof(BallView)) as BallView;
			if (!unit.IsDead())
			{
				GridTile tile = grid.GetTile(unit.TileId);
				tile.PoseObject(ball);
				if (unit.Mode == MonsterBallUnitMode.Bazooka)
				{
					AjustObjectPosition(ball, tile, TileType.Bazooka);
				}
			}
			view.UpdateView();
			if (!unit.IsDead())
			{
				view.UpdateMode();
			}
		}
		grid.SendMessage("UpdateTileObjects");
	}

	//================================================================================
	// Results
	//================================================================================

	public void ProcessActionResult(IAction action, ArrayList results)
	{
		foreach (object ev in results)
		{
			events.Add(new object[] { action, ev });
		}
		if (!busy)
		{
			ProcessNextEvent();
		}
	}

	public void UnitActionRefused()
	{
		Sounds.Instance.PlayTileRefuse();
		Deselect();
	}

	public void AnimationDone(float delay)
	{
		pendingAnimations--;
		if (pendingAnimations <= 0)
		{
			pendingAnimations = 0;
			StartCoroutine(ProcessNextEventAfter(delay));
		}
	}

	private IEnumerator ProcessNextEventAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		ProcessNextEvent();
	}

	private void ProcessNextEvent()
	{
		busy = true;
		while (events.Count > 0)
		{
			object[] entry = events[0] as object[];
			events.RemoveAt(0);
			PlayEvent(entry[0] as IAction, entry[1]);
			if (pendingAnimations > 0)
			{
				return;
			}
		}
		UpdateBalls();
		busy = false;
		CheckGameOver();
	}

	private MonsterBallUnit GetActor(IAction action)
	{
		if (action is MoveAction)
		{
			return (action as MoveAction).Ball;
		}
		if (action is AttackAction)
		{
			return (action as AttackAction).Attacker;
		}
		if (action is BazookaAction)
		{
			return (action as BazookaAction).Attacker;
		}
		return null;
	}

	private void Animate(BallView view)
	{
		if (view != null)
		{
			pendingAnimations++;
		}
	}

	// starts the animation of one result; pendingAnimations counts the callbacks to wait for
	private void PlayEvent(IAction action, object ev)
	{
		if (ev is MoveOKEvent)
		{
			MoveOKEvent move = ev as MoveOKEvent;
			BallView view = GetView(GetActor(action));
			if (view != null && (move.MovePoints == null || move.MovePoints.Count > 0))
			{
				Animate(view);
				view.AnimateMove(move);
				if (move.MovePoints != null)
				{
					MovePoint last = move.MovePoints[move.MovePoints.Count - 1] as MovePoint;
					PoseInPlace(grid.GetTile(last.TileId), view.gameObject);
				}
			}
		}
		else if (ev is AttackEvent)
		{
			AttackEvent attack = ev as AttackEvent;
			BallView view = GetView(attack.Attacker);
			GameObject defender = GetBall(attack.Defender);
			if (view != null && defender != null)
			{
				Animate(view);
				switch (attack.Result)
				{
					case AttackResult.Ok: view.AnimateAttackOK(defender, attack); break;
					case AttackResult.Merge: view.AnimateMerge(defender, attack); break;
					case AttackResult.Fail: view.AnimateAttackFail(defender, attack); break;
					case AttackResult.Draw: view.AnimateAttackDraw(defender, attack); break;
				}
			}
		}
		else if (ev is BazookaEvent)
		{
			BazookaEvent shot = ev as BazookaEvent;
			BallView view = GetView(shot.Attacker);
			GameObject defender = GetBall(shot.Defender);
			if (view != null && defender != null)
			{
				Animate(view);
				view.AnimateBazookaShoot(defender);
			}
		}
		else if (ev is UnitRuptureEvent)
		{
			BallView view = GetView((ev as UnitRuptureEvent).Unit);
			Animate(view);
			if (view != null)
			{
				view.AnimateRupture();
			}
		}
		else if (ev is CatapultEvent)
		{
			CatapultEvent catapult = ev as CatapultEvent;
			BallView view = GetView(catapult.Unit);
			Animate(view);
			if (view != null)
			{
				view.AnimateCatapult(catapult);
				PoseInPlace(grid.GetTile(catapult.TileId), view.gameObject);
			}
		}
		else if (ev is UnitSplittedEvent)
		{
			UnitSplittedEvent split = ev as UnitSplittedEvent;
			BallView view = GetView(split.Unit);
			if (view != null)
			{
				GridTile tile = split.AfterMerge ? grid.GetObjectTile(view.gameObject) : grid.GetTile(split.SplitTileId);
				AddBall(split.NewUnit, tile);
				Animate(view);
				view.AnimateScaleDown(split.Size);
			}
		}
		else if (ev is BallAddedEvent)
		{
			MonsterBallUnit white = (ev as BallAddedEvent).Unit;
			AddBall(white, grid.GetTile(white.TileId));
		}
		else if (ev is SicknessEvent)
		{
			UpdateMode((ev as SicknessEvent).Unit);
		}
		else if (ev is CoughEvent)
		{
			UpdateMode((ev as CoughEvent).Unit);
		}
		else if (ev is OnTileEvent)
		{
			OnTileEvent onTile = ev as OnTileEvent;
			BallView view = GetView(onTile.Unit);
			if (view != null)
			{
				if (onTile.Type == TileType.Bazooka)
				{
					view.AddBazooka(true);
				}
				else
				{
					view.UpdateMode();
				}
			}
		}
		else if (ev is SecretRevealEvent)
		{
			SecretRevealEvent reveal = ev as SecretRevealEvent;
			gridView.UpdateTileObjectToSpecified(reveal.Tile, reveal.Type);
		}
		else if (ev is FortressTileEvent)
		{
			gridView.UpdateTileObject((ev as FortressTileEvent).Tile);
		}
		else if (ev is BaseCaptureEvent)
		{
			gridView.UpdateTileObject((ev as BaseCaptureEvent).Tile);
		}
		else if (ev is ExtraTurnEvent)
		{
			gridView.UpdateTileObject((ev as ExtraTurnEvent).Tile);
		}
		else if (ev is ExplosionTileEvent)
		{
			foreach (MonsterBallUnit unit in (ev as ExplosionTileEvent).ExplodedUnits)
			{
				BallView view = GetView(unit);
				Animate(view);
				if (view != null)
				{
					view.AnimateRupture();
				}
			}
		}
		else if (ev is TileRefusedEvent || ev is MoveIllegalEvent || ev is AttackMissedEvent)
		{
			Sounds.Instance.PlayTileRefuse();
		}
	}

	// the ball belongs to the tile from now on, but stays where it is until its animation takes it there
	private void PoseInPlace(GridTile tile, GameObject ball)
	{
		Vector3 position = ball.transform.position;
		tile.PoseObject(ball);
		ball.transform.position = position;
	}

	private void UpdateMode(MonsterBallUnit unit)
	{
		BallView view = GetView(unit);
		if (view != null)
		{
			view.UpdateMode();
		}
	}

	private void CheckGameOver()
	{
		if (gameOver || (Combat.State != CombatState.Finished && Combat.State != CombatState.Draw))
		{
			return;
		}
		gameOver = true;
		Player green = Combat.PlayerManager.GetPlayerByTag("green");
		Player red = Combat.PlayerManager.GetPlayerByTag("red");
		GameOverScreen.firstPlayer = green;
		GameOverScreen.secondPlayer = red;
		GameOverScreen.draw = Combat.State == CombatState.Draw;
		GameOverScreen.winPlayer = green.Won ? green : (red.Won ? red : null);
		GameOverScreen.Interrupted = false;
		int level = LevelManager.Instance.ActiveIndex;
		GameOverScreen.levelName = level == -1 ? "Random" : LevelManager.Instance.GetDescription(level).Name;
		GUIController.Instance.GoToScreen(GUIScreens.GameOverMenu);
	}

	//================================================================================
	// Turns and input
	//================================================================================

	private bool Idle
	{
		get { return started && !busy && events.Count == 0 && Combat.State == CombatState.Game; }
	}

	private bool PlayerCanAct(Player player)
	{
		if (player == null || GameController.Mode == PlayerMode.Replay)
		{
			return false;
		}
		return GameController.Mode != PlayerMode.AI || player != GameController.AIPlayer;
	}

	private void ShowTurn(Player player)
	{
		TurnDisplay turnDisplay = GameMenu.Instance.turnDisplay;
		turnDisplay.greenTurn.renderer.enabled = player.Tag == "green";
		turnDisplay.redTurn.renderer.enabled = player.Tag == "red";
		GameMenu.Instance.SendMessage("SetPlayerNames");
		GameMenu.Instance.SendMessage("SetWaiting", false);
		if (PlayerCanAct(player))
		{
			GameMenu.Instance.YourTurnMessage();
		}
	}

	private void Update()
	{
		if (!Idle)
		{
			return;
		}
		Player current = Combat.TurnController.GetCurrentPlayer();
		if (current != shownPlayer)
		{
			shownPlayer = current;
			ShowTurn(current);
			controller.SaveGame();
		}
		if (GameController.Mode == PlayerMode.AI && current == GameController.AIPlayer && GameController.AI != null)
		{
			PlayComputerTurn(GameController.AI);
		}
		else if (!inputDisabled && PlayerCanAct(current))
		{
			ProcessInput(current);
		}
	}

	private void PlayComputerTurn(MBAI ai)
	{
		if (ai.DecisionException != null)
		{
			Debug.Log("AI decision failed: " + ai.DecisionException.Message);
			ai.ClearDecision();
			controller.NextPlayer();
		}
		else if (ai.DecisionReady)
		{
			ai.PerformDecision();
			ai.ClearDecision();
		}
		else if (!ai.DecisionMakerCalled)
		{
			ai.MakeDecision();
		}
	}

	private void ProcessInput(Player current)
	{
		GridTile tile = PickTile();
		if (selected != null && tile != hoverTile)
		{
			if (hoverTile != null && hoverTile.StateGroupName == "target")
			{
				hoverTile.ClearGroupState();
			}
			if (tile != null && tile.StateGroupName == "")
			{
				tile.SetGroupState("target", targetState);
			}
		}
		hoverTile = tile;
		if (!Input.GetMouseButtonDown(0) || tile == null)
		{
			return;
		}
		if (selected == null)
		{
			GameObject ball = tile.GetPosedObject();
			if (ball != null)
			{
				BallView view = ball.GetComponent(typeof(BallView)) as BallView;
				if (view.Unit.OwnerId == current.Id && view.Unit.Mode != MonsterBallUnitMode.White)
				{
					Select(view, tile);
				}
			}
			return;
		}
		MonsterBallUnit unit = selected.Unit;
		Deselect();
		controller.UnitAction(unit, model.Grid.GetTile(tile.GetId()));
	}

	// the tile under the mouse: the tile of a ball hit, else the tile at the ground point
	private GridTile PickTile()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity))
		{
			GridTile ballTile = grid.GetObjectTile(hit.collider.gameObject);
			if (ballTile != null)
			{
				return ballTile;
			}
			return grid.GetTileAtPoint(hit.point);
		}
		if (ray.direction.y == 0)
		{
			return null;
		}
		float distance = (grid.transform.position.y - ray.origin.y) / ray.direction.y;
		return distance < 0 ? null : grid.GetTileAtPoint(ray.GetPoint(distance));
	}

	private void Select(BallView view, GridTile tile)
	{
		selected = view;
		view.PlayIdleAnimation();
		tile.SetGroupState("selection", selectedState);
	}

	private void Deselect()
	{
		if (selected != null)
		{
			selected.StopIdleAnimation();
			selected = null;
		}
		hoverTile = null;
		grid.ClearGroupStates();
	}

	private void NextTurn(bool forced)
	{
		if (Idle && !inputDisabled && PlayerCanAct(Combat.TurnController.GetCurrentPlayer()))
		{
			Deselect();
			controller.NextPlayer();
		}
	}
}
