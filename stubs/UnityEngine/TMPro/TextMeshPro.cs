// Stand-in for the Unity engine: the TextMeshPro text component drawn in the world; it
// holds its text and settings and draws nothing.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
		// Nothing is built from the font
		public void UpdateFontAsset()
		{
		}
	}
}
