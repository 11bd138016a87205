/*
 * Holds movement, stun and special-ability requests for one soldier brain in two lists used as a
 * double buffer. Stun, MoveToCover, MoveTo and DoSpecialAbility add to the queued list.
 * StartUpdate swaps the indices so those requests become the executing list, which states query
 * through Handle. EndUpdate then clears it, so calls should run StartUpdate, handling, EndUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our {
	public class SoldierBrainImpulses {
		List<ImpulseBase>[] _Impulses = new List<ImpulseBase>[2];
		/// <summary>
		/// The queued index starts at 1 and the executing index at 0, and StartUpdate only swaps
		/// them, so the two always point at different lists.
		/// </summary>
		int _QueuedImpulses = 1;
		int _ExecutingImpulses;
		SoldierBrain _Brain;
		SoldierBrainImpulses() { }
		public SoldierBrainImpulses(SoldierBrain brain) {
			_Brain = brain;

			_Impulses[0] = new List<ImpulseBase>();
			_Impulses[1] = new List<ImpulseBase>();
		}		

		public void StartUpdate() {
			int temp = _ExecutingImpulses;
			_ExecutingImpulses = _QueuedImpulses;
			_QueuedImpulses = temp;
		}

		public void EndUpdate() {
			_Impulses[_ExecutingImpulses].Clear();
		}

		public void Stun(bool stunned, MonoBehaviour instigator) {
			_Impulses[_QueuedImpulses].Add(new StunImpulse(_Brain, instigator, stunned));
		}

		public void MoveToCover() {
			CoverPoint cover = GameObjectManager<Cover, CoverManager>.Get().FindCover(_Brain._Soldier);
			// When no cover is found, nothing is queued.
			if(cover != null) {
				_Impulses[_QueuedImpulses].Add(new MoveImpulse(_Brain, cover.CurrentCell));
			}
		}

		public void MoveTo(GridCell cell) {
			if (cell != null) {
				_Impulses[_QueuedImpulses].Add(new MoveImpulse(_Brain, cell));
			}
		}

		public void DoSpecialAbility(ISpecialAbilityTarget target) {
			if(target != null) {
				_Impulses[_QueuedImpulses].Add(new SpecialAbilityImpulse(_Brain, target));
			}
		}

		/// <summary>
		/// Only the first impulse of type T is tried, and true means it was found and its Trigger
		/// succeeded.
		/// </summary>
		public bool Handle<T>() where T : ImpulseBase {
			T impulse = Find<T>();
			if(impulse != null && impulse.Trigger()) {
				return true;
			}
			return false;
		}

		T Find<T>() where T : ImpulseBase {
			for(int i = 0; i < _Impulses[_ExecutingImpulses].Count; i++) {
				T impulse = _Impulses[_ExecutingImpulses][i] as T;
				if(impulse != null) {
					return impulse;
				}
			}
			return null;
		}
	}
}
