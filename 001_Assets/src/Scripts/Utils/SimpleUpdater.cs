/*
 * Calls the assigned _OnUpdate delegate once per frame, and does nothing while it is null.
 */
using UnityEngine;
using System;

namespace Our {
	using Action = System.Action;
	public class SimpleUpdater : MonoBehaviour {
		const string TAG = "SimpleUpdater: ";

		public Action _OnUpdate;

		protected void Update() {
			if(_OnUpdate != null) {
				_OnUpdate(); 
			}
		}
	}
}
