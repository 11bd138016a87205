/*
 * Coordinates a tab group. Buttons, pages and tab components registered under three IDs are
 * matched by TabID, and selecting a tab tells each one whether its TabID equals the chosen one.
 * Clicks arrive through each button's _OnClicked. The first registered button is the default when
 * the screen becomes visible, and everything is deselected when it becomes invisible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent( typeof( NewRequiredComponentsWithID ) )]
	public class TabParent : ScreenComponentBase
	{
		const string TAG = "TabParent: ";
		
		[SerializeField]
		[RequiredComponentID( typeof( TabButton ), true )]
		protected string _TabButtonComponentID = "tab_button";
		
		[SerializeField]
		[RequiredComponentID( typeof( TabPage ), true )]
		protected string _TabPageComponentID = "tab_page";
		
		[SerializeField]
		[RequiredComponentID( typeof( TabComponent ), true )]
		protected string _TabComponentComponentID = "tab_component";
		
		private List<TabButton>		_TabButtons;
		private List<TabPage>		_TabPages;
		private List<TabComponent>	_TabComponents;
		
		/// <summary>
		/// The three lists must be filled before any selection call; Awake does this first.
		/// </summary>
		void UpdateComponentsWithID()
		{
			_TabButtons = NewComponentsWithID.GetRegisteredComponents<TabButton>( _TabButtonComponentID );
			_TabPages = NewComponentsWithID.GetRegisteredComponents<TabPage>( _TabPageComponentID );
			_TabComponents = NewComponentsWithID.GetRegisteredComponents<TabComponent>( _TabComponentComponentID );
		}

		public void SelectTab( TabButton tabButton )
		{
			SelectTab( tabButton.TabID );
		}

		/// <summary>
		/// Comparison is by string, so elements sharing a TabID are selected together, and an
		/// unknown ID deselects everything.
		/// </summary>
		public void SelectTab( string tabID )
		{
			_TabButtons.ForEach( ( TabButton button ) => 
			{
				button.SetSelected( button.TabID == tabID );
			});

			_TabPages.ForEach( ( TabPage page ) =>
			{
				page.SetSelected( page.TabID == tabID );
			});

			_TabComponents.ForEach( ( TabComponent component ) =>
			{
				component.SetSelected( component.TabID == tabID );
			});
		}
		
		public void UnselectTabs()
		{
			_TabButtons.ForEach( ( TabButton button ) => 
			{
				button.SetSelected( false );
			});
			
			_TabPages.ForEach( ( TabPage page ) =>
			{
				page.SetSelected( false );
			});
			
			_TabComponents.ForEach( ( TabComponent component ) =>
			{
				component.SetSelected( false );
			});
		}
		
		private TabButton _DefaultTabButton;
		
		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();
			
			// Subscribes to every registered button; OnDestroy removes the same handlers.
			_TabButtons.ForEach( ( TabButton b ) =>
			{
				b._OnClicked += OnTabButtonClicked;
			});

			// The default is simply the first registered button; with none, becoming visible
			// selects nothing.
			if( _TabButtons.Count > 0 )
			{
				_DefaultTabButton = _TabButtons[ 0 ];
			}
		}

		/// <summary>
		/// new hides the base OnDestroy, so it calls it explicitly before unsubscribing from the
		/// buttons.
		/// </summary>
		new protected void OnDestroy()
		{
			base.OnDestroy();

			_TabButtons.ForEach( ( TabButton b ) =>
			{
				b._OnClicked -= OnTabButtonClicked;
			});
		}

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			if( _DefaultTabButton != null )
			{
				SelectTab( _DefaultTabButton );
			}
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			UnselectTabs();
		}

		void OnTabButtonClicked( TabButton tabButton )
		{
			SelectTab( tabButton );
		}
	}
}
