using System;
using UnityEngine;

namespace Stories
{
    /// <summary>
    /// An exit animation attached to a dialog box; onComplete is called when it ends.
    /// </summary>
    public interface IBoxAnimation
    {
        GameObject gameObject { get; }
        Transform transform { get; }
        Action onComplete { get; set; }
        bool IsAnimating();
        void Play();
    }
}
