using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// A UI element with a tint colour.
    /// </summary>
    public interface IColorWidget
    {
        Color color { get; set; }
    }
}
