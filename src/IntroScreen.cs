/*
 * Shows a splash while fadeTime counts down, then a loading view for half a second before loading
 * the game scene.
 */
using UnityEngine;

public class IntroScreen : MonoBehaviour
{
	public float fadeTime;
	
	private float currentTime;
	
	public GameObject splash;
	public GameObject loading;
	
	// Use this for initialization
	void Start ()
	{
		splash.SetActiveRecursively(true);
		loading.SetActiveRecursively(false);
		currentTime = fadeTime;
	}
	
	// Update is called once per frame
	void Update ()
	{		
		// Clicks are ignored for the first second; a later click jumps the countdown to zero.
		if(currentTime < (fadeTime - 1.0f) && Input.GetMouseButtonDown(0)) {
			currentTime = 0;
		}
		
		currentTime -= Time.deltaTime;
		
		if(currentTime < -0.5) {
			Application.LoadLevel("game");
		}
		else if(currentTime < 0) {
			splash.SetActiveRecursively(false);
			loading.SetActiveRecursively(true);
		}
	}
}
