/*
 * Sets up pixel-based 2D rendering. Unity2DCamera fixes one side of a virtual resolution, takes
 * the other from the camera's pixel aspect, and sets the orthographic size or perspective distance
 * so that targetPixelsPerUnit virtual pixels span one world unit. It raises onChange when a value
 * moved. Unity2DCanvas listens to that event while enabled and fits a world-space canvas to the
 * virtual resolution. Unity2DTools snaps positions to the pixel grid, carrying rounding shifts
 * down hierarchies, and measures the bounds of RectTransform hierarchies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel
{
  [RequireComponent(typeof(Camera))]
  [ExecuteInEditMode]
  public sealed class Unity2DCamera : MonoBehaviour
  {
    /// <summary>
    /// In portrait mode only targetPixelWidth is used; otherwise only targetPixelHeight is used.
    /// </summary>
    public float targetPixelWidth = 1024;
    public float targetPixelHeight = 768;
    public float targetPixelsPerUnit = 100;
    public bool checkOnUpdate = true;
    public bool portraitMode;
    public bool worksInEditMode;
    [NonSerialized]
    private float myScale = 1f;
    [NonSerialized]
    private Camera myCamera;
    [NonSerialized]
    private Transform myTransform;

    /// <summary>
    /// Raised from UpdateCamera only when the virtual size, orthographic size or camera position
    /// changed.
    /// </summary>
    public event Action onChange;

    public bool started { get; private set; }

    public Camera camera
    {
      get { return myCamera; }
    }

    public float width { get; private set; }

    public float height { get; private set; }

    public float virtualWidth { get; private set; }

    public float virtualHeight { get; private set; }

    /// <summary>
    /// Screen pixels per virtual pixel: a rect 1536 pixels tall with virtualHeight 768 gives 2.
    /// Falls back to 1 before the first UpdateCamera, or when either height is zero.
    /// </summary>
    public float pixelsPerViertualPixel
    {
      get
      {
        if (height > float.Epsilon &&
            virtualHeight > float.Epsilon)
        {
          return height / virtualHeight;
        }

        return 1f;
      }
    }

    public float scale
    {
      get
      {
        return myScale;
      }

      set
      {
        // Assigning the current value does nothing; any other value recomputes the camera at once.
        if (myScale == value)
          return;

        myScale = value;

        UpdateCamera();
      }
    }

    [ContextMenu("Update")]
    public void UpdateCamera()
    {
      // cache old values

      Rect pixelRect = myCamera.pixelRect;

      width = pixelRect.size.x;
      height = pixelRect.size.y;

      float oldVirtualWidth = virtualWidth;
      float oldVirtualHeight = virtualHeight;

      // update values

      if (portraitMode)
      {
        virtualWidth = targetPixelWidth;
        // E.g. targetPixelWidth 768 on a 1080x1920 rect gives a virtual size of 768x1365.3.
        virtualHeight = targetPixelWidth * pixelRect.height / pixelRect.width;
      }
      else
      {
        // E.g. targetPixelHeight 768 on a 1920x1080 rect gives a virtual size of 1365.3x768.
        virtualWidth = targetPixelHeight * pixelRect.width / pixelRect.height;
        virtualHeight = targetPixelHeight;
      }

      // Half the visible height in world units: 768 * 0.5 / 100 * 1 = 3.84, so 100 virtual pixels
      // fill one unit.
      float newOrthographicSize = virtualHeight * 0.5f / targetPixelsPerUnit * myScale;

      // apply changes

      bool dirty = false;

      if (myCamera.orthographic)
      {
        if (myCamera.orthographicSize != newOrthographicSize)
        {
          dirty = true;
          myCamera.orthographicSize = newOrthographicSize;
        }
      }
      else
      {
        // A perspective camera is placed at local (0,0,-dist), where the frustum's half-height at
        // the parent's origin equals that size. Fov 60 and size 3.84 give a dist of 3.84 / tan
        // 30°, about 6.65. Local x and y are reset to 0.
        float fovy = myCamera.fieldOfView;
        float fovy_tan = Mathf.Tan(Mathf.Deg2Rad * fovy / 2f);
        float dist = newOrthographicSize / fovy_tan;
        Vector3 pos = new Vector3(0, 0, -dist);

        // Only a real move counts as a change, so listeners are not called every frame.
        if ((pos - myTransform.localPosition).sqrMagnitude > float.Epsilon)
        {
          dirty = true;
          myTransform.localPosition = pos;
        }
      }

      // call listeners

      if (onChange != null)
      {
        bool hasChanged =
            oldVirtualWidth != virtualWidth ||
            oldVirtualHeight != virtualHeight ||
            dirty;

        if (hasChanged)
        {
          onChange();
        }
      }
    }

    #region Unity calls

    private void Awake()
    {
      CacheReferences();
    }

    /// <summary>
    /// started becomes true just before the first computation; Awake has already cached the camera
    /// that the computation reads.
    /// </summary>
    private void Start()
    {
      started = true;

      UpdateCamera();
    }

    private void Update()
    {
      if (checkOnUpdate)
      {
        UpdateCamera();
      }
    }

    #endregion

    #region Cache references

    private void CacheReferences()
    {
      myCamera = GetComponent<Camera>();
      myTransform = GetComponent<Transform>();
    }

    #endregion

  }

  [RequireComponent(typeof(Canvas))]
  [RequireComponent(typeof(CanvasScaler))]
  [RequireComponent(typeof(RectTransform))]
  [ExecuteInEditMode]
  public sealed class Unity2DCanvas : MonoBehaviour
  {
    [Header("Works only with \"world space\" render mode.")]
    public Unity2DCamera targetCamera;

    #region Variables

    private Canvas canvas;
    private CanvasScaler canvasScaler;
    private RectTransform rectTransform;

    #endregion

    #region Semantic methods

    /// <summary>
    /// Fits the canvas to the camera's virtual resolution: the RectTransform gets the virtual size
    /// in virtual pixels and a scale of 1/pixelsPerUnit. E.g. 1365.3x768 at 100 becomes 13.65x7.68
    /// world units, matching an orthographic size of 3.84 at scale 1. Nothing happens without a
    /// camera or outside world-space mode, and the canvas position is left as is.
    /// </summary>
    public void UpdateCanvas()
    {
      if (targetCamera == null)
      {
        // no settings source
        return;
      }

      if (canvas.renderMode != RenderMode.WorldSpace)
      {
        // update support only in "world space" mode
        return;
      }

      float targetPixelsPerUnit = targetCamera.targetPixelsPerUnit;
      float targetUnitsPerPixel = 1f / targetPixelsPerUnit;

      // Centred pivot with both anchors at the parent's bottom-left corner, so
      // SetSizeWithCurrentAnchors sets the size directly.
      rectTransform.pivot = Vector2.one * 0.5f;
      rectTransform.anchorMin = Vector2.zero;
      rectTransform.anchorMax = Vector2.zero;
      rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetCamera.virtualWidth);
      rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetCamera.virtualHeight);
      rectTransform.localScale = new Vector3(targetUnitsPerPixel, targetUnitsPerPixel, targetUnitsPerPixel);

      canvasScaler.referencePixelsPerUnit = targetPixelsPerUnit;
      // Dynamically created bitmaps such as Text get as many pixels per unit as there are screen
      // pixels per virtual pixel.
      canvasScaler.dynamicPixelsPerUnit = targetCamera.pixelsPerViertualPixel;
    }

    #endregion

    #region Unity lifecycle

    private void Awake()
    {
      CacheReferences();
    }

    private void OnEnable()
    {
      // Subscribes to the camera assigned at enable time, and OnDisable drops that subscription.
      // The immediate call applies the camera's current values without waiting for a change.
      if (targetCamera != null)
      {
        targetCamera.onChange += UpdateCanvas;
      }

      UpdateCanvas();
    }

    private void OnDisable()
    {
      if (targetCamera != null)
      {
        targetCamera.onChange -= UpdateCanvas;
      }
    }

    #endregion

    #region Cache references

    private void CacheReferences()
    {
      canvas = GetComponent<Canvas>();
      canvasScaler = GetComponent<CanvasScaler>();
      rectTransform = GetComponent<RectTransform>();
    }

    #endregion
  }

  public static class Unity2DTools
  {
    public static void MakePixelPerfect(SpriteRenderer renderer)
    {
      if (renderer.sprite != null)
      {
        MakePixelPerfect(renderer.transform, renderer.sprite.pixelsPerUnit);
      }
    }

    /// <summary>
    /// Snaps the world position to multiples of 1/pixelsPerUnit: at 100, x 1.234 becomes 123.4,
    /// rounds to 123 and ends as 1.23. Local scale is reset to 1.
    /// </summary>
    public static void MakePixelPerfect(Transform transform, float pixelsPerUnit)
    {
      Vector3 position = transform.position * pixelsPerUnit;
      position.x = Mathf.Round(position.x);
      position.y = Mathf.Round(position.y);
      position.z = Mathf.Round(position.z);
      float unitsPerPixel = 1f / pixelsPerUnit;
      transform.position = position * unitsPerPixel;
      transform.localScale = Vector3.one;
    }

    public static void MakePixelPerfectHierarchy(Transform transform, float pixelsPerUnit)
    {
      MakePixelPerfectHierarchy(transform, pixelsPerUnit, 1f / pixelsPerUnit, Vector3.zero);
    }

    public static void MakePixelPerfectUI(RectTransform transform)
    {
      var localPosition = transform.localPosition;
      localPosition.x = Mathf.Round(localPosition.x);
      localPosition.y = Mathf.Round(localPosition.y);
      transform.localPosition = localPosition;
    }

    public static void MakePixelPerfectHierarchyUI(RectTransform transform)
    {
      MakePixelPerfectHierarchyUI(transform, Vector2.zero);
    }

    /// <summary>
    /// delta is the total shift that rounding the ancestors gave this node, because moving a parent
    /// moves its children. Adding it back snaps from the node's original position: at 100, a parent
    /// at x 1.234 moves to 1.23 (delta 0.004); its child, originally at 2.007, now reads 2.003 and
    /// is rounded from 2.007 to 2.01.
    /// </summary>
    private static void MakePixelPerfectHierarchy(Transform transform, float pixelsPerUnit, float unitsPerPixels, Vector3 delta)
    {
      // get local position in pixels

      var position = transform.position;
      var result = new Vector3(
          Mathf.Round((position.x + delta.x) * pixelsPerUnit) * unitsPerPixels,
          Mathf.Round((position.y + delta.y) * pixelsPerUnit) * unitsPerPixels,
          Mathf.Round((position.z + delta.z) * pixelsPerUnit) * unitsPerPixels);
      transform.position = result;

      // calculate position change

      delta.x = delta.x + (position.x - result.x);
      // Adds this node's own rounding shift, so the delta passed down equals the total amount its
      // descendants were moved by.
      delta.y = delta.y + (position.y - result.y);
      delta.z = delta.z + (position.z - result.z);

      // save this change and process for child objects

      for (int i = 0, count = transform.childCount; i < count; i++)
      {
        Transform child = transform.GetChild(i);
        MakePixelPerfectHierarchy(child, pixelsPerUnit, unitsPerPixels, delta);
      }
    }

    /// <summary>
    /// Same walk as above, but rounding to whole world units on x and y only; z is kept.
    /// </summary>
    private static void MakePixelPerfectHierarchyUI(RectTransform transform, Vector2 delta)
    {
      // get local position in pixels

      var position = transform.position;
      var result = new Vector3(
          Mathf.Round(position.x + delta.x),
          Mathf.Round(position.y + delta.y),
          position.z);
      transform.position = result;

      // calculate position change

      delta.x = delta.x + (position.x - result.x);
      delta.y = delta.y + (position.y - result.y);

      // save this change and process for child objects

      for (int i = 0, count = transform.childCount; i < count; i++)
      {
        Transform child = transform.GetChild(i);
        RectTransform childRectTransform = child as RectTransform;

        if (childRectTransform != null)
        {
          MakePixelPerfectHierarchyUI(childRectTransform, delta);
        }
        else
        {
          // A child that is not a RectTransform is not rounded. Adding delta returns it to its
          // original world position, and its own children are not visited.
          var childPosition = child.position;
          childPosition.x += delta.x;
          childPosition.y += delta.y;
          child.position = childPosition;
        }
      }
    }

    public static Bounds GetHierarchyBounds(this RectTransform transform, int deepLimit = -1, bool withInactive = false)
    {
      return GetHierarchyBounds(transform, null, deepLimit, withInactive);
    }

    /// <summary>
    /// An inactive root gives an empty Bounds at the origin unless withInactive is set. A deepLimit
    /// below 0 walks every level, 0 covers only this rect, and n covers n levels of children.
    /// Inactive children are skipped along with their subtrees. Every visited child must be a
    /// RectTransform, or the cast throws InvalidCastException.
    /// </summary>
    public static Bounds GetHierarchyBounds(this RectTransform transform, Transform relativeTo, int deepLimit = -1, bool withInactive = false)
    {
      if (transform == null)
      {
        throw new ArgumentNullException("transform");
      }

      if (!withInactive && !transform.gameObject.activeSelf)
      {
        return new Bounds();
      }

      Bounds generalBounds = GetRelativeBounds(transform, relativeTo);

      if (deepLimit < 0)
      {
        EncapsulateChildBounds(ref generalBounds, transform, relativeTo, withInactive);
      }
      else if (deepLimit > 0)
      {
        EncapsulateChildBounds(ref generalBounds, transform, relativeTo, deepLimit - 1, withInactive);
      }

      return generalBounds;
    }

    private static void EncapsulateChildBounds(ref Bounds bounds, RectTransform transform, Transform relativeTo, int deepLimit, bool withInactive)
    {
      // A public deepLimit of 1 arrives here as 0 and becomes -1, so only direct children are
      // added.
      deepLimit--;
      var hasDepthForNextLevelOfChilds = deepLimit >= 0;
      for (int i = 0, count = transform.childCount; i < count; i++)
      {
        RectTransform child = (RectTransform)transform.GetChild(i);
        if (child.gameObject.activeSelf || withInactive)
        {
          bounds.Encapsulate(GetRelativeBounds(child, relativeTo));
          if (hasDepthForNextLevelOfChilds)
          {
            EncapsulateChildBounds(ref bounds, child, relativeTo, deepLimit, withInactive);
          }
        }
      }
    }

    private static void EncapsulateChildBounds(ref Bounds bounds, RectTransform transform, Transform relativeTo, bool withInactive)
    {
      for (int i = 0, count = transform.childCount; i < count; i++)
      {
        RectTransform child = (RectTransform)transform.GetChild(i);
        if (child.gameObject.activeSelf || withInactive)
        {
          bounds.Encapsulate(GetRelativeBounds(child, relativeTo));
          EncapsulateChildBounds(ref bounds, child, relativeTo, withInactive);
        }
      }
    }

    /// <summary>
    /// Returns the axis-aligned box around the rect's four corners after mapping them into
    /// relativeTo's space, or into world space when relativeTo is null; a 100x50 rect turned 90°
    /// gives a 50x100 box. When transform is relativeTo, the rect is used untransformed.
    /// </summary>
    public static Bounds GetRelativeBounds(this RectTransform transform, Transform relativeTo)
    {
      Rect rect = transform.rect;

      if (transform == relativeTo)
      {
        return new Bounds(rect.center, rect.size);
      }
      else
      {
        // calculate relative bounds

        Vector2 min = rect.min;
        Vector2 size = rect.size;
        Matrix4x4 matrix = relativeTo != null ? relativeTo.worldToLocalMatrix * transform.localToWorldMatrix : transform.localToWorldMatrix;

        Vector3 bottomLeftWorld = matrix.MultiplyPoint3x4(min);
        Vector3 bottomRightWorld = matrix.MultiplyPoint3x4(new Vector2(min.x + size.x, min.y));
        Vector3 topRightWorld = matrix.MultiplyPoint3x4(min + size);
        Vector3 topLeftWorld = matrix.MultiplyPoint3x4(new Vector2(min.x, min.y + size.y));

        Vector3 min3d;
        Vector3 max3d;

        // Starts from the first corner and widens with the other three; else-if is enough because
        // a value below min cannot also exceed max.
        min3d = max3d = bottomLeftWorld;

        if (min3d.x > bottomRightWorld.x) { min3d.x = bottomRightWorld.x; }
        else if (max3d.x < bottomRightWorld.x) { max3d.x = bottomRightWorld.x; }

        if (min3d.y > bottomRightWorld.y) { min3d.y = bottomRightWorld.y; }
        else if (max3d.y < bottomRightWorld.y) { max3d.y = bottomRightWorld.y; }

        if (min3d.z > bottomRightWorld.z) { min3d.z = bottomRightWorld.z; }
        else if (max3d.z < bottomRightWorld.z) { max3d.z = bottomRightWorld.z; }

        if (min3d.x > topRightWorld.x) { min3d.x = topRightWorld.x; }
        else if (max3d.x < topRightWorld.x) { max3d.x = topRightWorld.x; }

        if (min3d.y > topRightWorld.y) { min3d.y = topRightWorld.y; }
        else if (max3d.y < topRightWorld.y) { max3d.y = topRightWorld.y; }

        if (min3d.z > topRightWorld.z) { min3d.z = topRightWorld.z; }
        else if (max3d.z < topRightWorld.z) { max3d.z = topRightWorld.z; }

        if (min3d.x > topLeftWorld.x) { min3d.x = topLeftWorld.x; }
        else if (max3d.x < topLeftWorld.x) { max3d.x = topLeftWorld.x; }

        if (min3d.y > topLeftWorld.y) { min3d.y = topLeftWorld.y; }
        else if (max3d.y < topLeftWorld.y) { max3d.y = topLeftWorld.y; }

        if (min3d.z > topLeftWorld.z) { min3d.z = topLeftWorld.z; }
        else if (max3d.z < topLeftWorld.z) { max3d.z = topLeftWorld.z; }

        float centerX = (max3d.x + min3d.x) * 0.5f;
        float centerY = (max3d.y + min3d.y) * 0.5f;
        float centerZ = (max3d.z + min3d.z) * 0.5f;

        float sizeX = max3d.x - min3d.x;
        float sizeY = max3d.y - min3d.y;
        float sizeZ = max3d.z - min3d.z;

        return new Bounds(new Vector3(centerX, centerY, centerZ), new Vector3(sizeX, sizeY, sizeZ));
      }

    }
  }
}
