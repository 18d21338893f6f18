/*
 * Each frame, in edit mode too, sets this RectTransform's sizeDelta from followTransform's
 * sizeDelta plus fixed amounts on the chosen axes. ForceUpdate runs the same step at once.
 */
using UnityEngine;

namespace GarraVel.UI
{
  [ExecuteInEditMode]
  [RequireComponent(typeof(RectTransform))]
  public class ContentSizeController : MonoBehaviour
  {
    public bool controlWidth, controlHeight;
    public float addToWidth, addToHeight;
    public RectTransform followTransform;

    private RectTransform _ownTransform;
    /// <summary>
    /// Fetched on first use and then cached.
    /// </summary>
    public RectTransform ownTransform
    {
      get
      {
        if (_ownTransform == null)
        {
          _ownTransform = GetComponent<RectTransform>();
        }
        return _ownTransform;
      }
    }

    protected virtual void Update()
    {
      if (followTransform == null)
      {
        return;
      }

      // E.g. a followed size of (200,50) with addToWidth 10 gives (210,50). Each single-axis
      // branch below keeps the other axis unchanged.
      if (controlWidth && controlHeight)
      {
        ownTransform.sizeDelta = followTransform.sizeDelta + new Vector2(addToWidth, addToHeight);
        return;
      }

      if (controlWidth)
      {
        ownTransform.sizeDelta = new Vector2(followTransform.sizeDelta.x + addToWidth, ownTransform.sizeDelta.y);
      }

      if (controlHeight)
      {
        ownTransform.sizeDelta = new Vector2(ownTransform.sizeDelta.x, followTransform.sizeDelta.y + addToHeight);
      }
    }

    public void ForceUpdate()
    {
      Update();
    }
  }
}
