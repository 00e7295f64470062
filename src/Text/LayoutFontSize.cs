using System.Collections.Generic;

namespace DalraDor.Text
{
    /// <summary>
    /// Font sizes of the size tags in message text: "fss", "fs", "fn", "fl", "fll" (very small to
    /// very large). A tag given no size has the default size.
    /// </summary>
    public class LayoutFontSize
    {
        public const int DefaultFontSize = 24;

        public static readonly string[] Tags = { "fss", "fs", "fn", "fl", "fll" };

        private Dictionary<string, float> sizes = new Dictionary<string, float>();

        public float DefaultSize { get; private set; }

        public LayoutFontSize() : this(DefaultFontSize)
        {
        }

        public LayoutFontSize(int defaultSize)
        {
            DefaultSize = defaultSize;
        }

        public void SetFontSize(string tag, float size)
        {
            sizes[tag] = size;
        }

        public float GetFontSize(string tag)
        {
            float size;
            return sizes.TryGetValue(tag, out size) ? size : DefaultSize;
        }
    }
}
