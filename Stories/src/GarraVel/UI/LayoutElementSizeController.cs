/*
 * Each frame, in edit mode too, sets the preferred width and height of the LayoutElement here from
 * followTransform's sizeDelta plus fixed amounts. Layout groups then size the element to follow
 * it, and ForceUpdate runs the step at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.UI
{
  [ExecuteInEditMode]
  [RequireComponent(typeof(LayoutElement))]
  public class LayoutElementSizeController : MonoBehaviour
  {
    public bool controlWidth, controlHeight;
    public float addToWidth, addToHeight;
    public RectTransform followTransform;
    public bool includeScale;

    private LayoutElement _layoutElement;
    public LayoutElement layoutElement
    {
      get
      {
        if (_layoutElement == null)
        {
          _layoutElement = GetComponent<LayoutElement>();
        }
        return _layoutElement;
      }
    }


    private void Update()
    {
      if (followTransform == null)
      {
        return;
      }

      if (controlWidth)
      {
        // The amount is added before scaling: width 100, addToWidth 20 and localScale.x 0.5 give
        // 60 with includeScale and 120 without.
        layoutElement.preferredWidth = (followTransform.sizeDelta.x + addToWidth) * (!includeScale ? 1f : transform.localScale.x);
      }

      if (controlHeight)
      {
        layoutElement.preferredHeight = (followTransform.sizeDelta.y + addToHeight) * (!includeScale ? 1f : transform.localScale.y);
      }
    }


    public void ForceUpdate()
    {
      Update();
    }
  }
}
