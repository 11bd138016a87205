/*
 * Opens a UI screen chosen by name at run time and succeeds when that screen reports it has
 * closed. OnEnable resolves the type by reflection, calls its public static Get and opens the
 * returned screen. A missing type or a result that is not a ScreenBase is logged, and the action
 * fails.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Our
{
	public class TutorialActionOpenScreen : TutorialActionBase
	{
		const string TAG = "TutorialActionOpenScreen: ";
		[SerializeField]
		protected string _UIScreenName;

		protected UI.ScreenBase _Screen = null;

		protected override void OnEnable()
		{
			base.OnEnable ();

			// The serialized value is a bare class name: for example "X" becomes "Our.UI.X",
			// because Type.GetType needs the namespace-qualified name.
			_UIScreenName = "Our.UI." + _UIScreenName;

			Type screenType = Type.GetType (_UIScreenName);
			if (screenType == null) 
			{
				ScreenNotFoundWarning();
				SetState(ActionState.Failed);
				return;
			}

			MethodInfo method = screenType.GetMethod ("Get", BindingFlags.Static | BindingFlags.Public);
			UI.ScreenBase screenBase = method.Invoke(null, null) as UI.ScreenBase;
			if (screenBase != null) 
			{
				_Screen = screenBase;
				screenBase._OnScreenClosed += OnScreenClosed;
				screenBase.OpenScreen();
			} 
			else 
			{
				ScreenNotFoundWarning();
				SetState(ActionState.Failed);			
			}
		}

		void OnScreenClosed()
		{
			// Unsubscribes before succeeding, so a later close of the same screen no longer
			// reaches this action.
			_Screen._OnScreenClosed -= OnScreenClosed;
			SetState (ActionState.Succeeded);
		}

		void ScreenNotFoundWarning()
		{
			Debug.LogError(TAG + "Screen of type: " + _UIScreenName + " not found!");
		}
	}
}
