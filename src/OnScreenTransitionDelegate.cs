// Called by GUIController before and after a screen change, with the screen left and the screen entered.
public delegate void OnScreenTransitionDelegate(GUIScreens from, GUIScreens to);
