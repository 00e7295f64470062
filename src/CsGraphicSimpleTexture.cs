namespace DalraDor
{
    /// <summary>
    /// A graphic that shows a texture it is given rather than a picture it reads; the FeScript
    /// image objects only set its rendering order.
    /// </summary>
    public class CsGraphicSimpleTexture : CsGraphic
    {
    }
}
