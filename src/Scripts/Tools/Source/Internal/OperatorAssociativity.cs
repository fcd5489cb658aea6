/*
 * Whether an operator groups to the left or the right; Left is zero and the default.
 */
namespace MELROREN.Interpreter.Internal
{
	public enum OperatorAssociativity
	{
		Left = 0,
		Right,
	};
}
