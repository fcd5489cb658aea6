using IXBERO.Localization;
using MELROREN.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class LocalizationTests
	{
		public LocalizationTests()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void ProgressBarShowsItsProgressFormattedFromTheEnglishTable()
		{
			var label = new GameObject("label", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
			ProgressBar bar = new GameObject("bar", typeof(RectTransform)).AddComponent<ProgressBar>();
			EngineHost.SetField(bar, "text", label);

			bar.SetProgress(1500, 2000);

			// The expected text shows both counts with a thousands separator, joined by a slash.
			Assert.Equal("1,500/2,000", label.text);
		}

		[Fact]
		public void TextOfAnInactiveObjectIsWrittenWhenShownOrAtOnceWhenLocalizedOnSetting()
		{
			var hidden = new GameObject("hidden", typeof(RectTransform));
			hidden.SetActive(false);
			var later = new GameObject("later", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
			var atOnce = new GameObject("atOnce", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
			later.transform.SetParent(hidden.transform, false);
			atOnce.transform.SetParent(hidden.transform, false);

			later.SetOriginalText("ok".Key());
			atOnce.SetOriginalText("yes".Key(), localizeOnSetter: true);
			// Under an inactive parent the label keeps no text until it is shown, unless
			// localizeOnSetter asks for the text at once.
			Assert.Null(later.text);
			Assert.Equal("Yes", atOnce.text);

			hidden.SetActive(true);
			Assert.Equal("OK", later.text);
		}
	}
}
