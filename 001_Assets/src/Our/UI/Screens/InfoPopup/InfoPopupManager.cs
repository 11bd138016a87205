/*
 * Lazily created singleton list of info popups; RegisterInfoPopup ignores duplicates.
 * OpenInfoPopupScreen first closes every open popup, then opens the first registered one whose
 * CanSetData accepts the data. If no popup accepts the data, it logs an error and leaves all
 * popups closed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Knows the info popups of the scene and opens the one that can show the given data.
	/// </summary>
	public class InfoPopupManager
	{
		private const string TAG = "InfoPopupManager: ";

		private static InfoPopupManager _Instance;

		private readonly List<InfoPopup> _InfoPopups = new List<InfoPopup>();

		public static InfoPopupManager Get()
		{
			if (_Instance == null) _Instance = new InfoPopupManager();
			return _Instance;
		}

		public void RegisterInfoPopup(InfoPopup infoPopup)
		{
			if (!_InfoPopups.Contains(infoPopup)) _InfoPopups.Add(infoPopup);
		}

		public void UnregisterInfoPopup(InfoPopup infoPopup)
		{
			_InfoPopups.Remove(infoPopup);
		}

		public void OpenInfoPopupScreen(InfoPopupGuiDataBase.DataBase popupData, RectTransform indicatorRect)
		{
			CloseAllInfoPopups();

			// When several popups accept the same data, registration order decides which one
			// opens.
			for (int i = 0; i < _InfoPopups.Count; i++)
			{
				if (_InfoPopups[i].CanSetData(popupData))
				{
					_InfoPopups[i].OpenScreen(popupData, indicatorRect);
					return;
				}
			}

			Debug.LogError(TAG + "No info popup can show data {0}.".Format_(popupData));
		}

		public void CloseAllInfoPopups()
		{
			for (int i = 0; i < _InfoPopups.Count; i++)
			{
				if (_InfoPopups[i].IsOpenedOrOpening) _InfoPopups[i].CloseScreen();
			}
		}
	}
}
