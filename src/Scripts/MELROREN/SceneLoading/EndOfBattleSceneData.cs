using MELROREN.Battle;
using MELROREN.UI;

namespace MELROREN.SceneLoading
{
	/// <summary>
	/// What a battle hands to the end-of-battle screens and, through them, to the scene loaded after the battle.
	/// </summary>
	public class EndOfBattleSceneData : ISceneData
	{
		public BattleResult BattleResult { get; set; }

		/// <summary>Whether the battle's reward pack is opened at once (rather than put in a slot).</summary>
		public bool ImmediatelyOpenPack { get; set; }

		public bool AskForLocalNotificationPermission { get; set; }

		/// <summary>The view the scene loaded after the battle shows.</summary>
		public ViewController.ViewType TargetView { get; set; }
	}
}
