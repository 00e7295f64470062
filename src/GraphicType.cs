namespace DalraDor
{
    /// <summary>
    /// Kinds of script slot: the graphic types first (background, character, event, foreground,
    /// face window), then planes and the camera.
    /// </summary>
    public enum GraphicType
    {
        Bg,
        Cg,
        Eg,
        Fg,
        Fw,
        Pl,
        Cam,
    }
}
