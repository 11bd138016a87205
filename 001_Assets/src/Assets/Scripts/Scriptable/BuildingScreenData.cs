/*
 * Holds building-screen settings as a ScriptableObject asset: the label colors for a positive or
 * negative property change, and the display strings for cover status.
 */
using System;
using UnityEngine;
namespace Our
{
	public class BuildingScreenData : ScriptableObject
	{
		private const string TAG = "BuildingScreenData: ";
		[TooltipAttribute("Color of label indicating positive change of a property.")]
		[SerializeField]
		public Color _PositivePropertyValueChangeColor = Color.green;
		[TooltipAttribute("Color of label indicating negative change of a property.")]
		[SerializeField]
		public Color _NegativePropertyValueChangeColor = Color.red;
		[TooltipAttribute("")]
		[SerializeField]
		public BuildingScreenData.StatusStrings _CoverStatusStrings = new BuildingScreenData.StatusStrings();
		/// <summary>
		/// Serializable, so its two strings are edited inline on the asset.
		/// </summary>
		[Serializable]
		public class StatusStrings
		{
			[SerializeField]
			public string _Standard = "Standard";
			[SerializeField]
			public string _Elite = "Elite";
		}
	}
}
