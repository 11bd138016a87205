/*
 * Picks which sprite variant of an object to show for a given level. SpriteVisualLevel children
 * each declare the level they belong to, and SpriteVisualLevelController finds them through the
 * NewRequiredComponentsWithID registry under _VisualLevelID. It hides every variant, then shows
 * the one with the highest level not above the requested level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class SpriteVisualLevel : MonoBehaviour
	{		
		const string TAG = "SpriteVisualLevel: ";		
		[SerializeField]
		protected int _VisualAtLevel;

		/// <summary>
		/// Looked up with GetComponentInChildren on every access rather than cached.
		/// </summary>
		public SpriteRenderer Renderer { get { return GetComponentInChildren<SpriteRenderer>(); } }
		public int VisualAtLevel { get { return _VisualAtLevel; } }

		public void DisableVisual(){ gameObject.SetActive(false); }
		public void EnableVisual(){ gameObject.SetActive(true); }
	}		

	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SpriteVisualLevelController : MonoBehaviour
	{
		const string TAG = "SpriteVisualLevelController: ";		
		[SerializeField]
		[RequiredComponentID(typeof(SpriteVisualLevel))]
		protected string _VisualLevelID = "SpriteVisualLevel";


		public void DisableVisuals()
		{
			List< SpriteVisualLevel > list = NewRequiredComponentsWithID.GetRegisteredComponents<SpriteVisualLevel>(this, _VisualLevelID);
			foreach( SpriteVisualLevel svl in list )
			{
				svl.DisableVisual();
			}
		}
	
		/// <summary>
		/// Every registered variant is disabled first, so at most one stays active. For example,
		/// variants at 1, 3 and 5 with a request for 4 give the level 3 variant. A request for 0
		/// leaves all of them hidden and returns null. When two variants share the best level, the
		/// first in the list wins because the comparison is strict.
		/// </summary>
		public SpriteRenderer EnableVisual(int level)
		{
			List< SpriteVisualLevel > list = NewRequiredComponentsWithID.GetRegisteredComponents<SpriteVisualLevel>(this, _VisualLevelID);
			SpriteVisualLevel matched = null;
			int currentDifference = int.MaxValue;
			foreach( SpriteVisualLevel svl in list )
			{
				svl.DisableVisual();
				
				if(svl.VisualAtLevel <= level)
				{	
					int difference = level-svl.VisualAtLevel;
					if(difference < currentDifference)
					{
						currentDifference = difference;
						matched = svl;
					}
				}
			}
			
			if(matched != null)
			{
				matched.EnableVisual();
				return matched.Renderer;
			}
			return null;
		}
	}
}
