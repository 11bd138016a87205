using UnityEngine;

namespace Our
{
	/// <summary>
	/// Each instance holds at most one pause in a shared static count; the game is paused while any
	/// instance is set. A new instance starts unpaused.
	/// </summary>
	public class GameflowPause
	{
		private const string TAG = "GameflowPause: ";

		private static int NumPauses;

		private bool Paused;

		/// <summary>
		/// Constructor.
		/// </summary>
		public GameflowPause()
		{
			Paused = false;
		}

		/// <summary>
		/// Returns the paused state of the game. The game is paused if any instances of GameflowPause
		/// have been created and SetPaused() hasn't been explicitly called on the instances.
		/// </summary>
		public static bool IsPaused
		{
			get { return NumPauses > 0; }
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~GameflowPause()
		{
			// A paused instance gives its pause back only when the garbage collector finalizes it,
			// so the pause lasts until then unless SetUnpaused is called.
			if (Paused)
			{
				Debug.LogError("GameflowPause: Gameflow pause is active while destroyed!");
				NumPauses--;
			}
		}


		/// <summary>
		/// Sets the instance in paused state.
		/// </summary>
		public void SetPaused()
		{
			SetPaused(true);
		}

		/// <summary>
		/// Sets the instance to (un)paused state depending on the boolean parameter.
		/// </summary>
		/// <param name="paused">True to pause, false to unpause.</param>
		public void SetPaused(bool paused)
		{
			// Repeat calls with the same state do nothing, which keeps one instance from counting
			// twice.
			if (paused != Paused)
			{
				Paused = paused;
				if (paused)
				{
					NumPauses++;
				}
				else
				{
					NumPauses--;
					if (NumPauses < 0) Debug.LogError("GameflowPause: Number of pauses is negative number!");
				}
			}
		}

		/// <summary>
		/// Sets the instance in unpaused state.
		/// </summary>
		public void SetUnpaused()
		{
			SetPaused(false);
		}
	}
}
