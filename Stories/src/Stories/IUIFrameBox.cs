using UnityEngine;

namespace Stories
{
    /// <summary>
    /// A dialog box that can show the speaking character in a render-texture frame.
    /// </summary>
    public interface IUIFrameBox
    {
        void SetFramedCharacter(bool isFramed, Vector2 offset);
    }
}
