/*
 * Builds the Main scene's objects for tests from SceneObjects and BattleView helpers, setting
 * through EngineHost.SetField the serialized references the components read. Open initialises the
 * shop controller and its card pack discounts on RootController before calling Create. Create
 * builds everything under an inactive root and activates it only at the end. Each view or
 * component gets its explicit references before SceneObjects fills its remaining empty fields. The
 * public fields hand the built controllers back to tests, and the helper methods click territories
 * and generic alert buttons.
 */
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.Tutorial;
using MELROREN.UI;
using MELROREN.UI.Shop;
using MELROREN.UI.WorldMap;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Melroren.Tests
{
	/// <summary>
	/// The Main scene's objects between battles as the scene holds them: the navigation over the campaign (the world map
	/// with its director and the cards of the focused territory, the card pack slots), shop, card collection, card popup
	/// and card pack views, the tab bar, the deck selection, the rarity colours, the alerts and the tutorial overlay.
	/// Created inactive, then activated, as a loaded scene is; the shop shows first.
	/// </summary>
	public class MainView
	{
		/// <summary>
		/// The built components, kept so tests reach the same instances the scene wires together;
		/// Slots is the card pack controller under the campaign view.
		/// </summary>
		public NavigationController Navigation;
		public CampaignViewController Campaign;
		public MapPresenter Map;
		public TutorialPresenter Tutorial;
		public TabBarController TabBar;
		public TabBarButton ShopButton;
		public TabBarButton CollectionButton;
		public ShopViewController Shop;
		public BaseCardCollectionViewController Collection;
		public CardInfoViewController CardInfo;
		public CardPackView CardPack;
		public CardPackController Slots;
		public DeckSelectionController Decks;
		public AlertController Alerts;

		/// <summary>Does what First does for the shop (its items and their discounts), then creates the scene's objects.</summary>
		public static MainView Open()
		{
			// The shop is initialised before it is handed to the discount controller's Init, and
			// both happen before any view that shows them exists.
			RootController.Instance.ShopController.Init();
			RootController.Instance.CardPackDiscountController.Init(RootController.Instance.ShopController);
			return Create();
		}

		public static MainView Create()
		{
			var view = new MainView();
			var root = new GameObject("Main");
			// Kept inactive while parts are added, so no component under it is enabled before its
			// references are set.
			root.SetActive(false);
			// Registers, by field name, the prefab types and the lengths SceneObjects uses when it
			// fills fields: four for each frame and back image set and for slotPresenters, zero
			// for specialIconHandles and tracks.
			var objects = new SceneObjects()
				.Prefab("cardSummaryCardPrefab", typeof(PackCardSummaryPresenter))
				.Prefab("worldmapCardPrefab", typeof(WorldmapCardPresenter))
				.Length("frameImages2D", 4).Length("backImages2D", 4).Length("frameImages3D", 4).Length("backImages3D", 4)
				.Length("slotPresenters", 4).Length("specialIconHandles", 0).Length("tracks", 0);
			objects.Share(BattleView.TraitIcons(objects));
			objects.Add<GlobalUIColors>("Colors", root.transform);

			// Every view is parented under Pages, the transform also given to the navigation
			// controller.
			var pages = BattleView.Child("Pages", root.transform).transform;
			// View runs each set-up lambda before Fill, so the fields set in the lambda are no
			// longer empty when Fill makes parts for the rest.
			view.Campaign = View<CampaignViewController>(objects, pages, campaign =>
			{
				// The slots live under the campaign view and are also kept in Slots, the same
				// instance the campaign controller gets.
				view.Slots = objects.Add<CardPackController>("CardPackSlots", campaign.transform);
				EngineHost.SetField(campaign, "cardPackController", view.Slots);
				view.Map = WorldMap(objects, campaign.transform);
			});
			view.Shop = View<ShopViewController>(objects, pages, shop =>
			{
				// The tile prefab under PrefabRoot carries a ShopItemPresenter and a filled
				// ShopCardPresenter; it becomes the card list's item prefab.
				var tile = objects.Add<ShopItemPresenter>("CardTile", objects.PrefabRoot);
				objects.Fill(tile.gameObject.AddComponent<ShopCardPresenter>());
				var cards = BattleView.New<CardShopItemPresenterList>("Cards", shop.transform);
				EngineHost.SetField(cards, "itemPrefab", tile);
				EngineHost.SetField(shop, "cardList", objects.Fill(cards));
				var packs = BattleView.New<CardPackShopItemPresenterList>("CardPacks", shop.transform);
				// The pack list and the shop each get their own ScrollToPosition, each built over
				// a ScrollRect that has a viewport and content.
				EngineHost.SetField(packs, "scrollToPosition", ScrollView("PackScroll", packs.transform));
				EngineHost.SetField(shop, "cardPackList", objects.Fill(packs));
				EngineHost.SetField(shop, "scrollToPosition", ScrollView("ShopScroll", shop.transform));
			});
			view.Collection = View<BaseCardCollectionViewController>(objects, pages, collection =>
			{
				var card = objects.Add<CollectionCardPresenter>("CollectionCard", objects.PrefabRoot);
				// Passing true lets the search include inactive children; the Animation found gets
				// a new, empty AnimationClip rather than none.
				card.GetComponentInChildren<Animation>(true).clip = new AnimationClip();
				EngineHost.SetField(collection, "cardPrefab", card);
				var preview = BattleView.New<PreviewCard>("Preview", collection.transform);
				// The preview and the collection refer to each other: the preview gets the
				// collection view, and the collection gets the preview's GameObject as
				// previewRoot.
				EngineHost.SetField(preview, "collectionView", collection);
				EngineHost.SetField(collection, "previewRoot", preview.gameObject);
			});
			view.CardInfo = View<CardInfoViewController>(objects, pages, cardInfo =>
				EngineHost.SetField(cardInfo, "cardPresenter", objects.Fill(BattleView.New<CardAtLevelPresenter>("Card", cardInfo.transform))));
			view.CardPack = View<CardPackView>(objects, pages, cardPack =>
				EngineHost.SetField(cardPack, "cardPrefab", objects.Add<PackCardPresenter>("PackCard", objects.PrefabRoot)));

			// The navigation holds the five pages in this order, with Shop as the initial view.
			view.Navigation = BattleView.New<NavigationController>("Navigation", root.transform);
			EngineHost.SetField(view.Navigation, "views", new List<ViewController> { view.Campaign, view.Shop, view.Collection, view.CardInfo, view.CardPack });
			EngineHost.SetField(view.Navigation, "initialView", ViewController.ViewType.Shop);
			EngineHost.SetField(view.Navigation, "pages", pages);

			// Four tab buttons, one per view type; only shop and collection are kept on MainView,
			// and the tutorial's badges go under those two. The tab bar lists them as campaign,
			// shop, collection, tournament, not in the order they are created.
			view.ShopButton = TabButton(objects, root.transform, ViewController.ViewType.Shop);
			view.CollectionButton = TabButton(objects, root.transform, ViewController.ViewType.CardCollection);
			var campaignButton = TabButton(objects, root.transform, ViewController.ViewType.Campaign);
			var tournamentButton = TabButton(objects, root.transform, ViewController.ViewType.Tournament);
			view.TabBar = BattleView.New<TabBarController>("TabBar", root.transform);
			EngineHost.SetField(view.TabBar, "navigationController", view.Navigation);
			EngineHost.SetField(view.TabBar, "tabButtons", new List<TabBarButton> { campaignButton, view.ShopButton, view.CollectionButton, tournamentButton });
			EngineHost.SetField(view.TabBar, "storeButton", view.ShopButton);
			EngineHost.SetField(view.TabBar, "cardsButton", view.CollectionButton);
			EngineHost.SetField(view.TabBar, "campaignButton", campaignButton);
			EngineHost.SetField(view.TabBar, "tournamentButton", tournamentButton);
			objects.Fill(view.TabBar);

			view.Decks = objects.Add<DeckSelectionController>("DeckSelection", root.transform);

			// Eleven alert prefabs: generic, buy card pack and cards in battleground get extra
			// parts from the helpers below, the rest are plain BattleView alert prefabs.
			view.Alerts = BattleView.Alerts(objects, root.transform, GenericAlertPrefab(objects),
				BuyCardPackAlertPrefab(objects), BattleView.AlertPrefab<BusyWaitingAlert>(objects),
				BattleView.AlertPrefab<PurchaseCardAlert>(objects), BattleView.AlertPrefab<OpenPackAlert>(objects),
				BattleView.AlertPrefab<LevelupAlert>(objects), BattleView.AlertPrefab<CheckpointAlert>(objects),
				CardsInBattlegroundAlertPrefab(objects), BattleView.AlertPrefab<RatingRequestAlert>(objects),
				BattleView.AlertPrefab<RatingAnswerYesAlert>(objects), BattleView.AlertPrefab<RatingAnswerNoAlert>(objects));

			view.Tutorial = BattleView.New<TutorialPresenter>("Tutorial", root.transform);
			var anchors = new List<RectTransform>();
			// Seven anchors under the tutorial: four card pack slots, two tab button pointers and
			// the battleground cards.
			foreach (var anchor in new[] { "cardPackSlot0", "cardPackSlot1", "cardPackSlot2", "cardPackSlot3", "storeButtonPointer", "cardCollectionButtonPointer", "uniqueBattlegroundCards" })
			{
				anchors.Add((RectTransform)BattleView.Child(anchor, view.Tutorial.transform).transform);
				// Each anchor sits 100 units right of the one before, using the count after
				// adding: the first at x 100, the seventh at x 700, so no two share a position.
				anchors[anchors.Count - 1].localPosition = new Vector3(100 * anchors.Count, 0, 0);
			}
			EngineHost.SetField(view.Tutorial, "anchors", anchors.ToArray());
			// The badges are children of the shop and collection tab buttons, in that order.
			EngineHost.SetField(view.Tutorial, "badges", new[] { BattleView.Child("storeButtonBadge", view.ShopButton.transform), BattleView.Child("cardCollectionButtonBadge", view.CollectionButton.transform) });
			objects.Fill(view.Tutorial);

			// Activation comes last, once every reference and filled field is in place.
			root.SetActive(true);
			return view;
		}

		public TerritoryPresenter Territory(int index)
		{
			return Map.GetTerritoryPresenter(index);
		}

		public void Click(TerritoryPresenter territory)
		{
			// The event data is built with a null EventSystem, and OnPointerClick is called
			// directly, not reached through Unity's raycasting.
			territory.OnPointerClick(new PointerEventData(null));
		}

		/// <summary>The alert of the type that shows, or null.</summary>
		public T ShownAlert<T>() where T : Alert
		{
			// IsAlertShowing is checked first, so an alert that exists but is not showing gives
			// null; GetAlert's result is then cast to T.
			return Alerts.IsAlertShowing<T>() ? (T)Alerts.GetAlert<T>() : null;
		}

		/// <summary>Clicks the shown generic alert's button of the given index (0: ok or yes, 1: no).</summary>
		public void ClickGenericAlertButton(int index)
		{
			ClickGenericAlertButton(Alerts, index);
		}

		/// <summary>
		/// Static, so code that holds only an AlertController, and no MainView, can click the same
		/// way.
		/// </summary>
		internal static void ClickGenericAlertButton(AlertController alerts, int index)
		{
			var buttons = alerts.GetAlert<GenericAlert>().GetComponentsInChildren<Button>();
			// Only buttons whose parent is named buttonContainer count, so other buttons in the
			// alert do not shift the index; an index past those found throws
			// ArgumentOutOfRangeException from the list indexer.
			new List<Button>(buttons).FindAll(b => b.transform.parent.name == "buttonContainer")[index].onClick.Invoke();
		}

		// A view of the pager, with the parts the scene gives it beyond those made for each empty field.
		private static T View<T>(SceneObjects objects, Transform pages, System.Action<T> setUp) where T : ViewController
		{
			var view = BattleView.New<T>(typeof(T).Name, pages);
			if (setUp != null)
			{
				setUp(view);
			}
			// Runs after setUp, which may be null, so setUp's references are already set when Fill
			// makes parts for the fields still empty.
			objects.Fill(view);
			return view;
		}

		// The world map, its director and the cards of the focused territory, with the map's territory and checkpoint prefabs.
		private static MapPresenter WorldMap(SceneObjects objects, Transform parent)
		{
			// Add already gives the prefabs their pathPrefab and playerCoin children; the
			// territory and checkpoint each get a RectTransform, the path image a new Sprite and
			// the coin a CanvasGroup.
			var territory = objects.Add<TerritoryPresenter>("Territory", objects.PrefabRoot);
			territory.gameObject.AddComponent<RectTransform>();
			territory.transform.Find("pathPrefab").GetComponent<Image>().sprite = new Sprite();
			var checkpoint = objects.Add<CheckpointPresenter>("Checkpoint", objects.PrefabRoot);
			checkpoint.gameObject.AddComponent<RectTransform>();
			checkpoint.transform.Find("playerCoin").gameObject.AddComponent<CanvasGroup>();

			// Director, territory cards and map share one GameObject; the director and map refer
			// to each other, and both links are set before Fill.
			var mapRoot = BattleView.Child("Map", parent);
			var director = mapRoot.AddComponent<MapViewDirector>();
			var cards = mapRoot.AddComponent<CardsInTerritoryPresenter>();
			var map = mapRoot.AddComponent<MapPresenter>();
			EngineHost.SetField(director, "mapPresenter", map);
			EngineHost.SetField(director, "cardsInTerritoryPresenter", cards);
			EngineHost.SetField(map, "mapViewDirector", director);
			EngineHost.SetField(map, "territoryPrefab", territory);
			EngineHost.SetField(map, "checkpointPrefab", checkpoint);
			objects.Fill(map);
			objects.Fill(cards);
			return map;
		}

		// The generic alert with its button prefab.
		internal static GenericAlert GenericAlertPrefab(SceneObjects objects)
		{
			// The button prefab gets a Label child with a TextMeshProUGUI; buttonPrefab is set
			// before Fill, and Fill's result is cast back to GenericAlert.
			var genericAlert = BattleView.AlertPrefab<GenericAlert>(objects);
			var button = objects.Add<Button>("Button", objects.PrefabRoot);
			BattleView.Child("Label", button.transform).AddComponent<TextMeshProUGUI>();
			EngineHost.SetField(genericAlert, "buttonPrefab", button);
			return (GenericAlert)objects.Fill(genericAlert);
		}

		// The pack preview with the prefab of the cards it shows.
		private static BuyCardPackAlert BuyCardPackAlertPrefab(SceneObjects objects)
		{
			// The set-up action gives the alert a CardAtLevelPresenter prefab, with a
			// RectTransform added, as cardPresenterPrefab.
			return BattleView.AlertPrefab<BuyCardPackAlert>(objects, alert =>
			{
				var card = objects.Add<CardAtLevelPresenter>("PreviewCard", objects.PrefabRoot);
				card.gameObject.AddComponent<RectTransform>();
				EngineHost.SetField(alert, "cardPresenterPrefab", card);
			});
		}

		// The battleground's cards scroll in the alert's view.
		private static CardsInBattlegroundAlert CardsInBattlegroundAlertPrefab(SceneObjects objects)
		{
			var alert = BattleView.AlertPrefab<CardsInBattlegroundAlert>(objects);
			// The viewport is the scroll rect's own transform and the content is the alert's
			// cardsParent child; the casts throw InvalidCastException if either is not a
			// RectTransform.
			var scrollRect = alert.transform.Find("scrollRect").GetComponent<ScrollRect>();
			scrollRect.viewport = (RectTransform)scrollRect.transform;
			scrollRect.content = (RectTransform)alert.transform.Find("cardsParent");
			return alert;
		}

		// A scroll view: its viewport holds the content it scrolls.
		private static ScrollToPosition ScrollView(string name, Transform parent)
		{
			// Content is a child of Viewport, which is a child of the ScrollRect; the returned
			// ScrollToPosition sits on the ScrollRect's object.
			var scrollRect = BattleView.New<ScrollRect>(name, parent);
			scrollRect.viewport = (RectTransform)BattleView.Child("Viewport", scrollRect.transform).transform;
			scrollRect.content = (RectTransform)BattleView.Child("Content", scrollRect.viewport).transform;
			return scrollRect.gameObject.AddComponent<ScrollToPosition>();
		}

		private static TabBarButton TabButton(SceneObjects objects, Transform parent, ViewController.ViewType type)
		{
			// Named from the view type, for example ViewType.Shop gives ShopButton; type is set
			// before Fill.
			var button = BattleView.New<TabBarButton>(type + "Button", parent);
			EngineHost.SetField(button, "type", type);
			return (TabBarButton)objects.Fill(button);
		}
	}
}
