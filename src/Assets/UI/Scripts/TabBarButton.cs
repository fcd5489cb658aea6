/*
 * A tab bar button that reports its clicks to the TabBarController and lets that controller set
 * its look: the active highlight, a text badge and two exclamation badges, each shown or hidden on
 * its own.
 */
#region Using Statements

using IXBERO.Localization;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace MELROREN.UI
{
	/// <summary>
	/// A button of the tab bar: it shows one view, marks the view shown and carries the badges of that view.
	/// </summary>
	public class TabBarButton : MonoBehaviour
	{
		[SerializeField] private ViewController.ViewType type;
		[SerializeField] private Button button;
		[SerializeField] private GameObject activeHighlight;
		[SerializeField] private GameObject badge;
		[SerializeField] private TextMeshProUGUI badgeText;
		[SerializeField] private GameObject exclamationBadge;
		[SerializeField] private GameObject specialExclamationBadge;

		public ViewController.ViewType Type { get { return type; } }

		void Awake()
		{
			button.onClick.AddListener( OnClicked );
		}

		public void OnClicked()
		{
			TabBarController.Instance.OnButtonClicked( this );
		}

		public void SetBadge( bool show, Localization.RawString text )
		{
			// The text is set even when the badge is hidden.
			badge.SetActive( show );
			badgeText.SetOriginalText( text );
		}

		public void SetExclamationBadge( bool show )
		{
			exclamationBadge.SetActive( show );
		}

		public void SetSpecialExclamationBadge( bool show )
		{
			specialExclamationBadge.SetActive( show );
		}

		/// <summary>
		/// Only the highlight changes here; whether the button takes clicks is set by ToggleButton.
		/// </summary>
		public void SetButtonActive( bool active )
		{
			activeHighlight.SetActive( active );
		}

		public void ToggleButton( bool isActive )
		{
			button.interactable = isActive;
		}
	}
}
