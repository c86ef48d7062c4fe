/*
 * Redirects the exit button to the demo popup screen before each load.
 */
using UnityEngine;

public class ExitMenu : MonoBehaviour
{
	public GoToScreen exitButton;
	
	void BeforeLoad(GUIScreens from)
	{
		exitButton.screen = GUIScreens.DemoPopupMenu;
	}
}
