using UnityEngine;
using UnityEngine.UI;
using GarraVel;

/// <summary>
/// Edges are stored as insets: left and bottom match offsetMin, right is stored as the negated
/// offsetMax.x and top as offsetMax.y.
/// </summary>
public class TweenRectTransformSize : TweenBase
{	
	public float startLeft;
	public float startRight;
	public float startTop;
	public float startBottom;
	public float endLeft;
	public float endRight;
	public float endTop;
	public float endBottom;
	protected RectTransform _transform;
    protected float cachedStartLeft;
    protected float cachedStartRight;
    protected float cachedStartTop;
    protected float cachedStartBottom;
	
	protected override void Init()
	{
		base.Init();
		_transform = GetComponent<RectTransform>();
	}
	
	protected override void UpdateValue (float percent)
	{				
		_transform.offsetMin = new Vector2(Mathf.Lerp(startLeft, endLeft, percent), Mathf.Lerp(startBottom, endBottom, percent));
		// Right is negated, so startRight 10 gives offsetMax.x -10, an edge 10 units in from the
		// anchor; top is not negated here.
		_transform.offsetMax = new Vector2(Mathf.Lerp(-startRight, -endRight, percent), Mathf.Lerp(startTop, endTop, percent));
	}
	
	public override void CacheCurrentAsStartValue()
	{
		Init();
		startBottom = _transform.offsetMin.y;
		startLeft = _transform.offsetMin.x;
		startRight = -_transform.offsetMax.x;
		// Top is not negated when cached nor when applied, so a cached offsetMax.y of 10 is
		// applied as 10.
		startTop = _transform.offsetMax.y;
	}
	
	public override void CacheCurrentAsFinishValue()
	{
		Init();
		endBottom = _transform.offsetMin.y;
		endLeft = _transform.offsetMin.x;
		endRight = -_transform.offsetMax.x;
		endTop = _transform.offsetMax.y;
	}

    /// <summary>
    /// Preview keeps the current rectangle's edges, stored as the tween stores them.
    /// </summary>
    public override void CacheForPreview()
    {
		Init();
        cachedStartBottom = _transform.offsetMin.y;
        cachedStartLeft = _transform.offsetMin.x;
        cachedStartRight = -_transform.offsetMax.x;
        cachedStartTop = _transform.offsetMax.y;
    }

    public override void RestoreAfterPreview()
    {
		Init();
        _transform.offsetMin = new Vector2(cachedStartLeft, cachedStartBottom);
        _transform.offsetMax = new Vector2(-cachedStartRight, cachedStartTop);
    }
}
