namespace DalraDor
{
    public static class GraphicTypeExtend
    {
        public static bool IsGraphic(this GraphicType type)
        {
            return type <= GraphicType.Fw;
        }

        /// <summary>
        /// Face slots show in the message window.
        /// </summary>
        public static bool IsFace(this GraphicType type)
        {
            return type == GraphicType.Fw;
        }

        public static bool IsCamera(this GraphicType type)
        {
            return type == GraphicType.Cam;
        }

        /// <summary>
        /// Slots of the type: ten per graphic type, one face, 32 planes, one camera.
        /// </summary>
        public static int MaxCount(this GraphicType type)
        {
            switch (type)
            {
            case GraphicType.Fw:
                return 1;
            case GraphicType.Pl:
                return 32;
            case GraphicType.Cam:
                return 1;
            default:
                return 10;
            }
        }

        /// <summary>
        /// The word that starts the type's keys: "bg", "cg", …, "pl", "cam".
        /// </summary>
        public static string NameString(this GraphicType type)
        {
            return type.ToString().ToLowerInvariant();
        }
    }
}
