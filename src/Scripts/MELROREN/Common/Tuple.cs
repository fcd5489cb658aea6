namespace MELROREN
{
	/// <summary>A pair of values. In namespace MELROREN so it wins over System.Tuple inside the game's namespaces.</summary>
	public class Tuple<T1, T2>
	{
		public Tuple(T1 value1, T2 value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		public T1 Value1 { get; private set; }

		public T2 Value2 { get; private set; }
	}
}
