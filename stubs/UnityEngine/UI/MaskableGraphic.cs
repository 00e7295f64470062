// Stand-in for the Unity engine: a UI graphic that a mask could clip; nothing is clipped.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
