using System;

namespace Stories
{
    using UnityEngine;

    /*
     *      Base for the transitions played when the background changes
     */
    public abstract class UIBackgroundTransition : MonoBehaviour
    {
        /// <summary>
        /// Raised by subclasses when the transition has finished; the manager reassigns it before
        /// every StartIn or StartOut.
        /// </summary>
        public System.Action onComplete;

        public abstract void StartIn(bool instant = false);

        public abstract void StartOut(bool instant = false);
    }
}
