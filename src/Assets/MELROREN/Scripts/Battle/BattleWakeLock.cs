/*
 * Turns the sibling WakeLock on while the selected battle is unpaused and off while it is paused.
 * It follows whichever controller the scene entry point selects, moving its pause subscription to
 * the new controller. When the application is suspended during a running BattleControllerRegular
 * battle, it pauses the battle and shows a BattlePauseAlert bound to that controller.
 */
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.SceneLoading;
using MELROREN.UI;
using UnityEngine;

namespace MELROREN.Battle {
	[RequireComponent(typeof(WakeLock))]
	public class BattleWakeLock : MonoBehaviour {

		[SerializeField] private BattleSceneEntryPoint sceneEntryPoint;
		
		private BattleControllerBase _battleController;
		private WakeLock _wakeLock;

		/// <summary>
		/// True only with a controller that is neither ended nor paused.
		/// </summary>
		private bool IsBattling => _battleController != null && !_battleController.IsEnded && !_battleController.IsPaused;

		private void Awake() {
			_wakeLock = GetComponent<WakeLock>();
		}

		private void OnEnable() {
			// The controller already selected is applied before subscribing, so enabling after a
			// selection still syncs the lock.
			OnBattleControllerSelected(sceneEntryPoint.CurrentBattleController);
			sceneEntryPoint.OnBattleControllerSelectedEvent += OnBattleControllerSelected;
		}

		private void OnDisable() {
			sceneEntryPoint.OnBattleControllerSelectedEvent -= OnBattleControllerSelected;
			// Unsubscribes from the controller's pause event so a disabled component stops
			// toggling the lock.
			StopListeningToPauses();
		}
		
		private void OnApplicationPause(bool paused) {
			Debug.Log($"[BattleWakeLock] OnApplicationPause({paused})");
			// Only regular battles are paused and alerted here; other controller types are left
			// untouched.
			if (IsBattling && _battleController is BattleControllerRegular && paused && !_battleController.IsPaused) {
				Debug.Log("[BattleWakeLock] Pausing battle and showing alert");
				_battleController.Pause();
				AlertController.Instance.Show<BattlePauseAlert>(alert => {
					alert.Init(_battleController as BattleControllerRegular);
				});
			}
		}

		private void OnBattleControllerSelected(BattleControllerBase controller) {
			// The old controller is released before replacing it so its pause events no longer
			// reach this component.
			StopListeningToPauses();
			_battleController = controller;
			StartListeningToPauses();
		}

		private void StartListeningToPauses() {
			if (_battleController != null) {
				_battleController.OnBattlePausedEvent += OnBattlePaused;
				// The immediate call syncs the lock with the current pause state instead of
				// waiting for the next event. With a null controller the lock keeps its previous
				// state.
				OnBattlePaused(_battleController.IsPaused);
			}
		}

		private void StopListeningToPauses() {
			if (_battleController != null) {
				_battleController.OnBattlePausedEvent -= OnBattlePaused;
			}
		}

		private void OnBattlePaused(bool paused) {
			_wakeLock.SetLockEnabled(!paused);
		}
	}
}
