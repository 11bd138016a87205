/*
 * Singleton holding two serialized TimeFormatter settings, dynamic and static, exposed through
 * static helpers that format a number of seconds. The helpers go through Get(), so an instance
 * must have run Awake first, or they fail on null. Both fields carry
 * FormerlySerializedAs("_TimeFormatter"), so data saved under that name loads into each of them.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Our
{
	public class		GenericTimeFormatter : MonoBehaviour
	{
		private const string	TAG = "GenericTimeFormatter: ";

		private static GenericTimeFormatter	_Instance;

		[FormerlySerializedAs("_TimeFormatter")] [SerializeField] private TimeFormatter	_DynamicTimeFormatter	= new TimeFormatter();
		[FormerlySerializedAs("_TimeFormatter")] [SerializeField] private TimeFormatter	_StaticTimeFormatter	= new TimeFormatter();

		public TimeFormatter	DynamicTimeFormatter	{ get { return _DynamicTimeFormatter; } }
		public TimeFormatter	StaticTimeFormatter		{ get { return _StaticTimeFormatter; } }

		public static GenericTimeFormatter	Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Uses the static formatter's settings; FormatDynamic below uses the dynamic ones.
		/// </summary>
		public static string	FormatStatic(float seconds)
		{
			return Get().StaticTimeFormatter.Format(seconds);
		}

		public static string	FormatDynamic(float seconds)
		{
			return Get().DynamicTimeFormatter.Format(seconds);
		}

		protected void	Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				// Only the first instance is used by the static helpers; later ones just log.
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}
			
		}
	}
}
