using UnityEngine;

namespace Our
{
	/// <summary>
	/// Access unscaled delta time <c>Time.deltaTime</c>.
	/// </summary>
	public class RealTime : MonoBehaviour
	{
		/// <summary>
		/// Usage in place of <c>Time.deltaTime</c>. Note the Time.timeScale is not known to 
		/// RealTime and is not relevant. Hook into the Time class if you want to use Unity's 
		/// built-in timeScale to globally pause or influence time.
		/// </summary>
		public static float DeltaTime {
			get { return _DeltaTime; }
		}

		/// <summary>
		/// When GameController.GamePaused is false, returns the same values as DeltaTime. When 
		/// GameController.GamePaused is true, the pause independent delta time keeps track, 
		/// but DeltaTime is zero.
		/// </summary>
		/// <value>The pause independent delta time.</value>
		public static float PauseIndependentDeltaTime {
			get { return _PauseIndependentDeltaTime; }
		}

		/// <summary>
		/// Real time since startup.
		/// </summary>
		public static float TimeSinceStartup {
			get { return Time.realtimeSinceStartup; }
		}

		/// <summary>
		/// Static, so any code can read the deltas without a reference. All instances write the
		/// same fields.
		/// </summary>
		protected static float _DeltaTime;
		protected static float _PauseIndependentDeltaTime;
		protected float _PrevFrameRealtime;

		protected void Start()
		{
			// Seeding here makes the first Update's delta the time since Start, not since startup.
			_PrevFrameRealtime = Time.realtimeSinceStartup;
		}
					

		protected void Update()
		{
			if (GameController.GamePaused)
			{
				_DeltaTime = 0;
			}
			else
			{
				_DeltaTime = Time.realtimeSinceStartup - _PrevFrameRealtime;
			}

			// Both deltas use the same previous frame time, so they are equal when not paused.
			// While paused, only this one advances.
			_PauseIndependentDeltaTime = Time.realtimeSinceStartup - _PrevFrameRealtime;
			_PrevFrameRealtime = Time.realtimeSinceStartup;
		}
	}
}
