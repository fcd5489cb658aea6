using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.Tutorial;
using MELROREN.UI;
using MELROREN.UI.WorldMap;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Melroren.Tests
{
	/// <summary>
	/// The Main scene's world map as the scene holds it: the map presenter with its territory and checkpoint prefabs, the
	/// director, the cards of the focused territory, the alerts and the tutorial overlay. Created inactive, then activated,
	/// as a loaded scene is.
	/// </summary>
	public class MainScene
	{
		public MapPresenter Map;
		public AlertController Alerts;
		public TutorialPresenter Tutorial;
		public GameObject Root;

		public static MainScene Create()
		{
			var scene = new MainScene();
			var root = scene.Root = new GameObject("Main");
			root.SetActive(false);
			var objects = new SceneObjects()
				.Prefab("worldmapCardPrefab", typeof(WorldmapCardPresenter))
				.Length("frameImages2D", 4).Length("backImages2D", 4).Length("frameImages3D", 4).Length("backImages3D", 4)
				.Length("TraitIconController.specialIconHandles", 0);
			objects.Share(BattleView.TraitIcons(objects));

			var territory = objects.Add<TerritoryPresenter>("Territory", objects.PrefabRoot);
			territory.gameObject.AddComponent<RectTransform>();
			territory.transform.Find("pathPrefab").GetComponent<UnityEngine.UI.Image>().sprite = new Sprite();
			var checkpoint = objects.Add<CheckpointPresenter>("Checkpoint", objects.PrefabRoot);
			checkpoint.gameObject.AddComponent<RectTransform>();
			checkpoint.transform.Find("playerCoin").gameObject.AddComponent<CanvasGroup>();
			objects.Share(territory).Share(checkpoint);

			scene.Alerts = OnlineGame.Alerts(AlertPrefab<CheckpointAlert>(objects), AlertPrefab<CardsInBattlegroundAlert>(objects));
			scene.Alerts.transform.SetParent(root.transform, false);

			var mapRoot = new GameObject("Map");
			mapRoot.transform.SetParent(root.transform, false);
			var director = mapRoot.AddComponent<MapViewDirector>();
			var cards = mapRoot.AddComponent<CardsInTerritoryPresenter>();
			scene.Map = mapRoot.AddComponent<MapPresenter>();
			EngineHost.SetField(director, "mapPresenter", scene.Map);
			EngineHost.SetField(director, "cardsInTerritoryPresenter", cards);
			EngineHost.SetField(scene.Map, "mapViewDirector", director);
			objects.Fill(scene.Map);
			objects.Fill(cards);

			scene.Tutorial = objects.Add<TutorialPresenter>("Tutorial", root.transform);
			var anchor = objects.Add<RectTransform>("uniqueBattlegroundCards", scene.Tutorial.transform);
			EngineHost.SetField(scene.Tutorial, "anchors", new[] { anchor });

			root.SetActive(true);
			return scene;
		}

		public TerritoryPresenter Territory(int index)
		{
			return Map.GetTerritoryPresenter(index);
		}

		public void Click(TerritoryPresenter territory)
		{
			territory.OnPointerClick(new PointerEventData(null));
		}

		private static T AlertPrefab<T>(SceneObjects objects) where T : Alert
		{
			var prefab = objects.Add<T>(typeof(T).Name, objects.PrefabRoot);
			prefab.gameObject.SetActive(false);
			return prefab;
		}
	}
}
