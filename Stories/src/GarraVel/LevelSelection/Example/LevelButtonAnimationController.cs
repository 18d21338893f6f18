/*
 * Level-button animations that only recolor the button's Image. Locking dims it and unlocking
 * restores white. The animated unlock waits 1.5 seconds, restores white and then calls the
 * handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace GarraVel.LevelSelection.Example
{
    public class LevelButtonAnimationController  : ALevelButtonAnimationController
    {
        private Image imageMain;

        public override void UnlockImplicit()
        {
            ImageMain.color = Color.white;
        }

        public override void Unlock(System.Action onCompleteHandler)
        {
            // The coroutine runs on Scheduler.Instance rather than on this component.
            Scheduler.Instance.StartCoroutine( UnlockPlaceholder(onCompleteHandler));
        }

        public override void LockImplicit()
        {
            // Color.white * 0.67f scales all four channels, so alpha drops to 0.67 along with the
            // grey.
            ImageMain.color = Color.white * 0.67f;
        }
        
        private IEnumerator UnlockPlaceholder(System.Action onCompleteHandler)
        {
            yield return new WaitForSeconds(1.5f);

            ImageMain.color = Color.white;
            
            onCompleteHandler();
        }

        public Image ImageMain
        {
            get
            {
                // The Image is fetched on first use and cached for later calls.
                if (imageMain == null)
                    imageMain = GetComponent<Image>();

                return this.imageMain;
            }
        }   
    }   
}
