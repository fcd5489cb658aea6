/*
 * Operators are functions fixed at exactly two arguments that also carry a precedence and an
 * associativity.
 */
namespace MELROREN.Interpreter.Internal
{
	public abstract class Operator : Function
	{
		private int _precedence;
		private OperatorAssociativity _associatvity;

		/// <summary>
		/// base(name, 2) sets both the minimum and the maximum argument count to 2, and precedence
		/// is stored without any range check.
		/// </summary>
		public Operator(string name, int precedence, OperatorAssociativity associativity)
			: base(name, 2)
		{
			_precedence = precedence;
			_associatvity = associativity;
		}

		public int Precedence
		{
			get
			{
				return _precedence;
			}
		}

		public OperatorAssociativity Associativity
		{
			get
			{
				return _associatvity;
			}
		}

		public override string ToString()
		{
			return string.Format("[Operator: Name='{0}', Precedence={1}, Associativity={2}]", Name, _precedence, _associatvity);
		}
	}
}
