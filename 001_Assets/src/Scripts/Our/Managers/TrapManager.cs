/*
 * Keeps the registry of traps by extending GameObjectManager and sets the game object tag to
 * "Trap" during Awake. Each Register or Unregister call is forwarded to the base and then
 * announced to every listener added through AddListener. Static SpawnTrap helpers instantiate a
 * trap prefab and set its level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class TrapManager : GameObjectManager<TrapBase, TrapManager> 
	{
		#region fields and properties

		protected List<IListener> _Listeners = new List<IListener>();

		protected override String TAG() { return "TrapManager: "; }

		public List<TrapBase> AllTraps { get { return ObjectList; } }
		#endregion


		#region Unity methods
		
		/// <summary>
		/// Overridden with an empty body, so the base Start logic does not run for this manager.
		/// </summary>
		protected override void Start () 
		{	
		}
		#endregion
		

		#region public methods

		/// <summary>
		/// Listeners are notified whatever the base returns, and the base result is passed back
		/// unchanged. Because _Listeners is walked with foreach, a listener must not add or remove
		/// listeners from inside OnTrapAdded, or List throws.
		/// </summary>
		public override bool Register (TrapBase trap)
		{
			bool awake = base.Register(trap);

			foreach(IListener listener in _Listeners)
			{
				listener.OnTrapAdded(trap);
			}

			return awake;
		}
		
		public override bool Unregister (TrapBase trap)
		{
			bool awake = base.Unregister(trap);

			foreach(IListener listener in _Listeners)
			{
				listener.OnTrapRemoved(trap);
			}

			return awake;
		}
	
		public void AddListener(IListener listener)
		{
			_Listeners.AddWithoutDuplicate(listener);
		}

		public void RemoveListener(IListener listener)
		{
			_Listeners.Remove(listener);
		}

		#endregion
		

		#region private and protected methods

		protected override void Awake () 
		{
			base.Awake();
			
			// The tag is assigned after base.Awake has run.
			this.GameObjectTag = "Trap";
		}
		
		#endregion

		/// <summary>
		/// The prefab must carry a TrapBase on its root object. Otherwise GetComponent yields null
		/// and SetLevel throws.
		/// </summary>
		public static TrapBase SpawnTrap(TrapDataHandlerBase data, Vector3 position, Quaternion rotation, int level)
		{
			GameObject go = MonoBehaviour.Instantiate(data.SpawnPrefab, position, rotation) as GameObject;
			TrapBase trap = go.GetComponent<TrapBase>();
			trap.SetLevel(level);
			return trap;
		}

		public static TrapBase SpawnTrap(TrapDataHandlerBase data, Vector3 position, Quaternion rotation)
		{
			GameObject go = MonoBehaviour.Instantiate(data.SpawnPrefab, position, rotation) as GameObject;
			TrapBase trap = go.GetComponent<TrapBase>();
			trap.SetLevel(data.PlayersEmplacementProperties._Level);
			return trap;
		}

		/// <summary>
		/// Without a position or rotation, Instantiate keeps the prefab's own transform values. The
		/// level comes from the player's emplacement data, as in the overload above.
		/// </summary>
		public static TrapBase SpawnTrap(TrapDataHandlerBase data)
		{
			GameObject go = UnityEngine.Object.Instantiate(data.SpawnPrefab);
			TrapBase trap = go.GetComponent<TrapBase>();
			trap.SetLevel(data.PlayersEmplacementProperties._Level);
			return trap;
		}

		public interface IListener 
		{
			void OnTrapAdded(TrapBase trap);
			void OnTrapRemoved(TrapBase trap);
		}
	}
}
