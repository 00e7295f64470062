// Stand-in for the Unity engine: a TextMeshPro text component holds its text and settings
// and draws nothing. Its sizes come from fontSize times the character count, one line a '\n'.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		string textValue = "";

		public string text
		{
			get { return textValue; }
			set { textValue = value ?? ""; }
		}

		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public FontStyles fontStyle { get; set; } = FontStyles.Normal;
		public int fontWeight { get; set; } = (int)FontWeights.Regular;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;
		public bool enableWordWrapping { get; set; } = true;
		public Color32 outlineColor { get; set; } = new Color32( 0, 0, 0, 255 );
		public float outlineWidth { get; set; }

		// The layout is worked out when it is read, so there is nothing to rebuild
		public void ForceMeshUpdate()
		{
		}
	}
}
