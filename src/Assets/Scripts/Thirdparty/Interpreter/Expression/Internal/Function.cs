/*
 * Base class for named callable functions: subclasses implement Execute over an argument array and
 * may use the protected helpers to check types and unify Int64 and Double arguments. The
 * constructors fix the allowed range of argument counts and require 0 <= min <= max.
 */
using System;

namespace MELROREN.Interpreter.Internal
{
	public abstract class Function
	{
		private string _name;
		private int _minArgumentCount;
		private int _maxArgumentCount;

		/// <summary>
		/// The count is passed apart from the array, and NormalizeNumericTypes reads only that many
		/// slots.
		/// </summary>
		public abstract object Execute(object[] arguments, int argumentCount);

		/// <summary>
		/// A name alone accepts any count from 0 to int.MaxValue, while a single count sets both
		/// min and max to it.
		/// </summary>
		public Function(string name)
			: this(name, 0, int.MaxValue)
		{
		}

		public Function(string name, int argumentCount)
			: this(name, argumentCount, argumentCount)
		{
		}

		public Function(string name, int minArgumentCount, int maxArgumentCount)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			if (minArgumentCount < 0)
				throw new ArgumentOutOfRangeException("minArgumentCount");

			if (maxArgumentCount < minArgumentCount)
				throw new ArgumentOutOfRangeException("maxArgumentCount");

			_name = name;
			_minArgumentCount = minArgumentCount;
			_maxArgumentCount = maxArgumentCount;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public int MinArgumentCount
		{
			get
			{
				return _minArgumentCount;
			}
		}

		public int MaxArgumentCount
		{
			get
			{
				return _maxArgumentCount;
			}
		}

		/// <summary>
		/// Each As helper accepts only that exact boxed type with no conversion, so an Int64 passed
		/// to AsDouble throws ExpressionEvaluationException, as does null.
		/// </summary>
		protected bool AsBool(object argument)
		{
			if (argument is bool)
				return (bool)argument;

			throw new ExpressionEvaluationException("Expected bool type, but got: " + argument);
		}

		protected Double AsDouble(object argument)
		{
			if (argument is Double)
				return (Double)argument;

			throw new ExpressionEvaluationException("Expected double type, but got: " + argument);
		}

		protected Int64 AsLong(object argument)
		{
			if (argument is Int64)
				return (Int64)argument;

			throw new ExpressionEvaluationException("Expected long type, but got: " + argument);
		}

		protected String AsString(object argument)
		{
			if (argument is String)
				return (String)argument;

			throw new ExpressionEvaluationException("Expected string type, but got: " + argument);
		}

		/// <summary>
		/// Converts the arguments in place so that all numbers share one type, and returns true if
		/// they became double.
		/// </summary>
		protected bool NormalizeNumericTypes(object[] arguments, int argumentCount)
		{
			bool hasDouble = false;

			// For [1L, 2.5, 3L], slot 0 stays Int64, then slot 1 is double so slot 0 becomes 1.0,
			// then slot 2 becomes 3.0, and the result is true; all-Int64 input or a count of 0
			// returns false with nothing changed.
			for (int i = 0; i < argumentCount; ++i)
			{
				if (hasDouble)
				{
					if (arguments[i] is Int64)
						arguments[i] = (double)(Int64)arguments[i];
					else if (!(arguments[i] is double))
						throw new ExpressionEvaluationException("Expected numeric type, but got: " + arguments[i]);
				}
				else
				{
					if (arguments[i] is double)
					{
						// Every earlier slot is known to be Int64 here, so the unboxing cast
						// cannot fail.
						for (int j = 0; j < i; ++j)
							arguments[j] = (double)(Int64)arguments[j];

						hasDouble = true;
					}
					else if (!(arguments[i] is Int64))
						throw new ExpressionEvaluationException("Expected numeric type, but got: " + arguments[i]);
				}
			}

			return hasDouble;
		}

		public override string ToString()
		{
			return string.Format("[Function: Name='{0}', MinArgumentCount={1}, MaxArgumentCount={2}]", _name, _minArgumentCount, _maxArgumentCount);
		}
	}
}
