// Stand-in for the GameSparks real-time SDK's packet data (RTData) with its vectors (RTVector), as RTDataExtensions uses them.
using System.Collections.Generic;

namespace GameSparks.RT
{
	public struct RTVector
	{
		public float? x, y, z, w;

		public RTVector(float x, float y) : this() { this.x = x; this.y = y; }

		public RTVector(float x, float y, float z) : this(x, y) { this.z = z; }

		public RTVector(float x, float y, float z, float w) : this(x, y, z) { this.w = w; }
	}

	public class RTData
	{
		readonly Dictionary<uint, RTVector> _vectors = new Dictionary<uint, RTVector>();

		public RTData SetRTVector(uint index, RTVector vector)
		{
			_vectors[index] = vector;
			return this;
		}

		public RTVector? GetRTVector(uint index)
		{
			RTVector vector;
			return _vectors.TryGetValue(index, out vector) ? vector : (RTVector?)null;
		}
	}
}
