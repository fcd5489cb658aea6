/*
 * Tests for individual UI widgets, each built from bare GameObjects instead of prefabs. Serialized
 * fields are set through EngineHost.SetField, and EngineHost.Frame advances time so that animated
 * widgets can be checked partway through and at the end. Layout and scroll tests build the rect
 * hierarchy with NewRect and keep their roots inactive until the ScrollRect is wired.
 */
using System.Collections.Generic;
using MELROREN.Effects;
using MELROREN.ExtensionMethods;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class WidgetTests
	{
		public WidgetTests()
		{
			// Resets the engine before every test, because xUnit creates a new instance for each
			// one.
			EngineHost.Reset();
		}

		/// <summary>
		/// Builds a RectTransform whose anchors meet at a single point, so sizeDelta is its real
		/// size; SetParent with false keeps the local values instead of preserving the world
		/// position.
		/// </summary>
		static RectTransform NewRect(string name, Transform parent, Vector2 size, Vector2 anchor, Vector2 pivot)
		{
			var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			rect.SetParent(parent, false);
			rect.anchorMin = rect.anchorMax = anchor;
			rect.pivot = pivot;
			rect.sizeDelta = size;
			return rect;
		}

		[Fact]
		public void HpBarMovesItsFillTowardsTheTargetAtItsSpeed()
		{
			var fill = new GameObject("fill", typeof(RectTransform)).AddComponent<Image>();
			HPBarController bar = new GameObject("hp").AddComponent<HPBarController>();
			EngineHost.SetField(bar, "fillImage", fill);
			// The false argument sets the starting fill directly at 0.5, which gives the animated
			// change below a known origin.
			bar.SetFillAmount(0.5f, false);

			bar.SetFillAmount(0.2f);
			EngineHost.Frame(1f);
			// Moving from 0.5 towards 0.2 for one second reaches 0.4, so the speed is 0.1 per
			// second.
			Assert.Equal(0.4f, fill.fillAmount, 3);
			EngineHost.Frame(5f);
			// Five more seconds would overshoot to 0.0, but the fill stops at its 0.2 target.
			Assert.Equal(0.2f, fill.fillAmount, 3);
		}

		[Fact]
		public void AnimatedBarFillsOverItsDurationAndReportsTheEnd()
		{
			AnimatedBarController bar = new GameObject("bar", typeof(RectTransform)).AddComponent<AnimatedBarController>();
			var completed = new List<float>();
			bar.OnAnimationCompletionEvent += (from, to, duration) => completed.Add(to);

			bar.Animate(0.2f, 0.8f, 2f);
			EngineHost.Frame(1f);
			// After one of two seconds, the value is halfway from 0.2 to 0.8: 0.2 + 0.6 × 0.5 =
			// 0.5.
			Assert.Equal(0.5f, bar.Current, 3);
			Assert.Empty(completed);
			EngineHost.Frame(1f);

			Assert.Equal(0.8f, bar.Current, 3);
			// The completion event fires exactly once, at the end, passing the target value.
			Assert.Equal(new[] { 0.8f }, completed);
		}

		[Fact]
		public void ImageBasedOnKeyShowsTheSpriteOfItsKeyOrNothing()
		{
			ImageBasedOnKey picker = new GameObject("badge", typeof(RectTransform)).AddComponent<ImageBasedOnKey>();
			Sprite gold = new Sprite(), silver = new Sprite();
			// Keys and sprites are parallel arrays, so "gold" at index 1 selects sprites[1], which
			// is gold.
			EngineHost.SetField(picker, "keys", new[] { "silver", "gold" });
			EngineHost.SetField(picker, "sprites", new[] { silver, gold });
			Image image = picker.GetComponent<Image>();

			picker.SetKey("gold");
			Assert.Same(gold, image.sprite);
			Assert.True(image.enabled);
			picker.SetEmpty();
			Assert.False(image.enabled);
		}

		[Fact]
		public void ChildTintersFollowTheirButtonAndToggle()
		{
			var label = new GameObject("label", typeof(RectTransform)).AddComponent<Text>();
			ButtonChildTinter buttonTinter = new GameObject("button", typeof(RectTransform)).AddComponent<ButtonChildTinter>();
			EngineHost.SetField(buttonTinter, "graphicTargets", new[] { new GraphicToTint { target = label, interactableColor = Color.white, nonInteractableColor = Color.black } });
			var toggleObject = new GameObject("toggle", typeof(RectTransform));
			Image toggleImage = toggleObject.AddComponent<Image>();
			ToggleChildTinter toggleTinter = toggleObject.AddComponent<ToggleChildTinter>();
			Sprite on = new Sprite(), off = new Sprite();
			EngineHost.SetField(toggleTinter, "onGraphic", on);
			EngineHost.SetField(toggleTinter, "offGraphic", off);
			// The first frame lets both tinters apply their starting state: an interactable button
			// gives white, and an unchecked toggle gives the off sprite.
			EngineHost.Frame(0.1f);
			Assert.Equal(Color.white, label.color);
			Assert.Same(off, toggleImage.sprite);

			buttonTinter.GetComponent<Button>().interactable = false;
			toggleObject.GetComponent<Toggle>().isOn = true;
			EngineHost.Frame(0.1f);

			Assert.Equal(Color.black, label.color);
			Assert.Same(on, toggleImage.sprite);
		}

		[Fact]
		public void DistributeLayoutGroupSpreadsTheRoomLeftAroundAndBetweenItsChildren()
		{
			RectTransform group = NewRect("row", null, new Vector2(400, 100), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
			DistributeLayoutGroup layout = group.gameObject.AddComponent<DistributeLayoutGroup>();
			var children = new List<RectTransform>();
			for (int i = 0; i < 3; i++)
			{
				RectTransform child = NewRect("card " + i, group, Vector2.zero, Vector2.zero, new Vector2(0.5f, 0.5f));
				child.gameObject.AddComponent<LayoutElement>().preferredWidth = 100;
				children.Add(child);
			}

			// Horizontal input is calculated before the horizontal layout is set, in the same
			// order as Unity's layout pass.
			layout.CalculateLayoutInputHorizontal();
			layout.SetLayoutHorizontal();

			// 400 wide minus three children of 100 leaves 100, which is split into four gaps of
			// 25. With centre pivots and a left anchor, the centres fall at 25+50=75, 175+25=200
			// and 300+25=325.
			Assert.Equal(new[] { 75f, 200f, 325f }, children.ConvertAll(c => c.anchoredPosition.x));
			Assert.Equal(100f, children[0].rect.width);
		}

		[Fact]
		public void ScrollToPositionBringsAChildIntoViewOverItsDuration()
		{
			RectTransform viewport = NewRect("viewport", null, new Vector2(300, 300), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
			// The viewport stays inactive during setup, so the scroller and ScrollRect start only
			// after content and viewport are assigned.
			viewport.gameObject.SetActive(false);
			RectTransform content = NewRect("content", viewport, new Vector2(0, 1000), new Vector2(0, 1), new Vector2(0.5f, 1));
			content.anchorMax = Vector2.one;
			RectTransform item = NewRect("item", content, new Vector2(100, 100), new Vector2(0.5f, 1), new Vector2(0.5f, 1));
			// The item spans 700 to 800 units below the top of the content, well outside the
			// 300-high viewport.
			item.anchoredPosition = new Vector2(0, -700);
			ScrollToPosition scroller = viewport.gameObject.AddComponent<ScrollToPosition>();
			ScrollRect scrollRect = viewport.GetComponent<ScrollRect>();
			scrollRect.content = content;
			scrollRect.viewport = viewport;
			scrollRect.horizontal = false;
			viewport.gameObject.SetActive(true);
			bool finished = false;
			scroller.ScrollAnimationFinishedEvent += () => finished = true;

			scroller.ScrollTo(item);
			EngineHost.Frame(0.5f);
			// Half a second in, the scroll is still running; the second half-second must end it.
			Assert.False(finished);
			EngineHost.Frame(0.5f);

			Assert.True(finished);
			// The viewport is centred on the origin and spans -150 to 150, so the item's bottom
			// edge ends up on the viewport's bottom edge.
			Assert.Equal(-150f, item.GetWorldRect().yMin, 2);
		}

		[Fact]
		public void VerticalRecyclingListFillsOnlyTheRowsInViewAndRefillsThemOnScroll()
		{
			RectTransform viewport = NewRect("viewport", null, new Vector2(200, 300), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
			viewport.gameObject.SetActive(false);
			RectTransform content = NewRect("content", viewport, Vector2.zero, new Vector2(0, 1), new Vector2(0.5f, 1));
			content.anchorMax = Vector2.one;
			RectTransform prefab = NewRect("row", null, new Vector2(200, 100), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
			prefab.gameObject.SetActive(false);
			VerticalRecyclingList list = viewport.gameObject.AddComponent<VerticalRecyclingList>();
			ScrollRect scrollRect = viewport.GetComponent<ScrollRect>();
			scrollRect.content = content;
			scrollRect.viewport = viewport;
			EngineHost.SetField(list, "itemPrefab", prefab.gameObject);
			viewport.gameObject.SetActive(true);
			var filled = new List<int>();

			list.Fill(100, (index, item) => filled.Add(index));

			// Rows are 100 high in a 300-high viewport; six rows are created and filled with
			// indices 0 to 5, not all 100.
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, filled);
			Assert.Equal(6, list.RowInstanceCount);
			filled.Clear();
			list.ScrollPosition = 0.5f;
			// Scrolling halfway refills the same six row instances with a run of six indices near
			// the middle of the 100 items.
			Assert.Equal(new[] { 47, 48, 49, 50, 51, 52 }, filled);
		}
	}
}
