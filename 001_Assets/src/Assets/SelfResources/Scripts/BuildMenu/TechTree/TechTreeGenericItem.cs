using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Tech tree item set by hand in the tech tree's inspector: a description at a commander level.
	/// </summary>
	public class TechTreeGenericItem : TechTreeItemBase
	{
		private const string TAG = "TechTreeGenericItem: ";

		[Serializable]
		public class ItemData
		{
			/// <summary>
			/// This is the commander level the item is listed under. The manager clamps it into
			/// 1..MaxLevel.
			/// </summary>
			public int _Level = 1;
			public LocalisedString _Description = new LocalisedString();
		}

		public override bool CheckDataValidity(object data)
		{
			return data is ItemData;
		}

		protected override void RebuildGUI()
		{
			SetDescription(((ItemData)Data)._Description);
		}
	}
}
