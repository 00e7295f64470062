using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalraDor.File;

namespace DalraDor
{
    /// <summary>
    /// The parts to draw of a loaded AtxImage: the block an id names, or the parts a diff name
    /// picks ("ch01,1,2": the file ch011, its base block "0" and one block per later key).
    /// </summary>
    public class AtxFileInfoUnity : AtxFileInfo
    {
        public AtxFileInfoUnity(AtxImage image, string fileName, int id, ImageFlipAttribute attribute = null)
        {
            atxImage = image;
            imageFlipAttribute = attribute;
            Names.Add((id.ToString(CultureInfo.InvariantCulture), 0));
        }

        public AtxFileInfoUnity(AtxImage image, StviewDiffName diffName, ImageFlipAttribute attribute)
        {
            atxImage = image;
            imageFlipAttribute = attribute;

            // The first key belongs to the file name; "@", "" and repeats add nothing
            var labels = new List<string> { "0" };
            for (int i = 1; i < diffName.KeyCount; i++)
            {
                var key = diffName[i];
                if (key != "" && key != "@" && !labels.Contains(key))
                {
                    labels.Add(key);
                }
            }

            // Back parts first: a block's priority 0 lies in front
            foreach (var label in labels.OrderByDescending(l => image.layoutInfo.GetBlock(l)?.priority ?? 0))
            {
                Names.Add((label, 0));
            }
        }
    }
}
