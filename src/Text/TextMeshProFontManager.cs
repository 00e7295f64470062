using System.Collections.Generic;

namespace DalraDor.Text
{
    /// <summary>
    /// The TextMeshPro fonts that woke in the scene. The default font is the one of highest
    /// Priority, the first added among equals.
    /// </summary>
    public class TextMeshProFontManager : SingletonClass<TextMeshProFontManager>
    {
        private List<TextMeshProFont> fonts = new List<TextMeshProFont>();

        public TextMeshProFont DefaultFont
        {
            get
            {
                TextMeshProFont best = null;
                foreach (var font in fonts)
                {
                    // A destroyed font object compares equal to null
                    if (font != null && (best == null || font.Priority > best.Priority))
                    {
                        best = font;
                    }
                }
                return best;
            }
        }

        public void Add(TextMeshProFont font)
        {
            if (!fonts.Contains(font))
            {
                fonts.Add(font);
            }
        }
    }
}
