/*
 * Draws an aim beam from its transform along Direction with three line renderers, two outlines and
 * a fill, and offers 2D casts along the same ray for other code. Each Update casts a 1-unit-wide
 * circle, and the beam stops half an element width short of the hit's center. When nothing is hit,
 * the beam stops at a fixed base length instead.
 */
using UnityEngine;

public class LineOfSight : CachedMonoBehaviour
{
    /// <summary>
    /// Casts reach 20 units and GetElementsInSight keeps at most 20 hits; when nothing is hit, the
    /// beam is 7.5 units long.
    /// </summary>
    private const float _cast_length = 20.0f;
    private const int _max_raycast_hits = 20;
    private const float _base_length = 7.5f;

    public float element_width;
    public LineRenderer line_renderer_left;
    public LineRenderer line_renderer_right;
    public LineRenderer line_renderer_inside;
    public float outline_width;

    private Vector3 _direction;
    private Vector3 _target_position;
    private RaycastHit2D[] _hits;

    public Vector3 Direction
    {
        get { return _direction; }
        set
        {
            // Setting transform.forward turns the object to face the new aim; an unchanged value
            // is skipped.
            if (value != _direction)
            {
                this.transform.forward = value;
                _direction = value;
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public void Start()
    {
        // Each width narrows from the given value to 0 at the far end; the fill is narrower than
        // element_width by one outline width.
        line_renderer_inside.SetWidth(element_width - outline_width, 0.0f);
        line_renderer_left.SetWidth(outline_width, 0.0f);
        line_renderer_right.SetWidth(outline_width, 0.0f);
        _hits = new RaycastHit2D[_max_raycast_hits];
    }

    public void Update()
    {
        var element = this.GetClosestElementInSight(1.0f);
        if (element == null)
            _target_position = this.transform.position + _direction * _base_length;
        else
            _target_position = this.transform.position + _direction * (Vector3.Distance(this.transform.position, element.transform.position) - element_width / 2.0f);

        UpdateLineRenderers();
    }

    public void OnEnable()
    {
        // Collapses the beam to its origin when the object is shown again, until the next Update
        // recasts.
        Recenter();
    }

    public void Recenter()
    {
        _target_position = this.transform.position;
        UpdateLineRenderers();
    }

    public GameObject GetClosestElementInSight(float? p_width = null)
    {
        // No width, or a width of zero or less, casts a thin ray; otherwise the cast is a circle
        // of radius width / 2.
        RaycastHit2D hit = p_width == null || p_width <= 0.0f ?
            Physics2D.Raycast(this.transform.position, _direction, _cast_length, LayerHelper.Instance.bullet_hit_mask) :
            Physics2D.CircleCast(this.transform.position, (float)p_width / 2.0f, _direction, _cast_length, LayerHelper.Instance.bullet_hit_mask);

        return hit.collider == null ? null : hit.collider.gameObject;
    }

    /// <summary>
    /// Returns the shared buffer with this cast's hits first; the slots past them are cleared, and
    /// the array is overwritten by the next call.
    /// </summary>
    public RaycastHit2D[] GetElementsInSight(float? p_width = null)
    {
        int count;
        if (p_width == null || p_width <= 0.0f)
            count = Physics2D.RaycastNonAlloc(transform.position, _direction, _hits, _cast_length, LayerHelper.Instance.bullet_hit_mask);
        else
            count = Physics2D.CircleCastNonAlloc(transform.position, (float)p_width / 2.0f, _direction, _hits, _cast_length, LayerHelper.Instance.bullet_hit_mask);
        System.Array.Clear(_hits, count, _hits.Length - count);
        return _hits;
    }

    public void SetColor(Color p_color)
    {
        this.line_renderer_inside.GetComponent<Renderer>().material.SetColor("_Tint", p_color);
        // The outlines get half the color; dividing a Color halves its alpha as well.
        this.line_renderer_left.GetComponent<Renderer>().material.SetColor("_Tint", p_color / 2.0f);
        this.line_renderer_right.GetComponent<Renderer>().material.SetColor("_Tint", p_color / 2.0f);
    }

    private void UpdateLineRenderers()
    {
        // The outline starts sit element_width / 2 - outline_width / 2 to each side along world
        // right, so each outline is centered inside an edge; e.g. width 1 and outline 0.2 give
        // ±0.4. All three lines meet at the target.
        this.line_renderer_left.SetPosition(0, this.transform.position - Vector3.right * (element_width / 2.0f - outline_width / 2.0f));
        this.line_renderer_left.SetPosition(1, this._target_position);

        this.line_renderer_right.SetPosition(0, this.transform.position + Vector3.right * (element_width / 2.0f - outline_width / 2.0f));
        this.line_renderer_right.SetPosition(1, this._target_position);

        this.line_renderer_inside.SetPosition(0, this.transform.position);
        this.line_renderer_inside.SetPosition(1, this._target_position);
    }
}
