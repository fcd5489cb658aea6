/*
 * Exception raised when evaluating an expression fails, such as by Function's argument type
 * checks.
 */
using System;

namespace MELROREN.Interpreter
{
	public class ExpressionEvaluationException : Exception
	{
		public ExpressionEvaluationException()
			: base()
		{
		}

		public ExpressionEvaluationException(string message)
			: base(message)
		{
		}

		public ExpressionEvaluationException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
