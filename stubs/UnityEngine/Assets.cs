// Stands in for Unity's asset types (ScriptableObject, TextAsset, Sprite, Texture, Texture2D): art is a blank placeholder.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		readonly string m_Text;

		public TextAsset(string text)
		{
			m_Text = text;
		}

		public string text
		{
			get { return m_Text; }
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		/// <summary>
		/// This gives no bytes here. Unity encodes the texture's pixels as PNG data.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; internal set; }

		public Bounds bounds { get; internal set; }

		public Texture2D texture { get; internal set; } = new Texture2D(1, 1);
	}
}
