/*
 * Base for end-of-battle screens. Show must run first, because Result reads through SceneData.
 * LeaveBattleScene sends game stats before a subclass loads the next scene.
 */
using MELROREN.Battle;
using MELROREN.SceneLoading;
using UnityEngine;

namespace MELROREN.EndOfBattle
{
	public abstract class EndOfBattlePresenter : MonoBehaviour
	{
		protected EndOfBattleSceneData SceneData { get; private set; }
		protected BattleResult Result { get { return SceneData.BattleResult; } }

		public virtual void Show(EndOfBattleSceneData sceneData)
		{
			SceneData = sceneData;
		}

		public virtual void LeaveBattleScene()
		{
			PlayerDataServerCallHandler.SendGameStats();
		}
	}
}
