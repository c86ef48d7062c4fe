/*
 * Drives the main menu: on load it restores the logo, fills the version text and starts a
 * coroutine that queries an announcement server. A valid reply opens a popup that LateUpdate grows
 * with an elastic tween. Logo, music and weather restart only when arriving from a fixed set of
 * screens. AlignElements pins elements to the screen edges.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour, IGUIAlign
{
	public GameObject quitButton;
	public GameObject buyFullButton;
	
	public Transform versionText;
	
	public GameObject popupPanel;
	 
	/// <summary>
	/// 0 is idle and 1 is growing the popup; ReadNews sets 1, and LateUpdate returns it to 0 once
	/// the time reaches 2.0, about 0.83 seconds at 2.4 per second.
	/// </summary>
	private int popupAnimating = 0;
	
	private float popupAnimationTime;
	
	public TextMesh newsText;
	
	/// <summary>
	/// Base address of the announcement server; ReadNews appends the query string to it.
	/// </summary>
	private readonly string newsURL = "http://news.example/news.php";
	
	private void Start()
	{
		AlignManager.Instance.AddScreen(GUIScreens.MainMenu, this);
	}
	
	private void LateUpdate()
	{
		if (GUIController.Instance.CurrentScreen != GUIScreens.MainMenu)
			return; 
		  
		if(popupAnimating == 0)
		 	return;
		
		if(popupAnimating == 1)
		{
		 	popupAnimationTime += Time.deltaTime * 2.4f;
		 
			float scaleY = Tween.easeOutElastic(0.2f, 1.3f, popupAnimationTime);
			float scaleX = Tween.easeOutElastic(0.2f, 1.3f, popupAnimationTime - 0.5f);
		
		 	popupPanel.transform.localScale = new Vector3(scaleX, scaleY, 1);
		 	
		 	if(popupAnimationTime >= 2.0f)
		 		popupAnimating = 0;
		}
	}

	#region EventReceivers	

	void BeforeLoad(GUIScreens from)
	{
		// The logo is reactivated only when coming from these screens, while its button is
		// deactivated on every load.
		if(from == GUIScreens.None || from == GUIScreens.GameMenu || from == GUIScreens.ExitMenu || from == GUIScreens.GameOverMenu || from == GUIScreens.TutorialMenu || from == GUIScreens.DemoPopupMenu) {
			Logo.Instance.ActivateLogo();
			Logo.Instance.ActivateLogoFading();
		}
		
		Logo.Instance.DeactivateButton();
		
		buyFullButton.SetActiveRecursively(true);
		popupPanel.SetActiveRecursively(false);
		
		TextMesh versionMesh = versionText.gameObject.GetComponent(typeof(TextMesh)) as TextMesh;
		versionMesh.text = GameVersion.Version;
		
		popupAnimating = 0;
		popupAnimationTime = 0;
		
		// BeforeUnload calls StopAllCoroutines, so a reply that arrives after the menu is left
		// never opens the popup.
		StartCoroutine(ReadNews());
	}
	
	private IEnumerator ReadNews()
	{
		newsText.text = "";

		// make a standard query to the announcement server
		string query = "?";
		query += "platform=" + Application.platform;
		query += "&vendor=" + GameVersion.Vendor;
		query += "&version=" + GameVersion.Version;
		
		query += "&type=DEMO";

		WWW www = new WWW(newsURL + query);               
		yield return www;       // wait for the response                
		// On a network error or a reply without the marker the coroutine stops and the popup stays
		// hidden.
		if (www.error != null) {
			Debug.Log("Error loading news: " + www.error);
			yield break;
		}
		
		string validnews = ValidateNews(www.data);      // validate the response                
		if (validnews == "") {
			Debug.Log("Invalid response: " + www.data);
			yield break;
		}
		// valid news received, so split it
		string[] validnews_split = validnews.Split(new char[] {'|'});   
             
		// wait a second before showing the announcement           
		yield return new WaitForSeconds(1.0f);
		
		popupAnimating = 1;
		popupPanel.SetActiveRecursively(true);
		// Text before the first '|' is the message; a non-empty second part becomes the popup's
		// link and enables its button.
		TextWrapper.WrapText(newsText, validnews_split[0], 1.9f);
		
		// set up the url                 
		if (validnews_split.Length > 1 && validnews_split[1] != "") {
			URLClickButton urlbutton = popupPanel.GetComponent(typeof(URLClickButton)) as URLClickButton;
			GUIButton guibutton = popupPanel.GetComponent(typeof(GUIButton)) as GUIButton;
			guibutton.enabled = true;
			urlbutton.url = validnews_split[1];
		}		 
	}
	
	private string ValidateNews(string newsText)
	{
		// get rid of the OK in the response

		int okIndex = newsText.IndexOf("OK\n");
		// Removes the first "OK\n" wherever it appears, so "OK\nSale|x" gives "Sale|x"; without
		// it, or for a bare "OK\n", the result is empty, which ReadNews rejects.
		if (okIndex != -1) {
			return newsText.Remove(okIndex, 3);
		}
		return "";
	}
	
	void AfterLoad(GUIScreens from)
	{
		if(from == GUIScreens.None || from == GUIScreens.GameMenu || from == GUIScreens.ExitMenu || from == GUIScreens.GameOverMenu || from == GUIScreens.TutorialMenu || from == GUIScreens.DemoPopupMenu) {
			// restart animations
			Logo.Instance.ActivateAnimation();
			
			// sounds
			Sounds.Instance.StopIngameMusic();
			Sounds.Instance.StopGameOverSounds();
			Sounds.Instance.StopIntroMusic();
			Sounds.Instance.PlayIntroMusic();
			
			Lightning.Instance.Enable();
			Rain.Instance.Enable();
		}
	}
	
	void BeforeUnload(GUIScreens to)
	{
		StopAllCoroutines();
		
		// Going to the demo popup leaves the logo fading alone; any other target switches it off,
		// and AfterUnload turns the logo button on.
		if(to != GUIScreens.DemoPopupMenu) {	
			Logo.Instance.DeactivateLogoFading();
			Logo.Instance.DeactivateAnimationFading();
		}
	}
	
	void AfterUnload(GUIScreens to)
	{
		if(to != GUIScreens.DemoPopupMenu) {
			Logo.Instance.ActivateButton();
			Logo.Instance.ActivateButtonFading();
		}
	}
	
	#endregion
	
	#region IGUIAlign implementation
	
	public void AlignElements() {
		Camera guiCamera = GUIController.Instance.GUICamera;
		
		Vector3 leftEdge;
		Vector3 rightEdge;
		Transform popupTransform;
		
		leftEdge = guiCamera.ScreenToWorldPoint(new Vector3(0, 0, guiCamera.nearClipPlane));
		rightEdge = guiCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, guiCamera.nearClipPlane));
				
		// Quit and buy sit at the left edge's z minus 0.4 and 1.6; the version text and popup at
		// the right edge's z plus 0.3 and plus half depth plus 0.2.
		quitButton.transform.position = new Vector3(quitButton.transform.position.x, quitButton.transform.position.y, leftEdge.z - 0.4f);
		versionText.position = new Vector3(versionText.position.x, versionText.position.y, rightEdge.z + 0.3f);
		buyFullButton.transform.position = new Vector3(buyFullButton.transform.position.x, buyFullButton.transform.position.y, leftEdge.z - 1.6f);
		popupTransform = popupPanel.transform;	
		popupTransform.position = new Vector3(popupTransform.position.x, popupTransform.position.y, rightEdge.z + popupPanel.renderer.bounds.extents.z + 0.2f);
	
	}
	#endregion
}
