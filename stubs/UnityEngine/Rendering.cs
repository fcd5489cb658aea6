// Stands in for Unity's rendering assets (Material, Shader, RenderTexture): they draw nothing.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3
	}

	public class Material : Object
	{
		internal Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		public Color color { get; set; } = Color.white;

		public Texture mainTexture { get; set; }

		/// <summary>
		/// These setters store nothing, unlike Unity's Material, so values set through them cannot
		/// be read back.
		/// </summary>
		public void SetFloat(string name, float value)
		{
		}

		public void SetFloat(int nameID, float value)
		{
		}

		public void SetInt(int nameID, int value)
		{
		}

		public void SetVector(string name, Vector4 value)
		{
		}

		public void SetTexture(string name, Texture value)
		{
		}

		public void SetTexture(int nameID, Texture value)
		{
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
		}

		public void EnableKeyword(string keyword)
		{
		}

		public void DisableKeyword(string keyword)
		{
		}
	}

	public static class Shader
	{
		public static int PropertyToID(string name)
		{
			return Animator.StringToHash(name);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
		}

		public static RenderTexture active { get; set; }

		public void Release()
		{
		}
	}
}
