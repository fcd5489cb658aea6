/*
 * Contract for controllers, which requires only a Delete method.
 */
namespace MELROREN.Controller
{
	public interface IController {

		void Delete();

	}
}
