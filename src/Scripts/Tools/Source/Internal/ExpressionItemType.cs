/*
 * Kinds of item in an expression: number, variable, property, function, operator and nesting.
 */
namespace MELROREN.Interpreter.Internal
{
	public enum ExpressionItemType
	{
		Number,
		Variable,
		Property,
		Function,
		Operator,
		Nesting
	};
}
