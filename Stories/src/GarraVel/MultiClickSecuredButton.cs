/*
 * Button that forwards a click only when at least restoreInteractableAfterSeconds of real time
 * have passed since the last forwarded click; earlier clicks are dropped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarraVel
{
  public class MultiClickSecuredButton : Button
  {
    [SerializeField] private float restoreInteractableAfterSeconds = 1f;

    private float lastPointerClickTime;

    public override void OnPointerClick(PointerEventData eventData)
    {
      float currentTimeStamp = Time.realtimeSinceStartup;

      if (currentTimeStamp >= lastPointerClickTime + restoreInteractableAfterSeconds)
      {
        lastPointerClickTime = currentTimeStamp;

        base.OnPointerClick(eventData);
      }
    }
  }
}
