using MELROREN.Controller;
using MELROREN.Properties;

namespace MELROREN.Battle
{
	/// <summary>
	/// The opponent of a tutorial battle: plays as the regular AI, with the tutorial's AI properties, while the tutorial lets it.
	/// </summary>
	public class AiControllerTutorial : AiControllerRegular
	{
		protected override AIProperties CreateAiProperties()
		{
			return ((BattleControllerTutorial)battleController).Tutorial.GetAiProperties();
		}
	}
}
