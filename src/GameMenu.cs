/*
 * Drives the in-game GUI screen. Before it loads, it resets the tutorial text, player names, logo
 * and waiting indicator. After it loads, it subscribes to achievement messages and starts the game
 * half a second later. Each achievement message spawns a popup that is queued in an
 * AchievementPopupManager, which UpdateEvent shows and advances only while this screen is current
 * and the GUI is ready. Leaving for any screen other than the exit menu, or calling ForceExit,
 * stops the music and camera control, drops the subscription and event handler, and removes the
 * popups.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NetworkedCombatEngine;
using NetworkedCombatEngine.CombatComponents;
using AchievementsSystem;
using MessageBrockerSystem;

public class GameMenu : MonoBehaviour, IMessageSubscriber, IUnityEventHandler, IGUIAlign {
	/// <summary>
	/// Set in Start, so Instance returns null until this component has started.
	/// </summary>
	static GameMenu instance;
	private GUIScreens currentScreen = GUIScreens.GameMenu;
	public GameObject achievementPopupPrefab;
	public TurnDisplay turnDisplay;
	public GameObject gameGUI;
	public GameObject playersGUI;
	public TextMesh player1Name, player2Name;
	public GameObject waiting;
	public TextMesh tutorialHeader, tutorialText;
	public GameObject tutorialCameraHighlight;
	public GoToScreen endGameButton;
	public Transform gameTextPosition;
	public GameObject yourTurnTextPrefab;
	
	GameController gameController;
	
	AchievementPopupManager popupManager;

	UnityEvents unityEvents;
	
	/// <summary>
	/// Base scales and position are captured once in Start, so AlignElements always scales from the
	/// originals instead of compounding on each call.
	/// </summary>
	float tutorialTextScale, tutorialHeaderScale;
	Vector3 tutorialTextPos;
	
	public static GameMenu Instance {
		get {
			return instance;
		}
	}
	

	void Start () {
		instance = this;
		tutorialTextScale = tutorialText.transform.localScale.x;
		tutorialHeaderScale = tutorialHeader.transform.localScale.x;
		tutorialTextPos = tutorialText.transform.localPosition;
		AlignManager.Instance.AddScreen(GUIScreens.GameMenu, this);
	}
	
	void BeforeLoad (GUIScreens from) {
		// Returning from the exit menu skips all of this, so the running game's text, handler
		// registration and popup manager stay as they are.
		if (from != GUIScreens.ExitMenu) {
			MapIconGenerator.FlushCache();
			Sounds.Instance.StopIngameMusic();
			Sounds.Instance.StopIntroMusic();
			Lightning.Instance.Disable();

			tutorialHeader.text = "";
			tutorialText.text = "";
			tutorialCameraHighlight.active = false;
			DisablePlayerNames();

			Logo.Instance.DeactivateLogo();
			Logo.Instance.DeactivateAnimation();
			Logo.Instance.DeactivateButton();
			SetWaiting(true);
			// gameController is later used by OnMessage; these lookups rely on scene objects named
			// "Game" and "Common".
			gameController = GameObject.Find("Game").GetComponent(typeof(GameController)) as GameController;
			popupManager = new AchievementPopupManager();
			unityEvents = GameObject.Find("Common").GetComponent("UnityEvents") as UnityEvents;
			unityEvents.AddHandler(this);
		}
	}
	
	public void AlignElements () {
		Camera c = GUIController.Instance.GUICamera;

		// Point on the near clip plane at the bottom-left screen corner; gameGUI is placed 0.98
		// units beyond it along z.
		Vector3 point = c.ScreenToWorldPoint(new Vector3(0, 0, c.nearClipPlane));
		gameGUI.transform.position = new Vector3(gameGUI.transform.position.x, gameGUI.transform.position.y, point.z - 0.98f);
		
		Bounds bnds = waiting.transform.Find("waiting1").renderer.bounds;
		// The waiting object is placed half its rendered depth beyond the near plane.
		waiting.transform.position = new Vector3(waiting.transform.position.x, waiting.transform.position.y, point.z - bnds.extents.z);

		//Gui for left player [TOP RIGHT]
		point = c.ScreenToWorldPoint(new Vector3(Screen.width, 0, c.nearClipPlane));
		playersGUI.transform.position = new Vector3(playersGUI.transform.position.x, playersGUI.transform.position.y, point.z);

		point = c.ScreenToWorldPoint(new Vector3(20, 0, c.nearClipPlane));
		tutorialHeader.transform.position = new Vector3(tutorialHeader.transform.position.x, tutorialHeader.transform.position.y, point.z);
		
		// Ratios within 0.05 of 4:3 or 5:4 shrink the tutorial text to 0.8 and shift it. For
		// example, 1024x768 gives 1.333, which takes the first branch. 1280x1024 gives 1.25, which
		// also shrinks the header. 1920x1080 gives about 1.78, which restores the captured
		// defaults.
		float ratio = Convert.ToSingle(Screen.width) / Screen.height;
		if (Mathf.Abs(1.3333334f - ratio) < 0.05f) {
			tutorialHeader.transform.localScale = Vector3.one * tutorialHeaderScale;
			tutorialText.transform.localScale = Vector3.one * tutorialTextScale * 0.8f;
			tutorialText.transform.localPosition = tutorialTextPos - Vector3.forward * 0.6f + Vector3.up * 0.1f;
		} else if (Mathf.Abs(1.25f - ratio) < 0.05f) {
			tutorialHeader.transform.localScale = Vector3.one * tutorialHeaderScale * 0.8f ;
			tutorialText.transform.localScale = Vector3.one * tutorialTextScale * 0.8f;
			tutorialText.transform.localPosition = tutorialTextPos - Vector3.forward * 0.6f + Vector3.up * 0.1f;
		} else {
			tutorialHeader.transform.localScale = Vector3.one * tutorialHeaderScale;
			tutorialText.transform.localScale = Vector3.one * tutorialTextScale;
			tutorialText.transform.localPosition = tutorialTextPos;
		}
	}

	void AfterLoad (GUIScreens from) {
		if (from != GUIScreens.ExitMenu) {
			Camera.main.SendMessage("EnableCameraControl");
			AchievementScreen.ClearJustGainedAchievements ();
			// Only the AchievementReached message type is requested on the
			// "AchievementReachedMessages" channel.
			ArrayList achievementIDs = new ArrayList ();
			achievementIDs.Add ((int)AchievementMessage.AchievementReached);
			MessageBroker.Instance.AddSubscriber ("AchievementReachedMessages", this, achievementIDs);

			// The delay runs as a coroutine, so AfterLoad returns immediately.
			StartCoroutine(StartGame());
			endGameButton.buttonEnabled = true;
		}
	}

	public void YourTurnMessage() {
		GameObject turnText = Instantiate(yourTurnTextPrefab, gameTextPosition.position, Quaternion.identity) as GameObject;
		FloatingText floatingText = turnText.GetComponent(typeof(FloatingText)) as FloatingText;
		floatingText.Launch("It's your turn...", 2.0F, 0.005F, 1.0F, 0.3f);
		Sounds.Instance.PlayYourTurn();
	}

	private void DisablePlayerNames () {
		turnDisplay.redTurn.renderer.enabled = false;
		turnDisplay.greenTurn.renderer.enabled = false;
		turnDisplay.redName.renderer.enabled = false;
		turnDisplay.greenName.renderer.enabled = false;
	}
	
	private void SetPlayerNames () {
		turnDisplay.redName.renderer.enabled = true;
		turnDisplay.greenName.renderer.enabled = true;

		// Green is shown as player 1 and red as player 2.
		Player greenPlayer = Combat.PlayerManager.GetPlayerByTag("green");
		Player redPlayer = Combat.PlayerManager.GetPlayerByTag("red");

		player1Name.text = greenPlayer.Name;
		player2Name.text = redPlayer.Name;
	}
	
	void SetWaiting (bool active) {
		waiting.SetActiveRecursively(active);
	}
	
	IEnumerator StartGame () {
		yield return new WaitForSeconds(0.5f);
		GameObject.Find ("Game").SendMessage ("StartGame");
	}

	public IEnumerator ExitToMenu () {
		// Waits 0.2 seconds, ends the game, then switches to the main menu; the cleanup happens
		// through BeforeUnload on that switch.
		yield return new WaitForSeconds(0.2f);
		GameObject.Find ("Game").SendMessage ("EndGame");
		GUIController.Instance.GoToScreen(GUIScreens.MainMenu);
	}
	
	/// <summary>
	/// Ends the game and cleans up directly, without changing screens.
	/// </summary>
	public void ForceExit () {
		GameObject.Find ("Game").SendMessage ("EndGame");
		Cleanup();
	}
	
	void BeforeUnload (GUIScreens to) {
		// Moving to the exit menu keeps every subscription and the popup manager alive, matching
		// the skipped reset in BeforeLoad.
		if (to != GUIScreens.ExitMenu) {
			Cleanup();
		}
	}
	
	void Cleanup () {
		Debug.Log("Cleanup called!");
		Sounds.Instance.StopIngameMusic();
		Camera.main.SendMessage("DisableCameraControl");
		MessageBroker.Instance.RemoveSubscriber ("AchievementReachedMessages", this);
		unityEvents.RemoveHandler(this);
		popupManager.RemoveAll();
		// After this, popupManager stays null until the next BeforeLoad; UpdateEvent's null checks
		// cover that gap.
		popupManager = null;
	}
	
	public void UpdateEvent () {
		// A new batch of popups is displayed only when none is showing or fading and some are
		// queued; the manager is then updated on the same frame.
		if (GUIController.Instance.State != GUIStates.Ready || GUIController.Instance.CurrentScreen != currentScreen) return; //no action on popup if this screen isn't active
		if (popupManager != null && !popupManager.DisplayingOrFading && popupManager.PopupsCount > 0)
			popupManager.DisplayPopups();
		if (popupManager != null)
			popupManager.UpdateSelf();
	}
	
	public void LateUpdateEvent () {
	}
	
	public void OnMessage(Message msg) {
		Debug.Log("Achievement message: "+(AchievementMessage)msg.MessageType);

		//get the achievement
		GameObject popup = (GameObject)Instantiate(achievementPopupPrefab, GUIController.Instance.GUICamera.transform.position, GUIController.Instance.GUICamera.transform.rotation);
		// The message sender is the Achievement itself. It is recorded for the achievement screen,
		// handed to the popup and the game controller, and the popup is then queued.
		Achievement a = (Achievement)msg.Sender;
		AchievementScreen.AddJustGainedAchievement(a.Name);
		popup.SendMessage("SetAchievement", a);
		gameController.AddAchievement(a);
		popupManager.AddPopup(popup);
	}
}
