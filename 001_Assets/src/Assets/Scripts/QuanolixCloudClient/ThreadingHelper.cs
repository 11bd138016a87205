using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Runs work queued from the cloud client's worker threads on the main thread, in the next Update.
	/// </summary>
	public class ThreadingHelper : MonoBehaviour
	{
		private const string TAG = "ThreadingHelper: ";

		private static ThreadingHelper _Instance;
		private readonly List<System.Action> _Queue = new List<System.Action>();

		public static ThreadingHelper Get()
		{
			return _Instance;
		}

		protected void Awake()
		{
			_Instance = this;
		}

		protected void OnDestroy()
		{
			if (_Instance == this)
			{
				_Instance = null;
			}
		}

		public void QueueOnMainThread(System.Action action)
		{
			lock (_Queue)
			{
				_Queue.Add(action);
			}
		}

		protected void Update()
		{
			System.Action[] actions;
			lock (_Queue)
			{
				actions = _Queue.ToArray();
				_Queue.Clear();
			}

			foreach (System.Action action in actions)
			{
				action();
			}
		}
	}
}
