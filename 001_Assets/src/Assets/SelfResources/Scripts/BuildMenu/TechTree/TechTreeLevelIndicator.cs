/*
 * Builds one commander-level row of the tech tree. Initialize writes the level number into the
 * label. AddItem clones item prefabs under the items parent and remembers each clone.
 * UpdateLevelGraphic passes a level on to this row's state switch and to every item added so far.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Our.UI
{
	/// <summary>
	/// One commander level of the tech tree: its number and the items it unlocks.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(TechTreeGraphicStateSwitch))]
	public class TechTreeLevelIndicator : MonoBehaviour
	{
		private const string TAG = "TechTreeLevelIndicator: ";

		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		protected string _LevelLabelComponentID = "level_label";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		protected string _ItemsParentComponentID = "items_parent";

		private List<TechTreeItemBase> _Items = new List<TechTreeItemBase>();

		private NewRequiredComponentsWithID NewComponentsWithID
		{
			get { return gameObject.GetOrAddComponent<NewRequiredComponentsWithID>(); }
		}

		public void Initialize(int level)
		{
			NewComponentsWithID.GetRegisteredComponent<Text>(_LevelLabelComponentID).text = level.ToString();
		}

		public void AddItem(TechTreeItemBase itemPrefab, object data)
		{
			Transform itemsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_ItemsParentComponentID);
			var item = (Instantiate(itemPrefab.gameObject, itemsParent) as GameObject).GetComponent<TechTreeItemBase>();
			// Clones are switched on explicitly because Instantiate copies the prefab's active
			// state.
			item.gameObject.SetActive(true);
			item.SetData(data, true);
			// The item is kept in this list so UpdateLevelGraphic can reach it later. In this
			// class items are only added, never removed.
			_Items.Add(item);
		}

		public void UpdateLevelGraphic(int level)
		{
			GetComponent<TechTreeGraphicStateSwitch>().UpdateGraphic(level);
			_Items.ForEach(i => i.UpdateLevelGraphic(level));
		}
	}
}
