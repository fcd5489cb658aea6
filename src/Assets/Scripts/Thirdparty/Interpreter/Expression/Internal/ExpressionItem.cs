/*
 * Immutable token of a compiled expression, made of a type, an optional value and, for functions,
 * an argument count. It has value-based equality so CompiledExpression can compare item lists.
 */
using System;

namespace MELROREN.Interpreter.Internal
{
	public class ExpressionItem
	{
		/// <summary>
		/// Shared marker with a null value and argument count -1, and any item with those same
		/// fields equals it.
		/// </summary>
		static public readonly ExpressionItem Nesting = new ExpressionItem(ExpressionItemType.Nesting, null);

		private ExpressionItemType _type;
		private object _value;
		/// <summary>
		/// Set to -1 by the two-argument constructor.
		/// </summary>
		private int _argumentCount; // only for functions

		public ExpressionItem(ExpressionItemType type, object value)
			: this(type, value, -1)
		{
		}

		public ExpressionItem(ExpressionItemType type, object value, int argumentCount)
		{
			_type = type;
			_value = value;
			_argumentCount = argumentCount;
		}

		public ExpressionItemType Type
		{
			get
			{
				return _type;
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
		}

		public int ArgumentCount
		{
			get
			{
				return _argumentCount;
			}
		}

		public override int GetHashCode()
		{
			// The argument count is shifted into the upper bits so it mixes apart from small type
			// values; for example type 2, a null value and count 3 give 2 ^ 0 ^ 196608 = 196610.
			return (int)_type ^ (_value == null ? 0 : _value.GetHashCode()) ^ (_argumentCount << 16);
		}

		public override bool Equals(Object obj)
		{
			ExpressionItem item = obj as ExpressionItem;
			if (item == null)
				return false;

			// object.Equals handles a null value on either side.
			return _type == item._type &&
				   object.Equals(_value, item._value) &&
				   _argumentCount == item._argumentCount;
		}

		public override string ToString()
		{
			return string.Format("[ExpressionItem: Type={0}, Value={1}, ArgumentCount={2}]", _type, _value, _argumentCount);
		}
	}
}
