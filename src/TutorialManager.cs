/*
 * Runs a scripted tutorial as a chain of numbered boards and scenes. InitTutorial binds the menu's
 * text meshes, builds the board for the current boardNumber/sceneNumber in InitModel, and starts
 * the matching scene coroutine through LoadNextScene. Each scene shows its text and then arms a
 * check by setting currentBoard/currentScene. TurnFinished, Check and the camera callbacks run
 * that check; when it passes, it advances the counters and plays DidIt, Failure or Finished, which
 * loads the next scene. Scenes that need a fresh board set reinit and restart the game through
 * ResetScene, and LateUpdate fades the text toward targetTextAlpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NetworkedCombatEngine;
using MonsterBallModel;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the most recently awakened TutorialManager is the one returned by
	/// Instance.
	/// </summary>
	private static TutorialManager instance;
	
	private MBModel model;
	
	private TextMesh desc;
	private TextMesh header;
	private GameObject cameraHighlight;
	
	/// <summary>
	/// Progress counters that choose which board InitModel builds and which coroutine LoadNextScene
	/// starts; the Check methods advance them.
	/// </summary>
	private int sceneNumber = 0;
	private int boardNumber = 0;
	
	private Player[] players = new Player[2];
	
	private GameController controller;
	private GameMenu gameMenu;
	private BallsGameView gameView;
	
	private float targetTextAlpha = 0;
	private float textAlpha = 0;
	
	/// <summary>
	/// Scene whose completion check is armed; -1 disarms CheckCurrentCondition so turn events are
	/// ignored during transitions.
	/// </summary>
	private int currentScene = -1;
	private int currentBoard = -1;
		
	/// <summary>
	/// Set when the next scene needs a rebuilt board; it makes InitTutorial keep the counters and
	/// makes the scene coroutines restart the game first.
	/// </summary>
	private bool reinit = false;
	
	/// <summary>
	/// Picks the touch wording instead of the mouse wording for the instruction texts.
	/// </summary>
	private bool iPhoneMode = false;
	
	private float wrapLength = 5.5f;
	
	public static TutorialManager Instance
	{
		get
		{
			return instance;
		}
	}

	
	void Awake () {
		instance = this;
	}
	
	/// <summary>
	/// Stops every running scene or transition coroutine before resetting, so no pending
	/// LoadNextScene fires after teardown.
	/// </summary>
	public void Cleanup(){
		Debug.Log ("Tutorial cleanup called");
		StopAllCoroutines();
		Reset();
	}
	
	/// <summary>
	/// Flags for the three camera actions; all must be true before CheckBoard0Scene1 passes, in any
	/// order.
	/// </summary>
	private bool cameraRot;
	private bool cameraPan;
	private bool cameraZoom;
	
	
	/// <summary>
	/// Does nothing until InitTutorial has bound the text meshes.
	/// </summary>
	void LateUpdate () 
	{
		if(header == null && desc == null) return;
		
		if(!Mathf.Approximately(targetTextAlpha, textAlpha))
		{
			float lag;
			if(targetTextAlpha > 0) lag = .5f;
			else lag = -.5f;
			
		    // Lerps toward the target plus a ±0.5 lag, at a factor of deltaTime*8 (about 0.13 of
		    // the gap per frame at 60 fps). The header uses textAlpha and the description uses
		    // textAlpha minus the lag. When fading in toward 1.5, the description trails the
		    // header by 0.5. When fading out toward -0.5, the description stays 0.5 above it.
		    textAlpha = Mathf.Lerp(textAlpha, targetTextAlpha + lag, Time.deltaTime * 8);
			Color fadeColor = new Color(1, 1, 1, textAlpha);	
			Color fadeColor2 = new Color(1, 1, 1, textAlpha - lag);	
			header.renderer.material.color = fadeColor;
			desc.renderer.material.color = fadeColor2;
		}
	}

	
	/// <summary>
	/// Rewinds the tutorial to board 0, scene 0 and disarms checks. The UI is touched only once
	/// InitTutorial has bound the text meshes.
	/// </summary>
	private void Reset()
	{
		sceneNumber = 0;
		boardNumber = 0;
			
		currentScene = -1;
		currentBoard = -1;
		
		
		
		if(header != null && desc != null)
		{
			header.text = "";
			desc.text = "";
			
			cameraHighlight.active = false;
			gameView.InputDisabled = false;
		}
	}
	
	/// <summary>
	/// Entry point for each tutorial pass, including the passes after a ResetScene restart. The
	/// scene objects are looked up again every time.
	/// </summary>
	public void InitTutorial()
	{
		gameMenu = FindObjectOfType(typeof(GameMenu)) as GameMenu;
		gameView = FindObjectOfType(typeof(BallsGameView)) as BallsGameView;
		controller = FindObjectOfType(typeof(GameController)) as GameController;
		
		header = gameMenu.tutorialHeader;
		desc = gameMenu.tutorialText;
		cameraHighlight = gameMenu.tutorialCameraHighlight;
		
		// On a reinit pass, Reset is skipped so the board and scene numbers set by the last check
		// survive and InitModel builds the next board.
		if(!reinit) Reset();
		
		textAlpha = 0;
		targetTextAlpha = 0;	
		
		Color fadeColor2 = new Color(1, 1, 1, textAlpha);
		
		header.renderer.material.color = fadeColor2;
		desc.renderer.material.color = fadeColor2;
		
		// Cleared before the scene coroutine starts, so that coroutine takes its normal path
		// instead of restarting again.
		reinit = false;
		
		InitModel();
		
		MessageBrockerSystem.MessageBroker.Instance.Enabled = false;
		LoadNextScene();
	}
	
	private void InitPlayers()
	{
		players[0] = new Player(1, "You", "green", 2);
		players[1] = new Player(2, "Computer", "red", 2);
		
		Combat.PlayerManager.AddPlayer(players[0]);
		Combat.PlayerManager.AddPlayer(players[1]);
	}
	
	/// <summary>
	/// Evaluates the scene check, then ends the computer's turn at once if it is the current
	/// player, so the tutorial opponent never acts.
	/// </summary>
	public void Check () 
	{
		TurnFinished();
		if(Combat.TurnController.GetCurrentPlayer() == players[1]) Combat.TurnController.FinishPlayerTurn(true);
	}
	
	public void TurnFinished() 
	{
		CheckCurrentCondition();
	}
	
	#region Scenes
	
	/// <summary>
	/// Starts the coroutine for the current counters. Combinations without a branch start nothing.
	/// </summary>
	private void LoadNextScene()
	{
		Debug.Log ("Loading next scene " + boardNumber + " " + sceneNumber + " " + reinit);
		
		if(boardNumber == 0)
		{
			if(sceneNumber == 0) StartCoroutine(Board0Scene0());
			else if(sceneNumber == 1) StartCoroutine(Board0Scene1());
		}
		else if(boardNumber == 1)
		{
			if(sceneNumber == 0) StartCoroutine(Board1Scene0());
			else if(sceneNumber == 1) StartCoroutine(Board1Scene1());
			else if(sceneNumber == 2) 
			{
				Debug.Log("STARTING!");
				StartCoroutine(Board1Scene2());		
			}
			else if(sceneNumber == 3) StartCoroutine(Board1Scene3());	
		}
		else if(boardNumber == 2)
		{
			if(sceneNumber == 0) StartCoroutine(Board2Scene0());	
			else if(sceneNumber == 1) StartCoroutine(Board2Scene1());
		}
	}
	
	/// <summary>
	/// Dispatches on the armed scene rather than the progress counters, so a check runs only after
	/// its scene has finished showing its instructions.
	/// </summary>
	private void CheckCurrentCondition()
	{
		if(currentBoard == 0)
		{
			if(currentScene == 0) CheckBoard0Scene0();
		}
		else if(currentBoard == 1)
		{
			if(currentScene == 0) CheckBoard1Scene0();
			else if(currentScene == 1) CheckBoard1Scene1();
			else if(currentScene == 2) CheckBoard1Scene2();
			else if(currentScene == 3) CheckBoard1Scene3();
		}
		else if(currentBoard == 2)
		{
			if(currentScene == 0) CheckBoard2Scene0();
			else if(currentScene == 1) CheckBoard2Scene1();
		}
	}
	
	/// <summary>
	/// Success transition: waits 1s, fades out, shows a random praise for about 1.4s, fades out
	/// again, then loads the scene the check already selected.
	/// </summary>
	private IEnumerator DidIt()
	{
		// Disarmed first so further turn events cannot fire the same check again while this
		// transition runs.
		currentBoard = -1;
		currentScene = -1;
		
		yield return new WaitForSeconds(1);
		
		FadeOutText();
		yield return new WaitForSeconds(.5f);
		
		// The integer Range excludes its upper bound, so index is 0 to 3 and each praise branch is
		// reachable.
		int index = UnityEngine.Random.Range(0,4);
		if(index == 0) header.text = "Good.";
		else if(index == 1) header.text = "Nice.";
		else if(index == 2) header.text = "Good job.";
		else if(index == 3) header.text = "Wonderful.";
		
		desc.text = "";
		
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		yield return new WaitForSeconds(1);
			
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		
		LoadNextScene();
	}
	
	/// <summary>
	/// Leaves the counters as the caller set them, so LoadNextScene replays the same scene.
	/// </summary>
	private IEnumerator Failure()
	{
		currentBoard = -1;
		currentScene = -1;
		
		FadeOutText();
		yield return new WaitForSeconds(.5f);
		
		header.text = "Failed.";
		desc.text = "Please try again...";
		
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		yield return new WaitForSeconds(1);
		
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		
		LoadNextScene();
	}
	
	/// <summary>
	/// Final transition: records the pass in PlayerPrefs, shows the closing text for about 4s and
	/// exits to the menu.
	/// </summary>
	private IEnumerator Finished()
	{
		currentBoard = -1;
		currentScene = -1;
		PlayerPrefs.SetInt("tutorialPassed", 1); 
		
		FadeOutText();
		yield return new WaitForSeconds(.5f);
		
		header.text = "Tutorial completed!";
		desc.text = "There are many other special tiles to\n  discover.\n\n\n              Now; get out there and feast!!!";
		
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		yield return new WaitForSeconds(3.5f);
		
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		
		yield return new WaitForSeconds(1);
		StartCoroutine(gameMenu.ExitToMenu());
	}
	
	/// <summary>
	/// Restarts the game through the controller in tutorial mode after a one-second pause.
	/// </summary>
	private IEnumerator ResetScene()
	{
		controller.SoftReset();
		yield return new WaitForSeconds(1);
		
		GameController.Mode = PlayerMode.Tutorial;
		controller.StartGame();
	}
	
	private void FadeOutText()
	{
		targetTextAlpha = 0;
	}
	
	private void FadeInText()
	{
		targetTextAlpha = 1;
	}
	
	#endregion
	
	#region Board0
	
	/// <summary>
	/// Intro scene: input stays disabled during the 8s welcome and the 2.4s "basics" title, then
	/// the move instructions are shown and the check is armed.
	/// </summary>
	private IEnumerator Board0Scene0()
	{
		gameView.InputDisabled = true;
		header.text = "Welcome!";
		desc.text = "Monster Ball is a game of strategy, you take\n turns by moving one of your balls at a time.\n\n The goal of the game is to dine on your\n  adversaries Monster Balls.To your\n   help (or not) your have a large array of\n        special tiles to make use of!\n\n          Every move counts!!";
		yield return new WaitForSeconds(1);
		
		FadeInText();
		yield return new WaitForSeconds(8);
		
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		
		header.text = "The basics.";
		desc.text = "";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		yield return new WaitForSeconds(2);
		
		gameView.InputDisabled = false;
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		
		header.text = "Selecting and moving balls";
		if(iPhoneMode)  desc.text = "To select a ball simply tap it with your\n     finger.\n\n         To move, tap where you want to go\n           and then tap again to confirm.";
		else desc.text = "To select a ball simply click on it with\n  your left mouse button.\n\n         To move, position the mouse cursor\n           where you want to go and press the\n            left mouse button again.";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		// Arms CheckBoard0Scene0, which passes once the ball has left tile (2,2).
		currentBoard = 0;
		currentScene = 0;
	}
	
	/// <summary>
	/// Shows the camera instructions and clears the camera flags, so actions done before this point
	/// do not count.
	/// </summary>
	private IEnumerator Board0Scene1()
	{	
		header.text = "Camera Movement";
		if(iPhoneMode) 
		desc.text = "The camera is easy to adjust.\n Tap anywhere on the board and drag to move\n  the camera.\n\n To zoom, use two fingers and pinch\n  the screen.\n\n   Sometimes an obstacle can make it hard to\n       select a particular ball.\n         Rotate the camera by pressing the\n          rotate button.";
		else
		desc.text = "The camera is easy to adjust.\n Press anywhere on the board and drag to move\n  the camera.\n\nTo zoom, use the mouse wheel or by pressing\n pgup/pgdown on your keyboard.\n\n Sometimes an obstacle can make it hard to\n       select a particular ball.\n         Rotate the camera by pressing the\n          rotate button.";
		
		
		
		FadeInText();
		yield return new WaitForSeconds(.4f);
	
		cameraHighlight.active = true;
		
		cameraRot = false;
		cameraPan = false;
		cameraZoom = false;
		
		currentBoard = 0;
		currentScene = 1;
	}
	
	/// <summary>
	/// Zoomed, Panned and Rotated are public callbacks that each set one flag and call
	/// CheckBoard0Scene1 directly, bypassing CheckCurrentCondition.
	/// </summary>
	public void Zoomed()
	{
		cameraZoom = true;
		CheckBoard0Scene1();
	}
	
	public void Panned()
	{
		cameraPan = true;
		CheckBoard0Scene1();
	}
	
	public void Rotated()
	{
		cameraRot = true;
		CheckBoard0Scene1();
	}
	#endregion

	#region Board1
	
	/// <summary>
	/// Runs twice after board 0. On the reinit pass it only shows the title and restarts the game.
	/// The restarted InitTutorial runs it again without reinit to give the attack instructions.
	/// </summary>
	private IEnumerator Board1Scene0()
	{
		header.text = "The etiquette of fine\n                        monster dining...";
		desc.text = "";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		// Yielding here ends this coroutine; the restarted InitTutorial starts the next run.
		if(reinit)
		{
			StartCoroutine(ResetScene());
			yield break;
		}
		
		gameView.InputDisabled = true;
		yield return new WaitForSeconds(2);
		
		gameView.InputDisabled = false;
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		header.text = "Attacking";
		if(iPhoneMode) desc.text = "To attack an enemy ball first select yours,\n then tap on the enemy, and tap again\n  to confirm.\n\n         Eat balls to grow, larger balls eat\n          smaller ones. Treat them as a buffet!";
		else  desc.text = "To attack an enemy ball first select yours,\n      then click on the enemy.\n\n         Eat balls to grow, larger balls eat\n          smaller ones. Treat them as a buffet!";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		currentBoard = 1;
		currentScene = 0;
	}
	
	/// <summary>
	/// Continues on the same board as scene 0 (one enemy left), so no restart is needed.
	/// </summary>
	private IEnumerator Board1Scene1()
	{
		gameView.InputDisabled = false;
		header.text = "Beware...";
		desc.text = "But dont get too greedy! Big is good, but\n being too big is like eating a mint chocolate\n  after a twenty course dinner!\n\n   Keep in mind that this tactic can be used\n        deliberatly as a defensive move too\n         though. Attack the next ball to see\n          what I mean.";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		currentBoard = 1;
		currentScene = 1;
	}
	
	/// <summary>
	/// Only the reinit path restarts; on the second run it shows the text and arms the check.
	/// </summary>
	private IEnumerator Board1Scene2()
	{
		Debug.Log ("Starting board 1 scene 2 " + reinit + " " + boardNumber + " " + sceneNumber);
		
		if(reinit)
		{
			StartCoroutine(ResetScene());
			yield break;
		}
		
		gameView.InputDisabled = false;
		
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		header.text = "Size matters";
		desc.text = "Common, try to attack this next ball too!\n\nSchool should have taught you to never pick\n       on someone your own size!\n\n         Off to detention with both of you.";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
	
		currentBoard = 1;
		currentScene = 2;
	}
	
	/// <summary>
	/// Reached either after scene 2 or after a Failure replay; both set reinit, so the scene 3
	/// board is rebuilt each time.
	/// </summary>
	private IEnumerator Board1Scene3()
	{
		if(reinit)
		{
			StartCoroutine(ResetScene());
			yield break;
		}
		
		gameView.InputDisabled = false;
	
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		header.text = "Merging";
		desc.text = "Its safe to merge your own balls.\n\n         Teaming up usually helps beating the\n          big bullies.";
		FadeInText();
		yield return new WaitForSeconds(.4f);
	
		currentBoard = 1;
		currentScene = 3;
	}
	#endregion
	
	#region Board2
	
	/// <summary>
	/// Shows the title before the reinit test, so the title appears on both the restart run and the
	/// following run.
	/// </summary>
	private IEnumerator Board2Scene0()
	{
		header.text = "Special Tiles";
		desc.text = "Throughout the game there will be many\n  special tiles to help (or hinder) your\n       progress.\n         Used wisely they can turn you into a\n          winner!";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		if(reinit)
		{
			StartCoroutine(ResetScene());
			yield break;
		}
		
		gameView.InputDisabled = true;
		yield return new WaitForSeconds(3);
		gameView.InputDisabled = false;
		
		FadeOutText();
		yield return new WaitForSeconds(.4f);
		header.text = "Catapult";
		desc.text = "The catapult will shoot you towards the\n  nearest enemy.\n\n\n                               Wheeeeeeeeeh!!";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		currentBoard = 2;
		currentScene = 0;
	}
	
	
	/// <summary>
	/// Continues on the board 2 layout after the enemy is gone.
	/// </summary>
	private IEnumerator Board2Scene1()
	{
		gameView.InputDisabled = false;
		header.text = "Split";
		desc.text = "The splitter tile will cut your ball in half.\n\n     This can be used to prevent your biggest\n       balls from busting.\n\n        The split balls will end up at the\n          two closest free tiles.";
		FadeInText();
		yield return new WaitForSeconds(.4f);
		
		currentBoard = 2;
		currentScene = 1;
	}
	
	#endregion
	
	#region Checks
	
	/// <summary>
	/// Passes when tile (2,2), where InitModel placed the only ball, is empty.
	/// </summary>
	private void CheckBoard0Scene0()
	{
		if(model.Grid.GetTile(2,2).IsEmpty())
		{
			Debug.Log ("NEXT");
			sceneNumber ++;
			StartCoroutine(DidIt());
		}
	}
	
	/// <summary>
	/// The explicit board and scene test is needed because the camera callbacks call this directly.
	/// Camera actions at any other time set flags but do not pass the check.
	/// </summary>
	private void CheckBoard0Scene1()
	{
		if(GameController.Mode == PlayerMode.Tutorial && currentBoard == 0 && currentScene == 1 && cameraRot && cameraPan && cameraZoom)
		{
			sceneNumber = 0;
			boardNumber ++;
			reinit = true;
			cameraHighlight.active = false;
			
			StartCoroutine(DidIt());
		}
	}
	/// <summary>
	/// The board starts with two enemies, so exactly one left means one was eaten; sceneNumber
	/// moves to 1, which reuses this board.
	/// </summary>
	private void CheckBoard1Scene0()
	{
		if(model.GetAlifeUnitsForPlayer(players[1]).Count == 1)
		{
			sceneNumber ++;
			gameView.InputDisabled = true;
			StartCoroutine(DidIt());
		}
	}
	
	/// <summary>
	/// Sets reinit with sceneNumber 2, so Board1Scene2 restarts the game and InitModel builds the
	/// scene 2 board.
	/// </summary>
	private void CheckBoard1Scene1()
	{
		if(model.GetAlifeUnitsForPlayer(players[1]).Count == 0)
		{
			sceneNumber ++;
			gameView.InputDisabled = true;
			reinit = true;
			
			Debug.Log("Check " + reinit + " " + boardNumber + " " + sceneNumber);
			StartCoroutine(DidIt());
		}
	}
	
	private void CheckBoard1Scene2()
	{
		if(model.GetAlifeUnitsForPlayer(players[1]).Count == 0)
		{
			sceneNumber ++;
			gameView.InputDisabled = true;
			reinit = true;
			
			StartCoroutine(DidIt());
		}
	}
	
	/// <summary>
	/// The player's loss is tested first; if the player has no units, Failure replays scene 3 on a
	/// rebuilt board.
	/// </summary>
	private void CheckBoard1Scene3()
	{
		if(model.GetAlifeUnitsForPlayer(players[0]).Count == 0)
		{
			gameView.InputDisabled = true;
			reinit = true;
			StartCoroutine(Failure());
		}
		else if(model.GetAlifeUnitsForPlayer(players[1]).Count == 0)
		{
			// Jumps straight to board 2; the game restart happens in Board2Scene0.
			sceneNumber = 0;
			boardNumber = 2;
			gameView.InputDisabled = true;
			reinit = true;
			StartCoroutine(DidIt());
		}
	}
	
	private void CheckBoard2Scene0()
	{
		if(model.GetAlifeUnitsForPlayer(players[1]).Count == 0)
		{
			sceneNumber ++;
			gameView.InputDisabled = true;
			StartCoroutine(DidIt());
		}
	}
	
	/// <summary>
	/// Passes once the player owns exactly two living units.
	/// </summary>
	private void CheckBoard2Scene1()
	{
		if(model.GetAlifeUnitsForPlayer(players[0]).Count == 2)
		{
			gameView.InputDisabled = true;
			StartCoroutine(Finished());
		}
	}
	#endregion
	
	#region Models
	
	/// <summary>
	/// Rebuilds Combat's model for the current counters: players, a fresh grid, obstacle tiles and
	/// starting units. Counter pairs without a branch leave the model unchanged.
	/// </summary>
	private void InitModel()
	{
		if(boardNumber == 0)
		{
			model = Combat.Model as MBModel;
			model.Game = (MonsterBallGame)Combat.GameMode;
			Combat.TurnController.OneUnitPerTurn = true;
				
				InitPlayers();
			
			
				// Init the board
				model.Grid = new GridModel();
				model.Grid.Init(5, 5, typeof(MBTileModel));
			
				// The only ball, at the centre of the 5x5 grid; CheckBoard0Scene0 watches this
				// tile.
				MonsterBallUnit unit = model.AddUnit(players[0], 2, 7);
				model.Grid.GetTile(2,2).PoseUnit(unit);
			
				// Walls off row y=0 and column x=0, leaving a 4x4 playable area.
				for(int i = 0; i < 5; i ++)
				{
					model.Grid.GetTile(i,0).Type = (int)TileType.Obstacle;
					model.Grid.GetTile(0,i).Type = (int)TileType.Obstacle;
				}
			
				// Set only for board 0 and not cleared in this class.
				GameController.NextTurnDisabled = true;
		}
		else if(boardNumber == 1)
		{
			if(sceneNumber == 0)
			{
				model = Combat.Model as MBModel;
				model.Game = (MonsterBallGame)Combat.GameMode;
				Combat.TurnController.OneUnitPerTurn = true;
				
				InitPlayers();
				
				// Init the board
				model.Grid = new GridModel();
				model.Grid.Init(6, 4, typeof(MBTileModel));
				
				// Rows y=0 to 2 become obstacles, leaving y=3 as a single six-tile lane.
				for(int x = 0; x < 6; x ++)
				{
					for(int y = 0; y < 3; y ++)
					{
						model.Grid.GetTile(x,y).Type = (int)TileType.Obstacle;
					}
				}
				
				MonsterBallUnit unit = model.AddUnit(players[0], 2, 7);
				model.Grid.GetTile(0,3).PoseUnit(unit);
				
				// Two enemies on the lane at x=2 and x=4; CheckBoard1Scene0 waits until one
				// remains.
				unit = model.AddUnit(players[1], 2, 3);
				model.Grid.GetTile(2,3).PoseUnit(unit);
				
				unit = model.AddUnit(players[1], 2, 3);
				model.Grid.GetTile(4,3).PoseUnit(unit);
			}
			else if(sceneNumber == 2)
			{
				model = Combat.Model as MBModel;
				model.Game = (MonsterBallGame)Combat.GameMode;
				Combat.TurnController.OneUnitPerTurn = true;
				
				InitPlayers();
				
				// Init the board
				model.Grid = new GridModel();
				model.Grid.Init(6, 4, typeof(MBTileModel));
				
				for(int x = 0; x < 6; x ++)
				{
					for(int y = 0; y < 3; y ++)
					{
						model.Grid.GetTile(x,y).Type = (int)TileType.Obstacle;
					}
				}
				
				// One player ball and one enemy, each created with the same AddUnit arguments, at
				// (0,3) and (2,3).
				MonsterBallUnit unit = model.AddUnit(players[0], 2, 7);
				model.Grid.GetTile(0,3).PoseUnit(unit);
				
				unit = model.AddUnit(players[1], 2, 7);
				model.Grid.GetTile(2,3).PoseUnit(unit);
			}
			else if(sceneNumber == 3)
			{
				model = Combat.Model as MBModel;
				model.Game = (MonsterBallGame)Combat.GameMode;
				Combat.TurnController.OneUnitPerTurn = true;
				
				InitPlayers();
				
				// Init the board
				model.Grid = new GridModel();
				model.Grid.Init(6, 4, typeof(MBTileModel));
				
				for(int x = 0; x < 6; x ++)
				{
					for(int y = 0; y < 3; y ++)
					{
						model.Grid.GetTile(x,y).Type = (int)TileType.Obstacle;
					}
				}
				
				// Two player balls at (0,3) and (1,3) face one enemy at (3,3) created with
				// different AddUnit arguments; CheckBoard1Scene3 judges win or loss.
				MonsterBallUnit unit = model.AddUnit(players[0], 2, 3);
				model.Grid.GetTile(0,3).PoseUnit(unit);
				
				unit = model.AddUnit(players[0], 2, 3);
				model.Grid.GetTile(1,3).PoseUnit(unit);
				
				unit = model.AddUnit(players[1], 2, 5);
				model.Grid.GetTile(3,3).PoseUnit(unit);
			}			
		}
		else if(boardNumber == 2)
		{
			// Board 2 is built only for sceneNumber 0; Board2Scene1 keeps playing on it without a
			// rebuild.
			model = Combat.Model as MBModel;
			model.Game = (MonsterBallGame)Combat.GameMode;
			Combat.TurnController.OneUnitPerTurn = true;
				
			InitPlayers();
			
			// Init the board
			model.Grid = new GridModel();
			model.Grid.Init(6, 4, typeof(MBTileModel));
			
			for(int x = 0; x < 6; x ++)
			{
				for(int y = 0; y < 2; y ++)
				{
					model.Grid.GetTile(x,y).Type = (int)TileType.Obstacle;
				}
			}
			
			// Catapult at (0,2) and splitter at (3,2) on the open rows y=2 and y=3.
			model.Grid.GetTile(0,2).Type = (int)TileType.Catapult;
			model.Grid.GetTile(3,2).Type = (int)TileType.Split;
			
			// Column x=1 is blocked from y=1 to y=3, so the player's start tile (0,3) has (0,2),
			// the catapult, as its only open neighbour.
			model.Grid.GetTile(1,1).Type = (int)TileType.Obstacle;
			model.Grid.GetTile(1,2).Type = (int)TileType.Obstacle;
			model.Grid.GetTile(1,3).Type = (int)TileType.Obstacle;
			
			// Player ball at (0,3) and enemy at (4,2); after the enemy falls, CheckBoard2Scene1
			// waits for the player to own two units.
			MonsterBallUnit unit = model.AddUnit(players[0], 2, 4);
			model.Grid.GetTile(0,3).PoseUnit(unit);
			
			unit = model.AddUnit(players[1], 2, 2);
			model.Grid.GetTile(4,2).PoseUnit(unit);
		}
	}
	#endregion
}
