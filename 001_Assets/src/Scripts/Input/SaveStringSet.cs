/*
 * Mirrors a list of unique strings in GameSaveController, with each item under "<base>/<index>"
 * and the count under "<base>/Count". Add and Remove write the whole list back at once, and Load
 * replaces the in-memory list with the saved items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A list of strings with convenient functions for saving and restoring it.
	/// </summary>
	public class SaveStringSet
	{
		private const string TAG = "SaveStringSet: ";

		private string _SaveKeyBase;


		public SaveStringSet(string saveKeyBase)
		{
			_SaveKeyBase = saveKeyBase;
		}

		public bool Contains(string value)
		{
			return _Values.Contains(value);
		}

		public void Add(string value)
		{
			// A duplicate is not added again, but the list is still saved.
			_Values.AddWithoutDuplicate(value);
			Save();
		}

		public void Remove(string value)
		{
			_Values.Remove(value);	// is checked internally if value is part of the set
			Save();
		}

		public void Load()
		{
			int savedItemCount = GameSaveController.Get().GetInt(GetCountSaveKey(), 0);
			_Values.Clear();
			// A saved count of 0 leaves the list empty, and a missing item key reads back as an
			// empty string.
			for(int i=0; i<savedItemCount; i++)
			{
				string item = GameSaveController.Get().GetString(GetSaveKey(i), string.Empty);
				_Values.Add(item);
			}
		}

		protected void Save()
		{
			// When the list shrinks, keys past the new count keep their old values; Load ignores
			// them because it reads only up to the saved count.
			for(int i=0; i<_Values.Count; i++)
			{
				GameSaveController.Get().SetString(GetSaveKey(i), _Values[i]);
			}
			GameSaveController.Get().SetInt(GetCountSaveKey(), _Values.Count);
		}

		private string GetSaveKey(int index)
		{
			return "{0}/{1}".Format_(_SaveKeyBase, index);
		}

		private string GetCountSaveKey()
		{
			return "{0}/Count".Format_(_SaveKeyBase);
		}

		private List<string> _Values = new List<string>();
	}
}
