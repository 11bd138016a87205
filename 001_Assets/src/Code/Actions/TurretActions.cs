/*
 * Defines the turret's action objects, each built by a static Create factory that hands the turret
 * to the base Action as its creator. The death, no-power, enter-combat and idle actions carry no
 * data. The enter-combat, idle, shoot and turn actions set _Unique to true. The shoot action holds
 * a target and an optional callback that runs after Finish. The turn action holds a target and, on
 * every Update, asks its creator through ITurnActionInstigator to rotate toward it until the
 * target is gone or untargetable, while the static RotateToTarget helpers do the per-frame yaw
 * step.
 */
using System;
using UnityEngine;

namespace Our
{
	public class TurretDeathAction : Action 
	{
		protected TurretDeathAction(MonoBehaviour creator) : base(creator) 
		{			
		}
		
		public static TurretDeathAction Create(TurretBase turret) 
		{						
			TurretDeathAction newAction = new TurretDeathAction(turret);
			return newAction;
		}
	}

	public class TurretEnterCombatAction : Action 
	{
		private const string TAG = "TurretEnterCombatAction: ";

		protected TurretEnterCombatAction(MonoBehaviour creator) : base(creator) 
		{	
			this._Unique = true;
		}
		
		public static TurretEnterCombatAction Create(TurretBase turret) 
		{						
			TurretEnterCombatAction newAction = new TurretEnterCombatAction(turret);
			return newAction;
		}
	}


	public class TurretIdleAction : Action 
	{
		protected TurretIdleAction(MonoBehaviour creator) : base(creator) 
		{	
			this._Unique = true;
		}
		
		public static TurretIdleAction Create(TurretBase turret) 
		{						
			TurretIdleAction newAction = new TurretIdleAction(turret);
			return newAction;
		}
	}
	
	public class TurretNoPowerAction : Action 
	{
		protected TurretNoPowerAction(MonoBehaviour creator) : base(creator) 
		{			
		}
		
		public static TurretNoPowerAction Create(TurretBase turret) 
		{						
			TurretNoPowerAction newAction = new TurretNoPowerAction(turret);
			return newAction;
		}
	}
	
	
	public class TurretShootAction : Action 
	{
		public delegate void OnShootActionFinishedDelegate( TurretShootAction shootAction );

		#region fields and properties

		/// <summary>
		/// Optional listener for when the action finishes; it stays null when the two-argument
		/// Create is used, and Finish then skips it.
		/// </summary>
		public OnShootActionFinishedDelegate	_OnShootActionFinished;

		public MonoBehaviour Target { get; set; }
		#endregion

		
		protected TurretShootAction(MonoBehaviour creator) : base(creator) 
		{	
			this._Unique = true;
		}
		
		
		public static TurretShootAction Create(TurretBase instigator, MonoBehaviour target, OnShootActionFinishedDelegate onShootActionFinished ) 
		{						
			TurretShootAction newAction = new TurretShootAction(instigator);
			newAction.Target = target;
			newAction._OnShootActionFinished = onShootActionFinished;
			return newAction;
		}
		
		public static TurretShootAction Create(TurretBase instigator, MonoBehaviour target) 
		{						
			return Create( instigator, target, null );
		}

		/// <summary>
		/// The base finishing logic runs first, so the callback only ever sees the action after the
		/// base class has finished it.
		/// </summary>
		public override void Finish (System.Object finisher)
		{
			base.Finish (finisher);

			if ( _OnShootActionFinished != null )
			{ 
				_OnShootActionFinished.Invoke( this ); 
			}		
		}

	}
	
	
	public class TurretTurnAction : Action 
	{
		/// <summary>
		/// Contract the creator of a TurretTurnAction must meet: Update casts _Creator to this
		/// interface with "as", so a creator that does not implement it ends in a null reference
		/// there.
		/// </summary>
		public interface ITurnActionInstigator
		{
			float RotationSpeed{get;}

			void RotateToTarget(MonoBehaviour target);
			void OnRotatedToTarget(MonoBehaviour target);
		}

		#region fields and properties
		#endregion

		public MonoBehaviour Target { get; set; }


		protected TurretTurnAction(MonoBehaviour creator) : base(creator) 
		{	
			this._Unique = true;
		}

		/// <summary>
		/// Turns rotationRoot about the vertical axis toward targetPosition at rotationSpeed
		/// degrees per second, and returns true once the remaining yaw gap is under one degree.
		/// </summary>
		public static bool RotateToTarget( float rotationSpeed, GameObject rotationRoot, Vector3 targetPosition )
		{
			Rotation r0 = Rotation.FromDirYaw( rotationRoot.transform.forward );

			Rotation r1 = Rotation.FromDirYaw( targetPosition-rotationRoot.transform.position );
			
			// Yaw values are in radians, as the Rad2Deg and Deg2Rad conversions around them show.
			float desiredMoveYaw = Rotation.NormaliseAngle( r1.Yaw - r0.Yaw );
			
			// The time the whole turn would take is used to scale this frame's step, which works
			// out to rotationSpeed*deltaTime degrees. For example, a 0.5 rad (about 28.6°) gap at
			// 90°/s gives about 0.318 s; with a 0.02 s frame the fraction is about 0.063, a step
			// of about 1.8°. If the turn fits inside one frame, the fraction is 1 and the turret
			// snaps onto the target.
			float timeToMove = Mathf.Abs(desiredMoveYaw)*Mathf.Rad2Deg/rotationSpeed;
			r0.Yaw = Rotation.NormaliseAngle( r0.Yaw + desiredMoveYaw * ( timeToMove < Time.deltaTime ? 1.0f : Time.deltaTime/timeToMove )  );
			rotationRoot.transform.rotation = r0.ToQuaternion();

			// The test uses the gap measured before this frame's step, so true is reported on the
			// frame that began less than one degree off, not on the frame that closed the gap.
			return Mathf.Abs(desiredMoveYaw) < Mathf.Deg2Rad;
		}

		public static bool RotateToTarget( float rotationSpeed, GameObject rotationRoot, MonoBehaviour target )
		{
			return RotateToTarget( rotationSpeed, rotationRoot, target.transform.position );
		}
		/// <summary>
		/// Rotates using the instigator's own speed and calls OnRotatedToTarget on every frame the
		/// gap is under one degree, so it can fire on consecutive frames while the turret stays
		/// aligned.
		/// </summary>
		public static void RotateToTarget( ITurnActionInstigator instigator, GameObject rotationRoot, MonoBehaviour target)
		{
			bool turretFinished = RotateToTarget( instigator.RotationSpeed, rotationRoot, target );
			
			if ( turretFinished )
			{ 
				instigator.OnRotatedToTarget(target);
			}
		}


		public static TurretTurnAction Create(TurretBase turret, MonoBehaviour target) 
		{						
			TurretTurnAction newAction = new TurretTurnAction(turret);
			newAction.Target = target;
			return newAction;
		}

		/// <summary>
		/// The action finishes itself when the target is null (a destroyed Unity object also
		/// compares equal to null) or is a Soldier reporting IsTargetable() false. Otherwise it
		/// delegates one frame of turning to the creator's RotateToTarget.
		/// </summary>
		public override void Update ()
		{
			if ( ( this.Target == null ) || ( this.Target is Soldier && (this.Target as Soldier).IsTargetable() == false ) )
			{
				this.Finish(this);
			}
			else
			{
				(this._Creator as ITurnActionInstigator).RotateToTarget(this.Target);
			}
		}
	}
		
}
