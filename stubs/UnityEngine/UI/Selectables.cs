// Stands in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, InputField): they hold their state; a Toggle's click and isOn run its listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			ColorTint,
			SpriteSwap
		}

		public bool interactable { get; set; } = true;

		public Transition transition { get; set; } = Transition.ColorTint;

		public SpriteState spriteState { get; set; }

		public ColorBlock colors { get; set; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool m_IsOn;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn != value)
				{
					m_IsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// The pressed button is ignored here; Unity's toggle reacts only to the left mouse
			// button.
			if (isActiveAndEnabled && interactable)
			{
				isOn = !isOn;
			}
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
}
