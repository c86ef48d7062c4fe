/*
 * Runs the end-of-match screen from static fields that must be set before it loads: the two
 * players, level name, draw flag, winner and an interrupted flag. BeforeLoad resets the layout,
 * sets texts and buttons, spawns one icon per achievement from the GameController and starts a
 * timed animation. LateUpdate plays that animation in three phases and then calls AlignElements.
 * Unloading restores the logo back button, clears Interrupted and destroys the icons.
 */
using UnityEngine;
using NetworkedCombatEngine;
using AchievementsSystem;

public class GameOverScreen : MonoBehaviour, IGUIAlign
{
	public static Player firstPlayer;
	public static Player secondPlayer;
	public static string levelName;
	public static bool draw = false;
	public static Player winPlayer;

	/// <summary>
	/// While true, BeforeLoad shows a disconnect message instead of the results, and AfterUnload
	/// sets it back to false.
	/// </summary>
	public static bool Interrupted = false;

	public GameObject achievementsContainer;
	public GameObject achievementIconPrefab;
	public ScrollListController controller;

	public GameObject greenWinnerPrefab;
	public GameObject redWinnerPrefab;
	public Transform winnerPosition;

	public TextMesh winText;
	public TextMesh levelText;

	public Transform gameOverText;
	public Transform player1;
	public Transform player2;

	public TextMesh firstText, secondText;

	public GameObject rating;

	public GameObject buttonPanel;
	public GameObject backButton;
	public GameObject replayButton;
	public GameObject playNextButton;

	private GameController gameController;

	/// <summary>
	/// Drives the LateUpdate phases: 0 to 3 grows the title, 3 to 4 drops players and 4 to 7 grows
	/// the rating, at 2.4, 1.0 and 2.4 per second, so about 1.25 + 1 + 1.25 seconds.
	/// </summary>
	private float animationTime;
	private bool animating;
	
	private void Start()
	{
		AlignManager.Instance.AddScreen(GUIScreens.GameOverMenu, this);
	}
	
	private void LateUpdate()
	{
		// Time does not advance during a screen transition or on another screen, so the animation
		// pauses there.
		if (GUIController.Instance.State != GUIStates.Ready || GUIController.Instance.CurrentScreen != GUIScreens.GameOverMenu)
			return; 

		if(!animating)
			return;
		
		if(animationTime <= 3.0f)
		{
			animationTime += Time.deltaTime * 2.4f;
			float scaleX = Tween.easeOutElastic(0.2f, 1, animationTime - 0.5f);
			float scaleY = Tween.easeOutElastic(0.2f, 0.8f, animationTime);
			gameOverText.localScale = new Vector3(scaleX, scaleY, 1);
		}
		else if(animationTime <= 4.0f)
		{
			animationTime += Time.deltaTime * 1.0f;
			// Starts at -0.16, the height BeforeLoad resets both players to, and ends at -1.5.
			float playerY = Tween.easeOutElastic(-0.16f, -1.5f, animationTime - 3.0f);
			
			if (Interrupted) {
				animating = false;
				return;
			}

			// On a draw both players drop; otherwise only the loser drops, found by comparing
			// winPlayer by reference with firstPlayer.
			if(draw)
			{
				player1.localPosition = new Vector3(player1.localPosition.x, playerY, player1.localPosition.z);
				player2.localPosition = new Vector3(player2.localPosition.x, playerY, player2.localPosition.z);
			}
			else if(winPlayer == firstPlayer)
			{
				player2.localPosition = new Vector3(player2.localPosition.x, playerY, player2.localPosition.z);
			}
			else
			{
				player1.localPosition = new Vector3(player1.localPosition.x, playerY, player1.localPosition.z);
			}
		}
		else if(animationTime <= 7.0f)
		{
			animationTime += Time.deltaTime * 2.4f;
			float scaleX = Tween.easeOutElastic(0.2f, 1, animationTime - 4.5f);
			// Y runs 0.5 ahead of X; BeforeLoad scaled the rating to zero, so it stays hidden
			// until this phase.
			float scaleY = Tween.easeOutElastic(0.2f, 1, animationTime - 4.0f);
			rating.transform.localScale = new Vector3(scaleX, scaleY, 1);
		}
		else
		{
			AlignElements();
			animating = false;
		}
	}

#region EventReceivers	
		
	void BeforeLoad(GUIScreens from)
	{
		// Next-level is hidden and shown below only for an AI match won by the green player;
		// replay is offered except in network mode.
		playNextButton.active = false;
		if(GameController.Mode == PlayerMode.Network)
			replayButton.active = false;
		else
			replayButton.active = true;
	
		GoToScreen backGoTo = backButton.GetComponent(typeof(GoToScreen)) as GoToScreen;
		backGoTo.screen = GUIScreens.DemoPopupMenu;

		gameController = GameObject.Find("Game").GetComponent(typeof(GameController)) as GameController;
		player1.gameObject.SetActiveRecursively(true);
		player2.gameObject.SetActiveRecursively(true);
		player1.localPosition = new Vector3(player1.localPosition.x, -0.16f, player1.localPosition.z);
		player2.localPosition = new Vector3(player2.localPosition.x, -0.16f, player2.localPosition.z);
		
		rating.transform.localScale = new Vector3(0, 0, 1);

		// On interruption it returns before names, level text, animation and achievements are set
		// up, so only the message shows.
		if(Interrupted)
		{
			player1.gameObject.SetActiveRecursively(false);
			player2.gameObject.SetActiveRecursively(false);

			TextWrapper.WrapText(winText, "Player left or connection has been lost.");
			return;
		}
		else
		{
			if(draw)
			{
				winText.text = "Draw ...";
			}
			else
			{
				if (GameController.Mode == PlayerMode.AI && winPlayer.Tag == "green") {
					playNextButton.active = true;
				}
				winText.text = "The winner is ...";
			}
			
			levelText.text = "LEVEL: " + levelName;
		}

		ShowPlayerNames();
		
		animating = true;
		animationTime = 0;

		rating.SendMessage("Init");
		
		InstantiateAchievements();
	}

	public void AlignElements() {
		 Camera guiCamera = GUIController.Instance.GUICamera;
	
		 Vector3 position = guiCamera.ScreenToWorldPoint(new Vector3(0, 0, guiCamera.nearClipPlane));
		 // Sets the button panel to the world z of the screen's left edge minus the back button's
		 // half depth, and the rating to the right edge's z plus its own.
		 buttonPanel.transform.position = new Vector3(backButton.transform.position.x, backButton.transform.position.y, position.z - backButton.renderer.bounds.extents.z);
		
		 position = guiCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, guiCamera.nearClipPlane));		
		 rating.transform.position = new Vector3(rating.transform.position.x, rating.transform.position.y, position.z + rating.renderer.bounds.extents.z);
	
	}

	
	void AfterLoad(GUIScreens from)
	{
		// Hides the logo's back button while this screen is up; BeforeUnload turns it back on.
		GameObject backButtonParent = transform.Find("GUICamera/logo/BackButton").gameObject;
		
		backButtonParent.active = false;
	}
	
	private void ShowPlayerNames()
	{
		firstText.text = firstPlayer.Name;
		secondText.text = secondPlayer.Name;
	}
	
	void BeforeUnload(GUIScreens to)
	{
		GameObject backButtonParent = transform.Find("GUICamera/logo/BackButton").gameObject;
		backButtonParent.active = true;
		
		animating = false;
	}
	
	void AfterUnload(GUIScreens to)
	{
		Interrupted = false;
		if (controller.objects != null) {			
			ClearAchievements();
		}		
	}
	
	#endregion
	
	private void InstantiateAchievements() {
		// With no achievements it returns early, leaving the scroll list untouched.
		if (gameController.GameAchievements.Count == 0) {
			return;
		}
		if (controller.objects != null) {			
			ClearAchievements();
		}
		GameObject[] objects = new GameObject[gameController.GameAchievements.Count];
		int i = 0;
		foreach (Achievement achievement in gameController.GameAchievements) {
			objects[i] = Instantiate(achievementIconPrefab) as GameObject;
			objects[i].transform.parent = achievementsContainer.transform;
			var meshFilter = objects[i].GetComponent(typeof(MeshFilter)) as MeshFilter;
            meshFilter.mesh = AchievementHelper.Instance.GetIconMesh(achievement);
			var iconController = objects[i].GetComponent(typeof(AchievementIconGameOver)) as AchievementIconGameOver;
			iconController.levelFilter.mesh = AchievementHelper.Instance.GetLevelMesh(achievement);
			i++;
		}
		controller.objects = objects;
		// SendMessage calls InitScrollList with argument 0 on every script attached to this
		// GameObject.
		SendMessage("InitScrollList", 0);
	}
	
	private void ClearAchievements() {
		foreach (GameObject o in controller.objects)
        {
            Destroy(o);
        }
	}
}
