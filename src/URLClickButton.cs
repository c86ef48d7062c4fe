using UnityEngine;

// Opens its address in the browser when the GUIButton beside it is clicked.
public class URLClickButton : MonoBehaviour
{
	public string url;

	void ButtonClicked()
	{
		Application.OpenURL(url);
	}
}
