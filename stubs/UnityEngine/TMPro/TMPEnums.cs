// Stand-in for the Unity engine: the TextMeshPro style, weight, alignment and overflow settings
// that the code names, with TextMeshPro's values.
using System;

namespace TMPro
{
	[Flags]
	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
	}

	public enum FontWeights
	{
		Thin = 100,
		ExtraLight = 200,
		Light = 300,
		Regular = 400,
		Medium = 500,
		SemiBold = 600,
		Bold = 700,
		Heavy = 800,
		Black = 900,
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Center = 514,
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
	}
}
