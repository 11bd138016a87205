/*
 * Static helpers for distances between objects and points, plus a sphere query that collects the
 * damage receivers around a position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public static class AIHelperFunctions
	{
		#region Distance helpers

		public static float GetDistance(Soldier instigator, GameObject target)
		{
			return (instigator.transform.position - target.transform.position).magnitude;
		}

		public static float GetDistance(GameObject gObject1, GameObject gObject2)
		{
			return (gObject1.transform.position - gObject2.transform.position).magnitude;
		}

		public static float GetDistance(GameObject gObject, Vector3 postion)
		{		
			return Vector3.Distance(gObject.transform.position, postion);
		}


		public static void GetDamageReceiversInSphere(MonoBehaviour instigator, Vector3 position, float radius, out List<MonoBehaviour> receivers)
		{
			// Non-generic form: any MonoBehaviour receiver passes the type filter.
			GetDamageReceiversInSphere<MonoBehaviour>(instigator, position, radius, out receivers);
		}

		/// <summary>
		/// Finds colliders overlapping the sphere and skips the instigator's own object. It keeps
		/// objects whose IDamageReceiver component is also a T, and drops those whose transform
		/// lies farther than radius from the centre, because a collider can overlap while its pivot
		/// is outside. The list is created fresh, so it is empty rather than null when nothing
		/// qualifies.
		/// </summary>
		public static void GetDamageReceiversInSphere<T>(MonoBehaviour instigator, Vector3 position, float radius, out List<MonoBehaviour> receivers) where T : MonoBehaviour
		{
			receivers = new List<MonoBehaviour>();
		
			Collider[] hitColliders = Physics.OverlapSphere(position, radius);
			foreach(Collider hitCollider in hitColliders)
			{
				if(hitCollider.gameObject == instigator.gameObject)
				{
					continue;
				}
				var receiver = hitCollider.gameObject.GetComponent(typeof(IDamageReceiver)) as MonoBehaviour;

				if(receiver != null && receiver is T)
				{
					float distance = AIHelperFunctions.GetDistance(hitCollider.gameObject, position);
					if(distance > radius)
					{
						continue;
					}
					receivers.Add(receiver);
				}
			}
		}
		#endregion Distance helpers
	}
}
