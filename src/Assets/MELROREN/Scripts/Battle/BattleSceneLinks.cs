/*
 * Holds inspector-assigned references to the battle scene's camera, raycaster, card slots, stack,
 * energy and health presenters, end-of-battle UI, background, buttons and effect prefabs, so other
 * battle code can reach them through one component. It has no behaviour of its own. Every field is
 * public and filled in the Unity inspector, so renaming a field drops its serialized assignment
 * unless the rename is migrated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MELROREN.Battle.Card;
using MELROREN.EndOfBattle;
using TMPro;

namespace MELROREN.Battle {
  public class BattleSceneLinks : MonoBehaviour {
    [SerializeField]
		public Camera battleCamera;
    [SerializeField]
		public PhysicsRaycaster physicsRaycaster;

    /// <summary>
    /// The slot arrays take their order and length from the scene setup; nothing here checks their
    /// lengths or looks for null entries.
    /// </summary>
    [SerializeField]
		public BattleCardSlot[] playerTableCardSlots;
    [SerializeField]
		public BattleCardSlot[] opponentTableCardSlots;
    [SerializeField]
		public HandCardSlot[] handCardSlots;
    [SerializeField]
		public StackPresenter stackPresenter;
    [SerializeField]
		public SegmentedEnergyBarPresenter playerEnergy;
    [SerializeField]
		public SegmentedEnergyBarPresenter opponentEnergy;
    [SerializeField]
		public TextMeshProUGUI timing;
    [SerializeField]
		public GameObject startTimer;

    /// <summary>
    /// Space and Header only group fields in the inspector and have no effect at runtime.
    /// </summary>
    [SerializeField, Space(8)]
		public HealthBarPresenter playerHealth;
    [SerializeField]
		public Vector3[] playerDamagePositions;
		[SerializeField]
    public HealthVignet playerHealthVignet;

    [SerializeField]
		public HealthBarPresenter opponentHealth;
    [SerializeField]
		public Vector3[] opponentDamagePositions;

    [SerializeField, Space(8)]
		public EndOfBattlePresenter endOfBattlePresenter;
    [SerializeField]
		public GameObject uiRoot;
    [SerializeField]
		public GameObject battleRoot;

    [SerializeField, Header("Background")]
		public Image background;
    [SerializeField]
		public Color victoryBackgroundColor;
    [SerializeField]
		public Color defeatBackgroundColor;

    [SerializeField, Space(8)]
		public GameObject speedButton;
    [SerializeField]
		public GameObject pauseButton;

    [SerializeField, Header("Prefabs")]
		public GameObject attackEffectPrefab;
    [SerializeField]
		public GameObject rampageEffectPrefab;
    [SerializeField]
		public GameObject strikeBackEffectPrefab;
	}
}
