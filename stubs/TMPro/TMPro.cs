// Stands in for TextMeshPro (TMPro): text components that hold their text, colour, alignment and materials and lay nothing out.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		TopJustified = 264,
		Left = 513,
		Center = 514,
		Right = 516,
		Justified = 520,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028,
		BottomJustified = 1032,
		BaselineLeft = 2049,
		Baseline = 2050,
		BaselineRight = 2052,
		BaselineJustified = 2056,
		MidlineLeft = 4097,
		Midline = 4098,
		MidlineRight = 4100,
		MidlineJustified = 4104,
		CaplineLeft = 8193,
		Capline = 8194,
		CaplineRight = 8196,
		CaplineJustified = 8200
	}

	public struct TMP_LinkInfo
	{
		public string GetLinkID()
		{
			return null;
		}
	}

	public class TMP_TextInfo
	{
		public int linkCount;
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		public string text { get; set; }

		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

		public Material fontMaterial { get; set; }

		public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

		/// <summary>
		/// This does nothing here, so textInfo never gains links, and linkCount stays 0. TextMesh
		/// Pro rebuilds the text mesh and fills textInfo at this call.
		/// </summary>
		public void ForceMeshUpdate()
		{
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public static class TMP_TextUtilities
	{
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			return -1;
		}
	}
}
