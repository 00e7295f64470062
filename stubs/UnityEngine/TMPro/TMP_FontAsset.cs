// Stand-in for the Unity engine: a TextMeshPro font asset; it holds no glyphs.
namespace TMPro
{
	public class TMP_FontAsset : TMP_Asset
	{
	}
}
