/*
 * Builds the BattleView scene in code and steps it frame by frame for the battle tests. Create
 * lays out an inactive object tree, registering prefabs, array lengths and shared components in a
 * SceneObjects set and filling each component from it. It wires the four battle controllers to the
 * entry point, adds the tutorial and alert objects, and only then activates the root. Load first
 * goes through the regular loader so the scene data is in place, runs one frame, builds the scene
 * and waits for the battle to start. DragCard, RunUntil and Run then drive the battle with
 * 0.1-second frames.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using MELROREN.Battle;
using MELROREN.Battle.Card;
using MELROREN.Controller;
using MELROREN.EndOfBattle;
using MELROREN.Effects;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Tutorial;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Melroren.Tests
{
	/// <summary>
	/// The BattleView scene's objects as the scene holds them: the entry point, one inactive controller with its AI and end
	/// screens per kind of battle, the battle presenter with its table, hand and stack slots under the battle root, the
	/// alerts and the wake lock. Created inactive, then activated, as a loaded scene is.
	/// </summary>
	public class BattleView
	{
		public BattleSceneEntryPoint EntryPoint;
		public BattlePresenter Presenter;
		public BattleControllerCheckpoint Checkpoint;
		public BattleControllerEndurance Endurance;
		public BattleControllerTournament Tournament;
		public BattleControllerTutorial Tutorial;
		/// <summary>
		/// The player's three table slots from left to right, which DragCard aims at by index.
		/// </summary>
		public BattleCardSlot[] PlayerSlots;

		public BattleControllerBase Controller
		{
			// Whichever of the four controllers the entry point made current for the loaded data;
			// null until then, which Load waits out.
			get { return EntryPoint.CurrentBattleController; }
		}

		/// <summary>Loads the scene with the data, as a loader does, creates its objects and runs until its battle has started.</summary>
		public static BattleView Load(ISceneData sceneData)
		{
			RegularLoader.LoadScene("BattleView", sceneData);
			// One frame lets the requested load take place before the objects are built.
			EngineHost.Frame(0.1f);
			var view = Create();
			// Waits, up to the default 120 seconds, for a controller to be chosen and started.
			RunUntil(() => view.Controller != null && view.Controller.IsStarted);
			return view;
		}

		/// <summary>The player drags the hand card onto the table slot: down on the card, moved over the slot, up.</summary>
		public void DragCard(int handIndex, int slot)
		{
			var card = Presenter.GetHandCardPresenter(Controller.Player.Hand[handIndex]);
			// The pointer's raycast hit is placed at the slot's world position, inside the box
			// collider Create gives each slot.
			var pointer = new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { worldPosition = PlayerSlots[slot].transform.position } };
			card.OnPointerDown(pointer);
			card.OnDrag(pointer);
			card.OnPointerUp(pointer);
		}

		public static void RunUntil(Func<bool> condition, float maxSeconds = 120)
		{
			// The condition is checked before every frame, so a condition that is already true
			// runs no frame at all. t grows by 0.1 per frame, and the throw comes once t passes
			// maxSeconds: about 1,200 frames for the default 120, give or take one from float
			// rounding.
			for (float t = 0; !condition(); t += 0.1f)
			{
				if (t > maxSeconds)
					throw new TimeoutException();
				EngineHost.Frame(0.1f);
			}
		}

		public static void Run(float seconds)
		{
			// Seconds become whole 0.1-second frames, rounded: Run(2) runs 20 frames, and
			// Run(0.04) runs none.
			for (int i = (int)Math.Round(seconds * 10); i > 0; i--)
				EngineHost.Frame(0.1f);
		}

		public static BattleView Create()
		{
			var view = new BattleView();
			var root = new GameObject("BattleView");
			// The root stays inactive until every field is set, so no component wakes with fields
			// missing.
			root.SetActive(false);
			var objects = new SceneObjects()
				.Prefab("BattleCardSlot.cardPrefab", typeof(BattleCardPresenter))
				.Prefab("HandCardSlot.cardPrefab", typeof(HandCardPresenter))
				.Prefab("StackCardSlot.cardPrefab", typeof(StackCardPresenter))
				.Prefab("attackEffectPrefab", typeof(AttackEffectPresenter))
				.Prefab("deathEffectPrefab", typeof(ParticleSystem))
				.Length("StackPresenter.cardPresenters", 3).Length("cardParents", 4)
				.Length("TraitIconList.traitPresenters", 0).Length("segments", 10).Length("damageTakenPresenters", 3)
				.Length("frameImages2D", 4).Length("backImages2D", 4).Length("frameImages3D", 4).Length("backImages3D", 4);

			// The trait icons are shared ahead of the components filled below.
			objects.Share(TraitIcons(objects));

			var battleRoot = Child("Battle", root.transform);
			var hand = Child("Hand", battleRoot.transform);
			var table = Child("TableCards", battleRoot.transform);
			var opponentTable = Child("OpponentTableCards", battleRoot.transform);
			var presenter = New<BattlePresenter>("BattlePresenter", root.transform);
			view.PlayerSlots = Slots<BattleCardSlot>(objects, "PlayerSlot", table.transform, 3);
			// side by side, each with the box collider of its prefab on the layer a dragged hand card looks for
			for (int i = 0; i < 3; i++)
			{
				// Gives x = -3, 0 and 3 for slots 0, 1 and 2; with colliders 2 wide, the one-unit
				// gaps keep a single point from hitting two slots.
				view.PlayerSlots[i].transform.localPosition = new Vector3(3 * (i - 1), 0, 0);
				view.PlayerSlots[i].gameObject.layer = LayerMask.NameToLayer("Player Battle Cards Slots");
				view.PlayerSlots[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 3, 0.1f);
			}
			EngineHost.SetField(presenter, "battleRoot", battleRoot);
			// the "time's up" animation ends in its Done state
			var timesUp = Child("TimesUp", presenter.transform);
			EngineHost.SetField(timesUp.AddComponent<Animator>(), "m_State", "Done");
			EngineHost.SetField(presenter, "timesUp", timesUp);
			EngineHost.SetField(presenter, "playerTableCardSlots", view.PlayerSlots);
			EngineHost.SetField(presenter, "opponentTableCardSlots", Slots<BattleCardSlot>(objects, "OpponentSlot", opponentTable.transform, 3));
			EngineHost.SetField(presenter, "handCardSlots", Slots<HandCardSlot>(objects, "HandSlot", hand.transform, 4));
			// Zero vectors, one for each table slot on each side.
			EngineHost.SetField(presenter, "playerDamagePositions", new Vector3[3]);
			EngineHost.SetField(presenter, "opponentDamagePositions", new Vector3[3]);
			// Fill returns the component it filled; the presenter is shared only after that, ready
			// for the controllers built next.
			view.Presenter = (BattlePresenter)objects.Fill(presenter);
			objects.Share(presenter);

			view.Checkpoint = NewController<BattleControllerCheckpoint, AiControllerRegular, RegularEndOfBattlePresenter>(objects, root);
			// the endurance victory screens lead to one used-cards screen beside them
			var usedCards = objects.Add<EnduranceUsedCardsScreenPresenter>("UsedCards", root.transform);
			usedCards.gameObject.SetActive(false);
			// Shared before the endurance controller is built, so its end screens can be filled
			// with it.
			objects.Share(usedCards);
			view.Endurance = NewController<BattleControllerEndurance, AiControllerRegular, EnduranceEndOfBattlePresenter>(objects, root);
			view.Tournament = NewController<BattleControllerTournament, AiControllerTournament, TournamentEndOfBattlePresenter>(objects, root);
			view.Tutorial = NewController<BattleControllerTutorial, AiControllerTutorial, TutorialEndOfBattlePresenter>(objects, root);

			view.EntryPoint = New<BattleSceneEntryPoint>("EntryPoint", root.transform);
			EngineHost.SetField(view.EntryPoint, "checkpointController", view.Checkpoint);
			EngineHost.SetField(view.EntryPoint, "enduranceController", view.Endurance);
			EngineHost.SetField(view.EntryPoint, "tournamentController", view.Tournament);
			EngineHost.SetField(view.EntryPoint, "tutorialController", view.Tutorial);
			// Share returns the set, so the wake lock is added right after the entry point is
			// shared.
			objects.Share(view.EntryPoint).Add<BattleWakeLock>("WakeLock", root.transform);

			var tutorial = New<TutorialPresenter>("TutorialPresenter", root.transform);
			var anchors = new List<RectTransform>();
			// Names ending in Slot get three numbered anchors and the others one, giving eight in
			// this order: battleViewCenter, battleViewPlayer, opponentTableSlot0 to 2,
			// playerTableSlot0 to 2.
			foreach (var anchor in new[] { "battleViewCenter", "battleViewPlayer", "opponentTableSlot", "playerTableSlot" })
			{
				for (int i = 0; i < (anchor.EndsWith("Slot") ? 3 : 1); i++)
					anchors.Add((RectTransform)Child(anchor.EndsWith("Slot") ? anchor + i : anchor, tutorial.transform).transform);
			}
			EngineHost.SetField(tutorial, "anchors", anchors.ToArray());
			objects.Fill(tutorial);

			// Four alert prefabs (pause, card info, trait explanation and generic), the ones the
			// battle tests fetch by type.
			Alerts(objects, root.transform, AlertPrefab<BattlePauseAlert>(objects), AlertPrefab<CardInfoAlert>(objects), AlertPrefab<TraitExplanationAlert>(objects), AlertPrefab<GenericAlert>(objects));

			// The root is activated only now; the flags below are then set on the card each slot
			// holds.
			root.SetActive(true);
			// the card prefab plays its play animation, which tells the tutorials that a card was played
			foreach (var slot in view.PlayerSlots)
				EngineHost.SetField(slot.Card, "performPlayAnimation", true);
			for (int i = 0; i < 3; i++)
				EngineHost.SetField(view.Presenter.GetOpponentTableSlot(i).Card, "performPlayAnimation", true);
			return view;
		}

		// The scene's alert controller with its overlay and the alerts it shows.
		internal static AlertController Alerts(SceneObjects objects, Transform parent, params Alert[] prefabs)
		{
			var gameObject = Child("Alerts", parent);
			// Kept inactive until the controller's fields are filled.
			gameObject.SetActive(false);
			var alerts = gameObject.AddComponent<AlertController>();
			var overlay = Child("Overlay", alerts.transform);
			// The overlay starts hidden, and its Fade animation works on the CanvasGroup added
			// here; AlertTests finds it by the name Overlay and changes its duration.
			overlay.SetActive(false);
			overlay.AddComponent<Canvas>();
			var fade = overlay.AddComponent<UIAnimation>();
			EngineHost.SetField(fade, "key", "Fade");
			EngineHost.SetField(fade, "target", overlay.AddComponent<CanvasGroup>());
			EngineHost.SetField(alerts, "overlay", overlay);
			EngineHost.SetField(alerts, "alertPrefabs", prefabs);
			objects.Fill(alerts);
			gameObject.SetActive(true);
			return alerts;
		}

		/// <summary>
		/// Builds one inactive controller with its AI on the same object, each pointing at the
		/// other, plus an end-of-battle presenter whose child screens all start hidden. The tests'
		/// LeaveThroughEndScreen waits for one of those screens to turn active.
		/// </summary>
		private static T NewController<T, TAi, TEnd>(SceneObjects objects, GameObject root) where T : BattleControllerBase where TAi : AiControllerBase where TEnd : EndOfBattlePresenter
		{
			var gameObject = Child(typeof(T).Name, root.transform);
			gameObject.SetActive(false);
			var controller = gameObject.AddComponent<T>();
			var ai = gameObject.AddComponent<TAi>();
			EngineHost.SetField(ai, "battleController", controller);
			EngineHost.SetField(controller, "aiController", ai);
			// The controller is shared first, ahead of the end-of-battle presenter added after it.
			var endOfBattle = objects.Share(controller).Add<TEnd>(typeof(TEnd).Name, root.transform);
			for (int i = 0; i < endOfBattle.transform.childCount; i++)
				endOfBattle.transform.GetChild(i).gameObject.SetActive(false);
			EngineHost.SetField(controller, "endOfBattlePresenter", endOfBattle);
			objects.Fill(controller);
			return controller;
		}

		// The icon of each trait, with the attack icon of each set of directions and the heal icon of each side.
		internal static TraitIconList TraitIcons(SceneObjects objects)
		{
			var list = objects.Add<TraitIconList>("TraitIcons", objects.PrefabRoot);
			var icons = new List<TraitIconPresenter>();
			foreach (CardProperties.Trait trait in Enum.GetValues(typeof(CardProperties.Trait)))
			{
				// Heal and multiple attack directions get their own icon types in the loop below
				// instead.
				if (trait != CardProperties.Trait.Heal && trait != CardProperties.Trait.MultipleAttackDirections)
					icons.Add(Icon<TraitIconPresenter>(objects, list, trait));
			}
			// sides runs from 1 to 7 as bits. For attack icons, 1 is left, 2 is middle and 4 is
			// right, so 5 means left and right. Heal icons use only 1 to 3, with bit 1 for left
			// and bit 2 for right. That adds 7 attack icons and 3 heal icons to the one icon for
			// each other trait.
			for (int sides = 1; sides < 8; sides++)
			{
				var attack = Icon<AttackIconPresenter>(objects, list, CardProperties.Trait.MultipleAttackDirections);
				EngineHost.SetField(attack, "left", (sides & 1) != 0);
				EngineHost.SetField(attack, "middle", (sides & 2) != 0);
				EngineHost.SetField(attack, "right", (sides & 4) != 0);
				icons.Add(attack);
				if (sides < 4)
				{
					var heal = Icon<HealIconPresenter>(objects, list, CardProperties.Trait.Heal);
					EngineHost.SetField(heal, "left", (sides & 1) != 0);
					EngineHost.SetField(heal, "right", (sides & 2) != 0);
					icons.Add(heal);
				}
			}
			EngineHost.SetField(list, "traitPresenters", icons);
			return list;
		}

		private static T Icon<T>(SceneObjects objects, TraitIconList list, CardProperties.Trait trait) where T : TraitIconPresenter
		{
			// Each icon's object is named after its trait and placed under the list.
			var icon = objects.Add<T>(trait.ToString(), list.transform);
			EngineHost.SetField(icon, "trait", trait);
			return icon;
		}

		// An alert prefab as the scene holds it; before sets fields first.
		internal static T AlertPrefab<T>(SceneObjects objects, System.Action<T> before = null) where T : Alert
		{
			// A null parent leaves the prefab at the top level, and it stays inactive while it is
			// set up.
			var gameObject = Child(typeof(T).Name, null);
			gameObject.SetActive(false);
			var prefab = gameObject.AddComponent<T>();
			if (before != null)
				before(prefab);
			objects.Fill(prefab);
			// a button prefab's label
			foreach (var button in prefab.GetComponentsInChildren<UnityEngine.UI.Button>(true))
				Child("Label", button.transform).AddComponent<TMPro.TextMeshProUGUI>();
			return prefab;
		}

		private static T[] Slots<T>(SceneObjects objects, string name, Transform parent, int count) where T : Component
		{
			var slots = new T[count];
			for (int i = 0; i < count; i++)
				slots[i] = objects.Add<T>(name + i, parent);
			return slots;
		}

		internal static T New<T>(string name, Transform parent) where T : Component
		{
			return Child(name, parent).AddComponent<T>();
		}

		internal static GameObject Child(string name, Transform parent)
		{
			// Every child gets a RectTransform, which the tutorial anchors are cast to; SetParent
			// with false keeps the local position, rotation and scale as they are.
			var gameObject = new GameObject(name, typeof(RectTransform));
			gameObject.transform.SetParent(parent, false);
			return gameObject;
		}
	}
}
