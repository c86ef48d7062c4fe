using UnityEngine;

// The in-game marks showing whose turn it is and the two player names.
public class TurnDisplay : MonoBehaviour
{
	public GameObject redTurn;
	public GameObject greenTurn;
	public GameObject redName;
	public GameObject greenName;
}
