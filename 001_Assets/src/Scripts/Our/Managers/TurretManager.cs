/*
 * Keeps the registry of turrets by extending GameObjectManager and sets the game object tag to
 * "Turret" during Awake. Register and Unregister go through the base and then notify every
 * listener. Each frame, while the combat scene has an active special ability, every turret is
 * asked to refresh its special-ability selection. Static SpawnTurret helpers instantiate a turret
 * prefab and set its level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class TurretManager : GameObjectManager<TurretBase, TurretManager> 
	{
		#region fields and properties

		protected List<IListener> _Listeners = new List<IListener>();

		protected override String TAG() { return "TurretManager: "; }

		public List<TurretBase> AllTurrets { get { return ObjectList; } }
		#endregion


		#region Unity methods
		
		/// <summary>
		/// The empty override keeps the base Start logic from running.
		/// </summary>
		protected override void Start () 
		{	
		}

		private void Update()
		{
			UpdateSpecialAbilitySelection();
		}

		#endregion
		
		/// <summary>
		/// Does nothing while CombatSceneController.Get() reports no active special ability.
		/// Otherwise it passes the controller to every turret enumerated from TurretManager.Get().
		/// That means CombatSceneController.Get() must return a controller in every frame this
		/// manager updates.
		/// </summary>
		public void UpdateSpecialAbilitySelection()
		{
			CombatSceneController csc = CombatSceneController.Get();
			if ( csc.ActiveSpecialAbility!=null )
			{
				foreach ( TurretBase t in TurretManager.Get() )
				{
					t.UpdateSpecialAbilitySelection( csc );
				}
			}
		}

		#region public methods

		/// <summary>
		/// The base result is returned as is, and listeners hear about the turret even if the base
		/// did not add it. Listeners must not change _Listeners during the callback, because it is
		/// enumerated with foreach.
		/// </summary>
		public override bool Register (TurretBase turret)
		{
			bool awake = base.Register(turret);

			foreach(IListener listener in _Listeners)
			{
				listener.OnTurretAdded(turret);
			}

			return awake;
		}
		
		public override bool Unregister (TurretBase turret)
		{
			bool awake = base.Unregister(turret);

			foreach(IListener listener in _Listeners)
			{
				listener.OnTurretRemoved(turret);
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
			
			// Set only after base.Awake has completed.
			this.GameObjectTag = "Turret";
		}
		
		#endregion

		/// <summary>
		/// The level argument overrides the level stored in the data. The prefab root needs a
		/// TurretBase, or SetLevel is called on null.
		/// </summary>
		public static TurretBase SpawnTurret(TurretDataHandlerBase data, Vector3 position, Quaternion rotation, int level)
		{
			GameObject go = MonoBehaviour.Instantiate(data.SpawnPrefab, position, rotation) as GameObject;
			TurretBase turret = go.GetComponent<TurretBase>();
			turret.SetLevel(level);
			return turret;
		}

		public static TurretBase SpawnTurret(TurretDataHandlerBase data, Vector3 position, Quaternion rotation)
		{
			GameObject go = MonoBehaviour.Instantiate(data.SpawnPrefab, position, rotation) as GameObject;
			TurretBase turret = go.GetComponent<TurretBase>();
			turret.SetLevel(data.PlayersEmplacementProperties._Level);
			return turret;
		}

		/// <summary>
		/// Keeps the prefab's own position and rotation and takes the level from
		/// PlayersEmplacementProperties.
		/// </summary>
		public static TurretBase SpawnTurret(TurretDataHandlerBase data)
		{
			GameObject go = UnityEngine.Object.Instantiate(data.SpawnPrefab);
			TurretBase turret = go.GetComponent<TurretBase>();
			turret.SetLevel(data.PlayersEmplacementProperties._Level);
			return turret;
		}

		public interface IListener 
		{
			void OnTurretAdded(TurretBase turret);
			void OnTurretRemoved(TurretBase turret);
		}
	}
}
