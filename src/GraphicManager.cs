using System.Collections.Generic;

namespace DalraDor
{
    /// <summary>
    /// The graphics by key: the type's word and the slot ("bg 0", "cg 3").
    /// </summary>
    public class GraphicManager : KeyManager<GraphicManager, CsGraphic>
    {
        /// <summary>
        /// A negative index gives the type's word with a trailing space ("cg "), which starts
        /// every key of the type.
        /// </summary>
        public string GetKeyString(GraphicType type, int index = -1)
        {
            return GetKeyString(type, index < 0 ? null : index.ToString());
        }

        public string GetKeyString(GraphicType type, string key)
        {
            if (key == null)
            {
                return type.NameString() + " ";
            }
            return type.NameString() + " " + key;
        }

        /// <summary>
        /// The keys of the type that are in use.
        /// </summary>
        public IReadOnlyList<string> GetTypeKeys(GraphicType type)
        {
            var list = new List<string>();
            string typeKey = GetKeyString(type);
            foreach (var key in Keys)
            {
                if (key.StartsWith(typeKey, System.StringComparison.Ordinal))
                {
                    list.Add(key);
                }
            }
            return list;
        }
    }
}
