using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Component for a set of objects attached to building that would be attached to level context
	/// </summary>
	public class LevelBasedVisualAttachment : MonoBehaviour
	{
		const string TAG = "LevelBasedVisualAttachment: ";
		[Serializable]
		public class Attachments
		{
			public int						_Level;
			public List<GameObject>			_Prefabs = new List<GameObject>(1);
		}

		[SerializeField]
		List<Attachments>		_Attachments = new List<Attachments>();

		/// <summary>
		/// Returns the entry with exactly this level, otherwise the nearest entry below it.
		/// Example: with entries for levels 1, 3 and 5, a request for 4 returns level 3. Among
		/// equal levels the first entry wins.
		/// </summary>
		public List<GameObject> GetAttachementsForLevel(int level)
		{
			int currentDiffrence = int.MaxValue;
			int currentIndex = -1;
			for(int i = 0; i < _Attachments.Count ; ++i) 
			{
				if(_Attachments[i]._Level == level)
				{
					return _Attachments[i]._Prefabs;
				}
				else if(_Attachments[i]._Level < level)
				{
					int difference = level-_Attachments[i]._Level;
					if(difference < currentDiffrence)
					{
						currentDiffrence = difference;
						currentIndex = i;
					}
				}
			}

			if(currentIndex > -1)
			{
				return _Attachments[currentIndex]._Prefabs;
			}
			// Null when every entry is above the requested level; callers treat this as nothing to
			// attach.
			return null;
		}
	 }
	
	/// <summary>
	/// Component for inializing the input level for visual level builder
	/// </summary>
	public class LevelBasedVisualBuilder : MonoBehaviour
	{
		protected class AttachedAttachement
		{
			public GameObject	_Prefab;
			public GameObject	_Attachment;

		}

		const string TAG = "LevelBasedVisualBuilder: ";
		private int		_CurrentVisualLevel;

		private List<LevelBasedVisualAttachment>			_Attachments = new List<LevelBasedVisualAttachment>();
		private List<AttachedAttachement> 					_AttachedVisuals = new List<AttachedAttachement>();

		void Awake()
		{
			this.ReBuildAttachmentsArray();
		}

		/// <summary>
		/// Attach the visuals when the script is activated
		/// </summary>
		void OnEnable()
		{
			this.SetVisualLevelInternal(_CurrentVisualLevel);
		}

		/// <summary>
		/// Detach visual when script is deactivated
		/// </summary>
		void OnDisable()
		{
			// -1 removes every visual unless some entry has a level of -1 or lower.
			// _CurrentVisualLevel is left unchanged so that OnEnable can restore it.
			this.SetVisualLevelInternal(-1);
		}

		/// <summary>
		/// Set the visual level for registered LevelBasedAttachments
		/// </summary>
		/// <param name="level">Level.</param>
		public void SetVisualLevel(int level)
		{
			// Because of this early return, re-applying the same level needs
			// SetVisualLevelInternal.
			if(_CurrentVisualLevel == level)
				return;

			// While disabled, only the level is stored; OnEnable applies it later.
			if(enabled == false)
			{
				_CurrentVisualLevel = level;
				return;
			}

			_CurrentVisualLevel = level;
			this.SetVisualLevelInternal(level);
		}

		/// <summary>
		/// Sets the visual level bypasing the current level value to force the visual level setup (if script was deactivated)
		/// </summary>
		/// <param name="level">Level.</param>
		protected void SetVisualLevelInternal(int level)
		{
			// Reconciles visuals by prefab. Existing instances are reused and moved to their new
			// parent, missing ones are instantiated, and whatever is left in _AttachedVisuals is
			// destroyed.
			List<AttachedAttachement> newSetOfAttachments = new List<AttachedAttachement>();

			// For each attachment set
			foreach(LevelBasedVisualAttachment attachment in _Attachments)
			{
				// We ask for the visuals to attach for the request level
				List<GameObject> attachmentsToAttach = attachment.GetAttachementsForLevel(level);

				// Means that the level is too low, nothing to attach, otherwise we reuse the already existing visuals
				if(attachmentsToAttach == null)
					continue;

				foreach(GameObject prefabToAttach in attachmentsToAttach)
				{
					// flag for recognizing that this visual was not attached yet
					bool shouldInstantiate = true;

					// We check if this visual is already attached
					for(int i = 0 ; i < _AttachedVisuals.Count ; ++i)
					{
						// we found it, simply reParent the visual
						if(_AttachedVisuals[i]._Prefab == prefabToAttach)
						{
							// we reAttach
							AttachedAttachement attachement = _AttachedVisuals[i];
							// The matched instance is removed from _AttachedVisuals below. So a
							// prefab listed twice still gets a second instance.
							attachement._Attachment = this.ReAttach(attachement._Attachment,attachment.transform);
							// add to list of currently attached
							newSetOfAttachments.Add(attachement);

							// remove this attchments from "To be removed" list
							_AttachedVisuals.RemoveAt(i);
							shouldInstantiate = false;
							break;
						}
					}

					// needs to be instantiated
					if(shouldInstantiate)
					{
						AttachedAttachement attachement = new AttachedAttachement();
						attachement._Prefab = prefabToAttach;
						attachement._Attachment = this.CreateAndAttach(prefabToAttach,attachment.transform);
						newSetOfAttachments.Add(attachement);
					}
				}
			}

			// We destroy the remaining attchements in the "to be removed" array
			foreach(AttachedAttachement attachement in _AttachedVisuals)
			{
				// Unity's Destroy is deferred to the end of the frame.
				GameObject.Destroy(attachement._Attachment);
			}

			// the new set of Attached Attachements are now current version in which we are dealing
			_AttachedVisuals = newSetOfAttachments;
		}

		private GameObject ReAttach(GameObject attachement, Transform parent)
		{
			attachement.transform.parent = parent;
			attachement.transform.Reset ();

			return attachement;
		}
		
		private GameObject CreateAndAttach(GameObject prefab, Transform parent)
		{
			GameObject result = MonoBehaviour.Instantiate(prefab) as GameObject;
			result.transform.parent = parent;
			result.transform.Reset ();

			return result;
		}

		void ReBuildAttachmentsArray()
		{
			_Attachments.Clear();
			// Runs only in Awake, so attachments added afterwards are not seen. By default
			// inactive children are skipped.
			_Attachments.AddRange(GetComponentsInChildren<LevelBasedVisualAttachment>());
		}
	}
}
