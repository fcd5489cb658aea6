/*
 * Exception raised when compiling an expression fails, with the three usual Exception
 * constructors.
 */
using System;

namespace MELROREN.Interpreter
{
	public class ExpressionCompilationException : Exception
	{
		public ExpressionCompilationException()
			: base()
		{
		}

		public ExpressionCompilationException(string message)
			: base(message)
		{
		}

		public ExpressionCompilationException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
