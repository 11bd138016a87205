/*
 * Scene-wide holder of the popup data for six soldier properties, reached through the static Get
 * while the component exists.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Scene configuration of the info popups opened from the soldier's property buttons.
	/// </summary>
	public class SoldierInfoPopupConfiguration : MonoBehaviour
	{
		private const string TAG = "SoldierInfoPopupConfiguration: ";

		private static SoldierInfoPopupConfiguration _Instance = null;

		public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Health = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();
		public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Damage = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();
		public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Armor = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();
		public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _MovementSpeed = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();
		public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Range = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();
		public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _CommandPoints = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

		public static SoldierInfoPopupConfiguration Get()
		{
			return _Instance;
		}

		protected void Awake()
		{
			// The first instance to wake wins. A later one only logs an error and stays alive
			// without replacing it, so Get keeps returning the first.
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
			}
		}

		protected void OnDestroy()
		{
			// Clears the static reference only when the current instance is destroyed, so
			// destroying a rejected duplicate leaves Get intact.
			if (_Instance == this)
			{
				_Instance = null;
			}
		}
	}
}
