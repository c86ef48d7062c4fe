// How the current game is played; AI (against the computer) is the mode of a normal game.
public enum PlayerMode
{
	AI,
	Hotseat,
	Tutorial,
	Replay,
	Network
}
