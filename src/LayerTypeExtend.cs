/*
 * Provides extension methods on LayerType. IsValid accepts a fixed set of seven types,
 * IsValidParent decides which child types may sit under a given parent type, and Create builds a
 * new layer instance for a type. The three switches cover different sets of types. A type can
 * therefore be creatable without being valid, as with CapturePlane, or valid without being
 * creatable, as with Vram and Text, for which Create returns null.
 */
namespace DalraDor
{
    public static class LayerTypeExtend
    {
        static readonly LayerType[] GraphicLayers = {
            LayerType.Graphic,
        };

        static readonly LayerType[] TextLayers = {
            LayerType.Text,
        };

        public static bool IsValid(this LayerType layerType)
        {
            switch (layerType)
            {
            case LayerType.Layer:
            case LayerType.NovelLayer:
            case LayerType.Plane:
            case LayerType.ColorPlane:
            case LayerType.Graphic:
            case LayerType.Text:
            case LayerType.Vram:
                return true;
            default:
                return false;
            }
        }

        public static bool IsValidParent(this LayerType layerType, LayerType parentLayerType)
        {
            switch (parentLayerType)
            {
            case LayerType.Plane:
            case LayerType.ColorPlane:
            case LayerType.VideoPlane:
                // IndexOf returns -1 when the type is absent, so this test checks membership; for
                // example, Graphic under Plane gives true and Text under Plane gives false.
                if (0 <= System.Array.IndexOf(GraphicLayers, layerType))
                {
                    return true;
                }
                if (layerType == LayerType.NovelLayer)
                {
                    return true;
                }
                return false;

            case LayerType.NovelLayer:
                // Under a NovelLayer, only the types listed in TextLayers are accepted.
                if (0 <= System.Array.IndexOf(TextLayers, layerType))
                {
                    return true;
                }
                return false;

            case LayerType.Layer:
                // A Layer parent accepts any child type, including types that IsValid rejects.
                return true;
            }
            // Any other parent type, such as Graphic or Text, accepts no children.
            return false;
        }

        public static CsLayerBase Create(this LayerType layerType)
        {
            switch (layerType)
            {
            case LayerType.Layer:               return new CsLayer();
            case LayerType.NovelLayer:          return new NovelLayer();
            case LayerType.Plane:               return new CsPlane();
            case LayerType.ColorPlane:          return new CsColorPlane();
            case LayerType.PlaneBase:           return new CsPlaneBase();
            case LayerType.CapturePlane:        return new CsCapturePlane();
            case LayerType.VideoPlane:          return new CsVideoPlane();
            case LayerType.Graphic:             return new CsGraphic();
            case LayerType.AtxGraphic:          return new CsGraphicAtrasTexture();
            }
            return null;
        }

    }
}
