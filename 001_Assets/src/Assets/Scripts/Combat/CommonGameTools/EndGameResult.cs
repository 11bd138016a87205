/*
 * Holds whether the player won or lost a finished game.
 */
using UnityEngine;

public class EndGameResult
{
	public enum EndGameState
	{
		PlayerWon,
		PlayerLost,
	}

	public EndGameState EndState;
}
