namespace GarraVel
{
    /// <summary>
    /// A sprite widget: alpha, colour and height.
    /// </summary>
    public interface ISprite : IWidget, IColorWidget
    {
        int height { get; set; }
    }
}
