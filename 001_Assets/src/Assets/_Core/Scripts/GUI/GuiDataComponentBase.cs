/*
 * Base for screen components that display one data object. SetData rejects re-entrant calls and,
 * while playing, skips data that is reference-equal to the current object unless forced. It also
 * validates the data, then runs the before hook, assigns, runs the after hook and calls
 * DataChanged. DataChanged rebuilds right away in the editor, after refreshing component
 * references. At runtime it rebuilds only when the parent screen is visible, and
 * OnScreenBecameVisible catches up later.
 */
using UnityEngine;
using System;

namespace Our.UI
{
	public abstract class		GuiDataComponentBase : ScreenComponentBase
	{
		private const string	TAG = "GuiDataComponentBase: ";

		bool					_IsChangingData;

		public object			Data	{ get; private set; }

		protected virtual string	ComponentIDPrefix	{ get { return String.Empty; } }

		public void				SetData(object data, bool forceUpdate)
		{
			// A hook or RebuildGUI that calls SetData while a change is running is refused here.
			if (_IsChangingData == true)
			{
				Debug.LogError(TAG + "Cannot change data while another data change is in progress!");
				return;
			}

			// Compares references, so a mutated object passed again does not rebuild unless
			// forceUpdate is true; in edit mode every call goes through.
			if (Data != data || Application.isPlaying == false || forceUpdate == true)
			{
				try
				{
					_IsChangingData = true;

					if (CheckDataValidity(data) == false)
					{
						Debug.LogError(TAG + "New data ({0}) is not valid and will be ignored!".Format_(data), this.gameObject);
						// Returning inside try still runs finally, so the flag is cleared and Data
						// keeps its old value.
						return;
					}

					OnBeforeDataChange();

					Data = data;

					OnAfterDataChange();

					DataChanged();
				}
				finally
				{
					_IsChangingData = false;
				}
			}
		}

		public void				SetData(object data)
		{
			this.SetData(data, false);
		}

		public void				DataChanged()
		{
			if (Application.isPlaying == false)
			{
				this.UpdateComponentsWithIDReference();
				RebuildGUI();
			}
			else if (this.ParentScreen == null)
			{
				Debug.LogError(TAG + "Not initialized!", this.gameObject);
			}
			else if (this.ParentScreen.IsVisible == true)
			{
				RebuildGUI();
			}
		}

		public virtual bool		CheckDataValidity(object data)
		{
			return true;
		}


		protected abstract void	RebuildGUI();


		protected virtual void	OnBeforeDataChange()
		{ }

		protected virtual void	OnAfterDataChange()
		{ }

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			RebuildGUI();
		}


		protected void	RegisterComponentWithID<ComponentType>(string componentID)
			where ComponentType : Component
		{
			// The subclass prefix is prepended, e.g. prefix "left_" and ID "icon" give
			// "left_icon".
			_ComponentsWithID.RegisterComponent<ComponentType>(ComponentIDPrefix + componentID);
		}

		protected ComponentType	GetRegisteredComponentWithID<ComponentType>(string componentID)
			where ComponentType : Component
		{
			return _ComponentsWithID.GetRegisteredComponent<ComponentType>(ComponentIDPrefix + componentID);
		}
	}
}
