/*
 * Tournament AI controller that adds nothing to AiControllerRegular and inherits all of its
 * behaviour.
 */
namespace MELROREN.Battle
{
	public class AiControllerTournament : AiControllerRegular
    {
	}
}
