/*
 * Keeps a GameObject's text display in step with the current localization culture. A nested
 * wrapper hides which of four text components (UI Text, TextMesh, TextMeshProUGUI, TextMeshPro) is
 * present, and it exchanges alignment as a TextMeshPro value. Awake builds the wrapper, records
 * the starting alignment and subscribes to culture changes. OnEnable, culture changes and SetText
 * all end in Apply, which writes the translated raw string and mirrors horizontal alignment for
 * right-to-left cultures. The static SetOriginalText overloads find or add the localizer on a
 * GameObject and hand it a new string.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace IXBERO.Localization
{
	/// <summary>
	/// This script replaces the text of a Text Mesh. It can auto-translate text.
	/// </summary>

	public class TextLocalizer : MonoBehaviour
	{
		/// <summary>
		/// Reads take the first component found in the order TMP UGUI, TMP, UI Text, TextMesh.
		/// Writes go to every component present, so if two coexist both receive the same text and
		/// alignment.
		/// </summary>
		private class SomeTextComponent
		{
			Text unityUITextComponent;
			TextMesh textMeshComponent;
			TextMeshProUGUI tmpUITextComponent;
			TextMeshPro tmpTextMeshComponent;
	
			public static SomeTextComponent GetFrom (GameObject gameObject)
			{
				var stc = new SomeTextComponent {
					unityUITextComponent = gameObject.GetComponent<Text> (),
					textMeshComponent = gameObject.GetComponent<TextMesh> (),
					tmpUITextComponent = gameObject.GetComponent<TextMeshProUGUI> (),
					tmpTextMeshComponent = gameObject.GetComponent<TextMeshPro> ()
				};

				// A GameObject with none of the four components is logged but still gets a
				// wrapper. Its getters then return an empty string and Center, and its setters do
				// nothing.
				if (stc.unityUITextComponent == null && stc.textMeshComponent == null && stc.tmpUITextComponent == null && stc.tmpTextMeshComponent == null) {
					Debug.LogErrorFormat (gameObject,
						"IXBERO Localization: SomeTextComponent for GameObject {0} has neither a Text nor a TextMesh component",
						gameObject.name
					);
				}

				return stc;
			}

			public string text {
				get {
					if (tmpUITextComponent != null) {
						return tmpUITextComponent.text;
					} else if (tmpTextMeshComponent != null) {
						return tmpTextMeshComponent.text;
					} else if (unityUITextComponent != null) {
						return unityUITextComponent.text;
					} else if (textMeshComponent != null) {
						return textMeshComponent.text;
					} else {
						return string.Empty;
					}
				}

				set {
					if (tmpUITextComponent != null) {
						tmpUITextComponent.text = value;
					}

					if (tmpTextMeshComponent != null) {
						tmpTextMeshComponent.text = value;
					}

					if (unityUITextComponent != null) {
						unityUITextComponent.text = value;
					}

					if (textMeshComponent != null) {
						textMeshComponent.text = value;
					}
				}
			}

			/// <summary>
			/// Legacy alignments are converted on read; for example, a UI Text at MiddleLeft reads
			/// as Left, and a TextMesh at Right reads as Right.
			/// </summary>
			public TextAlignmentOptions alignment {
				get {
					if (tmpUITextComponent != null) {
						return tmpUITextComponent.alignment;
					} else if (tmpTextMeshComponent != null) {
						return tmpTextMeshComponent.alignment;
					} else if (unityUITextComponent != null) {
						return mapTextToTextMeshProAlignment (unityUITextComponent.alignment);
					} else if (textMeshComponent != null) {
						return mapMeshToTextMeshProAlignment (textMeshComponent.alignment);
					} else {
						return TextAlignmentOptions.Center;
					}
				}
				set {
					if (tmpUITextComponent != null) {
						tmpUITextComponent.alignment = value;
					}

					if (tmpTextMeshComponent != null) {
						tmpTextMeshComponent.alignment = value;
					}

					if (unityUITextComponent != null) {
						// Vertical detail that UI Text cannot express is lost here, so
						// BaselineLeft is written as MiddleLeft.
						unityUITextComponent.alignment = mapTextMeshProToTextAlignment (value);
					}

					if (textMeshComponent != null) {
						// TextMesh keeps only the horizontal column, so TopLeft, Left and
						// BottomLeft all become Left.
						textMeshComponent.alignment = mapTextMeshProToMeshAlignment (value);
					}
				}
			}


			TextAnchor mapMeshToTextAlignment(TextAlignment meshAlignment) {
				switch(meshAlignment) {
				case TextAlignment.Left:
					return TextAnchor.MiddleLeft;
				case TextAlignment.Center:
					return TextAnchor.MiddleCenter;
				case TextAlignment.Right:
					return TextAnchor.MiddleRight;
				default:
					return TextAnchor.MiddleCenter;
				}
			}

			/// <summary>
			/// Keeps the row (top, middle, bottom) and the column. Justified variants fall into the
			/// centre column, and baseline, midline and capline fold into the middle row; for
			/// example, TopJustified becomes UpperCenter. Any value not listed falls back to
			/// MiddleCenter.
			/// </summary>
			TextAnchor mapTextMeshProToTextAlignment(TextAlignmentOptions tmpAlignment) {
				switch(tmpAlignment) {
				case TextAlignmentOptions.TopLeft:
					return TextAnchor.UpperLeft;

				case TextAlignmentOptions.Top:
				case TextAlignmentOptions.TopJustified:
					return TextAnchor.UpperCenter;

				case TextAlignmentOptions.TopRight:
					return TextAnchor.UpperRight;

				case TextAlignmentOptions.Left:
				case TextAlignmentOptions.BaselineLeft:
				case TextAlignmentOptions.MidlineLeft:
				case TextAlignmentOptions.CaplineLeft:
					return TextAnchor.MiddleLeft;

				case TextAlignmentOptions.Center:
				case TextAlignmentOptions.Justified:
				case TextAlignmentOptions.Baseline:
				case TextAlignmentOptions.BaselineJustified:
				case TextAlignmentOptions.Midline:
				case TextAlignmentOptions.MidlineJustified:
				case TextAlignmentOptions.Capline:
				case TextAlignmentOptions.CaplineJustified:
					return TextAnchor.MiddleCenter;

				case TextAlignmentOptions.Right:
				case TextAlignmentOptions.BaselineRight:
				case TextAlignmentOptions.MidlineRight:
				case TextAlignmentOptions.CaplineRight:
					return TextAnchor.MiddleRight;

				case TextAlignmentOptions.BottomLeft:
					return TextAnchor.LowerLeft;

				case TextAlignmentOptions.Bottom:
				case TextAlignmentOptions.BottomJustified:
					return TextAnchor.LowerCenter;

				case TextAlignmentOptions.BottomRight:
					return TextAnchor.LowerRight;

				default:
					return TextAnchor.MiddleCenter;
				}
			}

			TextAlignment mapTextToMeshAlignment(TextAnchor textAnchor) {
				switch(textAnchor) {
				case TextAnchor.LowerLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.UpperLeft:
					return TextAlignment.Left;
				case TextAnchor.LowerCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.UpperCenter:
					return TextAlignment.Center;
				case TextAnchor.LowerRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.UpperRight:
					return TextAlignment.Right;
				default:
					return TextAlignment.Center;
				}
			}
			/// <summary>
			/// Drops the row entirely and keeps only left, centre or right; unlisted values become
			/// Center.
			/// </summary>
			TextAlignment mapTextMeshProToMeshAlignment(TextAlignmentOptions textAnchor) {
				switch(textAnchor) {
				case TextAlignmentOptions.TopLeft:
				case TextAlignmentOptions.Left:
				case TextAlignmentOptions.BottomLeft:
				case TextAlignmentOptions.BaselineLeft:
				case TextAlignmentOptions.MidlineLeft:
				case TextAlignmentOptions.CaplineLeft:
					return TextAlignment.Left;
				case TextAlignmentOptions.Top:
				case TextAlignmentOptions.TopJustified:
				case TextAlignmentOptions.Center:
				case TextAlignmentOptions.Justified:
				case TextAlignmentOptions.Bottom:
				case TextAlignmentOptions.BottomJustified:
				case TextAlignmentOptions.Baseline:
				case TextAlignmentOptions.BaselineJustified:
				case TextAlignmentOptions.Midline:
				case TextAlignmentOptions.MidlineJustified:
				case TextAlignmentOptions.Capline:
				case TextAlignmentOptions.CaplineJustified:
					return TextAlignment.Center;
				case TextAlignmentOptions.TopRight:
				case TextAlignmentOptions.Right:
				case TextAlignmentOptions.BottomRight:
				case TextAlignmentOptions.BaselineRight:
				case TextAlignmentOptions.MidlineRight:
				case TextAlignmentOptions.CaplineRight:
					return TextAlignment.Right;
				default:
					return TextAlignment.Center;
				}
			}

			/// <summary>
			/// Covers all nine anchors one to one, so a plain anchor survives a round trip through
			/// the reverse map above, for example UpperLeft to TopLeft to UpperLeft.
			/// </summary>
			TextAlignmentOptions mapTextToTextMeshProAlignment(TextAnchor textAnchor) {
				switch(textAnchor) {
				case TextAnchor.UpperLeft:
					return TextAlignmentOptions.TopLeft;
				case TextAnchor.MiddleLeft:
					return TextAlignmentOptions.Left;
				case TextAnchor.LowerLeft:
					return TextAlignmentOptions.BottomLeft;
				case TextAnchor.UpperCenter:
					return TextAlignmentOptions.Top;
				case TextAnchor.MiddleCenter:
					return TextAlignmentOptions.Center;
				case TextAnchor.LowerCenter:
					return TextAlignmentOptions.Bottom;
				case TextAnchor.UpperRight:
					return TextAlignmentOptions.TopRight;
				case TextAnchor.MiddleRight:
					return TextAlignmentOptions.Right;
				case TextAnchor.LowerRight:
					return TextAlignmentOptions.BottomRight;
				default:
					return TextAlignmentOptions.Center;
				}
			}

			/// <summary>
			/// A TextMesh has no vertical anchor, so its alignment is read as the middle row of the
			/// matching column.
			/// </summary>
			TextAlignmentOptions mapMeshToTextMeshProAlignment(TextAlignment meshAlignment) {
				switch(meshAlignment) {
				case TextAlignment.Left:
					return TextAlignmentOptions.Left;
				case TextAlignment.Center:
					return TextAlignmentOptions.Center;
				case TextAlignment.Right:
					return TextAlignmentOptions.Right;
				default:
					return TextAlignmentOptions.Center;
				}
			}
		}

		/// <summary>
		/// Stays null until Initialize runs; Apply returns early while it is null.
		/// </summary>
		TextLocalizer.SomeTextComponent textComponent;
		/// <summary>
		/// The raw string Apply translates. While it is null, Apply leaves whatever text the
		/// component already shows.
		/// </summary>
		Localization.RawString originalText;
		/// <summary>
		/// Nullable so that only the first captured alignment is kept. Every right-to-left flip is
		/// worked out from this unflipped value.
		/// </summary>
		TMPro.TextAlignmentOptions?  originalAlignment;

		/// <summary>
		///  send key of text from inspector to work with farsi font but with english language
		/// </summary>
		[SerializeField] private string textLocalizerLocalizationKey = string.Empty;

		/// <summary>
		/// When false, Apply does not touch the text even if a raw string is stored.
		/// </summary>
		[SerializeField] protected bool shouldTranslate = true;
		[SerializeField] protected bool shouldAdjustAlignment = true;

		// ------------------------------------------------------------------------


		protected virtual void Awake ()
		{
			// Runs before OnEnable's Apply, so the wrapper and base alignment exist by the first
			// apply.
			Initialize ();

			// The event keeps a reference to this component until OnDestroy removes the handler.
			Localization.CurrentCultureChangedEvent += OnCurrentCultureChanged;
		}

		private void Initialize ()
		{
			textComponent = SomeTextComponent.GetFrom (gameObject);

			// The inspector key is used only when no raw string has been set yet. With an empty
			// key the field stays null and the authored text is kept.
			if (originalText == null) {
				originalText = (!string.IsNullOrEmpty(textLocalizerLocalizationKey) ? Localization.Key(textLocalizerLocalizationKey) : null);
			}
			// Captured once, before any flip has been applied, so it records the alignment as
			// authored.
			if (!originalAlignment.HasValue) {
				originalAlignment = textComponent.alignment;
			}
		}

		protected virtual void OnEnable ()
		{
			// Apply ignores calls while the component is disabled, so re-applying on enable picks
			// up any culture change missed in the meantime.
			Apply ();
		}

		protected virtual void OnCurrentCultureChanged (Localization.Culture culture)
		{
			Apply ();
		}

		protected virtual void OnDestroy ()
		{
			Localization.CurrentCultureChangedEvent -= OnCurrentCultureChanged;
		}

		/// <summary>
		/// The component-typed overloads only forward to the GameObject version.
		/// </summary>
		public static void SetOriginalText (TextMesh textMeshComponent, Localization.RawString originalText, bool translate = true, bool adjustAlignment = true)
		{
			SetOriginalText (textMeshComponent.gameObject, originalText, translate, adjustAlignment);
		}

		public static void SetOriginalText (UnityEngine.UI.Text textComponent, Localization.RawString originalText, bool translate = true, bool adjustAlignment = true)
		{
			SetOriginalText (textComponent.gameObject, originalText, translate, adjustAlignment);
		}

		public static void SetOriginalText (TMPro.TextMeshProUGUI textComponent, Localization.RawString originalText, bool translate = true, bool adjustAlignment = true)
		{
			SetOriginalText (textComponent.gameObject, originalText, translate, adjustAlignment);
		}


		public static void SetOriginalText (GameObject gameObjectWithText, Localization.RawString originalText, bool translate = true, bool adjustAlignment = true)
		{
			// Reuses an existing localizer so repeated calls on one GameObject do not stack
			// components.
			var localizer = gameObjectWithText.GetComponent<TextLocalizer> ();
			if (localizer == null) {
				localizer = gameObjectWithText.AddComponent<TextLocalizer> ();
			}
			localizer.SetText(originalText, translate, adjustAlignment);
		}

		/// <summary>
		/// Overwrites the stored raw string and flags. Because the field is then non-null,
		/// Initialize will not later replace it with the inspector key.
		/// </summary>
		public void SetText (Localization.RawString text, bool translate = true, bool adjustAlignment = true) {
			originalText = text;
			shouldTranslate = translate;
			shouldAdjustAlignment = adjustAlignment;

			Apply ();
		}

		public virtual void Apply ()
		{
			// The early return still leaves the fields just set by SetText in place, so they take
			// effect on the next OnEnable or culture change.
			if (!enabled || textComponent == null) {
				return;
			}

			if (shouldTranslate && originalText != null) {
				textComponent.text = originalText.Translate ();
			}

			if (shouldAdjustAlignment) {
				// The flip decision comes only from the current culture's right-to-left flag, not
				// from the text itself.
				bool flipped = Localization.CurrentCulture.Info.TextInfo.IsRightToLeft;

				if (flipped) {
					// Always derived from the stored original, so repeated applies do not toggle.
					// An authored Left gives Right on every apply under a right-to-left culture
					// and goes back to Left when the culture returns to left-to-right.
					textComponent.alignment = HorizontallySwapTextAnchor (originalAlignment.Value);
				} else {
					textComponent.alignment = originalAlignment.Value;
				}
			}
		}
		
		/// <summary>
		/// Swaps left and right within the same row. Centred, justified and other values are
		/// returned unchanged.
		/// </summary>
		TMPro.TextAlignmentOptions HorizontallySwapTextAnchor (TMPro.TextAlignmentOptions alignment)
		{
			switch (alignment) {
			case TMPro.TextAlignmentOptions.TopLeft:
				return TMPro.TextAlignmentOptions.TopRight;
			case TMPro.TextAlignmentOptions.Left:
				return TMPro.TextAlignmentOptions.Right;
			case TMPro.TextAlignmentOptions.BottomLeft:
				return TMPro.TextAlignmentOptions.BottomRight;
			case TMPro.TextAlignmentOptions.BaselineLeft:
				return TMPro.TextAlignmentOptions.BaselineRight;
			case TMPro.TextAlignmentOptions.MidlineLeft:
				return TMPro.TextAlignmentOptions.MidlineRight;
			case TMPro.TextAlignmentOptions.CaplineLeft:
				return TMPro.TextAlignmentOptions.CaplineRight;
			case TMPro.TextAlignmentOptions.TopRight:
				return TMPro.TextAlignmentOptions.TopLeft;
			case TMPro.TextAlignmentOptions.Right:
				return TMPro.TextAlignmentOptions.Left;
			case TMPro.TextAlignmentOptions.BottomRight:
				return TMPro.TextAlignmentOptions.BottomLeft;
			case TMPro.TextAlignmentOptions.BaselineRight:
				return TMPro.TextAlignmentOptions.BaselineLeft;
			case TMPro.TextAlignmentOptions.MidlineRight:
				return TMPro.TextAlignmentOptions.MidlineLeft;
			case TMPro.TextAlignmentOptions.CaplineRight:
				return TMPro.TextAlignmentOptions.CaplineLeft;
			default:
				return alignment;
			}
		}
	}
}
