/*
 * Holds a compiled expression as its source text plus a read-only sequence of ExpressionItem
 * values, with equality and hashing based only on the items.
 */
using System;
using System.Collections.Generic;
using MELROREN.Interpreter.Internal;

namespace MELROREN.Interpreter
{
	public class CompiledExpression
	{
		private string _stringRepresentation;
		private IList<ExpressionItem> _items;

		public CompiledExpression(string stringRepresentation, List<ExpressionItem> items)
		{
			if (stringRepresentation == null)
				throw new ArgumentNullException("stringRepresentation");
			if (items == null)
				throw new ArgumentNullException("items");

			_stringRepresentation = stringRepresentation;
			// AsReadOnly wraps the list, so Items cannot be changed through this object.
			_items = items.AsReadOnly();
		}

		public string StringRepresentation
		{
			get
			{
				return _stringRepresentation;
			}
		}

		public IList<ExpressionItem> Items
		{
			get
			{
				return _items;
			}
		}

		public override int GetHashCode()
		{
			int hashCode = 0;

			// XOR ignores order, so reordered item lists share a hash, but this still agrees with
			// the ordered Equals because equal lists always give equal hashes.
			foreach (var item in _items)
				hashCode ^= item.GetHashCode();

			return hashCode;
		}

		public override bool Equals(Object obj)
		{
			CompiledExpression exp = obj as CompiledExpression;
			if (exp == null)
				return false;

			if (_items.Count != exp._items.Count)
				return false;

			for (int i = 0; i < _items.Count; ++i)
			{
				// StringRepresentation is not compared, so two texts that compile to the same
				// items are equal.
				if (!_items[i].Equals(exp._items[i]))
					return false;
			}

			return true;
		}

		public override string ToString()
		{
			return string.Format("[CompiledExpression: StringRepresentation='{0}']", _stringRepresentation);
		}
	}
}
