/*
 * Checks that a compiled expression evaluates against a dictionary of variables, and that bad
 * syntax and unknown names each raise their own exception type.
 */
using System.Collections.Generic;
using MELROREN.Interpreter;
using Xunit;

namespace Melroren.Tests
{
	public class InterpreterTests
	{
		[Fact]
		public void ExpressionWithOperatorsFunctionsAndVariablesEvaluates()
		{
			CompiledExpression expression = Interpreter.Compile("max(level, 2) * 10 + sqrt(16) - 2 ^ 3");

			// With level 3, max(3, 2) * 10 = 30, plus sqrt(16) = 4, minus 2 ^ 3 = 8 (so ^ is a
			// power) gives 26; with level 1, max gives 2, so 20 + 4 - 8 = 16.
			Assert.Equal(26.0, Interpreter.EvaluateDouble(expression, new Dictionary<string, object> { { "level", 3 } }));
			Assert.Equal(16L, Interpreter.EvaluateLong(expression, new Dictionary<string, object> { { "level", 1 } }));
			Assert.Equal(5.0, Interpreter.EvaluateDouble(Interpreter.Compile("round(sqrt(atk*atk+24))"), new Dictionary<string, object> { { "atk", 1 } }));
		}

		[Fact]
		public void MalformedExpressionRaisesCompilationException()
		{
			Assert.Throws<ExpressionCompilationException>(() => Interpreter.Compile("3 + * 4)"));
		}

		[Fact]
		public void UnknownVariableRaisesEvaluationException()
		{
			Assert.Throws<ExpressionEvaluationException>(() => Interpreter.EvaluateDouble(Interpreter.Compile("missing + 1")));
		}
	}
}
