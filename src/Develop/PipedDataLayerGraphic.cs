/*
 * Declares an empty PipedData subtype with only a parameterless constructor.
 */
namespace DalraDor.Develop
{
    /// <summary>
    /// 現在アクセスしているPipedData
    /// </summary>
    public class PipedDataLayerGraphic : PipedData
    {
        public PipedDataLayerGraphic()
        {
        }
    }
}
